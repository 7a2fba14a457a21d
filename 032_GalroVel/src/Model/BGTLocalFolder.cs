/*
 * Models a local or network directory as a tree of entries for the tool, in two ways. List walks
 * the directory on disk, applies the configured name and date filters plus attribute and
 * deletion-schedule checks, and nests non-empty subfolders. LoadChildEntries instead reads a flat
 * path list, taking the consecutive run of paths under this folder on a worker thread, then
 * swapping in the sorted result on the caller's synchronization context. Both consult
 * GetHashIgnoredFiles, whose stored hashes, selected by Spid, mark matching files as ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GalroVel.Common.Enum;
using GalroVel.CommonUtils;
using GalroVel.DAL;
using GalroVel.Model.DalModel;

namespace GalroVel.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class BGTLocalFolder : BaseBGTFolder
    {
        public BGTLocalFolder(BaseBGTFolder parent, string name, string path, bool recurse, BGTFolderType folderType, bool isScanZip)
            : base(parent, name, path, recurse, folderType, isScanZip)
        {
            // UNC paths (leading double backslash) get a different Spid from drive paths, and that
            // value selects which ignored-file records GetHashIgnoredFiles loads.
            Spid = (path.StartsWith(@"\\") ? 32 : 30);
        }

        public static BGTLocalFolder CreateInstance(string name, bool recurse, bool isScanZip)
        {
            DirectoryInfo dir = new DirectoryInfo(name);
            if (dir != null)
            {
                // Builds a root folder from the given path, keeping only the last path segment as
                // its display name.
                return new BGTLocalFolder(null, dir.Name, dir.FullName, recurse, BGTFolderType.NormalRoot, isScanZip);
            }

            return null;
        }

        /// <summary>
        /// Rebuilds this folder's children from disk. A failure on one item skips just that item,
        /// while a failure reading the directory itself leaves the folder empty.
        /// </summary>
        public override void List(BGTListRule rule, BGToolConfigData config, List<string> hashIgnoredFiles)
        {
            ClearChildren();

            if (!string.IsNullOrEmpty(FullPath))
            {
                BGTFileNameFilter nameFilter = null;
                BGTDateFilter dateFilter = null;

                // If the options hold several filters of one kind, the last one found wins.
                var bgtOptions = Utils.GetBGTOptions(config);
                foreach (var option in bgtOptions)
                {
                    if (option is BGTFileNameFilter)
                    {
                        nameFilter = option as BGTFileNameFilter;
                    }
                    else if (option is BGTDateFilter)
                    {
                        dateFilter = option as BGTDateFilter;
                    }
                }

                try
                {
                    var info = new DirectoryInfo(FullPath);
                    foreach (var file in info.GetFileSystemInfos())
                    {
                        try
                        {
                            if (file is FileInfo)
                            {
                                var fileInfo = file as FileInfo;
                                // ListAll bypasses every filter, including the deletion-schedule
                                // and attribute checks.
                                if (rule == BGTListRule.ListAll || CheckFilters(fileInfo, nameFilter, dateFilter, config))
                                {
                                    // Each file gets its own folder object for the current
                                    // directory as its parent.
                                    var folder = new BGTLocalFolder(this, info.Name, info.FullName, Recurse, BGTFolderType.Normal, IsScanZip);
                                    Entries.Add(new BGTLocalFile(folder, this, fileInfo));

                                    // 해쉬 기준으로 체크 box가 체크되있는 파일은 제외처리함
                                    if (hashIgnoredFiles != null && hashIgnoredFiles.Count > 0 && hashIgnoredFiles.Contains(HashUtils.ComputeSha256Hash(file.FullName)))
                                    {
                                        Entries[Entries.Count - 1].Ignored = true;
                                    }
                                }
                            }
                            else if (file is DirectoryInfo) // Recurse
                            {
                                // Subfolders are entered only when recursion is on and they are
                                // not system, hidden or reparse points, so junctions and links are
                                // not followed.
                                if (Recurse && CheckAttributes(file.Attributes))
                                {
                                    var folder = new BGTLocalFolder(this, file.Name, file.FullName, Recurse, BGTFolderType.Normal, IsScanZip);

                                    folder.List(rule, config, hashIgnoredFiles);
                                    // Empty subfolders, including unreadable ones whose listing
                                    // was cleared, are left out of the tree.
                                    if (folder.Entries.Count > 0)
                                    {
                                        Entries.Add(folder);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch
                {
                    // Drops any partly built children so a failed listing never leaves a
                    // half-filled folder.
                    ClearChildren();
                }
            }
        }

        /// <summary>
        /// Returns false when any of the System, Hidden or ReparsePoint flags is set.
        /// </summary>
        bool CheckAttributes(FileAttributes attributes)
        {
            if ((attributes & FileAttributes.System) == FileAttributes.System ||
                (attributes & FileAttributes.Hidden) == FileAttributes.Hidden ||
                (attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks run in order: deletion-scheduled files are rejected first, then name, then date,
        /// then attributes.
        /// </summary>
        bool CheckFilters(FileInfo info, BGTFileNameFilter nameFilter, BGTDateFilter dateFilter, BGToolConfigData config)
        {
            // 삭제 예약된 파일
            if (NativeMethods.IsDeletionScheduleEntryByPath(Utils.S4delManagerForAnalysis, info.FullName))
            {
                return false;
            }

            if (nameFilter != null && !CheckFileNameFilter(info, nameFilter))
            {
                return false;
            }

            if (dateFilter != null && !CheckDateFilter(info, dateFilter))
            {
                return false;
            }

            return CheckAttributes(info.Attributes);
        }

        /// <summary>
        /// Keeps files last accessed between MaxDays and MinDays ago. With MinDays 30 and MaxDays
        /// 90, a file read 45 days ago passes, while one read 10 days ago fails.
        /// </summary>
        bool CheckDateFilter(FileInfo info, BGTDateFilter filter)
        {
            DateTime minAccessTime = DateTime.Now.AddDays(-filter.MinDays);
            DateTime maxAccessTime = DateTime.Now.AddDays(-filter.MaxDays);

            return (info.LastAccessTime >= maxAccessTime && info.LastAccessTime <= minAccessTime);
        }

        bool CheckFileNameFilter(FileInfo info, BGTFileNameFilter filter)
        {
            // An empty include list accepts every name, otherwise at least one include pattern
            // must match.
            bool accepted = (filter.Include.Count == 0);
            if (!accepted)
            {
                foreach (var include in filter.Include)
                {
                    if (include.IsMatch(info.Name))
                    {
                        accepted = true;
                        break;
                    }
                }
            }

            if (accepted)
            {
                // A matching exclude pattern overrides an include match, so with include "*.log"
                // and exclude "debug*", the name "debug.log" is rejected.
                foreach (var exclude in filter.Exclude)
                {
                    if (exclude.IsMatch(info.Name))
                    {
                        accepted = false;
                        break;
                    }
                }
            }

            return accepted;
        }

        /// <summary>
        /// Returns the index in the path list where the next folder should resume. The continuation
        /// uses TaskScheduler.FromCurrentSynchronizationContext, so it must be called from a thread
        /// that has a synchronization context.
        /// </summary>
        public override Task<int> LoadChildEntries(ItemList itemList, int startIndex, BGToolConfigData configData)
        {
            var strFileList = Utils.LocalItemListToArray(itemList);
            CreateDummyEntries(strFileList.Length);

            // Filled on the worker thread and handed over to the folder only in the continuation.
            BGTEntries entries = new BGTEntries();
            BGTEntries ignoreEntries = new BGTEntries();

            return Task<int>.Factory.StartNew(() =>
            {
                if (strFileList != null && strFileList.Length > 0)
                {
                    List<string> ignoreHashList = GetHashIgnoredFiles(configData);
                    int lastIndex = startIndex;

                    for (int i = startIndex; i < strFileList.Length; ++i)
                    {
                        try
                        {
                            // 마지막으로 탐색 했던 엔트리 이후의 항목들만 탐색
                            var strPath = strFileList[i];
                            // Accepts a path only when it equals FullPath or continues past it
                            // with a separator. With FullPath "C:\A", "C:\A\x.txt" is accepted but
                            // "C:\AB\x.txt" is not.
                            if (strPath.StartsWith(FullPath) && (strPath.Length == FullPath.Length || FullPath.EndsWith(@"\") || FullPath.EndsWith("/") || strPath[FullPath.Length] == Path.DirectorySeparatorChar || strPath[FullPath.Length] == Path.AltDirectorySeparatorChar)) // 폴더에 해당하는 파일만 체크
                            {
                                // Paths under the folder that are not files are still counted as
                                // read.
                                if (File.Exists(strPath))           // 파일인지 확인
                                {
                                    var dirPath = Path.GetDirectoryName(strPath);
                                    var parent = new BGTLocalFolder(this, Path.GetFileName(dirPath), dirPath, Recurse, BGTFolderType.Normal, IsScanZip);
                                    BGTLocalFile entry = new BGTLocalFile(parent, this, new FileInfo(strPath));

                                    if (ignoreHashList.Contains(HashUtils.ComputeSha256Hash(strPath)))
                                    {
                                        entry.Ignored = true;
                                        ignoreEntries.Add(entry);
                                    }
                                    else
                                    {
                                        entry.Ignored = false;
                                        entries.Add(entry);
                                    }
                                }
                                // Advances only for paths under this folder, so the returned index
                                // points at the first path belonging elsewhere.
                                lastIndex++;
                            }
                            else
                            {
                                // Stops at the first path outside this folder, so the folder's
                                // paths must lie consecutively from startIndex.
                                break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // Ignored, skipped and listed paths alike are read, so the next folder starts
                    // after them.
                    return lastIndex;
                }
                else
                {
                    return startIndex;
                }
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default).ContinueWith((task) =>
            {
                // Runs on the caller's context, replacing the earlier children with the sorted
                // results in one step.
                ClearChildren();

                entries.Sort(configData.ToolType);
                ignoreEntries.Sort(configData.ToolType);

                LastAccessedEntries.CopyFrom(entries);
                Entries = entries;
                IgnoredFileEntries = ignoreEntries;

                return task.Result;
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Returns the stored hashes of ignored files for this folder's Spid, and deletes the
        /// records of files that no longer exist from the store as a side effect.
        /// </summary>
        public override List<string> GetHashIgnoredFiles(BGToolConfigData configData)
        {
            List<string> hashIgnoredFiles = new List<string>();

            var localIgnoredFile = new LocalIgnoredFileDAL();
            // Both date bounds are null, so records of every last-access date are loaded.
            List<IIgnoredFile> ignoredItems = localIgnoredFile.GetByLastAccessedDate(null, null, spid: Spid);

            List<IIgnoredFile> removedItems = new List<IIgnoredFile>();
            foreach (var item in ignoredItems)
            {
                if(File.Exists(item.FullPath) == false)
                {
                    removedItems.Add(item);
                    continue;
                }

                hashIgnoredFiles.Add(item.Hash);
            }

            if (removedItems.Count > 0)
            {
                // Stale records are removed in one batch rather than one at a time.
                localIgnoredFile.BatchDelete(removedItems);
            }

            return hashIgnoredFiles;
        }
    }
}
