using System;
using CloudStoragePicker.V225.WPFUI.Model;

namespace CloudStoragePicker.V225.WPFUI
{
    /// <summary>
    /// What FilePaneNotifier.Deleted tells the panes: the folder the entries were deleted from and
    /// the deleted entries.
    /// </summary>
    class WpfDeletedEventArgs
    {
        public WpfDeletedEventArgs(WpfCloudEntry parentFolder, WpfCloudEntry[] deletedEntries)
        {
            ParentEntry = parentFolder;
            DeletedEntries = deletedEntries;
        }

        public WpfCloudEntry ParentEntry { get; private set; }

        public WpfCloudEntry[] DeletedEntries { get; private set; }
    }

    /// <summary>
    /// What FilePaneNotifier.Renamed tells the panes: the folder of the entry, the entry's id
    /// before the rename and the renamed entry.
    /// </summary>
    class WpfRenamedEventArgs : EventArgs
    {
        public WpfRenamedEventArgs(WpfCloudEntry parentEntry, string oldEntryId, WpfCloudEntry newEntry)
        {
            ParentEntry = parentEntry;
            OldEntryId = oldEntryId;
            NewEntry = newEntry;
        }

        public WpfCloudEntry ParentEntry { get; private set; }

        public string OldEntryId { get; private set; }

        public WpfCloudEntry NewEntry { get; private set; }
    }
}
