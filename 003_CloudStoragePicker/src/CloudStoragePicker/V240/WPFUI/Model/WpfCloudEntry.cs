/*
 * Wraps a picker entry as a bindable item for a file pane. It derives display paths from the
 * entry, reports capability flags from the entry and its local item, and raises change
 * notifications from its setters. Icons load lazily: the first read of Icon, JumboIcon or
 * SmallIcon starts one asynchronous icon load on the entry, and when that completes SetIcons
 * rebuilds all three bitmaps on the captured synchronization context. Subclasses must set _entry,
 * _picker and _cancellationToken and override the file operations. Placeholder entries with no
 * picker entry get their icons from GenerateNewEntryIcon instead.
 */
using CloudStoragePicker;
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static CloudStoragePicker.PickerEntryExtension;


using CloudStorageService;
using UIObject = CloudStoragePickerPaneUI.UIObject;

namespace CloudStoragePicker.V240.WPFUI.Model
{
    //
    // ##### Entry Class #####
    //

    /// <summary>
    /// instance of this class assigned for each entry in the <see cref="FilePane"/>
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class WpfCloudEntry : UIObject
    {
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
        /// Set once an asynchronous icon load has been started, so LoadViewIcons starts at most one
        /// load until InvalidateIcon clears the flag.
        /// </summary>
        private bool _isAsynLoadedIcon;
        private string _parentPath;
        private bool _isSearchEntry;
        private string _fullPath;


        /// <summary>
        /// The base constructors assign none of these, so ID is empty and Picker and Entry are null
        /// until a subclass fills them.
        /// </summary>
        protected Picker _picker;
        protected CancellationToken _cancellationToken;
        protected IPickerEntry _entry;
        protected bool _isFake;
        protected string _createInfo;

        /// <summary>
        /// Leaves the entry, paths and icons null; used for placeholder entries whose icons come
        /// from GenerateNewEntryIcon.
        /// </summary>
        public WpfCloudEntry()
        {

        }

        public WpfCloudEntry(IPickerEntry entry)
        {
            // With no entry or no underlying item, both ParentPath and FullPath stay null.
            if (entry == null || entry.Entry == null) { return; }

            // The trailing separator is trimmed, so "Svc\A\f.txt\" becomes "Svc\A\f.txt". This is
            // the full path unless the DriveApi branch replaces it.
            var path = entry.GenerateReadblePath().TrimEnd(Path.DirectorySeparatorChar);
            _fullPath = path;
            // For DriveApi entries the readable path is replaced by one rebuilt from the item's
            // parent chain, prefixed with the service name.
            if (entry.Picker.Type == PickerType.DriveApi)
            {
                var temp = entry.Entry;
                if (temp != null)
                {
                    var builder = new System.Text.StringBuilder(temp.Name);
                    temp = temp.Parent;//Entry's parent
                    // The item whose Parent is null (the root) is never prepended. For f.txt in
                    // folder A under the root: the builder starts as "f.txt", A is prepended to
                    // give "A\f.txt", then the loop stops at the root, so FullPath is
                    // "Service\A\f.txt" and ParentPath is "A\".
                    while (temp != null && temp.Parent != null)
                    {
                        builder.Insert(0, Path.DirectorySeparatorChar)
                          .Insert(0, temp.Name); ;
                        temp = temp.Parent;
                    }

                    path = builder.ToString();
                    _fullPath = path.Insert(0, Path.DirectorySeparatorChar.ToString())
                          .Insert(0, entry.ServiceName);

                    var lastIndex = path.LastIndexOf(Path.DirectorySeparatorChar);
                    // An item directly under the root has no separator in its path, so its parent
                    // is an empty string with no trailing separator.
                    if (lastIndex == -1)
                    {
                        _parentPath = string.Empty;
                        return;
                    }
                    _parentPath = path.Substring(0, lastIndex);
                    _parentPath += Path.DirectorySeparatorChar.ToString();
                    return;
                }
            }

            // For "C:\A\f.txt" this gives "C:\A\". Where GetDirectoryName returns null, as for a
            // root path, the concatenation leaves just the separator.
            _parentPath = Path.GetDirectoryName(path);
            _parentPath += Path.DirectorySeparatorChar.ToString();

        }

        public override string ID => (_entry != null) ? _entry.Id : string.Empty;

        public Picker Picker => _picker;

        public IPickerEntry Entry => _entry;

        /// <summary>
        /// The extension comes from the item name for DriveApi pickers and from the system path
        /// otherwise, and it is looked up together with the action verb. Any exception, such as
        /// reading SystemPath with no entry, yields false.
        /// </summary>
        private bool SupportAction(string action)
        {
            try
            {
                if (Entry == null) { return false; }
                var extension = Entry.Picker.Type == PickerType.DriveApi ? Path.GetExtension(Entry.Name) : Path.GetExtension(this.SystemPath);

                return PickerRegeditOperationForWPF.SupportAction(action, extension);
            }
            catch
            {

                return false;
            }
        }

        /// <summary>
        /// Re-evaluated on every read; the result is not cached.
        /// </summary>
        public bool supportEdit => SupportAction("edit");
        public bool SupportPrint => SupportAction("print");

        public virtual bool SupportOpenWith => false;
        public virtual bool SupportMove => false;
        public override string ToString()
        {
            return _name;
        }

        /// <summary>
        /// These members read _entry without a null check, so they need a real entry. Delete
        /// additionally requires that any local item allows deletion.
        /// </summary>
        public bool SupportDelete => _entry.SupportDelete && IsCanBeDelete;

        public bool SupportRename => _entry.SupportRename;

        public virtual bool SupportCopy => false;

        public bool SupportMoveToRecycleBin => _entry.SupportMoveToRecycleBin;

        public bool SupportShareLink => _entry.SupportShareLink;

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
                    Notify("Name");
                }
            }
        }

        /// <summary>
        /// Each read goes through LoadViewIcons. The first read returns icons built synchronously
        /// from the entry's current bitmaps, and the finished asynchronous load later replaces them
        /// through the setters.
        /// </summary>
        public override ImageSource Icon
        {
            get
            {
                LoadViewIcons(ViewPropertyName.TallRows, () =>
                {
                    if (_icon == null)
                    {
                        SetIcons();
                    }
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
                    {
                        SetIcons();
                    }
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
                    {
                        SetIcons();
                    }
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
            get
            {
                return _parentPath;
            }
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
        /// Unlike the other path setters, this one raises no change notification.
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

        public bool IsSearchEntry
        {
            get
            {
                return _isSearchEntry;
            }
            set
            {
                if (_isSearchEntry != value)
                {
                    _isSearchEntry = value;
                    Notify("IsSearchEntry");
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
                    // Runs on every change, including a change to null, so the pane singleton is
                    // told each time a date-taken value settles.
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
            return PickerEntryExtension.GetPreviewThumbnailBitmap(_entry);
        }

        /// <summary>
        /// Clearing the flag lets the next Icon read start a fresh asynchronous load. Only "Icon"
        /// is notified, so bindings re-read that getter, which triggers the load.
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
                // Requires Entry to be set.
                return Entry.SystemPath;
            }
        }

        public bool IsEditingNameMode
        {
            get
            {
                // For non-DriveApi local items that the shell cannot rename, editing mode is
                // reported only while the file or folder still exists on disk. Otherwise the
                // stored flag is returned.
                var localItem = _entry != null && _entry.Entry != null ? _entry.Entry as ILocalItem : null;
                if (_entry != null && _entry.Picker != null && _entry.Picker.Type != PickerType.DriveApi && localItem != null && !localItem.IsShellItemCanRename)
                {
                    //1. Is not a cloud file entry.
                    //2. Is a cloud file entry but can't get a shellItem, it means the entry is not synced to local.
                    if (!File.Exists(_entry.SystemPath) && !Directory.Exists(_entry.SystemPath))
                    {
                        //Files or folders need to rename can not be IsEditingNameMode.
                        return false;
                    }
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

        public SortGroup SortGroup { get; protected set; }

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
        /// No entry gives false; an entry without a local item gives true; a local item defers to
        /// its shell delete flag.
        /// </summary>
        public bool IsCanBeDelete
        {
            get
            {
                if (_entry != null)
                {
                    var localEntry = _entry.Entry as ILocalItem;
                    return localEntry == null || localEntry.IsShellItemCanBeDelete;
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



        //
        // ##### public functions #####
        //

        public virtual Task Rename(string newFileName)
        {
            // The default operations throw synchronously instead of returning a faulted task, so
            // callers need an override or a try block.
            throw new NotSupportedException();
        }

        public virtual Task Delete()
        {
            throw new NotSupportedException();
        }

        public virtual Task MoveToRecycleBin(IntPtr owner)
        {
            throw new NotSupportedException();
        }

        public virtual Task Move(WpfCloudFolder folder)
        {
            throw new NotSupportedException();
        }

        //
        // ##### private functions #####
        //
        private void LoadViewIcons(ViewPropertyName viewPropertyName, Action setIconAction)
        {
            // Without an entry nothing runs, including setIconAction, so placeholder icons set by
            // GenerateNewEntryIcon are never overwritten.
            if (_entry != null)
            {
                if (!_isAsynLoadedIcon)
                {
                    _isAsynLoadedIcon = true;
                    // TaskScheduler.FromCurrentSynchronizationContext is captured at the time of
                    // the read, so the getter must run on a thread with a synchronization context,
                    // such as the UI thread, or it throws InvalidOperationException. The
                    // continuation runs only after the load completes successfully.
                    _entry.LoadIcon(_cancellationToken).IgnoreExceptions().ContinueWith((task) =>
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
                            case ViewPropertyName.TallRows:
                            default:
                                Notify("Icon");
                                break;
                        }
                    }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
                }

                // Runs synchronously on every read. It fills all three icons only when the backing
                // field for the requesting view is still null.
                setIconAction();
            }
        }

        /// <summary>
        /// Converts the large, jumbo and small bitmap handles into BitmapSources through the
        /// setters, so each of the three raises its own notification.
        /// </summary>
        private void SetIcons()
        {
            var handle = PickerEntryExtension.GetLargeBitmap(_entry);
            Icon = Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            handle = PickerEntryExtension.GetJumboBitmap(_entry);
            JumboIcon = Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            handle = PickerEntryExtension.GetSysSmallBitmap(_entry);
            SmallIcon = Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// Used for entries without a picker entry. For files, the type name and icon come from
        /// Name, so Name must already be set. Folders use the generic folder display info. Only the
        /// bitmap for the requested view is built.
        /// </summary>
        protected void GenerateNewEntryIcon(IconImages iconImages, ViewPropertyName viewPropertyName, bool isFile)
        {
            IntPtr handle = IntPtr.Zero;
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

            // Maps the display-info icon index, including the shield state, into the index space
            // that iconImages uses before any bitmap is fetched.
            displayInfo.iconIndex = iconImages.TransferSystemIndex(displayInfo.iconIndex, displayInfo.shield);
            //Generate icon by ShellEntry.DisplayInfo.
            switch (viewPropertyName)
            {
                case ViewPropertyName.Icon:
                    handle = iconImages.GetJumboBmp(displayInfo.iconIndex, displayInfo.overlayIndex);
                    JumboIcon = Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    break;
                case ViewPropertyName.Table:
                    handle = iconImages.GetSysSmallBmp(displayInfo.iconIndex, displayInfo.overlayIndex);
                    SmallIcon = Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    break;
                case ViewPropertyName.TallRows:
                default:
                    handle = iconImages.GetLargeBmp(displayInfo.iconIndex, displayInfo.overlayIndex);
                    Icon = Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    break;
            }

            NativeMethods.DestroyIcon(handle);
        }

    }

}
