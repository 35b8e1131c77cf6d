using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Obberen.Util.Clipboard
{
    /// <summary>
    /// The Windows clipboard calls that ClipboardHelper copies formats with.
    /// </summary>
    public static class Win32ClipboardAPI
    {
        /// <summary>
        /// OpenClipboard must succeed before the other clipboard calls here are used, and
        /// CloseClipboard must follow so other programs can open it.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("user32.dll")]
        public static extern bool CloseClipboard();

        [DllImport("user32.dll")]
        public static extern bool EmptyClipboard();

        [DllImport("user32.dll")]
        public static extern IntPtr SetClipboardData(uint format, IntPtr hMem);

        [DllImport("user32.dll")]
        public static extern IntPtr GetClipboardData(uint format);

        /// <summary>
        /// Passing 0 starts the enumeration; each later call takes the previous format and 0 comes
        /// back after the last.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern uint EnumClipboardFormats(uint format);

        [DllImport("user32.dll", EntryPoint = "GetClipboardFormatNameW", CharSet = CharSet.Unicode)]
        public static extern int GetClipboardFormatName(uint format, StringBuilder formatName, int maxCount);

        /// <summary>
        /// Registering the same name again returns the same number, so a name maps back to a number
        /// within one session.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "RegisterClipboardFormatW", CharSet = CharSet.Unicode)]
        public static extern uint RegisterClipboardFormat(string format);
    }
}
