/*
 * Finds a locally synced copy of a Google Drive entry by reading the desktop sync client's SQLite
 * databases. The registry gives the client's data folder. The sync config database gives the
 * signed-in email and the local sync root, and the snapshot database maps Drive ids to local file
 * names. GetCacheFilePath requires the client's email to equal the cloud account's email, loads
 * the entry's parents, and builds a path from the chain of ids; a null result means there is no
 * usable local copy. DetectLocalCacheEnable runs only the checks that need no network.
 */
using CloudStorageService.Local.Exceptions;
using CloudStorageService.OAuth2;
using Microsoft.Win32;
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using System.Text;

namespace CloudStorageService.GoogleDrive
{
    static class GoogleDriveLocalCache
    {
        public static bool DetectLocalCacheEnable()
        {
            string syncConfigDB = null;
            string snapshotDB = null;
            string clientUserEmail;
            string localSyncRootPath;

            // The && short-circuits, so the config database is opened only after both files are
            // found.
            return GetDBFiles(out syncConfigDB, out snapshotDB) && GetClientInfo(syncConfigDB, out clientUserEmail, out localSyncRootPath);
        }

        public static Task<string> GetCacheFilePath(OAuth2Service oauth, GoogleDriveEntry cloudEntry)
        {
            return Task<string>.Factory.StartNewTCS(tcs =>
            {
                string syncConfigDB;
                string snapshotDB;
                string clientUserEmail;
                string localSyncRootPath;
                // Missing client data completes the task with null rather than with an error.
                if (!GetDBFiles(out syncConfigDB, out snapshotDB) || !GetClientInfo(syncConfigDB, out clientUserEmail, out localSyncRootPath))
                {
                    tcs.SetResult(null);
                    return;
                }

                GoogleDriveAPI.GetUserEmail(null, oauth).ContinueWithTCS(tcs, cloudUserEmail =>
                {
                    // An unknown or different account completes with null, so a copy synced for
                    // another account is not returned.
                    if (cloudUserEmail == null || clientUserEmail != cloudUserEmail)
                    {
                        tcs.SetResult(null);
                        return;
                    }

                    cloudEntry.LoadWithAllParent().ContinueWithTCS(tcs, () =>
                    {
                        List<string> fileIds = new List<string>();
                        // Walks up from the entry and stops before the top entry, whose Parent is
                        // null, so that entry isn't included. After Reverse, root/A/B/f gives [A,
                        // B, f].
                        for (ICloudEntry entry = cloudEntry; entry != null && entry.Parent != null; entry = entry.Parent)
                        {
                            fileIds.Add(entry.Id);
                        }
                        fileIds.Reverse();
                        string path = FetchLocalPath(fileIds, cloudEntry, snapshotDB, localSyncRootPath);
                        tcs.SetResult(path);
                        return;
                    });
                });
            });
        }

        private static bool GetDBFiles(out string syncConfigDB, out string snapshotDB)
        {
            snapshotDB = null;
            syncConfigDB = null;
            string Path = null;
            // Reads the Path value under HKCU\Software\Google\Drive.
            RegistryKey sk = Registry.CurrentUser.OpenSubKey("Software\\Google\\Drive");
            if (sk != null)
            {
                Path = (string)sk.GetValue("Path");
                sk.Close();
            }
            else
            {
                return false;
            }

            if (string.IsNullOrEmpty(Path))
            {
                return false;
            }
            string user_default = System.IO.Path.Combine(Path, "user_default");
            syncConfigDB = System.IO.Path.Combine(user_default, "sync_config.db");
            snapshotDB = System.IO.Path.Combine(user_default, "snapshot.db");

            if (!System.IO.File.Exists(syncConfigDB) || !System.IO.File.Exists(snapshotDB))
            {
                return false;
            }
            return true;
        }

