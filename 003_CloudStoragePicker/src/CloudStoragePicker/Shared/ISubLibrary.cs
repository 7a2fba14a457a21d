namespace CloudStorageService
{
    /// <summary>
    /// A folder of a library (Documents, Pictures...) that stands for several folders: it opens
    /// on its default folder.
    /// </summary>
    public interface ISubLibrary
    {
        ICloudFolder DefaultFolder { get; }
    }
}
