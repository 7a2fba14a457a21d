using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CloudStorageService;
using CloudStoragePicker.PickerEntry;

namespace CloudStoragePicker
{
    /// <summary>
    /// What the panes ask of any picker entry, and of several at once.
    /// </summary>
    public static class PickerEntryExtension
    {
        /// <summary>
        /// The id of the provider the entry belongs to (for a provider without an account, the
        /// provider's own).
        /// </summary>
        public static int GetPickerCreatorId(this IPickerEntry entry)
        {
            var notAuth = entry as NotAuthPickerFolder;
            return notAuth != null ? notAuth.Creator.Id : entry.Picker.PickerCreatorId;
        }

        /// <summary>
        /// The path the user reads: the entry's path on this computer where it has one, else its
        /// path in the picker.
        /// </summary>
        public static string GenerateReadblePath(this IPickerEntry entry)
        {
            var systemPath = entry.SystemPath;
            return string.IsNullOrEmpty(systemPath) ? entry.FullPath : systemPath;
        }

        /// <summary>
        /// The attributes of the entry's file on this computer; null for an entry that has none.
        /// </summary>
        public static FileAttributes? GetFileAttributes(this IPickerEntry entry)
        {
            var systemPath = entry.SystemPath;
            if (string.IsNullOrEmpty(systemPath) || !(File.Exists(systemPath) || Directory.Exists(systemPath)))
                return null;
            return File.GetAttributes(systemPath);
        }

        public static IntPtr GetSysSmallBitmap(this IPickerEntry entry)
        {
            var root = entry as BaseRootPickerFolder;
            return root == null || root.IconImages == null ? IntPtr.Zero : root.IconImages.GetSysSmallBmp(root.ImageIndex);
        }

        public static IntPtr GetLargeBitmap(this IPickerEntry entry)
        {
            var root = entry as BaseRootPickerFolder;
            return root == null || root.IconImages == null ? IntPtr.Zero : root.IconImages.GetLargeBmp(root.ImageIndex);
        }

        public static IntPtr GetJumboBitmap(this IPickerEntry entry)
        {
            var root = entry as BaseRootPickerFolder;
            return root == null || root.IconImages == null ? IntPtr.Zero : root.IconImages.GetJumboBmp(root.ImageIndex);
        }

        /// <summary>
        /// An HBITMAP of the file's thumbnail from its service (the caller frees it), or
        /// IntPtr.Zero where the service has none.
        /// </summary>
        public static IntPtr GetPreviewThumbnailBitmap(this IPickerEntry entry)
        {
            var thumbnail = entry.Entry as ICloudFileThumbnail;
            if (thumbnail == null)
                return IntPtr.Zero;
            using (var bitmap = thumbnail.GetThumbnail().Result)
                return bitmap == null ? IntPtr.Zero : bitmap.GetHbitmap();
        }

        /// <summary>
        /// Moves the entries to the recycle bin; one that can't go there is deleted when
        /// deleteFiles is set, else the task faults for it.
        /// </summary>
        public static Task MoveEntriesToRecycleBin(this IPickerEntry[] entries, IntPtr owner, bool deleteFiles = true)
        {
            return Task.WhenAll(entries.Select(entry =>
            {
                if (entry.SupportMoveToRecycleBin)
                    return entry.MoveToRecycleBin(owner);
                if (deleteFiles && entry.SupportDelete)
                    return entry.Delete();
                return Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
            }).ToArray());
        }

        public static Task Delete(this IPickerEntry[] entries)
        {
            return Task.WhenAll(entries.Select(entry => entry.SupportDelete ? entry.Delete() : Task.Factory.FaultedTask(new CloudDeleteNotSupportException())).ToArray());
        }
    }
}
