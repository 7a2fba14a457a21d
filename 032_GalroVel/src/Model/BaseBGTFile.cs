using System;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;
using GalroVel.DAL;
using GalroVel.CommonUtils;

namespace GalroVel.Model
{
    /// <summary>
    /// File Adapter
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)] 
    public abstract class BaseBGTFile : ModelBase, IBGTEntry
    {

        #region Static Member
        /// <summary>
        /// Shared by all files. It is made lazily in DefaultFileIcon and not locked. Held as object
        /// (a BitmapSource) so the class loads where WPF is absent (the scan runs under Mono).
        /// </summary>
        static object _fileIcon;
        #endregion

        #region Abstract Properties
        /// <summary>
        /// File size
        /// </summary>
        public abstract long Size { get; }

        /// <summary>
        /// Name
        /// </summary>
        public abstract string Name { get; set; }
        #endregion

        #region Abstract Methods
        /// <summary>
        /// Load small icon
        /// </summary>
        protected abstract Task LoadSmallIcon();
        #endregion

        #region Static Property
        BitmapSource DefaultFileIcon
        {
            get
            {
                try
                {
                    // If loading fails, the exception is swallowed and null is returned. Loading
                    // is tried again on the next access.
                    if (_fileIcon == null)
                    {
                        var bitmap = new BitmapImage();
                        bitmap.BeginInit();
                        // OnLoad decodes the image right away, so the bitmap does not keep the
                        // stream open after EndInit.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.DecodePixelWidth = 16;
                        bitmap.DecodePixelHeight = 16;
                        bitmap.UriSource = new Uri("pack://application:,,,/GalroVel;component/Resources/Generic.ico");
                        bitmap.EndInit();
                        _fileIcon = bitmap;
                    }
                }
                catch (Exception)
                {
                }

                return (BitmapSource)_fileIcon;
            }
        }
        #endregion

        #region Public Property
        /// <summary>
        /// The default is -1, set in both constructors.
        /// </summary>
        public int GroupIndex { get; set; }

        /// <summary>
        /// Ignore File
        /// </summary>
        public bool Ignored
        {
            get
            {
                return _ignored;
            }
            set
            {
                // Change notice is raised only on a real change, so bindings do not refresh for
                // nothing.
                if (_ignored == value) return;
                _ignored = value;
                this.Notify("Ignored");
            }
        }

        /// <summary>
        /// Filtered File
        /// </summary>
        public bool Filtered
        {
            get
            {
                return _filtered;
            }
            set
            {
                if (_filtered == value) return;
                _filtered = value;
                this.Notify("Filtered");
            }
        }

        /// <summary>
        /// Check-box State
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
                if (_isSelected == value) return;
                _isSelected = value;
                this.Notify("IsSelected");
            }
        }

        /// <summary>
        /// SmallIcon
        /// </summary>
        public BitmapSource SmallIcon
        {
            get
            {
                // Icon loading is started and not awaited. The default icon is shown until the
                // setter raises SmallIcon, and each read before then starts one more load.
                if (_smallIcon == null)
                {
                    LoadSmallIcon();
                    return DefaultFileIcon;
                }
                return (BitmapSource)_smallIcon;
            }
            set
            {
                if (_smallIcon != value)
                {
                    _smallIcon = value;
                    this.Notify("SmallIcon");
                }

            }
        }

        /// <summary>
        /// Physical full path
        /// </summary>
        public string FullPath { get; set; }

        /// <summary>
        /// Physical relative path
        /// </summary>
        public string RelativePath { get; set; }

        /// <summary>
        /// Parent folder
        /// </summary>
        public BaseBGTFolder Parent { get; set; }

        /// <summary>
        /// Root folder
        /// </summary>
        public BaseBGTFolder RootFolder { get; set; }

        /// <summary>
        /// Last access date
        /// </summary> 
        public System.DateTime? LastAccessDate { get; set; }


        /// <summary>
        /// Filled from the file's last write time.
        /// </summary>
        public System.DateTime? LastModifiyTime { get; set; }

        #region "Reset 검색 관련한 Filed들"
        [Obfuscation(Exclude = true)]
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    this.Notify("Enabled");

                }
            }
        }
        #endregion
        #endregion

        #region Fields
        private bool _enabled = true;
        private object _smallIcon; // a BitmapSource, see _fileIcon
        private bool _ignored;   // Ignore files in the hash catalog
        private bool _filtered;   // Position does not match keyword
        private bool _isSelected;

        #endregion

        #region Constructors
        /// <summary>
        /// Empty constructor
        /// </summary>
        public BaseBGTFile() : base()
        {
            // The default constructor leaves Parent, RootFolder and FullPath null.
            this.GroupIndex = -1;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        public BaseBGTFile(BaseBGTFolder parent, BaseBGTFolder rootFolder, string fullPath) : base()
        {
            this.Parent = parent;
            this.RootFolder = rootFolder;
            this.FullPath = fullPath;
            this.GroupIndex = -1;
        }
        #endregion

    }
}
