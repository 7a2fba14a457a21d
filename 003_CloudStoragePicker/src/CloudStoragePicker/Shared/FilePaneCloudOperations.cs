using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CloudStoragePicker.PickerEntry;
using CloudStorageService;
using Res = CloudStoragePicker.Properties.Resources;

namespace CloudStoragePicker
{
    /// <summary>
    /// What the file panes' cloud pages do to the entries of a folder, apart from showing them:
    /// list it, name and make a new folder, rename (with its undo), delete, copy or move, pin,
    /// read the properties, and hand the host a download list. The pages' view models of every
    /// version call it with the place's entries (IPickerEntry); it names no WPF type.
    /// </summary>
    public static class FilePaneCloudOperations
    {
        /// <summary>
        /// The entries as the host's download list (each with its place).
        /// </summary>
        public static DownloadList DownloadListOf(IEnumerable<IPickerEntry> entries)
        {
            return new DownloadList(entries.Where(entry => entry != null)
                .Select(entry => new DownloadItem(entry.Picker, entry.Entry, string.Empty, false)).ToArray());
        }

        /// <summary>
        /// The folder's entries, read again from the place when refresh is set.
        /// </summary>
        public static Task<IPickerEntry[]> List(IPickerFolder folder, IntPtr owner, CancellationToken cancellationToken, bool refresh = false)
        {
            return folder.List(owner, null, cancellationToken, refresh);
        }

        /// <summary>
        /// The characters no entry's name may hold, on any place (those of Windows file names).
        /// </summary>
        private static readonly char[] InvalidNameChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        /// <summary>
        /// Why the name cannot be given to an entry (an error text), or null when it can.
        /// </summary>
        public static string CheckName(string name)
        {
            if (string.IsNullOrEmpty(name) || Path.GetFileNameWithoutExtension(name).Trim().Length == 0)
                return Res.ERROR_EMPTY_NAME;
            if (FilesOpUtils.IsReservedName(name) || name.IndexOfAny(InvalidNameChars) != -1 || name.Any(char.IsControl))
                return Res.WARNING_BAD_FILENAME;
            return null;
        }

        /// <summary>
        /// A new folder's name that no name taken already has (case ignored): "New folder", then
        /// "New folder (2)", "New folder (3)"...
        /// </summary>
        public static string NewFolderName(IEnumerable<string> taken, string baseName = null)
        {
            baseName = string.IsNullOrEmpty(baseName) ? Res.NEW_FOLDER_NAME : baseName;
            var names = new HashSet<string>(taken.Where(name => name != null), StringComparer.OrdinalIgnoreCase);
            if (!names.Contains(baseName))
                return baseName;
            for (int n = 2; ; n++)
            {
                var candidate = baseName + " (" + n + ")";
                if (!names.Contains(candidate))
                    return candidate;
            }
        }

        public static Task<IPickerFolder> CreateFolder(IPickerFolder parent, string name)
        {
            if (!parent.SupportCreateFolder)
                return Task<IPickerFolder>.Factory.FaultedTask(new CloudCreateFolderNotSupportException());
            return parent.CreateFolder(name);
        }

        /// <summary>
        /// Renames the entry, refused (CloudDuplicateFileNameException) where another entry of its
        /// folder has the name (case ignored). The rename can then be undone (it is renamed back
        /// and the panes told). The result is the entry under its new name.
        /// </summary>
        public static Task<IPickerEntry> Rename(IPickerEntry entry, string newName, IntPtr owner)
        {
            string oldName = entry.Name;
            return Task<IPickerEntry>.Factory.StartNewTCS(tcs =>
            {
                var parent = entry.Parent;
                var siblings = parent == null ? Task<IPickerEntry[]>.Factory.CompletedTask(new IPickerEntry[0]) : parent.List(owner, null, CancellationToken.None);
                siblings.ContinueWithTCS(tcs, entries =>
                {
                    if (entries.Any(other => other.Id != entry.Id && string.Equals(other.Name, newName, StringComparison.OrdinalIgnoreCase)))
                    {
                        tcs.TrySetException(new CloudDuplicateFileNameException());
                        return;
                    }
                    entry.Rename(owner, newName).ContinueWithTCS(tcs, renamed =>
                    {
                        AddRenameUndo(renamed, oldName, owner);
                        tcs.TrySetResult(renamed);
                    });
                });
            });
        }

