using System.Threading.Tasks;

namespace CloudStorageService.GoogleDrive
{
    internal static class GoogleDriveEntryExtension
    {
        /// <summary>
        /// Loads the entry, then each of its ancestors up to the top, so the whole path is known.
        /// </summary>
        public static Task LoadWithAllParent(this ICloudEntry entry)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                entry.Load().ContinueWithTCS(tcs, () =>
                {
                    var parent = entry.Parent;
                    if (parent == null)
                        tcs.TrySetResult();
                    else
                        parent.LoadWithAllParent().CompleteWithTCS(tcs);
                });
            });
        }
    }
}
