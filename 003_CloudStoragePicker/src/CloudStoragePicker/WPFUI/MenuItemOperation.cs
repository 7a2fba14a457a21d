namespace CloudStoragePicker.WPFUI
{
    /// <summary>
    /// What the pane asks the host to do with a list of entries (IWpfCallback.OnFilePaneAddButton,
    /// OnFilePaneOpenByQuickAccess, OnFilePaneRecentFilesAction). The host gets the value in the
    /// high word of the command's wParam.
    /// </summary>
    public enum MenuItemOperation
    {
        AddButton = 0,
        ADD_MRU = 1,
        REMOVE_MRU = 2,
        RENAME = 3,
        AddToZipFile = 4,
        ManageZipFiles = 5,
        OpenZipFile = 6,
    }
}
