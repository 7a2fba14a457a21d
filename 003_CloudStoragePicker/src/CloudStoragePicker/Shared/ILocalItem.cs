namespace CloudStorageService
{
    /// <summary>
    /// An entry of the local file system (a local picker's entry): its file attributes. Partial,
    /// so each part can declare what it reads.
    /// </summary>
    public partial interface ILocalItem
    {
        bool IsHidden { get; }
        bool IsSystem { get; }

        /// <summary>
        /// The item's path in the file system (for a library or a shortcut, the place it stands
        /// for).
        /// </summary>
        string PhysicalPath { get; }

        /// <summary>
        /// The shell's info tip of the item.
        /// </summary>
        string InfoTip { get; }

        /// <summary>
        /// Whether the shell lets the item be renamed, or deleted.
        /// </summary>
        bool IsShellItemCanRename { get; }
        bool IsShellItemCanBeDelete { get; }
    }
}
