using System;
using System.IO;

namespace CloudStoragePicker
{
    public static partial class FilesOpUtils
    {
        /// <summary>
        /// Whether the name is a zip archive the panes open as a folder (".zip" or ".zipx", any case).
        /// </summary>
        public static bool ValidateZipFile(string name)
        {
            string ext = Path.GetExtension(name ?? string.Empty);
            return ext.Equals(".zip", StringComparison.OrdinalIgnoreCase) || ext.Equals(".zipx", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether files dragged onto the named file go into it: the zip archives the panes open.
        /// </summary>
        public static bool ValidateSupportDragIntoZipFormat(string name)
        {
            return ValidateZipFile(name);
        }
    }
}
