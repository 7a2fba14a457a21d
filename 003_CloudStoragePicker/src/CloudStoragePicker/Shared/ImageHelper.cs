using System;
using System.IO;
using System.Linq;

namespace CloudStoragePicker
{
    /// <summary>
    /// Which files the panes treat as images (to read the date a photo was taken), by extension.
    /// </summary>
    public static class ImageHelper
    {
        static readonly string[] ImageExtensions =
        {
            ".jpg", ".jpeg", ".jpe", ".jfif", ".png", ".gif", ".bmp", ".dib", ".tif", ".tiff", ".ico", ".wdp", ".jxr", ".heic", ".webp",
        };

        public static bool IsImageFile(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            var extension = Path.GetExtension(path);
            return ImageExtensions.Any(e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase));
        }
    }
}
