using CloudStorageService;

namespace CloudStoragePicker
{
    /// <summary>
    /// What the panes ask of a service entry beyond its own members.
    /// </summary>
    public static partial class CloudFileExtension
    {
        /// <summary>
        /// Loads the entry, then each of its ancestors up to the top, so its whole path is known.
        /// </summary>
        public static System.Threading.Tasks.Task LoadWithAllParent(this ICloudEntry entry)
        {
            return CloudStorageService.GoogleDrive.GoogleDriveEntryExtension.LoadWithAllParent(entry);
        }

        /// <summary>
        /// Whether the entry allows the action (every bit of capability).
        /// </summary>
        public static bool GetCapability(this ICloudEntry entry, EntryCapability capability)
        {
            return entry != null && (entry.Capability & capability) == capability;
        }

        /// <summary>
        /// The shell item (IShellItemImageFactory) the drag image of the entry is drawn from; a
        /// service entry has none on this computer, so null. bitmapOnly tells whether only the
        /// item's icon (not a thumbnail) is to be drawn.
        /// </summary>
        public static object GetShellItem(this ICloudEntry entry, out bool bitmapOnly)
        {
            bitmapOnly = true;
            return null;
        }
    }
}
