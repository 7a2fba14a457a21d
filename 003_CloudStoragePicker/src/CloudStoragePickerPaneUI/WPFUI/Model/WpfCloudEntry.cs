using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CloudStorageService;
using CloudStoragePicker;

namespace CloudStoragePickerPaneUI.WPFUI.Model
{
    /// <summary>
    /// What a file or folder of the WPFUI file pane shows of its picker entry: name, type, dates,
    /// paths and icons (read from the entry once its icon is loaded), what may be done with it,
    /// and, in the Shared with me root, the account it comes from. Placeholders (a new folder or
    /// file being named) have no entry.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class WpfCloudEntry : UIObject, ICloudPageEntry
    {
        protected Picker _picker;
        protected IPickerEntry _entry;
        protected CancellationToken _cancellationToken;

        private string _name;
        private string _type;
        private DateTime? _time;
        private DateTime? _dateCreated;
        private DateTime? _dateTaken;
        private string _parentPath;
        private bool _isEditingNameMode;
        private bool _isFake;
        private string _createInfo;
        private bool _iconsRequested;
        private ImageSource _icon;
        private ImageSource _jumboIcon;
        private ImageSource _smallIcon;
        private string _cloudServiceName;
        private ImageSource _cloudServiceSmallIcon;

        protected WpfCloudEntry()
        {
        }

        /// <summary>
        /// The paths come from the entry: a cloud entry's path starts at its service's name
        /// (Drive\A\b.txt), a local one is its system path; the parent path ends with a separator.
        /// </summary>
        protected WpfCloudEntry(IPickerEntry entry)
        {
            if (entry == null || entry.Entry == null)
                return;
            var cloudEntry = entry.Entry as ICloudEntry;
            if (entry.Picker.Type == PickerType.Picker && cloudEntry != null)
            {
                string path = cloudEntry.Name;
                for (var parent = cloudEntry.Parent; parent != null && parent.Parent != null; parent = parent.Parent)
                    path = parent.Name + Path.DirectorySeparatorChar + path;
                FullPath = entry.ServiceName + Path.DirectorySeparatorChar + path;
                int last = path.LastIndexOf(Path.DirectorySeparatorChar);
                _parentPath = last < 0 ? string.Empty : path.Substring(0, last + 1);
            }
            else
            {
                FullPath = entry.GenerateReadblePath().TrimEnd(Path.DirectorySeparatorChar);
                _parentPath = Path.GetDirectoryName(FullPath) + Path.DirectorySeparatorChar;
            }
        }

        public override string ID
        {
            get { return _entry == null ? string.Empty : _entry.Id; }
        }

        public Picker Picker { get { return _picker; } }

        public IPickerEntry Entry { get { return _entry; } }

        public override string Name
        {
            get { return _name; }
            set { if (_name != value) { _name = value; Notify("Name"); } }
        }

        public override string ToString()
        {
            return _name;
        }

        public string Type
        {
            get { return _type; }
            protected set { if (_type != value) { _type = value; Notify("Type"); } }
        }

        public virtual DateTime? Time
        {
            get { return _time; }
            protected set { if (_time != value) { _time = value; Notify("Time"); } }
        }

        public DateTime? DateCreated
        {
            get { return _dateCreated; }
            protected set { if (_dateCreated != value) { _dateCreated = value; Notify("DateCreated"); } }
        }

        /// <summary>
        /// Once read, every pane showing entries is told, so a list sorted by it sorts anew.
        /// </summary>
        public DateTime? DateTaken
        {
            get { return _dateTaken; }
            protected set
            {
                if (_dateTaken == value)
                    return;
                _dateTaken = value;
                Notify("DateTaken");
                FilePaneNotifier.Instance.LoadDataTakenComplete();
            }
        }

        public string FullPath { get; set; }

        public string ParentPath
        {
            get { return _parentPath; }
            set { if (_parentPath != value) { _parentPath = value; Notify("ParentPath"); } }
        }

        public string SystemPath { get { return _entry.SystemPath; } }

        public SortGroup SortGroup { get; protected set; }

        public bool IsFake
        {
            get { return _isFake; }
            protected set { if (_isFake != value) { _isFake = value; Notify("IsFake"); } }
        }

        /// <summary>
        /// What a placeholder is for (the kind of item being created).
        /// </summary>
        public string CreateInfo
        {
            get { return _createInfo; }
            protected set { if (_createInfo != value) { _createInfo = value; Notify("CreateInfo"); } }
        }

        public bool IsEditingNameMode
        {
            get { return _isEditingNameMode; }
            set { if (_isEditingNameMode != value) { _isEditingNameMode = value; Notify("IsEditingNameMode"); } }
        }

        /// <summary>
        /// In the Shared with me root: the account's name (the service's, when it has one account).
        /// </summary>
        public string CloudServiceName
        {
            get { return _cloudServiceName; }
            set { if (_cloudServiceName != value) { _cloudServiceName = value; Notify("CloudServiceName"); } }
        }

        public ImageSource CloudServiceSmallIcon
        {
            get { return _cloudServiceSmallIcon; }
            set { if (_cloudServiceSmallIcon != value) { _cloudServiceSmallIcon = value; Notify("CloudServiceSmallIcon"); } }
        }

        private ILocalItem LocalItem { get { return _entry == null ? null : _entry.Entry as ILocalItem; } }

        public bool IsHidden { get { return LocalItem != null && LocalItem.IsHidden; } }

        public bool IsSystem { get { return LocalItem != null && LocalItem.IsSystem; } }

        public virtual bool SupportMove { get { return false; } }

        public virtual bool SupportCopy { get { return false; } }

        public virtual bool SupportOpenWith { get { return false; } }

        /// <summary>
        /// A local item the shell won't delete can't be deleted from the pane either.
        /// </summary>
        public bool SupportDelete { get { return _entry.SupportDelete && (LocalItem == null || LocalItem.IsShellItemCanBeDelete); } }

        public bool SupportRename { get { return _entry.SupportRename; } }

        public bool SupportMoveToRecycleBin { get { return _entry.SupportMoveToRecycleBin; } }

        public bool SupportShareLink { get { return _entry.SupportShareLink; } }

        /// <summary>
        /// Edit and print follow the verbs the file's type registers (by its name's extension for
        /// a cloud file).
        /// </summary>
        public bool SupportEdit { get { return _entry != null && _entry.SupportEdit && HasVerb("edit"); } }

        public bool SupportPrint { get { return HasVerb("print"); } }

        private bool HasVerb(string verb)
        {
            try
            {
                if (_entry == null)
                    return false;
                string name = _entry.Picker.Type == PickerType.Picker ? _entry.Name : SystemPath;
                return PickerRegeditOperationForWPF.SupportAction(verb, Path.GetExtension(name));
            }
            catch (Exception)
            {
                return false;
            }
        }

        public virtual Task Rename(IntPtr owner, string newFileName) { throw new NotSupportedException(); }

        public virtual Task Delete() { throw new NotSupportedException(); }

        public virtual Task MoveToRecycleBin(IntPtr owner) { throw new NotSupportedException(); }

        public virtual Task Move(WpfCloudFolder folder) { throw new NotSupportedException(); }

        public IntPtr GetPreviewImage()
        {
            return _entry.GetPreviewThumbnailBitmap();
        }

        public override ImageSource Icon
        {
            get { RequestIcons("Icon"); return _icon; }
            protected set { _icon = value; Notify("Icon"); }
        }

        public override ImageSource JumboIcon
        {
            get { RequestIcons("JumboIcon"); return _jumboIcon; }
            protected set { _jumboIcon = value; Notify("JumboIcon"); }
        }

        public override ImageSource SmallIcon
        {
            get { RequestIcons("SmallIcon"); return _smallIcon; }
            protected set { _smallIcon = value; Notify("SmallIcon"); }
        }

        /// <summary>
        /// The first read of an icon shows what the entry holds now and asks the entry to load its
        /// own; once loaded (on the caller's context, the view's) the asked size is shown anew.
        /// </summary>
        private void RequestIcons(string property)
        {
            if (_entry == null || _iconsRequested)
                return;
            _iconsRequested = true;
            ReadIcons();
            _entry.LoadIcon(_cancellationToken).IgnoreExceptions().ContinueWith(_ =>
            {
                ReadIcons();
                Notify(property);
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void ReadIcons()
        {
            _icon = ToImage(_entry.GetLargeBitmap());
            _jumboIcon = ToImage(_entry.GetJumboBitmap());
            _smallIcon = ToImage(_entry.GetSysSmallBitmap());
        }

        private static ImageSource ToImage(IntPtr bitmap)
        {
            return bitmap == IntPtr.Zero ? null : Imaging.CreateBitmapSourceFromHBitmap(bitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// Shows the icon anew at the next read (the entry changed).
        /// </summary>
        protected void InvalidateIcon()
        {
            _iconsRequested = false;
            Notify("Icon");
        }

        /// <summary>
        /// A placeholder's icon, of the size its view shows, from the system's icon of a file of
        /// its name (which also gives its type) or of a folder.
        /// </summary>
        protected void GenerateNewEntryIcon(IconImages iconImages, ViewPropertyName viewPropertyName, bool isFile)
        {
            CloudStoragePicker.PickerEntry.DisplayInfo info;
            if (isFile)
            {
                info = FileIcon.GetDisplayInfoByFileName(Name, true);
                Type = info.typeName;
            }
            else
            {
                info = FileIcon.GetDisplayInfoByFolderName();
            }
            int index = iconImages.TransferSystemIndex(info.iconIndex, info.shield);
            IntPtr bitmap;
            switch (viewPropertyName)
            {
                case ViewPropertyName.Icon:
                    bitmap = iconImages.GetJumboBmp(index, info.overlayIndex);
                    JumboIcon = ToImage(bitmap);
                    break;
                case ViewPropertyName.Table:
                    bitmap = iconImages.GetSysSmallBmp(index, info.overlayIndex);
                    SmallIcon = ToImage(bitmap);
                    break;
                default:
                    bitmap = iconImages.GetLargeBmp(index, info.overlayIndex);
                    Icon = ToImage(bitmap);
                    break;
            }
            NativeMethods.DestroyIcon(bitmap);
        }
    }
}
