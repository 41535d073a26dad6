/*
 * Moves and resizes the game's own top-level window through Win32 calls, finding it by Unity's
 * window class and the game's title. Move does nothing when no matching window is found.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public static class Window
{
    [DllImport ("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
    
    [DllImport ("user32.dll")]
    private static extern int MoveWindow(IntPtr hwnd, int x, int y, int nWidth, int nHeight, int bRepaint);

    public static void Move(int x, int y, int width, int height)
    {
        IntPtr hnd = FindWindow("UnityWndClass", "SexyMW");
        if (hnd != IntPtr.Zero) {
            MoveWindow(hnd, x, y, width, height, 1);
        }
    }
}
