using System.IO;
using Microsoft.Win32;

namespace CloudStorageService.CloudMe
{
    /// <summary>
    /// The CloudMe desktop sync client's copy of the account on this computer.
    /// </summary>
    static class CloudMeLocalCache
    {
        const string SyncClientKey = @"Software\CloudMe";
        const string SyncFolderValue = "SyncFolder";

        /// <summary>
        /// True when the sync client is set up here: its key names a sync folder that exists.
        /// </summary>
        public static bool DetectLocalCacheEnable()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(SyncClientKey))
            {
                var folder = key == null ? null : key.GetValue(SyncFolderValue) as string;
                return !string.IsNullOrEmpty(folder) && Directory.Exists(folder);
            }
        }
    }
}
