namespace CloudStorageService
{
    /// <summary>
    /// The group an entry sorts in, before its name is compared: drives first, then folders, then
    /// files. The panes name the files' group Files or Creator.
    /// </summary>
    public enum SortGroup
    {
        Drive = 0,
        Folder = 1,
        Files = 2,
        Creator = Files,
    }
}
