// Runs the game through the host as a player would: a scene, typed commands, the printed lines.
using System;
using System.IO;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public abstract class Play : IDisposable
	{
		protected readonly string Prefs = Path.GetTempFileName();
		readonly StringWriter _output = new StringWriter();

		protected Play()
		{
			File.Delete(Prefs);
			Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Prefs);
			Engine.Output = _output;
		}

		/// <summary>Starts the scene, runs the commands, and gives what was printed since.</summary>
		protected string Start(string scene, params string[] commands)
		{
			Host.Start(scene);
			return Run(commands);
		}

		protected string Run(params string[] commands)
		{
			_output.GetStringBuilder().Clear();
			foreach (var command in commands)
			{
				Host.Command(command);
			}
			return _output.ToString();
		}

		/// <summary>Sets a field, public or private, as the engine's loader does.</summary>
		protected static void Set(object target, string field, object value)
			=> target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

		public void Dispose() => File.Delete(Prefs);
	}
}
