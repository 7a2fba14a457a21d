namespace CloudStoragePicker.WPFUI
{
    /// <summary>
    /// What the pane asks the host to do with a list of entries (IWpfCallback.OnFilePaneAddButton,
    /// OnFilePaneOpenByQuickAccess) or with a recent archive (OnFilePaneRecentFilesAction). The
    /// host gets the value in the high word of the command's wParam. The pane versions spell the
    /// recent-archive operations differently; each spelling shares its operation's value.
    /// </summary>
    public enum MenuItemOperation
    {
        AddButton = 0,

        /// <summary>Open a recent archive (the MRU item name).</summary>
        ADD_MRU = 1,
        GotoMRUArchive = ADD_MRU,
        OpenRecent = ADD_MRU,
        MenuOpen = ADD_MRU,

        /// <summary>Drop a recent archive from the list (the MRU item name).</summary>
        REMOVE_MRU = 2,
        RemoveRecentFilesInfo = REMOVE_MRU,
        DeleteRecent = REMOVE_MRU,
        MenuDelete = REMOVE_MRU,

        /// <summary>A recent archive was renamed ("mruName|newName|oldId|newId").</summary>
        RENAME = 3,
        RecentItemRename = RENAME,
        ModifiedRecent = RENAME,
        MenuRename = RENAME,

        /// <summary>A recent cloud archive's size changed ("mruName|size|").</summary>
        UpdateRemoteArchiveSize = 4,
        UpdataRecentSize = UpdateRemoteArchiveSize,
        MenuDownload = UpdateRemoteArchiveSize,

        AddToZipFile = 5,
        ManageZipFiles = 6,
        OpenZipFile = 7,
    }
}
