/*
 * Adds the icon and name flags for SHGetFileInfo, a path-exists test, and the panning feedback
 * calls that shift the window when a touch pan goes past the content's edge.
 */
using System;
using System.Runtime.InteropServices;

namespace CloudStoragePicker
{
    /// <summary>
    /// The shell and panning-feedback calls of the 2.15/2.20 panes.
    /// </summary>
    public static partial class NativeMethods
    {
        [Flags]
        public enum SHGFI : uint
        {
            SHGFI_ICON = 0x000000100,
            SHGFI_DISPLAYNAME = 0x000000200,
            SHGFI_TYPENAME = 0x000000400,
            /// <summary>
            /// LARGEICON is 0, the size used when SMALLICON is not set.
            /// </summary>
            SHGFI_LARGEICON = 0x000000000,
            SHGFI_SMALLICON = 0x000000001,
            SHGFI_USEFILEATTRIBUTES = 0x000000010,
        }

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PathFileExists(string path);

        [DllImport("uxtheme.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UpdatePanningFeedback(IntPtr hwnd, int totalOverpanOffsetX, int totalOverpanOffsetY, [MarshalAs(UnmanagedType.Bool)] bool inInertia);

        /// <summary>
        /// The offsets are LONGs; callers that hold a long hand it on truncated.
        /// </summary>
        public static bool UpdatePanningFeedback(IntPtr hwnd, int totalOverpanOffsetX, long totalOverpanOffsetY, bool inInertia)
        {
            // The unchecked cast keeps the low 32 bits: 5,000,000,000 arrives as 705,032,704.
            return UpdatePanningFeedback(hwnd, totalOverpanOffsetX, (int)totalOverpanOffsetY, inInertia);
        }

        /// <summary>
        /// Closes a pan begun with BeginPanningFeedback; animateBack moves the window back to its
        /// place.
        /// </summary>
        [DllImport("uxtheme.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EndPanningFeedback(IntPtr hwnd, [MarshalAs(UnmanagedType.Bool)] bool animateBack);
    }
}
