/* Stand-in for coredll.dll, the handheld's (Windows CE) system library, for running the
 * program under Mono on X11. Only the four functions that Form1 calls are here.
 * MoveWindow moves and resizes the form's top-level X window. FindWindow and ShowWindow find,
 * hide and show a top-level X window by its class, so a window of class HHTaskBar stands for the
 * handheld's task bar. There is no font store on this host, so AddFontResourceW does nothing. */
#include <stdint.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

/* The font files are not part of the project: nothing is added, and Form1 draws with the
 * system's fallback font. */
int32_t AddFontResourceW(const char *file)
{
	return 0;
}

/* The first top-level window whose WM_CLASS class is cls, or 0; Form1 gives no window name. */
intptr_t FindWindow(const char *cls, const char *window)
{
	Display *display = XOpenDisplay(NULL);
	Window root, parent, *children, found = 0;
	unsigned int count, i;
	XClassHint hint;
	if (display == NULL)
		return 0;
	if (XQueryTree(display, DefaultRootWindow(display), &root, &parent, &children, &count))
	{
		for (i = 0; i < count && found == 0; i++)
			if (XGetClassHint(display, children[i], &hint))
			{
				if (strcmp(hint.res_class, cls) == 0)
					found = children[i];
				XFree(hint.res_name);
				XFree(hint.res_class);
			}
		if (children != NULL)
			XFree(children);
	}
	XCloseDisplay(display);
	return found;
}

/* Command 0 (SW_HIDE) unmaps the window and any other maps it; the result tells whether it was
 * shown before. A 0 window, as FindWindow gives when none is found, does nothing. */
int32_t ShowWindow(intptr_t hwnd, int32_t cmd)
{
	Display *display;
	XWindowAttributes attributes;
	int32_t shown = 0;
	if (hwnd == 0 || (display = XOpenDisplay(NULL)) == NULL)
		return 0;
	if (XGetWindowAttributes(display, hwnd, &attributes))
		shown = attributes.map_state != IsUnmapped;
	if (cmd == 0)
		XUnmapWindow(display, hwnd);
	else
		XMapWindow(display, hwnd);
	XCloseDisplay(display);
	return shown;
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
