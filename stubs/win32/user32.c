/*
 * Stand-in for the Windows user32.dll functions that the product's code calls through
 * DllImport on a path that a job needs. Windows is a host these machines lack; under Mono
 * each assembly's NAME.dll.config maps "user32.dll" to this library (libgalrotrowin32.so).
 * Only the functions listed here are provided.
 */
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>

#define SM_CXSMICON 49
#define MOUSEEVENTF_LEFTDOWN 0x0002u
#define MOUSEEVENTF_LEFTUP 0x0004u
#define MOUSEEVENTF_RIGHTDOWN 0x0008u
#define MOUSEEVENTF_RIGHTUP 0x0010u

/* The few Xlib and XTEST calls, loaded at run time (libX11.so.6, libXtst.so.6): no X at build time. */
typedef void *(*XOpenDisplayFn)(const char *name);
typedef int (*XFlushFn)(void *display);
typedef int (*XTestFakeButtonEventFn)(void *display, unsigned int button, int isPress, unsigned long delay);

/*
 * No window class is ever registered here, so unregistering one fails (0), as Windows
 * answers for a class it does not know.
 */
int32_t UnregisterClassW(const uint16_t *className, void *instance)
{
    (void)className;
    (void)instance;
    return 0;
}

/*
 * Stands in for GetSystemMetrics, as 045's MouseHandlingProvider asks it: SM_CXSMICON, the
 * width of a small icon, 16 pixels as Windows answers at 96 DPI; 0 for any other index, as
 * Windows answers for an index it does not know.
 */
int32_t GetSystemMetrics(int32_t index)
{
    return index == SM_CXSMICON ? 16 : 0;
}

/*
 * Stands in for mouse_event, as 045's MouseHandlingProvider replays a click on the tray icon:
 * each button flag is pressed or released on the display of $DISPLAY through X11's XTEST
 * extension. Without MOUSEEVENTF_MOVE Windows leaves the cursor where it is, so the click
 * lands at the cursor's point, as here. Without a display or XTEST nothing happens.
 */
void mouse_event(uint32_t flags, uint32_t dx, uint32_t dy, uint32_t data, void *extraInfo)
{
    static void *display;
    static XFlushFn flush;
    static XTestFakeButtonEventFn fakeButton;
    (void)dx;
    (void)dy;
    (void)data;
    (void)extraInfo;
    if (!display)
    {
        void *x11 = dlopen("libX11.so.6", RTLD_LAZY);
        void *xtst = dlopen("libXtst.so.6", RTLD_LAZY);
        XOpenDisplayFn openDisplay = x11 ? (XOpenDisplayFn)dlsym(x11, "XOpenDisplay") : 0;
        flush = x11 ? (XFlushFn)dlsym(x11, "XFlush") : 0;
        fakeButton = xtst ? (XTestFakeButtonEventFn)dlsym(xtst, "XTestFakeButtonEvent") : 0;
        display = openDisplay && flush && fakeButton ? openDisplay(getenv("DISPLAY")) : 0;
        if (!display)
            return;
    }
    /* X's buttons: 1 the left, 3 the right. */
    if (flags & MOUSEEVENTF_LEFTDOWN)
        fakeButton(display, 1, 1, 0);
    if (flags & MOUSEEVENTF_LEFTUP)
        fakeButton(display, 1, 0, 0);
    if (flags & MOUSEEVENTF_RIGHTDOWN)
        fakeButton(display, 3, 1, 0);
    if (flags & MOUSEEVENTF_RIGHTUP)
        fakeButton(display, 3, 0, 0);
    flush(display);
}
