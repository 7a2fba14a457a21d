namespace CloudStorageService
{
    /// <summary>
    /// The service of a local picker (this computer's folders, which the host's local pickers
    /// serve): finds its entry for a shell item, such as a shortcut's target; null when the item
    /// is none of its own.
    /// </summary>
    public interface ILocalService
    {
        ICloudEntry TryGetEntryByShellItem(ShellAPI.IShellItem shellItem);
    }
}