        private static void AddRenameUndo(IPickerEntry renamed, string oldName, IntPtr owner)
        {
            var undo = new UndoContext(Res.ACTION_NAME_RENAME);
            undo.AddUndoAction(replaceList => Task<CloudEntryReplaceList>.Factory.StartNewTCS(tcs =>
            {
                string authId = renamed.Picker == null ? null : renamed.Picker.PickerAuthId;
                renamed.Rename(owner, oldName).ContinueWithTCS(tcs, result =>
                {
                    UndoContext.TriggerOnChange(renamed.Entry, result.Entry, authId, authId);
                    replaceList.Replace(authId, renamed.Id, result.Entry);
                    tcs.TrySetResult(replaceList);
                });
            }));
            UndoContext.AddUndo(undo, false);
        }

        /// <summary>
        /// Deletes the entries: to the recycle bin (an entry that can't go there is deleted), or
        /// for good.
        /// </summary>
        public static Task Delete(IPickerEntry[] entries, IntPtr owner, bool permanently)
        {
            return permanently ? entries.Delete() : entries.MoveEntriesToRecycleBin(owner, true);
        }

        /// <summary>
        /// Copies or moves the entries into the folder (names taken there get a number). False
        /// when nothing is to be done: no entry, or the folder is where they are already.
        /// </summary>
        public static bool MoveCopy(IntPtr owner, IPickerEntry[] entries, IPickerFolder destFolder, bool move, out string[] names)
        {
            names = new string[0];
            if (entries.Length == 0 || destFolder == null || entries.Any(entry => IsSameEntry(entry.Parent, destFolder) || IsSameEntry(entry, destFolder)))
                return false;
            return PickerManager.Instance.MoveCopyFile(owner, DownloadListOf(entries), destFolder, move, MoveCopyOptions.AutoRename, out names);
        }

        private static bool IsSameEntry(IPickerEntry one, IPickerEntry other)
        {
            return one != null && other != null && one.Id == other.Id
                && (one.Picker == null ? null : one.Picker.PickerAuthId) == (other.Picker == null ? null : other.Picker.PickerAuthId);
        }

        /// <summary>
        /// The files or folders of this computer (dropped on a page) as a download list of the
        /// local place's entries; paths that are gone are left out.
        /// </summary>
        public static DownloadList LocalItems(IEnumerable<string> paths)
        {
            var picker = PickerManager.Instance.GetLocalPicker(PickerType.Local);
            var items = new List<DownloadItem>();
            foreach (var path in paths)
            {
                ICloudEntry entry = Directory.Exists(path) ? (ICloudEntry)picker.ServiceInternal.GetFolderById(path, null)
                    : File.Exists(path) ? picker.ServiceInternal.GetFileById(path, null) : null;
                if (entry != null)
                    items.Add(new DownloadItem(picker, entry, path, false));
            }
            return new DownloadList(items.ToArray());
        }

        /// <summary>
        /// The entry's properties as the properties box shows them.
        /// </summary>
        public static FileProperties PropertiesOf(IPickerEntry entry)
        {
            var file = entry as IPickerFile;
            return new FileProperties
            {
                Name = entry.DisplayName ?? entry.Name,
                Type = entry.TypeName,
                Path = entry.FullPath,
                Size = file == null ? 0 : file.FileSize,
                Create = entry.CreateDate,
                Modified = entry.ModifiedDate,
                IsFile = file != null,
                IsCloud = string.IsNullOrEmpty(entry.SystemPath),
            };
        }

        /// <summary>
        /// Maps the folder of this computer as the last free drive letter; false when no letter
        /// is free or the system refuses.
        /// </summary>
        public static bool MapAsDrive(string path)
        {
            var drive = DriveMapper.AllDrives.LastOrDefault(letter => !DriveMapper.IsDriveMapped(letter));
            return drive != null && DriveMapper.MapDrive(drive, path);
        }

        /// <summary>
        /// Removes the drive the folder is mapped as (if it is).
        /// </summary>
        public static void UnmapAsDrive(string path)
        {
            var drive = FilePaneCloudSelection.MappedDrive(path);
            if (drive != null)
                DriveMapper.UnmapDrive(drive);
        }

        /// <summary>
        /// Pins the entry to the file pane's root page (PinManager's list).
        /// </summary>
        public static PinFileInfo Pin(IPickerEntry entry)
        {
            var picker = entry.Picker;
            return PinManager.PinFile(new PinFileInfo(entry.Name, picker.PickerCreatorId, picker.PickerAuthId, picker.AuthNickName,
                entry.Entry == null ? entry.Id : entry.Entry.Id, entry.FullPath, entry is IPickerFile));
        }
    }
}

namespace CloudStoragePicker.Properties
{
    internal static partial class Resources
    {
        internal static string NEW_FOLDER_NAME { get { return "New folder"; } }
    }
}
