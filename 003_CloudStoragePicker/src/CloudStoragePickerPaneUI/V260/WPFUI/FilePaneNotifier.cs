using CloudStoragePickerPaneUI.V260.WPFUI.Model;

namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    /// <summary>
    /// A rename in this version's file pane (see WpfRenamedEventArgsBase).
    /// </summary>
    class WpfRenamedEventArgs : WpfRenamedEventArgsBase<WpfCloudEntry>
    {
        public WpfRenamedEventArgs(WpfCloudEntry parentEntry, string oldEntryId, WpfCloudEntry newEntry) : base(parentEntry, oldEntryId, newEntry) { }
    }

    /// <summary>
    /// A delete in this version's file pane (see WpfDeletedEventArgsBase).
    /// </summary>
    class WpfDeletedEventArgs : WpfDeletedEventArgsBase<WpfCloudEntry>
    {
        public WpfDeletedEventArgs(WpfCloudEntry parentEntry, WpfCloudEntry[] deletedEntries) : base(parentEntry, deletedEntries) { }
    }

    /// <summary>
    /// This version's file pane changes (see FilePaneNotifierBase).
    /// </summary>
    class FilePaneNotifier : FilePaneNotifierBase<WpfDeletedEventArgs, WpfRenamedEventArgs>
    {
        public static readonly FilePaneNotifier Instance = new FilePaneNotifier();
    }
}
