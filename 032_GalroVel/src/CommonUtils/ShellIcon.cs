using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace GalroVel.CommonUtils
{
    /// <summary>
    /// The shell's small icon for a file extension, and its WPF bitmap.
    /// </summary>
    public static class ShellIcon
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_SMALLICON = 0x1;
        private const uint SHGFI_LARGEICON = 0x0;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        public static Icon GetSmallIconFromExtension(string extension)
        {
            return GetIconFromExtension(extension, SHGFI_SMALLICON);
        }

        public static Icon GetLargeIconFromExtension(string extension)
        {
            return GetIconFromExtension(extension, SHGFI_LARGEICON);
        }

        private static Icon GetIconFromExtension(string extension, uint size)
        {
            SHFILEINFO info = new SHFILEINFO();
            SHGetFileInfo("file" + extension, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | size | SHGFI_USEFILEATTRIBUTES);
            if (info.hIcon == IntPtr.Zero)
            {
                return null;
            }
            Icon icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
            DestroyIcon(info.hIcon);
            return icon;
        }

        public static BitmapSource GetBitmapSmallIconWithIcon(Icon icon)
        {
            if (icon == null)
            {
                return null;
            }
            BitmapSource source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            source.Freeze();
            return source;
        }
    }

    /// <summary>
    /// Shell thumbnails (IShellItemImageFactory) as WPF bitmaps.
    /// </summary>
    public static class Thumbnail
    {
        public const int Small = 16;
        public const int Medium = 48;
        public const int Large = 96;
        public const int ExtraLarge = 256;

        public static BitmapSource GetBitmapSource(string path, int size, Win32.SIIGBF flags)
        {
            ShellAPI.IShellItemImageFactory factory;
            Win32.SHCreateItemFromParsingName(path, IntPtr.Zero, typeof(ShellAPI.IShellItemImageFactory).GUID, out factory);
            IntPtr hBitmap;
            int hr = factory.GetImage(new Win32.SIZE(size, size), flags, out hBitmap);
            Marshal.ReleaseComObject(factory);
            if (hr != 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }
            try
            {
                BitmapSource source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                source.Freeze();
                return source;
            }
            finally
            {
                Win32.DeleteObject(hBitmap);
            }
        }
    }

    /// <summary>
    /// Icons by file name for the preview pane, cached per extension and size.
    /// </summary>
    public class FileIcon
    {
        private readonly System.Collections.Generic.Dictionary<string, BitmapSource> _cache = new System.Collections.Generic.Dictionary<string, BitmapSource>();

        public BitmapSource GetImage(string fileName, int size)
        {
            string key = Path.GetExtension(fileName).ToLowerInvariant() + ":" + size;
            BitmapSource source;
            if (!_cache.TryGetValue(key, out source))
            {
                Icon icon = size > 16 ? ShellIcon.GetLargeIconFromExtension(Path.GetExtension(fileName)) : ShellIcon.GetSmallIconFromExtension(Path.GetExtension(fileName));
                source = ShellIcon.GetBitmapSmallIconWithIcon(icon);
                _cache[key] = source;
            }
            return source;
        }
    }
}
