/* Stand-in for user32.dll's system menu calls, which Mono lacks off Windows. MainForm_Load
   asks for the window's system menu and adds Help and About to it; with no window manager
   menu to add to, the handle is the window's own and every insert succeeds. */
#include <stdint.h>

void *GetSystemMenu(void *hWnd, int32_t bRevert)
{
    return hWnd;
}

int32_t InsertMenuW(void *hMenu, int32_t wPosition, int32_t wFlags, int32_t wIDNewItem, const void *lpNewItem)
{
    return 1;
}
