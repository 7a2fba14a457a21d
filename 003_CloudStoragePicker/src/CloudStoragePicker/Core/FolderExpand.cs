using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker
{
    /// <summary>
    /// A folder's content as download items: every file below the folder, each with the local
    /// folder it goes to (the given path, then the subfolders down to the file).
    /// </summary>
    public static class FolderExpand
    {
        public static Task<DownloadItem[]> ExpandContent(IPickerFolder folder, string path)
        {
            return Task.Run(() =>
            {
                var items = new List<DownloadItem>();
                Expand(folder, path, items);
                return items.ToArray();
            });
        }

        static void Expand(IPickerFolder folder, string path, List<DownloadItem> items)
        {
            foreach (var entry in folder.List(System.IntPtr.Zero, null, CancellationToken.None, true).Result)
            {
                var subFolder = entry as IPickerFolder;
                if (subFolder != null)
                    Expand(subFolder, Path.Combine(path, entry.Name), items);
                else
                    items.Add(new DownloadItem(folder.Picker, entry.Entry, path));
            }
        }
    }
}
