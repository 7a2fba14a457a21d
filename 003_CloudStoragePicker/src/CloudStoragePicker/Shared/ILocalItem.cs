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
        /// The entry's path in the file system.
        /// </summary>
        string PhysicalPath { get; }
    }
}
