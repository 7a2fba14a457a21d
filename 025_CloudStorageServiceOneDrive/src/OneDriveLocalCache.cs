using System;
using System.IO;
using System.Threading.Tasks;
using CloudStorageService.OAuth2;
using Microsoft.Win32;

namespace CloudStorageService.OneDrive
{
    /// <summary>
    /// Finds the copy of a OneDrive item that the OneDrive desktop client keeps in its synced
    /// folder. The client names each signed-in account under its registry key with the account's
    /// e-mail and synced folder.
    /// </summary>
    static class OneDriveLocalCache
    {
        const string AccountsKey = @"Software\Microsoft\OneDrive\Accounts";
        const string RootPathPrefix = "root:";

        /// <summary>
        /// The local path of the entry, or null where the client keeps no copy of it for this
        /// account.
        /// </summary>
        public static Task<string> GetCacheFilePath(OAuth2Service oauth, OneDriveEntry cloudEntry)
        {
            return Task<string>.Factory.StartNewTCS(tcs =>
            {
                OneDriveAPI.User(oauth).ContinueWithTCS(tcs, user =>
                {
                    string syncRoot = GetSyncRoot(user.email);
                    if (syncRoot == null)
                    {
                        tcs.SetResult(null);
                        return;
                    }
                    OneDriveAPI.Get(cloudEntry.Id.Split(Utils.SPLITTERCHAR)[0], oauth).ContinueWithTCS(tcs, item =>
                    {
                        tcs.SetResult(GetLocalPath(syncRoot, item));
                    });
                });
            });
        }

        /// <summary>
        /// The synced folder of the client account signed in with email.
        /// </summary>
        static string GetSyncRoot(string email)
        {
            using (var accounts = Registry.CurrentUser.OpenSubKey(AccountsKey))
            {
                if (accounts == null || string.IsNullOrEmpty(email))
                    return null;
                foreach (var name in accounts.GetSubKeyNames())
                {
                    using (var account = accounts.OpenSubKey(name))
                    {
                        var userEmail = account?.GetValue("UserEmail") as string;
                        var userFolder = account?.GetValue("UserFolder") as string;
                        if (string.Equals(userEmail, email, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(userFolder))
                            return userFolder;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The item's path under the drive's root (parentReference.path is "/drive/root:/a/b"),
        /// below the synced folder; null when that file or folder is not there.
        /// </summary>
        static string GetLocalPath(string syncRoot, Item item)
        {
            string localPath;
            if (item.root != null)
                localPath = syncRoot;
            else
            {
                if (item.parentReference == null || item.parentReference.path == null)
                    return null;
                string parentPath = item.parentReference.path;
                int rootIndex = parentPath.IndexOf(RootPathPrefix, StringComparison.Ordinal);
                if (rootIndex < 0)
                    return null;
                string relative = Uri.UnescapeDataString(parentPath.Substring(rootIndex + RootPathPrefix.Length)).Trim('/');
                localPath = Path.Combine(syncRoot, relative.Replace('/', Path.DirectorySeparatorChar), item.name);
            }
            return System.IO.File.Exists(localPath) || Directory.Exists(localPath) ? localPath : null;
        }
    }
}
