/*
 * Base for folders that have no disk path of their own and instead gather local or cloud folders,
 * which a subclass picks through GetFolders. List scans each gathered folder and keeps only the
 * ones that found entries. LoadChildEntries rebuilds file entries from an ItemList of saved
 * folders and files and splits them into normal and hash-ignored sets. It first fills Entries with
 * placeholders, then swaps in the real lists on the UI context. GetHashIgnoredFiles merges the
 * ignore hashes of the gathered folders, and ExcludeSubFolders drops nested folders when Recurse
 * is set.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalroVel.DAL;
using GalroVel.Logger;
using GalroVel.CommonUtils;
using GalroVel.Data.Model;
using GalroVel.Controls;
using GalroVel.Model.DummyModel;

namespace GalroVel.Model
{
    /// <summary>
    /// Virtual Folder 클래스 (Editable XML Based)
    /// </summary>
    public abstract class BGTVirtualFolder : BaseBGTFolder
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="recurse"></param>
        public BGTVirtualFolder(string name, bool recurse, bool isScanZip, BGTFolderType type) : 
            base(null, name, string.Empty, recurse, type, isScanZip)
        {
            // Spid is fixed at 0 for every virtual folder.
            this.Spid = 0;
        }
        #endregion
        #region Override Methods
        /// <summary>
        /// List
        /// </summary>
        /// <param name="rule"></param>
        public override void List(BGTListRule rule, BGToolConfigData configData, List<string> hashIgnoredFiles)
        {
            // Old children are dropped first, so each scan rebuilds Entries only from what
            // GetFolders returns.
            ClearChildren();
            var folders = GetFolders(configData);
            // The flat message box mode is switched on for the duration of the child scans and
            // switched off again after them.
            FlatMessageBox.EnableFlatMessageBox = true;
            foreach (var folder in folders)
            {
                folder.List(rule, configData, hashIgnoredFiles);
                // Folders whose scan found nothing are left out of this folder's entries.
                if (folder.Entries.Count == 0) continue;
                Entries.Add(folder);
            }
            FlatMessageBox.EnableFlatMessageBox = false;
        }

        /// <summary>
        /// Load Entries
        /// </summary> 
        public override Task<int> LoadChildEntries(ItemList itemList, int startIndex, BGToolConfigData configData)
        {
            // 일단 정리하면서 아이템 수만큼 더미넣고 
            CreateDummyEntries(Utils.GetFilesCountFromItemList(itemList));
            // 목록
            var baseEntries = new BGTEntries();
            // Both lists are built off the UI thread and are published only in the continuation.
            var ignoreEntries = new BGTEntries();
            return Task<int>.Factory.StartNew(() =>
            {
                // A null itemList or folder list leaves both lists empty, so the continuation ends
                // with empty Entries.
                if (itemList != null && itemList.folders != null)
                {
                    // Ignore hashes are gathered once for the whole load.
                    var hashIgnoredFiles = GetHashIgnoredFiles(configData);
                    // tempLocalFolder is the root that each BGTLocalFile uses to build its
                    // relative path. It starts with an empty path and is replaced whenever a
                    // record with spid 0 is met, so files take the most recent spid 0 record
                    // before them as their root.
                    var tempLocalFolder = new BGTLocalFolder(this, string.Empty, string.Empty, Recurse, BGTFolderType.Normal, IsScanZip); // BaseDir
                    foreach (var folder in itemList.folders)
                    {
                        // 폴더생성
                        if (folder.spid == 0)
                        {
                            // file에만 된 파일일경우 (basedir)
                            tempLocalFolder = new BGTLocalFolder(this, Path.GetFileName(folder.name), folder.name, Recurse, BGTFolderType.Normal, IsScanZip); // BaseDir
                        }
                        else if (Utils.IsLocal((Utils.PickerId)folder.spid))
                        {
                            // A local folder that is missing on disk adds nothing, and the loop
                            // moves on to the next record.
                            if (Directory.Exists(folder.name))
                            {
                                //로컬드라이브
                                var localFolder = new BGTLocalFolder(this, Path.GetFileName(folder.name), folder.name, Recurse, BGTFolderType.Normal, IsScanZip);
                                foreach (var file in folder.items)
                                {
                                    var filePath = Path.Combine(folder.name, file.name);
                                    if (!System.IO.File.Exists(filePath)) continue;
                                    var localFile = new BGTLocalFile(localFolder, tempLocalFolder, new FileInfo(filePath));
                                    // A local file is ignored when HashUtils.ComputeSha256Hash of
                                    // its combined path is in the ignore list.
                                    if (hashIgnoredFiles.Contains(HashUtils.ComputeSha256Hash(filePath)))
                                    {
                                        localFile.Ignored = true;
                                        ignoreEntries.Add(localFile);
                                    }
                                    else
                                    {
                                        localFile.Ignored = false;
                                        baseEntries.Add(localFile);
                                    }
                                }
                                continue;
                            }
                        }
                        else
                        {
                            // The cloud account is looked up by spid and aid, and its nickname
                            // labels both the folder and each file's virtual path.
                            var cloudDrive = Utils.GetWzBGTcustomcloud(folder.spid, folder.aid);
                            // 클라우드
                            var cloudFolder = new BGTCloudFolder(
                                   this,
                                   folder.aid,
                                   folder.iid,
                                   folder.pid,
                                   folder.spid,
                                   Recurse,
                                   GetName(folder.name),
                                   folder.name,
                                   cloudDrive.GetNickName(),
                                   cloudDrive.GetNickName(),
                                   BGTFolderType.Normal,
                                   IsScanZip);
                            foreach (var file in folder.items)
                            {
                                var filePath = Path.Combine(folder.name, file.name);
                                // Example: nickname Work and filePath docs\a.txt give the virtual
                                // path [Work] docs\a.txt.
                                var virtualPath = "[" + cloudDrive.GetNickName() + "] " + filePath;
                                var cloudFile = new BGTCloudFile(
                                    cloudFolder,
                                    file.name,
                                    cloudDrive.GetNickName(),
                                    folder.aid,
                                    file.iid,
                                    file.pid,
                                    file.length,
                                    file.created,
                                    folder.spid,
                                    filePath,
                                    virtualPath, 
                                    file.modified);
                                // Cloud files are keyed by the hash of aid, the file's iid and
                                // pid, and its name, joined into one string.
                                if (hashIgnoredFiles.Contains(HashUtils.ComputeSha256Hash(folder.aid + file.iid + file.pid + file.name)))
                                {
                                    cloudFile.Ignored = true;
                                    ignoreEntries.Add(cloudFile);
                                }
                                else
                                {
                                    cloudFile.Ignored = false;
                                    baseEntries.Add(cloudFile);
                                }
                            }
                        }
                    }
                }
                // The value returned is Entries.Count at this point, which still holds the
                // placeholders made before the task started; the continuation passes it on.
                return Entries.Count;
            }).ContinueWith<int>((task) =>
            {
                // The continuation runs on the UI synchronization context. It clears the
                // placeholders, sorts both lists by tool type, copies the normal list into
                // LastAccessedEntries and then assigns the new Entries and IgnoredFileEntries.
                ClearChildren();
                baseEntries.Sort(configData.ToolType);
                ignoreEntries.Sort(configData.ToolType);
                LastAccessedEntries.CopyFrom(baseEntries);
                Entries = baseEntries;
                IgnoredFileEntries = ignoreEntries;
                // If building the lists failed, reading task.Result rethrows that exception
                // wrapped in an AggregateException.
                return task.Result;
            }, System.Threading.CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Get Hash-ignored files
        /// </summary>
        public override List<string> GetHashIgnoredFiles(BGToolConfigData configData)
        {
            // Only the first folder with each Spid is asked for ignore hashes. Example: folders
            // with Spids 5, 5 and 7 lead to two calls, one for the first Spid 5 folder and one for
            // the Spid 7 folder.
            HashSet<int> scannedSpids = new HashSet<int>();
            List<string> hashIgnoredFiles = new List<string>();
            List<BaseBGTFolder> folders = GetFolders(configData);
            foreach (var folder in folders)
            {
                if (!scannedSpids.Contains(folder.Spid))
                {
                    scannedSpids.Add(folder.Spid);
                    List<string> temp = folder.GetHashIgnoredFiles(configData);
                    hashIgnoredFiles.AddRange(temp);
                }
            }
            return hashIgnoredFiles;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Get folders
        /// </summary> 
        protected abstract List<BaseBGTFolder> GetFolders(BGToolConfigData data);

        /// <summary>
        /// 자식 폴더를 제외하는 함수
        /// </summary>
        /// <param name="folderList"></param>
        protected void ExcludeSubFolders(List<BaseBGTFolder> folderList)
        {
            // Nothing is removed unless Recurse is set.
            if (Recurse)
            {
                for (int i = 0; i < folderList.Count; ++i)
                {
                    BaseBGTFolder bgtFolder = folderList[i];
                    for (int j = 0; j < folderList.Count; ++j)
                    {
                        if (j == i) continue;
                        // Two folders are compared only when they share a Spid, and, if both are
                        // cloud folders, the same AuthId. Folder i must also have more
                        // backslash-separated parts than folder j.
                        if (bgtFolder.Spid != folderList[j].Spid) continue;
                        else if (bgtFolder is BGTCloudFolder && folderList[j] is BGTCloudFolder && (bgtFolder as BGTCloudFolder).AuthId != (folderList[j] as BGTCloudFolder).AuthId) continue;
                        else if (bgtFolder.FullPath.Split(new char[] { '\\' }).Length <= folderList[j].FullPath.Split(new char[] { '\\' }).Length) continue;
                        else if (bgtFolder.FullPath.StartsWith(folderList[j].FullPath.TrimEnd('\\') + "\\", System.StringComparison.OrdinalIgnoreCase))
                        {
                            // After RemoveAt, i steps back so the element that moved into slot i
                            // is checked next. The inner loop stops because folder i is gone.
                            folderList.RemoveAt(i);
                            --i;
                            break;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
