using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EcoLoginWizard
{
    /// <summary>低レベルキーボードフックに渡される情報（KBDLLHOOKSTRUCT）です。</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct KeyboardDllHook
    {
        public Keys KeyCode;
        public int ScanCode;
        public int Flags;
        public int Time;
        public IntPtr ExtraInfo;
    }

    /// <summary>キーを握りつぶすとき true を返します。</summary>
    internal delegate bool KeyboardHookProc(ref KeyboardDllHook hookstruct);

    /// <summary>
    /// 作成時に低レベルキーボードフック（WH_KEYBOARD_LL）を設定し、Dispose で解除します。
    /// </summary>
    internal class KeyHook : IDisposable
    {
        private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, ref KeyboardDllHook lParam);

        [DllImport("user32", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32")]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, ref KeyboardDllHook lParam);

        private const int WH_KEYBOARD_LL = 13;

        // フックが呼ぶデリゲートを GC から守ります。
        private readonly LowLevelKeyboardProc _proc;
        private IntPtr _hook;

        public KeyHook()
        {
            _proc = HookProc;
            _hook = SetWindowsHookEx(WH_KEYBOARD_LL, _proc, Marshal.GetHINSTANCE(typeof(KeyHook).Module), 0);
        }

        /// <summary>キーごとに呼ばれます。true を返すとキーを握りつぶします。</summary>
        public KeyboardHookProc CustomHook { get; set; }

        private IntPtr HookProc(int nCode, IntPtr wParam, ref KeyboardDllHook lParam)
        {
            if (0 <= nCode && CustomHook != null && CustomHook(ref lParam))
                return new IntPtr(1);
            return CallNextHookEx(_hook, nCode, wParam, ref lParam);
        }

        public void Dispose()
        {
            if (_hook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(_hook);
                _hook = IntPtr.Zero;
            }
        }
    }
}
