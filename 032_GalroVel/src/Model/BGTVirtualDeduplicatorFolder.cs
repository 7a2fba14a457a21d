/*
 * Finds files with identical content across a set of configured local and cloud folders, writes
 * the duplicates into an item list, and later rebuilds browsable entries from such a list. List
 * fills Entries from every source folder. GetFileListEx then indexes all non-empty files, sorts
 * them by size, groups equal sizes, and compares each group block by block. Local files are opened
 * directly; cloud files are downloaded one block range at a time into temporary directories.
 * Groups are split by the match labels the comparison assigns, sorted by size, numbered and
 * written out as DuplicateFileItem entries, while LoadChildEntries marks files whose hashes are in
 * the ignore list. The sorted _files list, _groups with its _groupIndex counter, and the path and
 * index dictionaries are shared state filled in that order, so each later step relies on the
 * earlier ones having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using FileOperationAPIWrapper.Model;
using static GalroVel.CommonUtils.NativeMethods;
using GalroVel.CommonUtils;
using System.Windows;
using GalroVel.DAL;
using GalroVel.BGTException;
using static GalroVel.CommonUtils.NativeMethodsAgent;
using System.Windows.Interop;
using System.Windows.Forms;
using GalroVel.Controls;


namespace GalroVel.Model
{
    /// <summary>
    /// scan target virtual folder to find duplicate files copies.
    /// </summary>
    public class BGTVirtualDeduplicatorFolder : BGTVirtualFolder
    {
        /// <summary>
        /// Counts the groups added to _groups by GroupFiles and by the splitting in
        /// CompareFilesInOneGroup. It is never decreased when a group is removed, and
        /// CompareFilesInOneGroup uses its value as the base index for new sub-groups.
        /// </summary>
        private Int32 _groupIndex = 0;

        /// <summary>
        /// Block length in bytes, used both for reading local files and for each ranged cloud
        /// download; block n covers bytes n*BLOCKSIZE up to (n+1)*BLOCKSIZE.
        /// </summary>
        public static int BLOCKSIZE = 1310720;

        /// <summary>
        /// Common base holding a byte size, so QuickSort can order both File and Group arrays by
        /// the same field.
        /// </summary>
        protected internal class SizeCompare
        {
            public Int64 Size = 0;

            public SizeCompare()
            {
            }
        }

        /// <summary>
        /// Per-file comparison state: the source entry's path and size, the open reader, the most
        /// recent block buffer and how far reading has got, plus the candidate list and label used
        /// while matching inside one Group.
        /// </summary>
        protected internal class File : SizeCompare
        {
            public string Filename = string.Empty;
            /// <summary>
            /// Path of the downloaded temporary copy of a cloud file; empty for local files. Its
            /// containing directory is deleted whenever the copy is replaced or the group's
            /// comparison ends.
            /// </summary>
            public string PhysicalPath = string.Empty;
            public string FullPath = string.Empty;

            public DateTime? TimeStamp = new DateTime();

            /// <summary>
            /// Number of the final duplicate group, set in GetFileListEx after the groups are
            /// sorted; it is the key into _indexToGroupDics.
            /// </summary>
            public Int32 GroupIndex = 0;

            /// <summary>
            /// file reader
            /// </summary>
            public BinaryReader Reader = null;

            /// <summary>
            /// 分块读取字节数
            /// </summary>
            public byte[] block = null;

            /// <summary>
            /// 块匹配情况，1表示首块，往后递增，0为未匹配
            /// </summary>
            public int MatchIndex = 0;

            /// <summary>
            /// 文件总长度
            /// </summary>
            public long Length = 0;

            /// <summary>
            /// 块起始位置
            /// </summary>
            public int StartReadPoint = 0;

            /// <summary>
            /// 当前匹配文件
            /// </summary>
            public List<int> CurrentMatchIndex = null;

            /// <summary>
            /// 是否读完，小于当前块标记
            /// </summary>
            public bool IsFileReadFinish = false;

            /// <summary>
            /// 是否下载失败
            /// </summary>
            public bool IsFileDownloadFailed = false;

            /// <summary>
            /// 最近一次读取长度
            /// </summary>
            private int LastReadCount = 0;

            /// <summary>
            /// Copied from the source entry; GetContainFileCount uses it to leave ignored files out
            /// of both the count and the group-size check.
            /// </summary>
            public bool Ignored = false;

            /// <summary>
            /// Leaves CurrentMatchIndex null and StartReadPoint 0. The comparison code calls
            /// CurrentMatchIndex.Clear, so only instances built from a BaseBGTFile can take part in
            /// it.
            /// </summary>
            public File()
            {
                Filename = string.Empty;
                FullPath = string.Empty;
                TimeStamp = new DateTime();
            }

            /// <summary>
            /// Copies name, path, timestamp, size and ignored flag from the scanned entry.
            /// StartReadPoint starts at -1, so the first SetReader seeks to offset 0 and the first
            /// Read(0) is not mistaken for a repeat of an earlier read.
            /// </summary>
            public File(BaseBGTFile file)
            {
                Filename = file.Name;
                FullPath = file.FullPath;
                TimeStamp = file.LastAccessDate;
                Size = file.Size;

                // Length is the length of the opened stream, filled in by SetReader; Size is the
                // size reported by the entry.
                Length = 0;
                CurrentMatchIndex = new List<int>();
                IsFileReadFinish = false;
                IsFileDownloadFailed=false;
                LastReadCount = 0;
                StartReadPoint = -1;
                block = null;
                Reader = null;
                Ignored = file.Ignored;
            }

            /// <summary>
            /// 设置文件读取器
            /// </summary>
            /// <param name="path"></param>
            public void SetReader(string path)
            {
                // Opens the path and positions the reader at the block after StartReadPoint. On
                // any failure Reader stays null, and CompareFilesInOneGroup then drops the file.
                FileStream fileStream = null;
                try
                {
                    // This FileStream overload requests read and write access, so the open only
                    // succeeds on a writable file.
                    fileStream = new FileStream(path, FileMode.Open);
                    Reader = new BinaryReader(fileStream);
                }
                catch
                {
                    fileStream = null;
                    Reader = null;
                }
                finally
                {
                    // Length and position are set only when both objects exist, that is, when the
                    // open succeeded.
                    if (fileStream != null && Reader != null)
                    {
                        Length = fileStream.Length;

                        //从下一个块开始
                        long position = (long)StartReadPoint * BLOCKSIZE + BLOCKSIZE;

                        // Worked values: StartReadPoint -1 gives -BLOCKSIZE + BLOCKSIZE = 0; 0
                        // gives BLOCKSIZE; 2 gives 3*BLOCKSIZE. For a cloud copy fetched while
                        // blocks are taken in order, StartReadPoint still names the block read
                        // before the download, so this is the offset the new range was requested
                        // from.
                        if (position <= 0)
                        {
                            Reader.BaseStream.Position = 0;
                        }
                        else
                        {
                            Reader.BaseStream.Position = position;
                        }
                    }
                }
            }

            /// <summary>
            /// Drops the block buffer and closes the reader. Reader itself is not set to null, so a
            /// later null check still sees the closed object.
            /// </summary>
            public void ReleaseReader()
            {
                block = null;
                if (Reader != null)
                {
                    Reader.Close();
                }
            }

            /// <summary>
            /// 从StartPoint位置读取一个块大小的字节，返回读取的字节数，读完时返回-1
            /// </summary>
            /// <param name="startPoint"></param>
            public int Read(int startPoint)
            {
                // Once the end has been reached, every later call returns -1 and leaves block
                // holding the last data read.
                if (IsFileReadFinish == true)
                {
                    return -1;
                }

                // A repeat request for the block already in the buffer does no I/O and returns the
                // earlier byte count. The same file can be visited in one pass both as a first
                // file and as a candidate, and this keeps it to a single read.
                if (StartReadPoint == startPoint)
                {
                    return LastReadCount;
                }

                // Bytes left from the start of the requested block. The stream is not repositioned
                // here: reading continues from wherever it stands, so blocks must be requested in
                // order after SetReader.
                long leftByteCount = Length - (long)startPoint * BLOCKSIZE;
                long readByteCount = BLOCKSIZE;

                // Last, partial block: the file is marked finished and only the remaining bytes
                // are read. Example with Length 3276800 and startPoint 2: left = 3276800 - 2621440
                // = 655360, so 655360 bytes are read and -1 is returned. With an exact multiple,
                // left is 0 and -1 is returned without reading, keeping the previous block in the
                // buffer.
                if (leftByteCount < BLOCKSIZE)
                {
                    IsFileReadFinish = true;
                    if (leftByteCount <= 0)
                    {
                        return -1;
                    }
                    else
                    {
                        readByteCount = leftByteCount;
                    }
                }

                StartReadPoint = startPoint;
                // A fresh full-size buffer on every read, so bytes after a short final read stay
                // zero and whole-buffer comparisons of equal-length files see the same padding.
                block = new byte[BLOCKSIZE];
                try
                {
                    // If the read throws, the block is dropped and the file is flagged as failed,
                    // so it is skipped by later passes and never matched.
                    LastReadCount = Reader.Read(block, 0, (int)readByteCount);
                }
                catch(Exception ex)
                {
                    Array.Clear(block, 0, block.Length);
                    block = null;
                    IsFileDownloadFailed = true;
                    // The requested count is recorded even on failure, so this call and any repeat
                    // call return the count a successful read would. IsFileDownloadFailed is what
                    // takes the file out of later matching.
                    LastReadCount = (int)readByteCount;
                }
                // A final partial block yields -1 even though its bytes are now in block.
                // CompareFilesInOneGroup relies on both files of a pair returning -1 to start its
                // tail comparison.
                return IsFileReadFinish == true ? -1 : LastReadCount;
            }
        }

        /// <summary>
        /// Files sharing one size, kept in Size, later narrowed to files whose contents matched.
        /// </summary>
        protected internal class Group : SizeCompare
        {
            public List<File> Files = new List<File>();

            public Group()
            {
            }
        }

        /// <summary>
        /// Maps a final group number to its group; filled in GetFileListEx after sorting and used
        /// to resolve File.GroupIndex.
        /// </summary>
        Dictionary<int, Group> _indexToGroupDics = new Dictionary<int, Group>();
        /// <summary>
        /// Maps the full path of every indexed file to its scanned entry, so the comparison can
        /// tell cloud from local files and reach the cloud details. Dictionary.Add requires each
        /// full path to occur only once.
        /// </summary>
        Dictionary<string, BaseBGTFile> _pathToBGTFileDics = new Dictionary<string, BaseBGTFile>();
        /// <summary>
        /// Maps full path to File, only for files still in a group after the final clean-up; a
        /// missing key means the file has no duplicate.
        /// </summary>
        Dictionary<string, File> _pathToFileDics = new Dictionary<string, File>();

        /// <summary>
        /// Source folders built from the configuration. The same objects are listed in List and
        /// walked again by GetFileListEx to build the item list.
        /// </summary>
        List<BaseBGTFolder> _folders = new List<BaseBGTFolder>();
        /// <summary>
        /// Every indexed file; GetFileListEx sorts it by size before GroupFiles reads it.
        /// </summary>
        List<File> _files = new List<File>();
        List<Group> _groups = new List<Group>();

        #region public Method Need To modify All Kind Of Folder under BaseBGTFolder

        /// <summary>
        /// Builds one source folder per configured folder: a cloud instance from the stored account
        /// and item identifiers, or a local instance from the path. All share the recurse and
        /// zip-scan options.
        /// </summary>
        public BGTVirtualDeduplicatorFolder(string name, ref BGToolConfigData bGToolConfigData, bool recurse, bool isScanZip)
            : base(name, recurse, isScanZip, BGTFolderType.VirtualDeduplicator)
        {
            foreach (var folder in bGToolConfigData.Folders)
            {
                if (folder.isCloudFolder == true)
                {
                    _folders.Add(
                        BGTCloudFolder.CreateInstance(
                            folder.customFolder.AuthId, folder.customFolder.ItemId, folder.customFolder.ParentId, folder.customFolder.Spid
                            , recurse, folder.customFolder.FullPath, string.Empty, folder.customFolder.NickName, isScanZip
                            )
                        );
                }
                else
                {
                    _folders.Add(
                        BGTLocalFolder.CreateInstance(
                            folder.customFolder.FullPath, recurse, isScanZip
                            )
                        );
                }
            }
        }

        /// <summary>
        /// Ignores the config data and returns the stored source folders after ExcludeSubFolders
        /// has run on them; List and AllCloudFoldersAuthorized both go through here.
        /// </summary>
        protected override List<BaseBGTFolder> GetFolders(BGToolConfigData data)
        {
            ExcludeSubFolders(_folders);
            return _folders;
        }

        #endregion

        /// <summary>
        /// Fills Entries with the entries of every source folder, each listed with ListAll whatever
        /// rule is passed; earlier children are cleared first.
        /// </summary>
        public override void List(BGTListRule rule, BGToolConfigData configData, List<string> hashIgnoredFiles)
        {
            ClearChildren();

            List<BaseBGTFolder> folders = GetFolders(configData);

            // The flag is on only while the folder listings run and is switched back off after
            // them.
            FlatMessageBox.EnableFlatMessageBox = true;

            foreach (BaseBGTFolder folder in folders)
            {
                folder.List(BGTListRule.ListAll, configData, hashIgnoredFiles);
                if (folder.Entries.Count > 0)
                {
                    Entries.CopyFrom(folder.Entries);
                }
            }

            FlatMessageBox.EnableFlatMessageBox = false;

            return;
        }

        /// <summary>
        /// 建立索引字典
        /// </summary>
        /// <param name="folder"></param>
        public void GenerateFileToBGTFileDictionary(BaseBGTFolder folder)
        {
            // Walks a folder's entries depth-first and indexes each file with a positive size, so
            // zero-length files never reach a group. Sub-folders are entered only when Recurse is
            // set.
            foreach (IBGTEntry entry in folder.Entries)
            {
                BaseBGTFile bgtFile = entry as BaseBGTFile;

                if (bgtFile != null && bgtFile.Size > 0)
                {
                    // Local files marked read-only, or whose attributes cannot be read because of
                    // an IOException, are left out of the comparison.
                    if (entry is BGTLocalFile)
                    {
                        try
                        {
                            FileInfo fi = new FileInfo(entry.FullPath);

                            if (fi.IsReadOnly == true)
                            {
                                continue;
                            }
                        }
                        catch(System.IO.IOException)
                        {
                            continue;
                        }
                    }

                    // The File copy goes into _files, and the entry is stored under the same path
                    // for later lookups.
                    var file = new File(bgtFile);
                    _pathToBGTFileDics.Add(file.FullPath, bgtFile);
                    _files.Add(file);
                }
                else if (entry is BaseBGTFolder && Recurse == true)
                {
                    GenerateFileToBGTFileDictionary(entry as BaseBGTFolder);
                }
            }
            return;
        }

        #region 快速排序

        /// <summary>
        /// Recursive in-place sort by ascending Size using Partition. It is called on whole arrays,
        /// so an empty array gives end = -1 and does nothing.
        /// </summary>
        private void QuickSort(SizeCompare[] objects, int start, int end)
        {
            if (start < end)
            {
                var pivot = Partition(objects, start, end);

                QuickSort(objects, start, pivot - 1);
                QuickSort(objects, pivot + 1, end);
            }
        }

        /// <summary>
        /// Lomuto partition around the last element: every element no larger than the pivot is
        /// swapped to the front, then the pivot is placed after them. Example with sizes [5,3,8,3]:
        /// the pivot is 3 and only index 1 qualifies, giving [3,5,8,3]; the pivot swap then gives
        /// [3,3,8,5] and 1 is returned.
        /// </summary>
        private int Partition(SizeCompare[] objects, int start, int end)
        {
            SizeCompare temp = new SizeCompare();
            var pivot = objects[end];
            var idx = start - 1;

            for (int i = start; i <= end - 1; i++)
            {
                if (objects[i].Size <= pivot.Size)
                {
                    idx++;

                    temp = objects[idx]; objects[idx] = objects[i]; objects[i] = temp;
                }
            }

            temp = objects[idx + 1]; objects[idx + 1] = objects[end]; objects[end] = temp;

            return idx + 1;
        }

        #endregion

        /// <summary>
        /// 文件分组
        /// </summary>
        public void GroupFiles()
        {
            // Needs _files sorted by size. Runs of equal, adjacent sizes become groups, and runs
            // of a single file are dropped.
            if (_files.Count < 1)
            {
                return;
            }

            Group group = new Group();
            group.Files.Add(_files[0]);

            for (int i = 1; i < _files.Count; i++)
            {
                if (_files[i].Size == _files[i - 1].Size)
                {
                    group.Files.Add(_files[i]);
                }
                else
                {
                    // A run ends here and is kept only if it has at least two files. Example with
                    // sizes [10,10,20,30,30,30]: the groups for 10 and 30 are kept, 20 is dropped,
                    // and _groupIndex grows by 2.
                    if (group.Files.Count > 1)
                    {
                        group.Size = _files[i - 1].Size;
                        _groups.Add(group);
                        _groupIndex++;
                    }
                    group = new Group();
                    group.Files.Add(_files[i]);
                }
            }
            // The final run has no later size change to close it, so it is checked after the loop.
            if (group.Files.Count > 1)
            {
                group.Size = _files[_files.Count - 1].Size;
                _groups.Add(group);
                _groupIndex++;
            }
        }

        /// <summary>
        /// 分析文件组
        /// </summary>
        public void AnalysisGroup()
        {
            // Drops any single-file groups before the per-group work.
            var remove_group = (from Group g in _groups
                                where g.Files.Count == 1
                                select g).ToList();
            foreach (Group group in remove_group)
            {
                _groups.Remove(group);
            }

            // limit is fixed before the loop, so sub-groups that CompareFilesInOneGroup appends to
            // _groups are not analysed again; they already hold matched files.
            int limit = _groups.Count;
            for (int i = 0; i < limit; i++)
            {
                Group group = _groups[i];

                // 1、预加载文件
                var files = group.Files.ToList();
                // Iterates a copy because a cloud file can be removed from group.Files while
                // loading, when its first block cannot be downloaded or the downloaded copy is
                // read-only.
                foreach (File file in files)
                {
                    BaseBGTFile bgtFile = _pathToBGTFileDics[file.FullPath];

                    // Cloud files have block 0 downloaded into a temporary copy, which is then
                    // opened; local files are opened in place.
                    if (bgtFile is BGTCloudFile)
                    {
                        bool isReadOnly = false;
                        DownloadCloudFileByBlockSize(group, bgtFile, file, 0, true,out isReadOnly);

                        if (isReadOnly == true)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        file.SetReader(file.FullPath);
                    }
                }

                // 2、空文件组，跳过
                if (group.Files.Count < 2)
                {
                    //清理空组
                    EmptyGroup(group);
                    // EmptyGroup has removed this group from _groups, so both the index and the
                    // limit step back to land on the next group.
                    i--;
                    limit--;
                    continue;
                }

                // record physicalPaths
                List<String> physicalPaths = new List<string>();
                // Temporary copies are recorded before the comparison, so that copies of files the
                // comparison removes from the group are still deleted afterwards.
                foreach (File file in group.Files.ToList())
                {
                    if (string.IsNullOrEmpty(file.PhysicalPath) == false)
                    {
                        physicalPaths.Add(file.PhysicalPath);
                    }
                }

                // 3、分析文件内容
                CompareFilesInOneGroup(group);

                // 4、清空临时文件
                foreach (String physicalPath in physicalPaths.ToList())
                {
                    try
                    {
                        // Deletes the whole random temporary directory of each copy; any error,
                        // including a directory already deleted, is ignored.
                        System.IO.Directory.Delete(Path.GetDirectoryName(physicalPath), true);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 清空组
        /// </summary>
        /// <param name="group"></param>
        private void EmptyGroup(Group group)
        {
            // Deletes the temporary copies and closes the readers of every file, then removes the
            // group from _groups.
            foreach (File file in group.Files.ToList())
            {
                if (string.IsNullOrEmpty(file.PhysicalPath) == false)
                {
                    try
                    {
                        System.IO.Directory.Delete(Path.GetDirectoryName(file.PhysicalPath), true);
                    }
                    catch(Exception)
                    {
                    }
                }
                file.ReleaseReader();
            }
            _groups.Remove(group);
        }

        /// <summary>
        /// 分析组文件
        /// </summary>
        /// <param name="group"></param>
        private void CompareFilesInOneGroup(Group group)
        {
            // Files that could not be opened are dropped before any block is read.
            foreach (File file in group.Files.ToList())
            {
                if(file.Reader == null)
                {
                    group.Files.Remove(file);
                }
            }

            //  文件组中最短文件长度
            int minLength = 0;

            //1. 比较文件首块，检查有没有差异
            for (int i = 0; i < group.Files.Count; i++)
            {
                // 读取文件开头的部分，读取的长度是固定常量
                int length = group.Files[i].Read(0);
                // The first file's count is the reference: BLOCKSIZE for files of at least one
                // block, -1 for shorter ones, which all pass this check together.
                if (i == 0) minLength = length;
                else
                {
                    // Any mismatch releases every reader and clears the group, so none of its
                    // files stays in the result.
                    if (length != minLength)
                    {
                        foreach (var f in group.Files)
                        {
                            f.ReleaseReader();
                        }
                        group.Files.Clear();
                        return;
                    }
                }
            }

            //2. 每次比较一个块
            //    每个块的比较都会分两步：首先，将候选文件先分一个初步的组，组内各文件均相同
            //                           其次，循环比较每个文件和首文件本身，直到文件和首文件不一样，将该文件从候选文件组中移除
            //                 循环块的结束条件是：组内没有候选文件 或 根据块规则，到文件末尾,退出循环

            // 上次匹配情况置位清空
            foreach (var file in group.Files.ToList())
            {
                // MatchIndex 0 means "not yet labelled"; every later step tests for it.
                file.MatchIndex = 0;
                file.CurrentMatchIndex.Clear();
            }

            // 初步分组，对各文件取首块，分别做两个文件的比较(i < j)，相同则记入匹配列表
            for (int i = 0; i < group.Files.Count - 1; i++)
            {
                for (int j = i + 1; j < group.Files.Count; j++)
                {
                    // Compares whole block-0 buffers, so a null buffer from a failed read never
                    // matches. Each file i ends up listing the later indices j whose first block
                    // equals its own, and only those pairs are compared in later blocks.
                    if (IsSame(group.Files[i].block, group.Files[j].block, 0, 0))
                    {
                        group.Files[i].CurrentMatchIndex.Add(j);
                    }
                }
            }

            //以下情况会跳出循环不再计算
            //1、经过匹配后剩余文件长度不够当前块的长度 分块计算时从第1块开始，到最短文件走完,剩下的都是不足分块的
            //2、整个文件组所有文件全部匹配完成
            //对于文件长度大于最短文件的文件，不在匹配
            int blockIndex = 1;
            // One pass per block, starting at block 1. In each pass, every still-unlabelled file
            // except the last is read and compared with its remaining candidates: a candidate
            // whose block differs is removed, and a pair that reaches the end together with equal
            // tails gets the same label.
            while (true)
            {
                // Label handed out in this pass. It starts at 1 and rises once for each
                // unlabelled, non-failed file used as the first of a pair, so files matched to the
                // first such file get 1 and later sets get 2, 3 and so on.
                int currentMatchIndex = 1;
                // Becomes false as soon as a non-failed file other than the last has not reached
                // its end; the loop stops after a pass that finds none.
                bool isAllFileCompareFinish = true;
                // 比较除了最后一个元素外的所有元素
                // 取最后一个元素时，中间元素肯定全部完成比较
                for (int i = 0; i < group.Files.Count - 1; i++)
                {
                    // Files whose read or download failed take no further part as the first of a
                    // pair.
                    if (group.Files[i].IsFileDownloadFailed == true)
                    {
                        continue;
                    }

                    if (isAllFileCompareFinish == true
                        && group.Files[i].IsFileReadFinish == false)
                    {
                        isAllFileCompareFinish = false;
                    }

                    //读取为完成，且属于剩余文件尚未匹配为顺序匹配模式,从后往前节省计算
                    if (group.Files[i].MatchIndex == 0)
                    {
                        // The scanned entry decides whether the next block must be downloaded
                        // before it can be read.
                        BaseBGTFile bgtFile = _pathToBGTFileDics[group.Files[i].FullPath];

                        // 没匹配成功的文件, 读取当前一块
                        int fistFileCurrBlockValue = -1;

                        {
                            if (bgtFile is BGTCloudFile)
                            {
                                if (group.Files[i].IsFileReadFinish == false)
                                {
                                    if (group.Files[i].Length < ((long)blockIndex * BLOCKSIZE))
                                    {
                                        group.Files[i].IsFileReadFinish = true;
                                    }
                                }

                                // A new range is fetched only while this block starts inside the
                                // file's size. Example with Size 3*BLOCKSIZE at block 2:
                                // 2*BLOCKSIZE < 3*BLOCKSIZE, so the block is fetched and read. The
                                // check below then sees 3*BLOCKSIZE >= 3*BLOCKSIZE and marks the
                                // file finished, so block 3 returns -1.
                                if (group.Files[i].IsFileDownloadFailed == false && group.Files[i].IsFileReadFinish == false && (long)blockIndex * BLOCKSIZE < bgtFile.Size)
                                {
                                    //读取块内容
                                    if (group.Files[i].StartReadPoint != blockIndex)
                                    {
                                        bool isReadOnly = false;
                                        // The download replaces the previous temporary copy and
                                        // reopens the reader at this block's offset.
                                        DownloadCloudFileByBlockSize(group, bgtFile, group.Files[i], blockIndex, false, out isReadOnly);
                                    }
                                    fistFileCurrBlockValue = group.Files[i].Read(blockIndex);
                                }

                                //剩余文件不够下个块
                                if ((long)blockIndex * BLOCKSIZE + BLOCKSIZE >= bgtFile.Size) // read to end
                                {
                                    group.Files[i].IsFileReadFinish = true;
                                }

                                //剩余文件不够当前块
                                if (group.Files[i].Length < (long)blockIndex*BLOCKSIZE + BLOCKSIZE)
                                {
                                    group.Files[i].IsFileReadFinish = true;
                                }
                            }
                            else
                            {
                                // 没匹配成功的文件, 读取当前一块
                                fistFileCurrBlockValue = group.Files[i].Read(blockIndex);
                            }
                        }

                        //加入本文件，与本地组内所有文件当前块比较
                        for (int j = 0; j < group.Files[i].CurrentMatchIndex.Count; j++)
                        {
                            // Candidate's index in group.Files, taken from the list built on block
                            // 0. The list shrinks as mismatches are found, which is why j steps
                            // back after each removal.
                            int match_file_index = group.Files[i].CurrentMatchIndex[j];

                            // 只响应未匹配成功的块
                            if (group.Files[match_file_index].IsFileDownloadFailed == false && group.Files[match_file_index].MatchIndex == 0)
                            {
                                bgtFile = _pathToBGTFileDics[group.Files[match_file_index].FullPath];
                                {
                                    // 没匹配成功的文件, 读取当前一块
                                    int currFileBlockVal = -1;

                                    {
                                        // The same cloud-side steps as for the first file, applied
                                        // to the candidate.
                                        if (bgtFile is BGTCloudFile)
                                        {
                                            if (group.Files[match_file_index].IsFileReadFinish == false)
                                            {
                                                if (group.Files[match_file_index].Length < ((long)blockIndex * BLOCKSIZE))
                                                {
                                                    group.Files[match_file_index].IsFileReadFinish = true;
                                                }
                                            }

                                            if (group.Files[match_file_index].IsFileDownloadFailed == false && group.Files[match_file_index].IsFileReadFinish == false && (long)blockIndex * BLOCKSIZE < bgtFile.Size)
                                            {
                                                //读取块内容
                                                if (group.Files[match_file_index].StartReadPoint != blockIndex)
                                                {
                                                    bool isReadOnly = false;
                                                    DownloadCloudFileByBlockSize(group, bgtFile, group.Files[match_file_index], blockIndex, false, out isReadOnly);
                                                }
                                                currFileBlockVal = group.Files[match_file_index].Read(blockIndex);
                                            }
                                           
                                            //剩余数据不足一个块
                                            if ((long)blockIndex * BLOCKSIZE + BLOCKSIZE >= bgtFile.Size) // read to end
                                            {
                                                group.Files[match_file_index].IsFileReadFinish = true;
                                            }

                                            if (group.Files[match_file_index].Length < (long)blockIndex * BLOCKSIZE + BLOCKSIZE)
                                            {
                                                group.Files[match_file_index].IsFileReadFinish = true;
                                            }
                                        }
                                        else
                                        {
                                            // 没匹配成功的文件, 读取当前一块
                                            currFileBlockVal = group.Files[match_file_index].Read(blockIndex);
                                        }
                                    }

                                    //两个文件读到一块，判定是否匹配
                                    if (fistFileCurrBlockValue == currFileBlockVal)
                                    {
                                        // Both reads returned -1, so both files have reached their
                                        // end. The buffers hold each file's last data, and the
                                        // tail comparison below decides the label.
                                        if (fistFileCurrBlockValue == -1 && currFileBlockVal == -1)
                                        {
                                            // Bytes in the last block. Example with Length 3276800
                                            // at block 2: 3276800 - 2621440 = 655360 for both
                                            // files, so only those bytes are compared. For files
                                            // shorter than one block the result is negative at
                                            // block 1, and the whole zero-padded block-0 buffers
                                            // are compared instead.
                                            int residueFirstFileLen = (int)(group.Files[i].Length - (long)blockIndex * BLOCKSIZE);
                                            int residueCurrFileLen = (int)(group.Files[match_file_index].Length - (long)blockIndex * BLOCKSIZE);

                                            //剩余长度小于0
                                            if (residueFirstFileLen < 0 || residueCurrFileLen < 0)
                                            {
                                                // Both buffers are BLOCKSIZE long, so this compares
                                                // the complete last blocks, padding included.
                                                if ((group.Files[i].block.Length == group.Files[match_file_index].block.Length) && IsSame(group.Files[i].block, group.Files[match_file_index].block, 0, 0))
                                                {
                                                    group.Files[i].MatchIndex = group.Files[match_file_index].MatchIndex = currentMatchIndex;
                                                }
                                            }
                                            else if (residueFirstFileLen == residueCurrFileLen)
                                            {
                                                // A residue of 0 (a length that is an exact multiple
                                                // of BLOCKSIZE) makes IsSame compare the whole
                                                // buffers, which still hold the previous full block.
                                                if (IsSame(group.Files[i].block, group.Files[match_file_index].block, 0, residueFirstFileLen))
                                                {
                                                    group.Files[i].MatchIndex = group.Files[match_file_index].MatchIndex = currentMatchIndex;
                                                }
                                                else
                                                {
                                                    // The tails differ, so the candidate is dropped from
                                                    // this file's list.
                                                    group.Files[i].CurrentMatchIndex.Remove(match_file_index);
                                                    j--;
                                                }
                                            }
                                        }
                                        else if (false == IsSame(group.Files[i].block, group.Files[match_file_index].block, 0, 0))
                                        {
                                            // Counts are equal and not -1, so this is a block in
                                            // the middle of both files; any difference drops the
                                            // candidate.
                                            group.Files[i].CurrentMatchIndex.Remove(match_file_index);
                                            j--;
                                        }
                                    }
                                }
                            }
                        }
                        // Moves the label on after each unlabelled first file, whether or not it
                        // matched anything.
                        currentMatchIndex += 1;
                    }
                }

                // Before leaving, cloud readers are closed and their temporary directories
                // removed; local readers are released in the loop below.
                if (isAllFileCompareFinish == true)
                {
                    foreach (var file in group.Files)
                    {
                        if (_pathToBGTFileDics[file.FullPath] is BGTCloudFile)
                        {
                            file.ReleaseReader();
                            //临时文件路径不为空
                            if (file.PhysicalPath != null && file.PhysicalPath!=string.Empty)
                            {
                                try
                                {
                                    System.IO.Directory.Delete(Path.GetDirectoryName(file.PhysicalPath), true);
                                }
                                catch (DirectoryNotFoundException e)
                                {
                                    Exception ex = e.InnerException;
                                }
                            }
                        }
                    }
                    break;
                }
                // The next pass reads the following block.
                blockIndex++;
            }

            // Splits the group by label. Label 1 stays here, label 0 is removed, and label L goes
            // to _groups[max_group_index + L - 2]: with _groupIndex 3, label 2 goes to index 3 and
            // label 3 to index 4. Because removals can leave _groups shorter than _groupIndex, the
            // while loop pads _groups with empty groups of the same Size until the target index
            // exists.
            for (int i = 0, max_group_index = _groupIndex; i < group.Files.Count;)
            {
                // 异常情况，释放内存
                group.Files[i].ReleaseReader();

                int match_index = group.Files[i].MatchIndex;
                if (match_index == 0)
                {
                    group.Files.RemoveAt(i);
                }
                else if (match_index > 1)
                {
                    while (_groups.Count < max_group_index + match_index - 1)
                    {
                        Group temp = new Group();
                        temp.Size = group.Size;
                        _groups.Add(temp);
                        _groupIndex++;
                    }
                    _groups[max_group_index + match_index - 2].Files.Add(group.Files[i]);
                    group.Files.RemoveAt(i);
                }
                else
                {
                    // i advances only when the file stays; RemoveAt in the other branches shifts
                    // the next file into position i.
                    i += 1;
                }
            }
        }

        /// <summary>
        /// Returns false if either buffer is null. startPoint 0 with Count 0 means compare the
        /// whole arrays, lengths included; otherwise Count bytes from startPoint are copied out of
        /// each and compared, which requires startPoint + Count to fit in both arrays.
        /// </summary>
        private static bool IsSame(byte[] a, byte[] b, int startPoint, int Count)
        {
            if (a == null || b == null)
            {
                return false;
            }

            if (startPoint == 0 && 0 == Count)
            {
                return a.SequenceEqual(b);
            }

            byte[] a1 = new byte[Count];
            byte[] b1 = new byte[Count];

            Buffer.BlockCopy(a, startPoint, a1, 0, Count);
            Buffer.BlockCopy(b, startPoint, b1, 0, Count);

            return a1.SequenceEqual(b1);
        }

        #region Load ItemList to / from Entrie

        /// <summary>
        /// Runs the whole pipeline and must follow List, because it indexes this folder's Entries.
        /// The steps are: index files, sort them by size, group equal sizes, compare contents, sort
        /// groups, drop groups under two files, number them, then write the result into itemList by
        /// walking the source folders.
        /// </summary>
        public override void GetFileListEx(ref ItemList itemList)
        {
            // 将文件加到索引
            GenerateFileToBGTFileDictionary(this);

            // 按大小由小至大排序
            File[] temp = _files.ToArray();
            // Sorted in place on an array copy and written back, because QuickSort works on
            // SizeCompare arrays.
            QuickSort(temp, 0, _files.Count - 1);
            _files = temp.ToList();

            // 根据大小分组
            GroupFiles();

            // 对每个组的文件明细比较
            AnalysisGroup();

            //按最小组空间由小到大排序，因为内存等资源有限
            Group[] groupTemp = _groups.ToArray();
            // Groups, including the sub-groups split off by content, are ordered by ascending file
            // size.
            QuickSort(groupTemp, 0, _groups.Count - 1);
            _groups = groupTemp.ToList();

            //将组内只有单一文件的组从文件组列表移除
            // remove all group files less than 2.
            foreach (var group in _groups.ToList())
            {
                // Covers groups emptied or reduced during comparison, as well as the padding
                // groups created while splitting.
                if (group.Files.Count < 2)
                {
                    _groups.Remove(group);
                }
                else
                {
                    foreach (var file in group.Files.ToList())
                    {
                        // Readers of kept files are closed; only paths and group numbers are
                        // needed from here on.
                        file.ReleaseReader();
                    }
                }
            }

            // Group numbers are positions in the sorted list, starting at 0, and become the group
            // ids written into each DuplicateFileItem.
            for (Int32 i = 0; i < _groups.Count; i++)
            {
                _indexToGroupDics.Add(i, _groups[i]);
                foreach (File file in _groups[i].Files.ToList())
                {
                    file.GroupIndex = i;
                    _pathToFileDics.Add(file.FullPath, file);
                }
            }


            // build folder and file structure
            foreach (var rootFolder in _folders.ToList())
            {
                // Walks the original source folders rather than this folder's copied Entries.
                // Lookups are by full path, so both sets of entries resolve to the same File.
                GetDuplicateFileList(rootFolder, ref itemList);
            }
        }

        /// <summary>
        /// Adds a Folder item for rootFolder, then a DuplicateFileItem for each of its files that
        /// sits in a group of at least two, and recurses into sub-folders. Files without a
        /// duplicate are not written, but every folder with a non-empty path is.
        /// </summary>
        public void GetDuplicateFileList(BaseBGTFolder rootFolder, ref ItemList itemList)
        {
            Folder folder;

            // Cloud folders carry the spid, iid, pid and aid values needed to rebuild them in
            // LoadChildEntries; local folders carry only the path and spid.
            if (rootFolder is BGTCloudFolder)
            {
                BGTCloudFolder cloudFolder = rootFolder as BGTCloudFolder;
                folder = new Folder()
                {
                    name = cloudFolder.FullPath,
                    spid = cloudFolder.Spid,
                    iid = cloudFolder.Id,
                    pid = cloudFolder.ParentId,
                    aid = cloudFolder.AuthId
                };
            }
            else
            {
                folder = new Folder()
                {
                    name = rootFolder.FullPath,
                    spid = rootFolder.Spid
                };
            }

            if (string.IsNullOrEmpty(rootFolder.FullPath) == false)
            {
                // A root folder is preceded by an entry with spid 0, which LoadChildEntries treats
                // as a virtual root rather than a real folder.
                if (rootFolder.IsRoot == true)
                {
                    var virtualFolder = new Folder()
                    {
                        name = rootFolder.FullPath,
                        spid = 0
                    };
                    itemList.AddFolder(virtualFolder);
                }
                itemList.AddFolder(folder);
            }

            foreach (var entry in rootFolder.Entries)
            {
                if (entry is BaseBGTFile)
                {
                    File file;
                    _pathToFileDics.TryGetValue(entry.FullPath, out file);

                    if (file != null)
                    {
                        Group group;
                        _indexToGroupDics.TryGetValue(file.GroupIndex, out group);

                        if (group != null && group.Files.Count > 1)
                        {
                            // Local items carry no cloud ids; cloud items add the entry's Id and
                            // ParentId.
                            if (entry is BGTLocalFile)
                            {
                                var localFile = entry as BGTLocalFile;
                                folder.AddFile(new DuplicateFileItem(localFile.Name, localFile.FullPath, file.GroupIndex, localFile.Size, localFile.LastAccessDate, localFile.LastModifiyTime, null, null));
                            }
                            else if (entry is BGTCloudFile)
                            {
                                var cloudFile = entry as BGTCloudFile;
                                folder.AddFile(new DuplicateFileItem(cloudFile.Name, cloudFile.FullPath, file.GroupIndex, cloudFile.Size, cloudFile.LastAccessDate, cloudFile.LastModifiyTime, cloudFile.Id, cloudFile.ParentId));
                            }
                        }
                    }
                }
                else if (entry is BGTCloudFile)
                {
                    // 虚拟盘，等同于原盘
                    var cloudFile = entry as BGTCloudFile;
                    folder.AddFile(new FileItem(cloudFile.Name, cloudFile.FullPath, cloudFile.Size, cloudFile.LastAccessDate, cloudFile.LastModifiyTime, null, null));

                }
                else if (entry is BaseBGTFolder)
                {
                    // 递归遍历子目录
                    GetDuplicateFileList(entry as BaseBGTFolder, ref itemList);
                }
            }
            return;
        }


        #endregion

        #region Get Entry Count

        /// <summary>
        /// Counts duplicate files below this folder, leaving ignored ones out by default.
        /// </summary>
        public override long GetContainFileCount(bool ignoreFile = true)
        {
            return GetContainFileCount(this, ignoreFile);
        }

        /// <summary>
        /// A file counts only if it is in a group with more than one counted file. Example: in a
        /// group of three with two files ignored, ignoreFile true leaves one counted member, so
        /// none of its files counts; with ignoreFile false all three count. The groupContain cache
        /// is local to each call, so each sub-folder works out its own tallies.
        /// </summary>
        private long GetContainFileCount(BaseBGTFolder folder, bool ignoreFile)
        {
            long count = 0;

            Dictionary<int, int> groupContain = new Dictionary<int, int>();

            foreach (var entry in folder.Entries)
            {
                var bgtFile = entry as BaseBGTFile;
                if (bgtFile != null
                    && (ignoreFile == true ? bgtFile.Ignored == false : true))
                {
                    File file;
                    _pathToFileDics.TryGetValue(entry.FullPath, out file);
                    if (file == null)
                    {
                        continue;
                    }

                    Group group;
                    _indexToGroupDics.TryGetValue(file.GroupIndex, out group);
                    if (group != null && groupContain.ContainsKey(file.GroupIndex) == false)
                    {
                        groupContain.Add(file.GroupIndex, group.Files.Where(f => ignoreFile == true ? f.Ignored == false : true).Count());
                    }

                    if (group != null && groupContain[file.GroupIndex] > 1)
                    {
                        count++;
                    }
                }
                else if (entry is BaseBGTFolder)
                {
                    count += GetContainFileCount(entry as BaseBGTFolder, ignoreFile);
                }
            }

            return count;
        }

        #endregion

        #region load itemlist

        /// <summary>
        /// Rebuilds Entries and IgnoredFileEntries from an item list made by GetDuplicateFileList.
        /// CreateDummyEntries runs first with the item count, a worker task turns the item list
        /// into file entries, and the continuation swaps the new lists in on the caller's
        /// synchronization context. Must be called on a thread that has a current synchronization
        /// context, since TaskScheduler.FromCurrentSynchronizationContext throws otherwise.
        /// </summary>
        public override Task<int> LoadChildEntries(ItemList itemList, int startIndex, BGToolConfigData configData)
        {
            CreateDummyEntries(Utils.GetFilesCountFromItemList(itemList));

            // Both lists are filled by the worker and read by the continuation only after the
            // worker has finished.
            BGTEntries entries = new BGTEntries();
            BGTEntries ignoreEntries = new BGTEntries();

            return Task.Factory.StartNew(() =>
            {
                #region body

                if (itemList != null && itemList.folders != null)
                {
                    // A file is ignored when its HashUtils.ComputeSha256Hash value is in this
                    // list: the hash of the full path for local files, or of the concatenated aid,
                    // iid, pid and name for cloud files.
                    List<string> HashIgnoredFiles = GetHashIgnoredFiles(configData);

                    // Placeholder folder. It is replaced whenever a spid 0 entry names a virtual
                    // root, and that folder is then passed to each local file built after it.
                    BGTLocalFolder folder = new BGTLocalFolder(this, String.Empty, String.Empty, Recurse, BGTFolderType.Normal, IsScanZip);

                    foreach (var sFolder in itemList.folders)
                    {
                        if (sFolder.spid == 0)
                        {
                            // virtual root
                            folder = new BGTLocalFolder(this, Path.GetFileName(sFolder.name), sFolder.name, Recurse, BGTFolderType.Normal, IsScanZip);
                        }
                        else if (Utils.IsLocal((Utils.PickerId)sFolder.spid))
                        {
                            // local folder
                            if (Directory.Exists(sFolder.name) == true)
                            {
                                // Local folders and files that no longer exist on disk are
                                // skipped.
                                BGTLocalFolder localFolder = new BGTLocalFolder(this, Path.GetFileName(sFolder.name), sFolder.name, Recurse, BGTFolderType.Normal, IsScanZip);

                                foreach (var sFile in sFolder.items)
                                {
                                    String localFilePath = Path.Combine(sFolder.name, sFile.name);

                                    if (System.IO.File.Exists(localFilePath))
                                    {
                                        var localFile = new BGTLocalFile(localFolder, folder, new FileInfo(localFilePath));
                                        // The group id written by GetDuplicateFileList is carried
                                        // back onto the entry, so the continuation can regroup the
                                        // entries.
                                        localFile.GroupIndex = (sFile as DuplicateFileItem).groupId;

                                        if (HashIgnoredFiles.Contains(HashUtils.ComputeSha256Hash(localFilePath)))
                                        {
                                            localFile.Ignored = true;
                                            ignoreEntries.Add(localFile);
                                        }
                                        else
                                        {
                                            localFile.Ignored = false;
                                            entries.Add(localFile);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // cloud folder
                            ICustomCloud customCloud = Utils.GetWzBGTcustomcloud(sFolder.spid, sFolder.aid);

                            // Cloud entries are rebuilt from the ids, length and times stored in
                            // the item list.
                            BGTCloudFolder cloudFolder = new BGTCloudFolder(this, sFolder.aid, sFolder.iid, sFolder.pid, Spid, Recurse
                                , BaseBGTFolder.GetName(sFolder.name), sFolder.name, customCloud.GetNickName()
                                , customCloud.GetNickName(), BGTFolderType.Normal, IsScanZip);

                            foreach (var sFile in sFolder.items)
                            {
                                String remoteFilePath = Path.Combine(sFolder.name, sFile.name);
                                // The display path is the cloud nick name in square brackets
                                // followed by the remote path.
                                String cloudFilePath = "[" + customCloud.GetNickName() + "] " + remoteFilePath;
                                var cloudFile = new BGTCloudFile(cloudFolder, sFile.name, customCloud.GetNickName(),
                                                                 sFolder.aid, sFile.iid, sFile.pid, sFile.length, sFile.created, sFolder.spid, remoteFilePath, cloudFilePath, sFile.modified);

                                cloudFile.GroupIndex = (sFile as DuplicateFileItem).groupId;

                                if (HashIgnoredFiles.Contains(HashUtils.ComputeSha256Hash(sFolder.aid+sFile.iid+sFile.pid+sFile.name)))
                                {
                                    cloudFile.Ignored = true;
                                    ignoreEntries.Add(cloudFile);
                                }
                                else
                                {
                                    cloudFile.Ignored = false;
                                    entries.Add(cloudFile);
                                }
                            }
                        }
                    }
                }

                // The task result is the count of Entries as it stands now, before the
                // continuation replaces them.
                return Entries.Count;

                #endregion
            }).ContinueWith(task =>
            {
                #region continueWidthCallback

                // Runs after the worker. Reading task.Result at the end rethrows any exception
                // from the worker, wrapped in an AggregateException.
                ClearChildren();

                //group count 小于2的文件明细移除,并取出到忽略的 list里面

                for (int i = 0; i < entries.Count; i++)
                {
                    // Any entry that is the only non-ignored one left with its group id is moved
                    // to the ignored list. Example: if one of the two files in group 4 was
                    // ignored, the other is moved too, so it is not shown as a duplicate on its
                    // own.
                    int startIndexIn = (entries[i] as BaseBGTFile).GroupIndex;

                    if (entries.Where(f => (f as BaseBGTFile).GroupIndex == startIndexIn).Count() == 1)
                    {
                        IBGTEntry es = entries[i];
                        ignoreEntries.Add(es);
                        entries.RemoveAt(i);
                        // Steps back because RemoveAt shifted the next entry into position i.
                        i--;
                    }
                }

                // Both lists are sorted by the tool type before they are published.
                entries.Sort(configData.ToolType);
                ignoreEntries.Sort(configData.ToolType);

                LastAccessedEntries.CopyFrom(entries);
                Entries = entries;
                IgnoredFileEntries = ignoreEntries;
                return task.Result;
                #endregion
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.FromCurrentSynchronizationContext());
        }
        #endregion

        /// <summary>
        /// Downloads one BLOCKSIZE byte range of a cloud file, starting at
        /// readStartIndex*BLOCKSIZE, into a new random directory under the temp path. On success
        /// the old reader is closed, the old copy's directory deleted, and SetReader opens the new
        /// copy. isDeleteFromGroup chooses what a failed download does: remove the file from the
        /// group (used for block 0) or set IsFileDownloadFailed (used for later blocks).
        /// </summary>
        private void DownloadCloudFileByBlockSize(Group group, BaseBGTFile bgtFile,File file, int readStartIndex,bool isDeleteFromGroup,out bool isReadOnly)
        {
            isReadOnly = false;
            CloudItemList cloudItemList = Utils.BGTEntryListToCloudItemList(new List<IBGTEntry> { bgtFile as BGTCloudFile });
            ICustomCloud customCloud = Utils.GetWzBGTcustomcloud((bgtFile as BGTCloudFile).PickerId, (bgtFile as BGTCloudFile).AuthId);
            String TempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            System.IO.Directory.CreateDirectory(TempPath);

            BGTCloudFolder bgtCloudFolder = bgtFile.Parent as BGTCloudFolder;
            CloudItem cloudItem = cloudItemList.items[0];

            NativeMethods.WzCloudItem4 wzCloudItem4 = bgtCloudFolder.GetWzCloudItem(cloudItem, bgtFile.LastAccessDate ?? default(DateTime),
                                                                         bgtFile.LastAccessDate ?? default(DateTime));

            if (NativeMethods.DownloadItemsRangeFromCloud(customCloud.GetCloudProvider(), new IntPtr(), ref wzCloudItem4, TempPath, (long)readStartIndex * BLOCKSIZE, BLOCKSIZE, 0L))
            {
                // The downloaded copy is looked for under the file's own name inside the new
                // directory.
                String physicalPath = Path.Combine(TempPath, file.Filename);

                    try
                    {
                        FileInfo fi = new FileInfo(physicalPath);

                        // A read-only copy removes the file from the group and is reported through
                        // isReadOnly, without switching the file to the new copy.
                        if (fi.IsReadOnly == true)
                        {
                            group.Files.Remove(file);
                            isReadOnly = true;
                        return;
                        }
                    }
                    catch (System.IO.IOException)
                    {
                    // An IOException while reading the attributes also leaves the file on its
                    // previous copy.
                    return;
                    }               

                
                file.ReleaseReader();

                if (file.PhysicalPath != null && file.PhysicalPath != string.Empty)
                {
                    //释放前一个块

                    try
                    {
                        System.IO.Directory.Delete(Path.GetDirectoryName(file.PhysicalPath), true);
                    }
                    catch (DirectoryNotFoundException)
                    {
                    }

                }
                // PhysicalPath is updated before SetReader, so the next replacement or clean-up
                // deletes this copy's directory.
                file.PhysicalPath = physicalPath;
                file.SetReader(physicalPath);
            }
            else
            {
                //下载失败项,回收空间
                try
                {
                    // The empty random directory is removed before the file is dropped or flagged.
                    System.IO.Directory.Delete(TempPath, true);

                    if (isDeleteFromGroup == true)
                    {
                        group.Files.Remove(file);
                    }
                    else
                    {
                        file.IsFileDownloadFailed = true;
                    }
                }
                catch(Exception)
                {
                }
            }
        }
        /// <summary>
        /// Returns false with the nick name of the first cloud source folder whose account is not
        /// authorized, or true with an empty name when every cloud folder passes; local folders are
        /// not checked.
        /// </summary>
        public bool AllCloudFoldersAuthorized(BGToolConfigData configData, out string nickName)
        {
            nickName = string.Empty;
            var cloudFolders = GetFolders(configData);

            foreach (BaseBGTFolder folder in cloudFolders)
            {
                if (folder is BGTCloudFolder)
                {
                    if (false == Utils.GetWzBGTcustomcloud(folder.Spid, (folder as BGTCloudFolder).AuthId).IsAuthorized2())
                    {
                        nickName = (folder as BGTCloudFolder).NickName;
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
