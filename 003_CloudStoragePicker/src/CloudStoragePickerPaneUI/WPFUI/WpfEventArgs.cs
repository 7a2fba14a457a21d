using System;
using CloudStoragePickerPaneUI.WPFUI.Model;

namespace CloudStoragePickerPaneUI.WPFUI
{
    /// <summary>
    /// A delete in the file pane: the folder and the entries taken out of it.
    /// </summary>
    class WpfDeletedEventArgs
    {
        public WpfDeletedEventArgs(WpfCloudEntry parentEntry, WpfCloudEntry[] deletedEntries)
        {
            ParentEntry = parentEntry;
            DeletedEntries = deletedEntries;
        }

        public WpfCloudEntry ParentEntry { get; private set; }
        public WpfCloudEntry[] DeletedEntries { get; private set; }
    }

    /// <summary>
    /// A rename in the file pane: the folder, the entry's id before the rename and the renamed entry.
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
