/*
 * Win32 declarations from user32 for finding a window's top-level root window and reading its
 * screen rectangle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace RecipientDirectoryDialog
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Flag for GetAncestor that follows parent links up to the root window.
        /// </summary>
        public const uint GA_ROOT = 2;

        /// <summary>
        /// Declare the GetAncestor Win32 API
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "GetAncestor", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetAncestor(IntPtr hwnd, uint gaFlags);

        /// <summary>
        /// Declare the RECT struct
        /// </summary>
        public struct RECT
        {
            /// <summary>
            /// Field order must stay left, top, right, bottom to match the native layout that
            /// GetWindowRect fills.
            /// </summary>
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hwnd, out RECT rect);
    }
}
