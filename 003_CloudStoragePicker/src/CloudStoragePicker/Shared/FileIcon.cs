using System;
using System.Runtime.InteropServices;
using CloudStoragePicker.PickerEntry;

namespace CloudStoragePicker
{
    /// <summary>
    /// The shell's icons and type names of files and folders by name, for entries that have no
    /// icon of their own yet (a new entry, a folder being loaded).
    /// </summary>
    public static class FileIcon
    {
        /// <summary>
        /// The file's display info; with useFileAttributes the shell answers from the name alone
        /// (the file need not exist).
        /// </summary>
        public static DisplayInfo GetDisplayInfoByFileName(string fileName, bool useFileAttributes)
        {
            return GetDisplayInfo(fileName, NativeMethods.FILE_ATTRIBUTE_NORMAL, useFileAttributes);
        }

        /// <summary>
        /// The display info of a folder of that name (of any folder where no name is given).
        /// </summary>
        public static DisplayInfo GetDisplayInfoByFolderName(string folderName = null)
        {
            return GetDisplayInfo(string.IsNullOrEmpty(folderName) ? "folder" : folderName, NativeMethods.FILE_ATTRIBUTE_DIRECTORY, true);
        }

        /// <summary>
        /// An HICON of the shell's large folder icon; the caller destroys it.
        /// </summary>
        public static IntPtr GetFolderIcon()
        {
            NativeMethods.SHFILEINFO info;
            NativeMethods.SHGetFileInfo("folder", NativeMethods.FILE_ATTRIBUTE_DIRECTORY, out info, Marshal.SizeOf(typeof(NativeMethods.SHFILEINFO)),
                NativeMethods.SHGFI_ICON | NativeMethods.SHGFI_LARGEICON | NativeMethods.SHGFI_USEFILEATTRIBUTES);
            return info.icon;
        }

        static DisplayInfo GetDisplayInfo(string name, uint attributes, bool useFileAttributes)
        {
            NativeMethods.SHFILEINFO info;
            NativeMethods.SHGetFileInfo(name, attributes, out info, Marshal.SizeOf(typeof(NativeMethods.SHFILEINFO)),
                NativeMethods.SHGFI_SYSICONINDEX | NativeMethods.SHGFI_DISPLAYNAME | NativeMethods.SHGFI_TYPENAME
                | (useFileAttributes ? NativeMethods.SHGFI_USEFILEATTRIBUTES : 0));
            return new DisplayInfo
            {
                displayName = info.displayName,
                typeName = info.typeName,
                iconIndex = info.iconIndex,
                overlayIndex = -1,
                shield = false,
            };
        }
    }
}
