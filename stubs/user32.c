/*
 * Stand-in for Win32 user32.dll (FindWindow / MoveWindow), as called by src/Window.cs.
 * Built with `gcc -shared -fPIC -o user32.dll user32.c` into an ELF shared library named
 * user32.dll that .NET on Linux loads for [DllImport("user32.dll")]. Both functions forward
 * to function pointers that the desktop stand-in in stubs/ registers through user32_register
 * ([UnmanagedCallersOnly] C# methods), so Window.Move moves the game's window there.
 * Strings arrive as UTF-8 char* (CharSet.Auto is UTF-8 on Unix). With nothing registered,
 * FindWindow returns 0 (no window) and MoveWindow returns 0 (failure).
 */
#include <stdint.h>

typedef void *(*find_window_fn)(const char *className, const char *windowName);
typedef int (*move_window_fn)(void *hwnd, int x, int y, int w, int h, int repaint);

static find_window_fn g_find_window;
static move_window_fn g_move_window;

#define EXPORT __attribute__((visibility("default")))

EXPORT void user32_register(void *findWindow, void *moveWindow)
{
    g_find_window = (find_window_fn)findWindow;
    g_move_window = (move_window_fn)moveWindow;
}

EXPORT void *FindWindow(const char *className, const char *windowName)
{
    return g_find_window ? g_find_window(className, windowName) : (void *)0;
}

EXPORT int MoveWindow(void *hwnd, int x, int y, int w, int h, int repaint)
{
    return g_move_window ? g_move_window(hwnd, x, y, w, h, repaint) : 0;
}
