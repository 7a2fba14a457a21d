namespace CloudStoragePicker.WPFUI
{
    /// <summary>
    /// What the quick-access opener (WPFPinManager) needs of a pane: the icons of its entries and
    /// the host's calls that open a pinned item. A pane version's root context gives it, over its
    /// own host callback.
    /// </summary>
    public interface IQuickAccessContext
    {
        IconImages IconImages { get; }

        IQuickAccessCallback Callback { get; }
    }

    /// <summary>
    /// The host's calls that open a pinned item: an archive (true when the host took it), a path
    /// inside the open archive, a file or folder in the file pane, an item added to the archive.
    /// </summary>
    public interface IQuickAccessCallback
    {
        bool OnFilePaneOpenByQuickAccess(MenuItemOperation operation, DownloadList list);

        void OnFilePaneOpenPathByQuickAccess(string filePath, bool isFile);

        void OnActionPaneOpenInFilePane(string path);

        void OnFilePaneAddButton(MenuItemOperation operation, DownloadList list);
    }
}
