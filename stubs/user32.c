/* Stand-in for Windows' window manager user32.dll (see README): the four calls of
 * QuaviNor.Win32.User32 succeed and change nothing; Mono's Windows Forms draws its own windows. */
#include <stdint.h>

void *GetSystemMenu(void *hwnd, int revert) { (void)revert; return hwnd; }
int DeleteMenu(void *menu, uint32_t position, uint32_t flags) { (void)menu; (void)position; (void)flags; return 1; }
int ShowWindow(void *hwnd, int cmd) { (void)hwnd; (void)cmd; return 1; }
int SetWindowPos(void *hwnd, void *after, int x, int y, int cx, int cy, uint32_t flags)
{ (void)hwnd; (void)after; (void)x; (void)y; (void)cx; (void)cy; (void)flags; return 1; }
