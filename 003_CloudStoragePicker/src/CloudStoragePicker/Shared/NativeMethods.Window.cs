using System;
using System.Runtime.InteropServices;

namespace CloudStoragePicker
{
    public static partial class NativeMethods
    {
        /// <summary>
        /// GetAncestor's flag for the top-level window.
        /// </summary>
        public const uint GA_ROOT = 2;

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
