namespace CloudStoragePicker.WPFUI
{
    /// <summary>
    /// What the pane asks the host to do with entries found inside zip files by a search
    /// (IWpfCallback.OperationIndideFileForSearch); the host gets the value in the high word of
    /// the command's wParam. No pane code names a member yet.
    /// </summary>
    public enum SearchInsideZipFileOperation
    {
    }
}
