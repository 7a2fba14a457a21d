using CloudStoragePickerPaneUI.WPFUI;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// The WPFUI file pane's changes (deletes, renames, dates taken read) told to every part that
    /// shows the same entries; the WPFUI code names it in this namespace. Handlers run on the
    /// raiser's thread.
    /// </summary>
    class FilePaneNotifier
    {
        private static readonly FilePaneNotifier _instance = new FilePaneNotifier();

        public static FilePaneNotifier Instance { get { return _instance; } }

        public delegate void DeletedEventHandler(WpfDeletedEventArgs wpfDeletedEventArgs);
        public delegate void RenamedEventHander(WpfRenamedEventArgs wpfRenamedEventArgs);
        public delegate void LoadDataTakenEventHandler();

        public event DeletedEventHandler OnDeletedHandler;
        public event RenamedEventHander OnRenamedHandler;
        public event LoadDataTakenEventHandler OnLoadDataTakenEventHandler;

        public void Deleted(WpfDeletedEventArgs e) => OnDeletedHandler?.Invoke(e);
        public void Renamed(WpfRenamedEventArgs e) => OnRenamedHandler?.Invoke(e);
        public void LoadDataTakenComplete() => OnLoadDataTakenEventHandler?.Invoke();
    }
}