        private static bool GetClientInfo(string syncConfigDB, out string clientUserEmail, out string localSyncRootPath)
        {
            localSyncRootPath = null;
            clientUserEmail = null;
            using (SQLiteConnection conn = new SQLiteConnection(String.Format("Data Source={0};Version=3;", syncConfigDB)))
            {
                conn.Open();
                // Only the two needed keys are queried.
                SQLiteCommand cmd = new SQLiteCommand("select entry_key, data_value from data where entry_key = 'local_sync_root_path' or entry_key = 'user_email';", conn);
                SQLiteDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    string key = (string)reader["entry_key"] ?? String.Empty;
                    key = key.Trim();
                    string value = (string)reader["data_value"] ?? String.Empty;
                    value = value.Trim();
                    // The root path is accepted only with the \\?\ prefix, which is stripped:
                    // "\\?\C:\Sync" becomes "C:\Sync".
                    if (key == "local_sync_root_path" && value.StartsWith("\\\\?\\"))
                    {
                        localSyncRootPath = value.Substring(4);
                    }
                    else if (key == "user_email")
                    {
                        clientUserEmail = value;
                    }

                    // Stops reading once both values are found.
                    if (localSyncRootPath != null && clientUserEmail != null)
                    {
                        break;
                    }
                }
            }

            // Both values must be non-empty for the client to count as configured.
            if (String.IsNullOrEmpty(localSyncRootPath) || String.IsNullOrEmpty(clientUserEmail))
            {
                return false;
            }
            return true;
        }

        private static string FetchLocalPath(List<string> fileIds, GoogleDriveEntry googleEntry, string snapshotDB, string localSyncRootPath)
        {
            bool isFile = googleEntry is GoogleDriveFile;
            // An empty id list, which comes from an entry with no parent, returns null.
            if (fileIds.Count == 0)
            {
                return null;
            }
            using (SQLiteConnection conn = new SQLiteConnection(String.Format("Data Source={0};Version=3;", snapshotDB)))
            {
                conn.Open();
                // Builds one parameter placeholder per id and trims the trailing ", ". Three ids
                // give "@fileId0, @fileId1, @fileId2);".
                StringBuilder sb = new StringBuilder("select m.doc_id, le.filename from local_entry le inner join mapping m on le.inode = m.inode where m.doc_id in (");
                for(int i=0; i< fileIds.Count(); i++)
                {
                    sb.AppendFormat("@fileId{0}, ", i);
                }
                sb.Remove(sb.Length - 2, 2).Append(");");

                using (SQLiteCommand cmd = new SQLiteCommand(sb.ToString(), conn))
                {
                    for (int i=0; i<fileIds.Count(); i++)
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@fileId" + i.ToString(), fileIds[i]));
                    }

                    Dictionary<String, String> realNames = new Dictionary<string, string>();
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string docId = ((string)reader["doc_id"]).Trim();
                            string filename = ((string)reader["filename"]).Trim();
                            // Dictionary.Add throws if the query returns the same doc_id twice.
                            realNames.Add(docId, filename);
                        }

                        // Every id must map to a name, or no path is built and null is returned.
                        // For example, [A, B, f] named "Docs", "Work" and "a.txt" gives
                        // root\Docs\Work\a.txt.
                        if (realNames.Count == fileIds.Count())
                        {
                            StringBuilder sbLocalFileIdPath = new StringBuilder();
                            for (int i=0; i< fileIds.Count(); i++)
                            {
                                sbLocalFileIdPath.Append(realNames[fileIds[i]]).Append('\\');
                            }
                            var localFilePath = System.IO.Path.Combine(localSyncRootPath, sbLocalFileIdPath.Remove(sbLocalFileIdPath.Length - 1, 1).ToString());
                            if (isFile)
                            {
                                if (System.IO.File.Exists(localFilePath))
                                {
                                    var fileInfo = new System.IO.FileInfo(localFilePath);
                                    var timeDiff = Math.Abs((fileInfo.LastWriteTime - googleEntry.ModifiedDate).TotalSeconds);
                                    // A file counts as cached only if its size matches and its
                                    // last write time is within one second of the Drive modified
                                    // date.
                                    if (fileInfo.Length == (googleEntry as GoogleDriveFile).FileSize && timeDiff < 1)
                                    {
                                        return localFilePath;
                                    }
                                }
                            }
                            else
                            {
                                // A folder only needs to exist on disk.
                                if (Directory.Exists(localFilePath))
                                {
                                    return localFilePath;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
