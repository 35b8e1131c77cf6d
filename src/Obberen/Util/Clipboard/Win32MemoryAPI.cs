using System;
using System.Runtime.InteropServices;

namespace Obberen.Util.Clipboard
{
    /// <summary>
    /// The Windows global memory calls that hold clipboard data.
    /// </summary>
    public static class Win32MemoryAPI
    {
        [DllImport("kernel32.dll")]
        public static extern IntPtr GlobalAlloc(uint flags, UIntPtr bytes);

        /// <summary>
        /// The pointer is valid only while the block is locked; each GlobalLock needs a matching
        /// GlobalUnlock.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        public static extern bool GlobalUnlock(IntPtr hMem);

        /// <summary>
        /// This can be larger than the size asked of GlobalAlloc.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern UIntPtr GlobalSize(IntPtr hMem);
    }
}
