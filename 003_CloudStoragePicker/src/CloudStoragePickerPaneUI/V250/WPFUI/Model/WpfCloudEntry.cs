/*
 * Wraps a picker entry as a bindable WPF item for the file pane. The constructor derives the
 * display full path and parent path. Properties pass through capability flags and local shell
 * attributes from the wrapped entry, and setters raise change notifications by property name.
 * Icons load lazily: the first read of Icon, JumboIcon or SmallIcon starts one asynchronous
 * LoadIcon on the entry and returns whatever bitmaps the entry has now. When that load completes,
 * all three bitmaps are rebuilt on the captured synchronization context and the property that was
 * read is notified. Subclasses set _entry, _picker and _cancellationToken and override the file
 * operations, which otherwise throw NotSupportedException.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CloudStorageService;
using CloudStoragePicker;
using PickerEntry = CloudStoragePicker.PickerEntry;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Model
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class WpfCloudEntry : UIObject, ICloudPageEntry
    {
        protected Picker _picker;
        /// <summary>
        /// Passed to the entry's LoadIcon call; a default token never cancels.
        /// </summary>
        protected CancellationToken _cancellationToken;
        /// <summary>
        /// The base constructor assigns none of _picker, _cancellationToken or _entry. Until a
        /// subclass sets _entry, ID returns an empty string and the icon getters only return
        /// whatever icon fields were set directly.
        /// </summary>
        protected IPickerEntry _entry;
        protected bool _isFake;
        protected string _createInfo;

        private string _name;
        private ImageSource _icon;
        private ImageSource _jumboIcon;
        private ImageSource _smallIcon;
        private string _type;
        private DateTime? _dateTaken;
        private DateTime? _dateCreated;
        private DateTime? _time;
        private bool _isEditingNameMode;
        /// <summary>
        /// True once an icon load has been started; InvalidateIcon clears it so the next icon read
        /// starts a fresh load.
        /// </summary>
        private bool _isAsynLoadedIcon;
        /// <summary>
        /// When non-empty it ends with a directory separator; it is empty for an item directly
        /// under a cloud root.
        /// </summary>
        private string _parentPath;
        private string _fullPath;
        private string _attributes;
        private FileAttributes? _fileAttributes;

        public WpfCloudEntry()
        { }

        /// <summary>
        /// With a null entry or a null inner Entry, both _fullPath and _parentPath stay null. For a
        /// cloud picker the path is rebuilt from the ICloudEntry parent chain. Other pickers keep
        /// the readable path and take its directory.
        /// </summary>
        public WpfCloudEntry(IPickerEntry entry)
        {
            if (entry != null && entry.Entry != null)
            {
                var entryPath = entry.GenerateReadblePath().TrimEnd(Path.DirectorySeparatorChar);
                _fullPath = entryPath;
                if (entry.Picker.Type == PickerType.Picker)
                {
                    // If the inner entry is not an ICloudEntry, _parentPath stays null and
                    // _fullPath keeps the trimmed readable path.
                    if (entry.Entry is ICloudEntry cloudEntry)
                    {
                        var sb = new StringBuilder(cloudEntry.Name);
                        // The loop stops before the topmost ancestor, whose name is left out. For
                        // root > Docs > Work > a.txt, sb goes a.txt, Work\a.txt, Docs\Work\a.txt
                        // and stops at root.
                        for (cloudEntry = cloudEntry.Parent; cloudEntry != null && cloudEntry.Parent != null; cloudEntry = cloudEntry.Parent)
                        {
                            sb.Insert(0, Path.DirectorySeparatorChar).Insert(0, cloudEntry.Name);
                        }

                        entryPath = sb.ToString();

                        // Continuing the example, a service name S gives S\Docs\Work\a.txt.
                        _fullPath = entryPath.Insert(0, Path.DirectorySeparatorChar.ToString()).Insert(0, entry.ServiceName);

                        // No separator means the item sits directly under the root, so its parent
                        // path is empty. Otherwise Docs\Work\a.txt gives Docs\Work\ with a
                        // trailing separator.
                        var position = entryPath.LastIndexOf(Path.DirectorySeparatorChar);
                        if (position == -1)
                        {
                            _parentPath = string.Empty;
                            return;
                        }
                        _parentPath = entryPath.Substring(0, position);
                        _parentPath = _parentPath + Path.DirectorySeparatorChar.ToString();
                    }
                }
                else
                {
                    _parentPath = Path.GetDirectoryName(entryPath);
                    _parentPath = _parentPath + Path.DirectorySeparatorChar.ToString();
                }
            }
        }       

        public override string ID
        {
            get {
                if (_entry != null)
                {
                    return _entry.Id;
                }
                return string.Empty;
            }
        }

        public Picker Picker
        {
            get { return _picker; }
        }

        public IPickerEntry Entry
        {
            get { return _entry; }
        }

        /// <summary>
        /// Checks whether the verb is registered for the entry's extension. The extension comes
        /// from the display name for cloud pickers and from SystemPath otherwise. Any exception
        /// yields false.
        /// </summary>
        private bool SupportAction(string action)
        {
            try
            {
                if (Entry == null)
                {
                    return false;
                }

                string extension = Entry.Picker.Type == PickerType.Picker ? Path.GetExtension(Entry.Name) : Path.GetExtension(SystemPath);
                return PickerRegeditOperationForWPF.SupportAction(action, extension);
            }
            catch
            {
                return false;
            }
        }

        public bool SupportEdit
        {
            get
            {
                // Editing needs both the entry's own flag and a registered edit verb for the
                // extension.
                return _entry != null && _entry.SupportEdit && SupportAction("edit");
            }
        }

        public bool SupportPrint
        {
            get
            {
                return SupportAction("print");
            }
        }

        /// <summary>
        /// These default to false here; WpfCloudFile overrides SupportOpenWith, SupportMove and
        /// SupportCopy.
        /// </summary>
        public virtual bool SupportOpenWith
        {
            get { return false; }
        }
        
        public virtual bool SupportMove
        {
            get { return false; }
        }

        public override string ToString()
        {
            return _name;
        }

        public bool SupportDelete
        {
            // Requires _entry to be set. Local shell items can additionally refuse deletion
            // through IsCanBeDelete.
            get { return _entry.SupportDelete && IsCanBeDelete; }
        }

        public bool SupportRename
        {
            get { return _entry.SupportRename; }
        }

        public virtual bool SupportCopy
        {
            get { return false; }
        }

        public bool SupportMoveToRecycleBin
        {
            get { return _entry.SupportMoveToRecycleBin; }
        }

        public bool SupportShareLink
        {
            get { return _entry.SupportShareLink; }
        }

        public override string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    Notify("Name");
                }
            }
        }

        public override ImageSource Icon
        {
            get {
                // The callback runs synchronously on every read and fills _icon from the entry's
                // current bitmaps only while the field is still null; the asynchronous reload
                // replaces it later.
                LoadViewIcons(ViewPropertyName.TallRows, () =>
                {
                    if (_icon == null)
                        SetIcons();
                });

                return _icon;
            }
            protected set
            {
                _icon = value;
                Notify("Icon");
            }
        }

        public override ImageSource JumboIcon
        {
            get
            {
                LoadViewIcons(ViewPropertyName.Icon, () =>
                {
                    if (_jumboIcon == null)
                        SetIcons();
                });

                return _jumboIcon;
            }
            protected set
            {
                _jumboIcon = value;
                Notify("JumboIcon");
            }
        }

        public override ImageSource SmallIcon
        {
            get
            {
                LoadViewIcons(ViewPropertyName.Table, () =>
                {
                    if (_smallIcon == null)
                        SetIcons();
                });

                return _smallIcon;
            }
            protected set
            {
                _smallIcon = value;
                Notify("SmallIcon");
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }
            protected set
            {
                if (_type != value)
                {
                    _type = value;
                    Notify("Type");
                }
            }
        }

        public string ParentPath
        {
            get { return _parentPath; }
            set
            {
                if (_parentPath != value)
                {
                    _parentPath = value;
                    Notify("ParentPath");
                }
            }
        }

        /// <summary>
        /// Unlike most setters here, FullPath and FileAttributes raise no change notification, so
        /// bindings to them do not refresh when they change.
        /// </summary>
        public string FullPath
        {
            get
            {
                return _fullPath;
            }
            set
            {
                if (_fullPath != value)
                {
                    _fullPath = value;
                }
            }
        }

        public DateTime? DateTaken
        {
            get
            {
                return _dateTaken;
            }
            protected set
            {
                if (_dateTaken != value)
                {
                    _dateTaken = value;
                    Notify("DateTaken");
                    // notify all instances that date taken is loaded, so they may sort anew
                    FilePaneNotifier.Instance.LoadDataTakenComplete();
                }
            }
        }

        public DateTime? DateCreated
        {
            get
            {
                return _dateCreated;
            }
            protected set
            {
                if (_dateCreated != value)
                {
                    _dateCreated = value;
                    Notify("DateCreated");
                }
            }
        }

        public string Attributes
        {
            get { return _attributes; }
            protected set
            {
                if (_attributes != value)
                {
                    _attributes = value;
                    Notify("Attributes");
                }
            }
        }

        public FileAttributes? FileAttributes
        {
            get
            {
                return _fileAttributes;
            }
            protected set
            {
                if (_fileAttributes != value)
                {
                    _fileAttributes = value;
                }
            }
        }

        public virtual DateTime? Time
        {
            get
            {
                return _time;
            }
            protected set
            {
                if (_time != value)
                {
                    _time = value;
                    Notify("Time");
                }
            }
        }

        public IntPtr GetPreviewImage()
        {
            return _entry.GetPreviewThumbnailBitmap();
        }

        /// <summary>
        /// Raising Icon makes a binding to Icon re-read the getter. That read starts a new LoadIcon
        /// and rebuilds all three bitmaps.
        /// </summary>
        protected void InvalidateIcon()
        {
            _isAsynLoadedIcon = false;
            Notify("Icon");

        }

        public string SystemPath
        {
            get
            {
                return Entry.SystemPath;
            }
        }

        public bool IsEditingNameMode
        {
            get
            {
                var localItem = _entry != null && _entry.Entry != null ? _entry.Entry as ILocalItem : null;
                // Outside cloud pickers, a local item that the shell says cannot be renamed, and
                // whose system path no longer exists as a file or directory, always reads false.
                // Otherwise the stored flag is returned, so setting true can still read back
                // false.
                if (_entry != null && _entry.Picker != null && _entry.Picker.Type != PickerType.Picker && localItem != null && !localItem.IsShellItemCanRename && !File.Exists(_entry.SystemPath) && !Directory.Exists(_entry.SystemPath))
                {
                    return false;
                }
                return _isEditingNameMode;
            }
            set
            {
                if (_isEditingNameMode != value)
                {
                    _isEditingNameMode = value;
                    Notify("IsEditingNameMode");
                }
            }
        }

        public SortGroup SortGroup
        {
            get;
            protected set;
        }

        public bool IsHidden
        {
            get
            {
                if (_entry != null)
                {
                    var localItem = _entry.Entry as ILocalItem;
                    if (localItem != null)
                    {
                        return localItem.IsHidden;
                    }
                }
                return false;
            }
        }

        public bool IsSystem
        {
            get
            {
                if (_entry != null)
                {
                    var localItem = _entry.Entry as ILocalItem;
                    if (localItem != null)
                    {
                        return localItem.IsSystem;
                    }
                }

                return false;
            }

        }

        /// <summary>
        /// An entry that is not a local item counts as deletable. Only local shell items can
        /// refuse, and a missing entry gives false.
        /// </summary>
        public bool IsCanBeDelete
        {
            get
            {
                if (_entry != null)
                {
                    var localItem = _entry.Entry as ILocalItem;
                    return localItem == null || localItem.IsShellItemCanBeDelete;
                }

                return false;
            }
        }

        public bool IsFake
        {
            get
            {
                return _isFake;
            }
            protected set
            {
                if (_isFake != value)
                {
                    _isFake = value;
                    Notify("IsFake");
                }
            }

       
        }

        public string CreateInfo
        {
            get
            {
                return _createInfo;
            }
            protected set
            {
                if (_createInfo != value)
                {
                    _createInfo = value;
                    Notify("CreateInfo");
                }
            }

           
        }

        /// <summary>
        /// 指定新文件名或文件夹名的重命名方法
        /// </summary>
        public virtual Task Rename(IntPtr owner, string newFileName) { throw new NotSupportedException(); }

        /// <summary>
        /// WpfCloudFile overrides all four of these operations.
        /// </summary>
        public virtual Task Delete() { throw new NotSupportedException(); }

        public virtual Task MoveToRecycleBin(IntPtr owner) { throw new NotSupportedException(); }

        public virtual Task Move(WpfCloudFolder folder) { throw new NotSupportedException(); }

        /// <summary>
        /// Starts at most one icon load per invalidation. The continuation uses
        /// TaskScheduler.FromCurrentSynchronizationContext, which throws on a thread without a
        /// synchronization context, so icons must be read on the UI thread. It runs only if the
        /// load ran to completion. It rebuilds all three bitmaps but notifies only the property
        /// matching viewPropertyName; TallRows and any other value map to Icon.
        /// </summary>
        private void LoadViewIcons(ViewPropertyName viewPropertyName, Action setIconAction)
        {
            if (_entry != null)
            {
                if (!_isAsynLoadedIcon)
                {
                    _isAsynLoadedIcon = true;
                    _entry.LoadIcon(_cancellationToken).IgnoreExceptions().ContinueWith(_ =>
                    {
                        SetIcons();
                        switch (viewPropertyName)
                        {
                            case ViewPropertyName.Icon:
                                Notify("JumboIcon");
                                break;
                            case ViewPropertyName.Table:
                                Notify("SmallIcon");
                                break;
                            default:
                                Notify("Icon");
                                break;
                        }
                    }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());   
                }

                // Runs right after the load is started, not after it finishes, so the first read
                // gets the entry's bitmaps as they are at that moment.
                setIconAction();
            }

        }

        /// <summary>
        /// Converts the entry's large, jumbo and small system bitmaps into WPF BitmapSources. Each
        /// setter raises its own notification, and all three are rebuilt whichever view asked.
        /// </summary>
        private void SetIcons()
        {
            var imagePointer = _entry.GetLargeBitmap();
            Icon = Imaging.CreateBitmapSourceFromHBitmap(imagePointer, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            imagePointer = _entry.GetJumboBitmap();
            JumboIcon = Imaging.CreateBitmapSourceFromHBitmap(imagePointer, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            imagePointer = _entry.GetSysSmallBitmap();
            SmallIcon = Imaging.CreateBitmapSourceFromHBitmap(imagePointer, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// Builds one icon from the system icon list for an item with no picker entry, such as a
        /// placeholder. For files the display info comes from Name, so Name must be set first, and
        /// Type is filled from it. Folders get the generic folder info and keep their Type. The
        /// index is mapped through TransferSystemIndex with the shield flag. Only the bitmap for
        /// the requested view is built, with Icon as the fallback.
        /// </summary>
        protected void GenerateNewEntryIcon(IconImages iconImages, ViewPropertyName viewPropertyName, bool isFile)
        {
            IntPtr imagePointer = IntPtr.Zero;

            PickerEntry.DisplayInfo displayInfo;

            if (isFile)
            {
                displayInfo = FileIcon.GetDisplayInfoByFileName(Name, true);
                Type = displayInfo.typeName;
            }
            else
            {
                displayInfo = FileIcon.GetDisplayInfoByFolderName();
            }
            displayInfo.iconIndex = iconImages.TransferSystemIndex(displayInfo.iconIndex, displayInfo.shield);
            switch (viewPropertyName)
            {
                case ViewPropertyName.Icon:
                    imagePointer = iconImages.GetJumboBmp(displayInfo.iconIndex, displayInfo.overlayIndex);
                    JumboIcon = Imaging.CreateBitmapSourceFromHBitmap(imagePointer, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

                    break;
                case ViewPropertyName.Table:
                    imagePointer = iconImages.GetSysSmallBmp(displayInfo.iconIndex, displayInfo.overlayIndex);
                    SmallIcon = Imaging.CreateBitmapSourceFromHBitmap(imagePointer, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    break;
                default:
                    imagePointer = iconImages.GetLargeBmp(displayInfo.iconIndex, displayInfo.overlayIndex);
                    Icon = Imaging.CreateBitmapSourceFromHBitmap(imagePointer, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    break;
            }
            NativeMethods.DestroyIcon(imagePointer);
        }
    }
}
