namespace CloudStoragePicker
{
    /// <summary>
    /// How a file pane hands its selection to the host as a download list: the selected entries
    /// as they are, or with each selected folder replaced by all the files under it.
    /// </summary>
    public enum ExpandMode
    {
        None = 0,
        Recursive = 1,
    }
}
