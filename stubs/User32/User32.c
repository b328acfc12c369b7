/* Stand-in: the two User32 functions that P2Start calls after starting p2.exe (ShowWindow,
 * SetForegroundWindow). Linux has no User32; Mono maps the DllImport to this library through the
 * dllmap in P2Start.exe.config. There is no Windows window manager to ask, so neither call
 * changes anything and each reports so: ShowWindow "the window was not visible before" (0),
 * SetForegroundWindow "the window was not brought to the foreground" (0). */

int ShowWindow(void *hWnd, int nCmdShow)
{
    (void)hWnd; (void)nCmdShow;
    return 0;
}

int SetForegroundWindow(void *hWnd)
{
    (void)hWnd;
    return 0;
}
