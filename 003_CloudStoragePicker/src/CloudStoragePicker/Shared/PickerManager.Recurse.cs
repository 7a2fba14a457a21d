using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker
{
    public partial class PickerManager
    {
        /// <summary>
        /// Replaces the folders of the download list (given in the queue) by the files under them,
        /// folder after folder: each file comes with its path below the folder that was chosen
        /// (the item's path, then the names of the folders on the way). With ExpandMode.None the
        /// list stays as it is. The task ends when every folder is listed, or with the first error.
        /// </summary>
        public static void RecurseListItems(ExpandMode expandMode, Queue<DownloadItem> folders, DownloadList downloadList, TaskCompletionSource<VoidTaskResult> tcs)
        {
            if (expandMode == ExpandMode.None || folders.Count == 0 || tcs.Task.IsCompleted)
            {
                tcs.TrySetResult();
                return;
            }
            DownloadItem item = folders.Dequeue();
            downloadList.Remove(item);
            ((ICloudFolder)item.entry).List().ContinueWithTCS(tcs, entries =>
            {
                string path = Path.Combine(item.path ?? string.Empty, item.entry.Name);
                foreach (ICloudEntry entry in entries)
                {
                    var child = new DownloadItem(item.Picker, entry, path, item.readablePath, item.folderContent);
                    if (entry is ICloudFolder)
                        folders.Enqueue(child);
                    else
                        downloadList.Add(child);
                }
                RecurseListItems(expandMode, folders, downloadList, tcs);
            });
        }
    }
}
