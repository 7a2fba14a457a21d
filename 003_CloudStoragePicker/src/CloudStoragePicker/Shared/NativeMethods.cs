/*
 * Declares the Win32 structures, flags and calls for file icons and type names, window and
 * device-context work, path and byte-size formatting, pan feedback and process checks; the
 * structures mirror their native layouts field for field so they marshal as the calls expect.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CloudStoragePicker
{
    /// <summary>
    /// Win32 calls (user32, gdi32, shell32, shlwapi, kernel32) the picker and its panes make.
    /// Partial, so each part can declare the calls it adds.
    /// </summary>
    public static partial class NativeMethods
    {
        /// <summary>
        /// The fixed lengths are MAX_PATH (260) and the native 80-character type name; cbFileInfo
        /// takes Marshal.SizeOf of this struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHFILEINFO
        {
            public IntPtr icon;
            public int iconIndex;
            public uint attributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string displayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string typeName;
        }

        /// <summary>
        /// A class, so it is passed by reference; the face name holds at most 32 characters
        /// including its terminator.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class LOGFONT
        {
            public int height;
            public int width;
            public int escapement;
            public int orientation;
            public int weight;
            public byte italic;
            public byte underline;
            public byte strikeOut;
            public byte charSet;
            public byte outPrecision;
            public byte clipPrecision;
            public byte quality;
            public byte pitchAndFamily;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string faceName;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        public const uint SHGFI_LARGEICON = 0x000000000;
        public const uint SHGFI_SMALLICON = 0x000000001;
        /// <summary>
        /// With USEFILEATTRIBUTES, SHGetFileInfo answers from the name's extension and the
        /// attribute given (directory or normal), so the path need not exist.
        /// </summary>
        public const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        public const uint SHGFI_ICON = 0x000000100;
        public const uint SHGFI_DISPLAYNAME = 0x000000200;
        public const uint SHGFI_TYPENAME = 0x000000400;
        public const uint SHGFI_SYSICONINDEX = 0x000004000;
        public const uint FILE_ATTRIBUTE_DIRECTORY = 0x10;
        public const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        /// <summary>
        /// With SHGFI_ICON the returned icon handle belongs to the caller and goes to DestroyIcon.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SHGetFileInfo(string path, uint fileAttributes, out SHFILEINFO psfi, int cbFileInfo, uint flags);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("user32.dll")]
        public static extern IntPtr GetAncestor(IntPtr hwnd, uint flags);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(IntPtr hwnd, out RECT rect);

        /// <summary>
        /// Each GetDC needs a ReleaseDC for the same window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hwnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

        [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateFontIndirect([In] LOGFONT logFont);

        /// <summary>
        /// Returns the previously selected object, to select back before the new font is deleted
        /// with DeleteObject.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr gdiObject);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeleteObject(IntPtr gdiObject);

        /// <summary>
        /// Shortens the path in place with an ellipsis to fit dx pixels in the DC's font; the
        /// builder needs room for MAX_PATH characters.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PathCompactPath(IntPtr hdc, [In, Out] StringBuilder path, int dx);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool StrFormatByteSize64(long size, StringBuilder buffer, int bufferSize);

        /// <summary>
        /// Forwards to the 64-bit import under the shorter name.
        /// </summary>
        public static bool StrFormatByteSize(long size, StringBuilder buffer, int bufferSize)
        {
            return StrFormatByteSize64(size, buffer, bufferSize);
        }

        /// <summary>
        /// Returns 0 (S_OK) when the buffer holds the formatted size.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrFormatByteSizeEx(long size, int flags, StringBuilder buffer, int bufferSize);

        [DllImport("uxtheme.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool BeginPanningFeedback(IntPtr hwnd);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetCurrentProcess();

        /// <summary>
        /// Gives true for a 32-bit process running on 64-bit Windows.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWow64Process(IntPtr process, out bool wow64Process);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetModuleHandle(string moduleName);

        /// <summary>
        /// ANSI with exact spelling because GetProcAddress takes only ANSI export names and has no
        /// A or W form; it returns zero when the module lacks the export.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern IntPtr GetProcAddress(IntPtr module, string procName);
    }
}
