using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Obberen.Util
{
    public static class User32
    {
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        public static class Functions
        {
            /// <summary>
            /// The high bit of a key state byte marks that key as down.
            /// </summary>
            private const int VK_PRESSED = 0x80;

            private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

            /// <summary>
            /// The text the key types on the current keyboard layout, or an empty string when it
            /// types nothing. altGr holds Ctrl and Alt down, as Windows reads AltGr.
            /// </summary>
            public static string GetCharsFromKeys(Keys key, bool shift, bool altGr)
            {
                // Every other key reads as up, so the result depends only on shift and altGr, not
                // on the keys held right now.
                byte[] keyState = new byte[256];
                if (shift)
                {
                    keyState[(int)Keys.ShiftKey] = VK_PRESSED;
                }
                if (altGr)
                {
                    keyState[(int)Keys.ControlKey] = VK_PRESSED;
                    keyState[(int)Keys.Menu] = VK_PRESSED;
                }
                char[] buffer = new char[8];
                // Scan code 0 and flags 0; GetKeyboardLayout(0) gives the layout of the calling
                // thread. A dead key returns a negative count, which gives an empty string here.
                int count = ToUnicodeEx((uint)key, 0, keyState, buffer, buffer.Length, 0, GetKeyboardLayout(0));
                return count > 0 ? new string(buffer, 0, count) : string.Empty;
            }

            /// <summary>
            /// Every top-level window whose title contains the text.
            /// </summary>
            public static List<IntPtr> GetWindowContainsTitle(string title)
            {
                List<IntPtr> found = new List<IntPtr>();
                // EnumWindows runs the callback before it returns, so found is complete by then;
                // returning true keeps the enumeration going.
                EnumWindows((hWnd, lParam) =>
                {
                    // Titles are cut at 255 characters, so text past that is never matched.
                    StringBuilder text = new StringBuilder(256);
                    GetWindowText(hWnd, text, text.Capacity);
                    // The match is ordinal and case-sensitive; an empty title matches every window
                    // and a null one throws.
                    if (text.ToString().Contains(title))
                    {
                        found.Add(hWnd);
                    }
                    return true;
                }, IntPtr.Zero);
                return found;
            }

            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            private static extern int ToUnicodeEx(uint virtualKey, uint scanCode, byte[] keyState,
                [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] char[] buffer, int bufferSize, uint flags, IntPtr layout);

            [DllImport("user32.dll")]
            private static extern IntPtr GetKeyboardLayout(uint threadId);

            [DllImport("user32.dll")]
            private static extern bool EnumWindows(EnumWindowsProc callback, IntPtr lParam);

            [DllImport("user32.dll", EntryPoint = "GetWindowTextW", CharSet = CharSet.Unicode)]
            private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int maxCount);
        }
    }
}
