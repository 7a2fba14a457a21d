/*
 * Represents a file on a local disk as a scan entry. The constructor reads the file's name, size
 * and timestamps from a FileInfo once and works out a path relative to the root folder. When the
 * base class first asks for an icon, it is loaded on the UI synchronization context. That load
 * tries the shell thumbnail cache first and falls back to an icon chosen by file extension.
 * GroupName sorts the file into a 30, 60 or 90 day bucket by its last access date.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using GalroVel.DAL;
using GalroVel.CommonUtils;

namespace GalroVel.Model
{
    /// <summary>
    /// Local file class
    /// </summary> 
    [Obfuscation(Exclude = true, ApplyToMembers = true)] 
    public class BGTLocalFile : BaseBGTFile
    {
        private string _name;
        private long _size;
        private bool _isLoaded;

        /// <summary>
        /// Constructor
        /// </summary>
        public BGTLocalFile() : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="fileInfo"></param>
        public BGTLocalFile(BaseBGTFolder parent, BaseBGTFolder rootFolder, FileInfo fileInfo)
            : base(parent, rootFolder, fileInfo.FullName)
        {

            // When the root belongs to a quick-access or deduplicator virtual folder, the whole
            // path is kept as RelativePath instead of being cut against the root's path.
            if(rootFolder.Parent!=null && (rootFolder.Parent is BGTVirtualQuickAccessFolder || rootFolder.Parent is BGTVirtualDeduplicatorFolder || rootFolder is BGTVirtualDeduplicatorFolder))
            {
                this.RelativePath = FullPath;
            }
            else
            {
                // Example: root C:\Data and file C:\Data\a\b.txt give a\b.txt once the root and
                // the leading backslash are removed, and GetDirectoryName yields a. A file
                // directly under the root yields an empty string.
                this.RelativePath = Path.GetDirectoryName(FullPath.Replace(rootFolder.FullPath, string.Empty).TrimStart(new char[] { '\\' }));
            }
            LoadInfo(fileInfo);
        }
        
        /// <summary>
        /// Load infomation
        /// </summary>
        /// <param name="fileInfo"></param>
        private void LoadInfo(FileInfo fileInfo)
        {
            // The _isLoaded flag makes this run only once; later calls keep the first values.
            if (!_isLoaded)
            {
                _name = fileInfo.Name;
                _size = fileInfo.Length;
                LastAccessDate = fileInfo.LastAccessTime;
                LastModifiyTime = fileInfo.LastWriteTime;
                _isLoaded = true;
            }
        }

        /// <summary>
        /// File name
        /// </summary>
        public override string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                }
            }
        }

        /// <summary>
        /// File size
        /// </summary>
        public override long Size
        {
            get
            {
                return _size;
            }
        }

        /// <summary>
        /// Load small icon
        /// </summary>
        protected override Task LoadSmallIcon()
        {
            // The task runs on the scheduler of the caller's synchronization context, so SmallIcon
            // is set on that thread.
            return Task.Factory.StartNew(() =>
            {
                if (!String.IsNullOrEmpty(this.FullPath))
                {
                    // Attempt to use Window7 thumb cache.
                    try
                    {
                        // IconOnly with InCacheOnly asks only for an already cached icon; any
                        // exception drops to the icon looked up by extension.
                        SmallIcon = Thumbnail.GetBitmapSource(this.FullPath, Thumbnail.Small, Win32.SIIGBF.IconOnly | Win32.SIIGBF.InCacheOnly);
                    }
                    catch (Exception) // Failed to get Thumbs.db cache
                    {
                        // Try GetSmallIconFromExtension
                        var icon = ShellIcon.GetSmallIconFromExtension(Path.GetExtension(this.FullPath));
                        SmallIcon = ShellIcon.GetBitmapSmallIconWithIcon(icon);
                    }
                }
            }, System.Threading.CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Group name
        /// </summary>
        public string GroupName
        {
            get
            {
                return LoadGroupName(LastAccessDate);
            }
        }

        /// <summary>
        /// Files last accessed 90 or more days ago get the 90 label, those from 60 to 90 days ago
        /// get 60, and anything newer gets 30. A null date makes both comparisons false and lands
        /// in the 30 group. Example: a file accessed 75 days ago fails the first test and passes
        /// the second, giving 60.
        /// </summary>
        private string LoadGroupName(DateTime? lastAccessDate)
        {
            var now = DateTime.Now;
            var range = now.AddDays(-90.0);
            if (range >= lastAccessDate)
            {
                return string.Format(GalroVel.Properties.Resources.GROUP_NAME_DAYS, "90");
            }
            range = now.AddDays(-60.0);
            if (range >= lastAccessDate)
            {
                return string.Format(GalroVel.Properties.Resources.GROUP_NAME_DAYS, "60");
            }
            return string.Format(GalroVel.Properties.Resources.GROUP_NAME_DAYS, "30");
        }
    }
}
