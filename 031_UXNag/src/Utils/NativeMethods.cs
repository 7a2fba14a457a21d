/*
 * P/Invoke declarations for user32, kernel32 and dwmapi window and profile functions, plus a
 * subscription check exported by a product DLL. The constants, RECT struct, enums and callback
 * type are the argument shapes those imports need.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace UXNag.Utils
{
    /// <summary>
    /// Win32 and product imports used by the banner and the dialogs.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Passed to GetAncestor, this flag walks the parent chain up to the root window.
        /// </summary>
        public const uint GA_ROOT = 2;

        /// <summary>
        /// Sequential layout matches the Win32 RECT: four 32-bit ints, 16 bytes. Width is right
        /// minus left.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        public enum DwmWindowAttribute
        {
            /// <summary>
            /// When used with DwmGetWindowAttribute, this gives the window bounds without the
            /// invisible resize borders that GetWindowRect includes. cbAttribute must be the RECT
            /// size, 16.
            /// </summary>
            DWMWA_EXTENDED_FRAME_BOUNDS = 9
        }

        public enum GWL
        {
            /// <summary>
            /// An index of -20 selects the extended window style for GetWindowLong and
            /// SetWindowLong.
            /// </summary>
            GWL_EXSTYLE = -20
        }

        /// <summary>
        /// EnumWindows keeps calling this once per top-level window while it returns true, and
        /// stops when it returns false.
        /// </summary>
        public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        #region WzSharedServices64.dll
        /// <summary>
        /// ExactSpelling makes the runtime look up IsSubscription exactly, with no A or W suffix.
        /// </summary>
        [DllImport("WzSharedServices64.dll", EntryPoint = "IsSubscription", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern bool IsSubscription64();
        #endregion

        /// <summary>
        /// IntPtr is 4 bytes in a 32-bit process and 8 in a 64-bit one.
        /// </summary>
        public static bool Is32Bit()
        {
            return IntPtr.Size == 4;
        }

        [DllImport("user32.dll")]
        public static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

        /// <summary>
        /// SetLastError keeps the Win32 error, so Marshal.GetLastWin32Error is valid after a false
        /// return.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        /// <summary>
        /// The result is the number of characters copied, without the terminator. nSize should not
        /// exceed the StringBuilder's capacity.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        /// <summary>
        /// The result is an HRESULT, where 0 means success. Only then does pvAttribute hold the
        /// bounds.
        /// </summary>
        [DllImport("dwmapi.dll")]
        public static extern int DwmGetWindowAttribute(IntPtr hwnd, int dwAttribute, out RECT pvAttribute, int cbAttribute);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowLong(IntPtr hWnd, GWL nIndex);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int SetWindowLong(IntPtr hWnd, GWL nIndex, int dwNewLong);

        /// <summary>
        /// IsZoomed is imported under the name IsMaximized.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "IsZoomed")]
        public static extern bool IsMaximized(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetAncestor(IntPtr hwnd, uint gaFlags);

        [DllImport("user32.dll")]
        public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);
    }
}
