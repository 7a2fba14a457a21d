using System;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// Data for a delete: the parent entry and the entries removed from it. Unlike
    /// WpfRenamedEventArgs, it does not derive from EventArgs.
    /// </summary>
    class WpfDeletedEventArgs
    {
        private WpfCloudEntry _parentFolder;
        private WpfCloudEntry[] _deletedEntries;

        public WpfDeletedEventArgs(WpfCloudEntry parentFolder,
                                WpfCloudEntry[] deletedEntries)
        {
            _parentFolder = parentFolder;
            _deletedEntries = deletedEntries;
        }

        public WpfCloudEntry ParentEntry
        {
            get { return _parentFolder; }
        }

        public WpfCloudEntry[] DeletedEntries
        {
            get { return _deletedEntries; }
        }
    }

    /// <summary>
    /// Data for a rename. The old ID is kept as a string because the entry now carries its new ID.
    /// </summary>
    class WpfRenamedEventArgs : EventArgs
    {
        private WpfCloudEntry _parentEntry;
        private string _oldEntryId;
        private WpfCloudEntry _newEntry;

        public WpfRenamedEventArgs(WpfCloudEntry parentEntry,
                                string oldEntryId,
                                WpfCloudEntry newEntry)
        {
            _parentEntry = parentEntry;
            _oldEntryId = oldEntryId;
            _newEntry = newEntry;
        }

        public WpfCloudEntry ParentEntry
        {
            get { return _parentEntry; }
        }

        public string OldEntryId
        {
            get { return _oldEntryId; }
        }

        public WpfCloudEntry NewEntry
        {
            get { return _newEntry; }
        }
    }
}
