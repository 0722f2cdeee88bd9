/* Stand-in for Windows' dwmapi.dll (the desktop window manager), for running under Mono on Linux.
   It answers as Windows does when no compositor is there to ask, so callers keep their own bounds. */
#define DWM_E_COMPOSITIONDISABLED ((int)0x80263001)

int DwmGetWindowAttribute(void *hwnd, int attr, void *value, int size)
{
    (void)hwnd; (void)attr; (void)value; (void)size;
    return DWM_E_COMPOSITIONDISABLED;
}
