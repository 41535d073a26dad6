// The host: does the engine's part. It starts the first scene (Boot, or the scene named on the
// command line), then runs the commands read from standard input until its end or `quit`.
using System;
using System.Linq;

namespace Example
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			// The first argument that is neither an option nor an option's value names the scene.
			var scene = args.Where((a, i) => !a.StartsWith("-") && (i == 0 || !args[i - 1].StartsWith("-screen-"))).FirstOrDefault();
			Host.Start(scene ?? "Boot");
			string line;
			while (!UnityEngine.Engine.QuitRequested && (line = Console.ReadLine()) != null)
			{
				try
				{
					Host.Command(line);
				}
				catch (Exception e)
				{
					Console.WriteLine($"cannot {line}: {e.Message}");
				}
			}
		}
	}
}
