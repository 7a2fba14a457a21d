using CloudStoragePicker.V220.WPFUI.Model;
using CloudStoragePickerPaneUI;

namespace CloudStoragePicker.V220.WPFUI
{
    /// <summary>
    /// A delete in this version's file pane (WpfDeletedEventArgsBase over its entries).
    /// </summary>
    class WpfDeletedEventArgs : WpfDeletedEventArgsBase<WpfCloudEntry>
    {
        public WpfDeletedEventArgs(WpfCloudEntry parentEntry, WpfCloudEntry[] deletedEntries) : base(parentEntry, deletedEntries)
        {
        }
    }

    /// <summary>
    /// A rename in this version's file pane (WpfRenamedEventArgsBase over its entries).
    /// </summary>
    class WpfRenamedEventArgs : WpfRenamedEventArgsBase<WpfCloudEntry>
    {
        public WpfRenamedEventArgs(WpfCloudEntry parentEntry, string oldEntryId, WpfCloudEntry newEntry) : base(parentEntry, oldEntryId, newEntry)
        {
        }
    }
}
