namespace CloudStorageService
{
    public partial interface ILocalItem
    {
        /// <summary>
        /// The item's shell item (for its ID list on the clipboard).
        /// </summary>
        ShellAPI.IShellItem ShellItem { get; }
    }
}
