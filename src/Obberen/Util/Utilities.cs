using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Obberen.Util
{
    public static class Utilities
    {
        private const uint KEYEVENTF_KEYUP = 0x2;
        private const uint WM_CHAR = 0x102;

        /// <summary>
        /// Presses or releases a virtual key as if typed on the keyboard.
        /// </summary>
        public static void WriteKeyboard(Keys key, bool down)
        {
            keybd_event((byte)key, 0, down ? 0 : KEYEVENTF_KEYUP, UIntPtr.Zero);
        }

        public static void WriteKeyboardChar(IntPtr hWnd, int ch)
        {
            PostMessage(hWnd, WM_CHAR, (IntPtr)ch, IntPtr.Zero);
        }

        /// <summary>
        /// The keys a hotkey can use after TILDE, in the order step 4 lists them. Tilde itself is
        /// left out, as it starts every hotkey.
        /// </summary>
        public static Keys[] GetKeys()
        {
            List<Keys> keys = new List<Keys>();
            for (Keys k = Keys.A; k <= Keys.Z; k++)
            {
                keys.Add(k);
            }
            for (Keys k = Keys.D0; k <= Keys.D9; k++)
            {
                keys.Add(k);
            }
            for (Keys k = Keys.F1; k <= Keys.F12; k++)
            {
                keys.Add(k);
            }
            keys.AddRange(new Keys[] { Keys.OemMinus, Keys.Oemplus, Keys.OemOpenBrackets, Keys.OemCloseBrackets, Keys.OemPipe,
                Keys.OemSemicolon, Keys.OemQuotes, Keys.Oemcomma, Keys.OemPeriod, Keys.OemQuestion, Keys.Capital });
            return keys.ToArray();
        }

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte virtualKey, byte scanCode, uint flags, UIntPtr extraInfo);

        [DllImport("user32.dll", EntryPoint = "PostMessageW")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
    }
}
