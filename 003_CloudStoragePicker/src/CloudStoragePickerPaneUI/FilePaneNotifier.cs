using CloudStoragePickerPaneUI.WPFUI;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// The WPFUI file pane's change notices (FilePaneNotifierBase over its event arguments); the
    /// WPFUI code names it in this namespace.
    /// </summary>
    class FilePaneNotifier : FilePaneNotifierBase<WpfDeletedEventArgs, WpfRenamedEventArgs>
    {
        public static FilePaneNotifier Instance { get; } = new FilePaneNotifier();
    }
}
