/* Stand-in for coredll.dll, the handheld's (Windows CE) system library, for running the
 * program under Mono on X11. Only the four functions that Form1 calls are here.
 * MoveWindow moves and resizes the form's top-level X window; there is no task bar and no
 * font store on this host, so FindWindow, ShowWindow and AddFontResourceW do nothing. */
#include <stdint.h>
#include <X11/Xlib.h>

/* The font files are not part of the project: nothing is added, and Form1 draws with the
 * system's fallback font. */
int32_t AddFontResourceW(const char *file)
{
	return 0;
}

/* No window of class "HHTaskBar" exists here. */
intptr_t FindWindow(const char *cls, const char *window)
{
	return 0;
}

int32_t ShowWindow(intptr_t hwnd, int32_t cmd)
{
	return 0;
}

/* hwnd is the form's client X window; the window that the screen places is its ancestor whose
 * parent is the root. Mono resizes the form itself when that window is configured. */
intptr_t MoveWindow(intptr_t hwnd, int32_t x, int32_t y, int32_t w, int32_t h, int32_t repaint)
{
	Display *display = XOpenDisplay(NULL);
	Window window = (Window) hwnd, root, parent, *children;
	unsigned int count;
	if (display == NULL)
		return 0;
	while (XQueryTree(display, window, &root, &parent, &children, &count))
	{
		if (children != NULL)
			XFree(children);
		if (parent == root)
			break;
		window = parent;
	}
	XMoveResizeWindow(display, window, x, y, w, h);
	XCloseDisplay(display);
	return 1;
}
