namespace CloudStoragePicker
{
    /// <summary>
    /// The groups a pane's list sorts in, before the sort by name, size, type or time: providers'
    /// places first, then folders, then files.
    /// </summary>
    public enum SortGroup
    {
        Creator = 0,
        Folder = 1,
        Files = 2,
    }
}
