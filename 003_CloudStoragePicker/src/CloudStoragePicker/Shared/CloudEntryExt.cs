using CloudStorageService;

namespace CloudStoragePicker
{
    /// <summary>
    /// The 2.40 pane's name for CloudFileExtension's shell item of an entry.
    /// </summary>
    public static class CloudEntryExt
    {
        public static object GetShellItem(ICloudEntry entry, out bool bitmapOnly)
        {
            return entry.GetShellItem(out bitmapOnly);
        }
    }
}
