using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace CloudStorageService.Box
{
    /// <summary>
    /// Where the Box desktop sync client (Box Drive) keeps an entry on this computer: the entry's
    /// folder path from the Box root, below the "Box" folder of the user's profile.
    /// </summary>
    static class BoxLocalCache
    {
        static string SyncRoot
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Box"); }
        }

        /// <summary>
        /// The local path of the entry, or null where the sync client keeps no copy of it.
        /// </summary>
        public static Task<string> GetCacheEntryPath(BoxService service, BoxEntry entry)
        {
            if (!Directory.Exists(SyncRoot))
                return Task<string>.Factory.CompletedTask(null);
            return Task<string>.Factory.StartNewTCS(tcs =>
            {
                var names = new List<string>();
                AddNames(entry, names, tcs, () =>
                {
                    names.Reverse();
                    var path = Path.Combine(SyncRoot, Path.Combine(names.ToArray()));
                    tcs.TrySetResult(File.Exists(path) || Directory.Exists(path) ? path : null);
                });
            });
        }

        /// <summary>
        /// Collects the names from the entry up to (not including) the root, loading entries
        /// whose name or parent is not known yet.
        /// </summary>
        static void AddNames(ICloudEntry entry, List<string> names, TaskCompletionSource<string> tcs, Action done)
        {
            if (entry == null || entry.Id == BoxFolder.API_FOLDER_ID)
            {
                done();
                return;
            }
            if (!entry.Loaded)
            {
                entry.Load().ContinueWithTCS(tcs, () => AddNames(entry, names, tcs, done));
                return;
            }
            names.Add(entry.Name);
            AddNames(entry.Parent, names, tcs, done);
        }
    }
}
