// Stand-in for the WindowRects desktop library: the desktop's windows and screens. It holds the
// game's own window and the windows the host adds or moves; Rects filters them by class name as
// the library filters the system's window list.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

namespace WindowRects
{
	public static class WindowRects
	{
		public class Window
		{
			public string ClassName { get; set; }
			public string Name { get; set; }
			public float Left { get; set; }
			public float Top { get; set; }
			public float Width { get; set; }
			public float Height { get; set; }

			internal Window Copy() => (Window)MemberwiseClone();
		}

		/// <summary>The desktop's windows, front first; the host adds and moves them.</summary>
		public static readonly List<Window> Desktop = new List<Window>();
		static readonly List<string> _find = new List<string>(), _ignore = new List<string>();

		/// <summary>A fresh list of the windows that pass the filters, as a new enumeration gives.</summary>
		public static List<Window> Rects
			=> Desktop.Where(w => (_find.Count == 0 || _find.Contains(w.ClassName)) && !_ignore.Contains(w.ClassName)).Select(w => w.Copy()).ToList();

		public static void ClearFilters()
		{
			_find.Clear();
			_ignore.Clear();
		}

		/// <summary>Only windows of the found classes are listed.</summary>
		public static void AddFindClassName(string className) => _find.Add(className);

		/// <summary>Windows of an ignored class are never listed.</summary>
		public static void AddIgnoreClassName(string className) => _ignore.Add(className);
	}

	public static class ScreenRects
	{
		/// <summary>The desktop's screens; one 1920x1080 screen unless the host says otherwise.</summary>
		public static readonly List<Rectangle> Screens = new List<Rectangle> { new Rectangle(0, 0, 1920, 1080) };

		/// <summary>The right and bottom edges (X, Y) of the screen holding the point, else of the first screen.</summary>
		public static Point ScreenRect(int x, int y)
		{
			var screen = Screens.FirstOrDefault(s => s.Contains(x, y), Screens[0]);
			return new Point(screen.Right, screen.Bottom);
		}
	}
}

namespace WindowRects
{
	/// <summary>
	/// Connects the user32.dll stand-in (user32.c) to the desktop, so that FindWindow and MoveWindow
	/// find and move its windows. A handle is the window's 1-based place in Desktop; 0 is none.
	/// </summary>
	public static unsafe class User32
	{
		[DllImport("user32.dll", EntryPoint = "user32_register", ExactSpelling = true)]
		static extern void Register(void* findWindow, void* moveWindow);

		static bool _registered;

		public static void Connect()
		{
			if (!_registered)
			{
				Register((delegate* unmanaged<byte*, byte*, IntPtr>)&FindWindow, (delegate* unmanaged<IntPtr, int, int, int, int, int, int>)&MoveWindow);
				_registered = true;
			}
		}

		/// <summary>A null class name or title matches any window; the strings arrive as UTF-8.</summary>
		[UnmanagedCallersOnly]
		static IntPtr FindWindow(byte* className, byte* windowName)
		{
			string type = Marshal.PtrToStringUTF8((IntPtr)className), title = Marshal.PtrToStringUTF8((IntPtr)windowName);
			int i = WindowRects.Desktop.FindIndex(w => (type == null || w.ClassName == type) && (title == null || w.Name == title));
			return (IntPtr)(i + 1);
		}

		[UnmanagedCallersOnly]
		static int MoveWindow(IntPtr handle, int x, int y, int width, int height, int repaint)
		{
			var window = WindowRects.Desktop.ElementAtOrDefault((int)handle - 1);
			if (window == null)
			{
				return 0;
			}
			window.Left = x;
			window.Top = y;
			window.Width = width;
			window.Height = height;
			return 1;
		}
	}
}
