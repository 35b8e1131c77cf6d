using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Util
{
    /// <summary>
    /// Low-level keyboard hook over the whole desktop. Every key press and release is raised as
    /// KeyDown or KeyUp; a handler that sets Handled keeps the key from other programs.
    /// </summary>
    public class GlobalKeyboardHook
    {
        private delegate IntPtr KeyboardHookProc(int code, IntPtr wParam, ref KeyboardHookStruct lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct KeyboardHookStruct
        {
            public int vkCode;
            public int scanCode;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        /// <summary>
        /// With thread id 0 this hook sees keys bound for every thread on the desktop.
        /// </summary>
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x100;
        private const int WM_KEYUP = 0x101;
        /// <summary>
        /// Keys pressed with Alt held arrive as the SYS messages, so both pairs are checked.
        /// </summary>
        private const int WM_SYSKEYDOWN = 0x104;
        private const int WM_SYSKEYUP = 0x105;

        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;

        // Windows calls the hook through this delegate, so it must live as long as the hook.
        private KeyboardHookProc hookProc;
        private IntPtr hHook;

        public GlobalKeyboardHook()
        {
            hookProc = hookCallback;
            // A low-level hook is called on the thread that installed it, so that thread must keep
            // pumping messages or keys stall.
            hHook = SetWindowsHookEx(WH_KEYBOARD_LL, hookProc, GetModuleHandle(null), 0);
        }

        ~GlobalKeyboardHook()
        {
            // The finalizer is the only place the hook is removed.
            UnhookWindowsHookEx(hHook);
        }

        private IntPtr hookCallback(int code, IntPtr wParam, ref KeyboardHookStruct lParam)
        {
            // A negative code must be passed straight on without being handled.
            if (code >= 0)
            {
                // Only vkCode is used, so e carries no modifier flags even when Shift or Ctrl is
                // down.
                var e = new KeyEventArgs((Keys)lParam.vkCode);
                int msg = wParam.ToInt32();
                if ((msg == WM_KEYDOWN || msg == WM_SYSKEYDOWN) && KeyDown != null)
                {
                    KeyDown(this, e);
                }
                else if ((msg == WM_KEYUP || msg == WM_SYSKEYUP) && KeyUp != null)
                {
                    KeyUp(this, e);
                }
                if (e.Handled)
                {
                    // A nonzero return swallows the key: later hooks and the focused window never
                    // see it.
                    return (IntPtr)1;
                }
            }
            // Passing on lets other hooks and the focused window receive the key.
            return CallNextHookEx(hHook, code, wParam, ref lParam);
        }

        [DllImport("user32.dll", EntryPoint = "SetWindowsHookExW")]
        private static extern IntPtr SetWindowsHookEx(int idHook, KeyboardHookProc callback, IntPtr hInstance, uint threadId);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hHook);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hHook, int code, IntPtr wParam, ref KeyboardHookStruct lParam);

        [DllImport("kernel32.dll", EntryPoint = "GetModuleHandleW", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetModuleHandle(string moduleName);
    }
}
