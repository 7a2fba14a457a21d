using CloudStoragePickerPaneUI.WPFUI.Model;

namespace CloudStoragePickerPaneUI.WPFUI
{
    /// <summary>
    /// A delete in the WPFUI file pane (WpfDeletedEventArgsBase over its entries).
    /// </summary>
    class WpfDeletedEventArgs : WpfDeletedEventArgsBase<WpfCloudEntry>
    {
        public WpfDeletedEventArgs(WpfCloudEntry parentEntry, WpfCloudEntry[] deletedEntries) : base(parentEntry, deletedEntries)
        {
        }
    }

    /// <summary>
    /// A rename in the WPFUI file pane (WpfRenamedEventArgsBase over its entries).
    /// </summary>
    class WpfRenamedEventArgs : WpfRenamedEventArgsBase<WpfCloudEntry>
    {
        public WpfRenamedEventArgs(WpfCloudEntry parentEntry, string oldEntryId, WpfCloudEntry newEntry) : base(parentEntry, oldEntryId, newEntry)
        {
        }
    }
}
