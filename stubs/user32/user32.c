/*
 * Stand-in for user32.dll under Mono, which has no such library on Linux. It holds the one export the
 * program calls: AllowSetForegroundWindow(processId) (MainForm.Activate). An X11 client may raise its own
 * windows without leave from another process, so there is nothing to allow: it returns success (TRUE).
 */
__attribute__((visibility("default"))) int AllowSetForegroundWindow(int processId)
{
    (void)processId;
    return 1;
}
