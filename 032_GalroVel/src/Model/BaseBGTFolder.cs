/*
 * Common base for scan folders. It holds three observable entry lists (shown entries,
 * last-accessed entries and hash-ignored entries), the folder's name, path, Spid and type, and the
 * recurse and zip-scan switches. Subclasses supply scanning, loading and ignore hashes. The
 * helpers walk Entries recursively to count files, sum sizes, flatten paths into a list, and write
 * folder and file records into an ItemList for event logs. The folder type fixed at construction
 * decides IsRoot and the text of FolderDescription.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using GalroVel.CommonUtils;
using GalroVel.Language;


namespace GalroVel.Model
{
    /// <summary>
    /// Abstract folder adapter class
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)] 
    public abstract class BaseBGTFolder : ModelBase, IBGTEntry
    {
        #region Multithreading-oriented tasks
        /// <summary>
        /// Scan the folder
        /// </summary>
        /// <param name="rule"></param>
        public abstract void List(BGTListRule rule, BGToolConfigData configData, List<string> hashIgnoredFiles);

        /// <summary>
        /// Get Hash-ignored files
        /// </summary>
        public abstract List<string> GetHashIgnoredFiles(BGToolConfigData configData);

        /// <summary>
        /// Load Entries
        /// </summary>
        public abstract Task<int> LoadChildEntries(ItemList files, int startIndex, BGToolConfigData configData);
        #endregion

        #region Public Methods
        /// <summary>
        /// Clear Children entries
        /// </summary>
        public void ClearChildren()
        {
            // Only Entries and IgnoredFileEntries are cleared; LastAccessedEntries keeps its
            // items.
            Entries.Clear();
            IgnoredFileEntries.Clear();
        }

        /// <summary>
        /// Recurse mode
        /// </summary>
        public bool Recurse { get; set; }
        
        /// <summary>
        /// 폴더가 루트인지 체크한다.
        /// </summary>
        public bool IsRoot
        {
            get
            {
                // NormalRoot, the two temp roots and RecycleBin count as roots. Every other type
                // does not, including VirtualQuickAccess and VirtualTemporary.
                if (_folderType == BGTFolderType.NormalRoot || _folderType == BGTFolderType.SystemTempRoot || _folderType == BGTFolderType.EnvTempRoot || _folderType == BGTFolderType.RecycleBin)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Gets the number of child files in the folder.
        /// </summary>
        /// <param name="ignoreFile"></param>
        public virtual long GetContainFileCount(bool ignoreFile = true)
        {
            // Counts files across the whole subtree. When ignoreFile is true, hash-ignored files
            // are left out; subfolders are always counted with the default. Example: two normal
            // files, one ignored file and a subfolder holding three normal files give 5, or 6 when
            // ignoreFile is false.
            long count = 0;
            if (Entries.Count != 0)
            {
                foreach (IBGTEntry entry in Entries)
                {
                    if (entry is BaseBGTFile)
                    {
                        // ignoreFile 이 true일경우 해쉬무시 여부를 체크
                        if (ignoreFile ? !((BaseBGTFile)entry).Ignored : true)
                            ++count;
                    }
                    else if (entry is BaseBGTFolder)
                    {
                        count += ((BaseBGTFolder)entry).GetContainFileCount();
                    }
                }
            }
            return count;
        }
        #endregion

        #region Public Property
        /// <summary>
        /// 폴더 정보
        /// XAML에서 속성 > Visibility 사용중
        /// Add button에서 가상폴더는 숨김.
        /// 가상폴더의 경우만 폴더경로를 설명에 넣어줌.
        /// Sublist정보도 넣어줌.
        /// </summary>
        [Obfuscation(Exclude = true)] 
        public string FolderDescription
        {
            get
            {
                // Each read of this property walks the whole subtree twice, once to count and once
                // to size.
                long fileCount = this.GetContainFileCount();
                string folderSize = Utils.FormatBytes(this.GetFolderSize());
                // System temp roots show size and count; environment temp roots also show name and
                // path; every other folder shows just FullPath.
                if (_folderType == BGTFolderType.SystemTempRoot)
                {
                    return string.Format(Properties.Resources.TOOL_ACTION_SYSTEMTEMP_DESCRIPTION, folderSize, fileCount);
                }
                else if (_folderType == BGTFolderType.EnvTempRoot)
                {
                    return string.Format(Properties.Resources.TOOL_ACTION_TEMP_DESCRIPTION, Name, FullPath, folderSize, fileCount);
                }
                return FullPath;
            }
        }

        /// <summary>
        /// Parent folder
        /// </summary>
        [Obfuscation(Exclude = true)] 
        public BaseBGTFolder Parent
        {
            get;
            set;
        }


        /// <summary>
        /// Child elements
        /// </summary>
        [Obfuscation(Exclude = true)] 
        public BGTEntries Entries
        {
            get
            {
                return _entries;
            }
            set
            {
                // Assigning a new collection raises Entries; adding items to the current
                // collection raises only that collection's own change events.
                if (_entries != value)
                {
                    _entries = value;
                    this.Notify("Entries");
                }
            }
        }

        /// <summary>
        /// Last AccessDate Entries
        /// </summary>
        [Obfuscation(Exclude = true)] 
        public BGTEntries LastAccessedEntries
        {
            get
            {
                return _lastAccessedFileEntries;
            }
            set
            {
                if (_lastAccessedFileEntries != value)
                {
                    _lastAccessedFileEntries = value;
                    this.Notify("LastAccessedEntries");
                }
            }
        }
        /// <summary>
        /// Hash-Ignored files
        /// </summary>
        [Obfuscation(Exclude = true)] 
        public BGTEntries IgnoredFileEntries
        {
            get
            {
                return _ignoredFileEntries;
            }
            set
            {
                if (_ignoredFileEntries != value)
                {
                    _ignoredFileEntries = value;
                    this.Notify("IgnoredFileEntries");
                }
            }
        }

        /// <summary>
        /// Folder selectted
        /// </summary>
        [Obfuscation(Exclude = true)] 
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    this.Notify("IsSelected");
                }
            }
        }

        /// <summary>
        /// Physical full path
        /// </summary>
        [Obfuscation(Exclude = true)] 
        public string FullPath { get; set; }

        /// <summary>
        /// Folder name
        /// </summary>
        [Obfuscation(Exclude = true)] 
        public string Name { get; set; }

        #endregion

        #region Fields

        private BGTFolderType _folderType;
        private bool _isSelected;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="name"></param>
        /// <param name="fullPath"></param>
        /// <param name="recurse"></param>
        /// <param name="folderType"></param>
        public BaseBGTFolder(BaseBGTFolder parent, string name, string fullPath, bool recurse, BGTFolderType folderType)
        {
            Parent = parent;
            Name = name;
            FullPath = fullPath;
            Recurse = recurse;
            _folderType = folderType; // Set folder type
            // Zip scanning stays off unless the six-argument constructor is used.
            IsScanZip = false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="name"></param>
        /// <param name="fullPath"></param>
        /// <param name="recurse"></param>
        /// <param name="folderType"></param>
        /// <param name="isScanZip"></param>
        public BaseBGTFolder(BaseBGTFolder parent, string name, string fullPath, bool recurse, BGTFolderType folderType, bool isScanZip) : this(parent, name, fullPath, recurse, folderType)
        {
            Parent = parent;
            Name = name;
            FullPath = fullPath;
            Recurse = recurse;
            _folderType = folderType; // Set folder type
            // After the chained constructor has run, IsScanZip takes the passed value instead of
            // false.
            IsScanZip = isScanZip;
        }
        #endregion
        #region Private Fields
        /// <summary>
        /// All three lists start out as empty collections.
        /// </summary>
        BGTEntries _entries = new BGTEntries();
        BGTEntries _lastAccessedFileEntries = new BGTEntries();
        BGTEntries _ignoredFileEntries = new BGTEntries();
        #endregion

        #region Methods
        /// <summary>
        /// Spid
        /// </summary>
        [Obfuscation(Exclude = true)] 
        public int Spid { get; set; }
        /// <summary>
        /// Ignore
        /// </summary>
        public bool Ignored
        {
            // Folders are never hash-ignored or filtered, and setting either flag throws
            // NotSupportedException.
            get
            {
                return false;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Filter
        /// </summary>
        public bool Filtered
        {
            get
            {
                return false;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Zip scan mode
        /// </summary>
        public bool IsScanZip { get; set; }

        #region Get Filelist (일반)
        /// <summary>
        /// 폴더목록 하위의 파일 리스트 가져오기
        /// </summary> 
        public List<string> GetFileList()
        {
            List<string> fileOnlyEntries = new List<string>();

            // A root that has entries lists its own path first, ahead of its files.
            if (IsRoot && this.Entries.Count != 0)
            {
                fileOnlyEntries.Add(this.FullPath);
            }

            foreach (IBGTEntry entry in this.Entries)
            {
                if (entry is BaseBGTFile)
                {
                    fileOnlyEntries.Add(entry.FullPath);
                }
                else if (entry is BaseBGTFolder)
                {
                    // Subfolder lists are flattened in depth first, in Entries order.
                    List<string> temp = ((BaseBGTFolder)entry).GetFileList();
                    if (temp != null && temp.Count != 0)
                    {
                        fileOnlyEntries.AddRange(temp);
                    }
                }
            }
            return fileOnlyEntries;
        }
        #endregion

        #region Get Filelist (이벤트로그 용)
        public virtual void GetFileListEx(ref ItemList itemList)
        {
            // A root is first written as a spid 0 record, which a virtual folder's
            // LoadChildEntries treats as the base directory for the files that follow. An empty
            // root stops after that record.
            if (IsRoot && !String.IsNullOrEmpty(this.FullPath))
            {
                Folder rootFolderItem = new Folder()
                {
                    name = this.FullPath,
                    spid = 0
                };
                itemList.AddFolder(rootFolderItem);

                if (this.Entries.Count == 0)
                {
                    return;
                }
            }

            // This folder's own record carries its Spid and collects its files. It is added only
            // after the loop, so each subfolder's record comes before its parent's.
            Folder folder = new Folder()
            {
                name = this.FullPath,
                spid = this.Spid
            };

            foreach (IBGTEntry entry in this.Entries)
            {
                // 재활용 파일
                if (entry is BGTRBinFile)
                {
                    var parseName = ((BGTRBinFile)entry).ParseName;
                    var fullpath = ((BGTRBinFile)entry).FullPath;
                    // Recycle-bin files are recorded under ParseName, with size 0 and no dates.
                    folder.AddFile(new FileItem(parseName, fullpath, 0L, null, null, null, null));
                }
                // 재활용 파일이 아닌 파일
                else if (entry is BaseBGTFile && !(entry is BGTRBinFile))  // 제외 조건 "&& !(entry is BGTRBinFile)"이 없으면 재활용 파일이 추가되지 않음
                {
                    var fileEntryName = entry.Name;
                    var fileEntryFullpath = entry.FullPath;
                    var fileEntrySize = ((BaseBGTFile)entry).Size;                          // size 속성은 BGTRBinFile 에서는 항상 0이기 때문에 재활용 파일이 제외됨.
                    DateTime? lastAccessDate = ((BaseBGTFile)entry).LastAccessDate;
                    DateTime? lastModifiyTime = ((BaseBGTFile)entry).LastModifiyTime;
                    folder.AddFile(new FileItem(fileEntryName, fileEntryFullpath, fileEntrySize, lastAccessDate, lastModifiyTime, null, null));
                }

                // 폴더
                else if (entry is BaseBGTFolder)
                {
                    ((BaseBGTFolder)entry).GetFileListEx(ref itemList);
                }
            }
            // A folder with an empty FullPath, such as a virtual folder, adds no record of its own
            // but still passes its subfolders' records through.
            if (!String.IsNullOrEmpty(this.FullPath))
            {
                itemList.AddFolder(folder);
            }
        }
        #endregion

        /// <summary>
        /// Get the total size of files in a folder
        /// </summary>
        public long GetFolderSize()
        {
            // Sums file sizes and descends only into BGTLocalFolder children; other folder kinds
            // add nothing.
            long size = 0;
            if (Entries.Count != 0)
            {
                foreach (IBGTEntry entry in Entries)
                {
                    if (entry is BaseBGTFile)
                    {
                        size += ((BaseBGTFile)entry).Size;
                    }
                    else if (entry is BGTLocalFolder)
                    {
                        size += ((BaseBGTFolder)entry).GetFolderSize();
                    }
                }
            }
            return size;
        }

        /// <summary>
        /// 엔트리 개수만큼 더미생산.
        /// </summary>
        /// <param name="fileCount"></param>
        public void CreateDummyEntries(int fileCount)
        {
            // The placeholders go into a new collection that is then assigned, so Entries notifies
            // once rather than once per item. A count of 0 gives an empty list.
            BGTEntries entries = new BGTEntries();
            for (int i = 0; i < fileCount; ++i)
            {
                entries.Add(new Model.DummyModel.DummyBGTEntry());
            }
            Entries = entries;
        }
        #endregion

        #region ETC
        protected static string GetName(string path)
        {
            // Trailing backslashes are dropped before the last segment is taken. Example:
            // C:\Data\Sub\ gives Sub, and a path without any backslash comes back whole.
            path = path.TrimEnd(new char[] { '\\' });
            int lastSeparator = path.LastIndexOf('\\');
            if (lastSeparator != -1)
            {
                return path.Substring(lastSeparator + 1);
            }
            return path;
        }
        #endregion
    }
}
