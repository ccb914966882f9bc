/*
 * Win32 stand-in (stubs/win32): NOT Windows. Under Mono on Linux most user32 and kernel32
 * functions do not exist, so this small library stands in for exactly the ones EcoLoginWizard
 * imports. It is built as libuser32.so, USER32.DLL and libkernel32.so into stubs/win32/out,
 * which the test and start commands put on LD_LIBRARY_PATH. Each function answers as Windows
 * does on success; there is no system menu, foreground window or keyboard hook behind them.
 */
#include <stdint.h>

typedef intptr_t HANDLE;

/* Program.cs */
int ShowWindow(HANDLE hwnd, int cmd) { (void)hwnd; (void)cmd; return 0; /* was hidden before */ }
int SetForegroundWindow(HANDLE hwnd) { (void)hwnd; return 1; }

/* LoginForm.cs */
uint32_t SendMessage(HANDLE hwnd, uint32_t msg, uint32_t wparam, HANDLE lparam)
{
	(void)hwnd; (void)msg; (void)wparam; (void)lparam;
	return 1; /* CB_SHOWDROPDOWN always returns TRUE */
}
int WaitMessage(void) { return 1; }
HANDLE GetForegroundWindow(void) { return 0; /* no window is known to be in the foreground */ }
int GetWindowThreadProcessId(HANDLE hwnd, int *pid)
{
	(void)hwnd;
	if (pid) *pid = 0;
	return 0;
}

static uint32_t execution_state = 0x80000000u; /* ES_CONTINUOUS */
uint32_t SetThreadExecutionState(uint32_t flags)
{
	uint32_t previous = execution_state;
	execution_state = flags;
	return previous;
}

/* SysMenu.cs: one system menu handle per window, items accepted and kept nowhere. */
HANDLE GetSystemMenu(HANDLE hwnd, int revert) { (void)revert; return hwnd ? hwnd ^ 0x5A5A : 0; }
int AppendMenuW(HANDLE menu, uint32_t flags, uintptr_t id, const uint16_t *text)
{
	(void)flags; (void)id; (void)text;
	return menu != 0;
}

/* KeyHook.cs: the hook is registered and removed; no key events reach it here. */
static int hooks;
HANDLE SetWindowsHookEx(int id, void *proc, HANDLE module, uint32_t thread)
{
	(void)id; (void)module; (void)thread;
	return proc ? (HANDLE)++hooks : 0;
}
int UnhookWindowsHookEx(HANDLE hook) { return hook != 0; }
HANDLE CallNextHookEx(HANDLE hook, int code, HANDLE wparam, void *lparam)
{
	(void)hook; (void)code; (void)wparam; (void)lparam;
	return 0;
}
