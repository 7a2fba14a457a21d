/*
 * Keeps a single shared change notifier for this version's file pane; the private constructor
 * makes Instance the only one. The two event-argument types fix the base notifier's entry type to
 * WpfCloudEntry.
 */
using CloudStoragePickerPaneUI.V250.WPFUI.Model;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// This version's file pane changes (see FilePaneNotifierBase), over its entries.
    /// </summary>
    class FilePaneNotifier : FilePaneNotifierBase<WpfDeletedEventArgs, WpfRenamedEventArgs>
    {
        private FilePaneNotifier()
        {
        }

        public static FilePaneNotifier Instance { get; } = new FilePaneNotifier();
    }

    class WpfDeletedEventArgs : WpfDeletedEventArgsBase<WpfCloudEntry>
    {
        public WpfDeletedEventArgs(WpfCloudEntry parentFolder, WpfCloudEntry[] deletedEntries)
            : base(parentFolder, deletedEntries)
        {
        }
    }

    class WpfRenamedEventArgs : WpfRenamedEventArgsBase<WpfCloudEntry>
    {
        /// <summary>
        /// The old id is kept as a string because the renamed entry is passed only in its new form.
        /// </summary>
        public WpfRenamedEventArgs(WpfCloudEntry parentEntry, string oldEntryId, WpfCloudEntry newEntry)
            : base(parentEntry, oldEntryId, newEntry)
        {
        }
    }
}
