/*
 * Wraps a picker entry as a bindable WPF item that exposes its name, type, dates and capability
 * flags, and raises change notifications when they change. Icons load lazily. The first read of
 * Icon, JumboIcon or SmallIcon starts an asynchronous icon load on the entry and, meanwhile, fills
 * all three images from the entry's current bitmaps. When the load completes, the icons are
 * rebuilt on the caller's synchronization context, and only the property of the view that asked is
 * notified again. Capability checks go to the entry, with edit and print decided by file
 * extension, and the mutating operations are left for derived types.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace CloudStoragePicker.V230.WPFUI.Model
{
    using CloudStoragePicker;
    using CloudStorageService;
    using System.Threading;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.IO;
    using System.Drawing.Imaging;
    using System.Drawing;
    using System.Collections.Concurrent;
    using System.Reflection;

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
        /// True once an asynchronous icon load has started. All three icon getters share it, so
        /// only one load runs until InvalidateIcon clears it.
        /// </summary>
        private bool _isAsynLoadedIcon;
        protected Picker _picker;
        /// <summary>
        /// Passed to the entry's asynchronous icon load.
        /// </summary>
        protected CancellationToken _cancellationToken;
        protected IPickerEntry _entry;
        protected bool _isFake;
        protected string _createInfo;

        /// <summary>
        /// Returns string.Empty when no entry is attached.
        /// </summary>
        public override string ID
        {
            get
            {
                return _entry != null ? _entry.Id : string.Empty;
            }
        }
        public Picker Picker
        {
            get
            {
                return _picker;
            }
        }
        public IPickerEntry Entry
        {
            get { return _entry; }
        }

        /// <summary>
        /// Checks whether a shell verb is registered for the entry's extension. Cloud entries take
        /// the extension from Name and other entries from SystemPath, so "report.docx" gives
        /// ".docx". A missing entry, or any exception during the lookup, yields false.
        /// </summary>
        bool SupportAction(string action)
        {
            try
            {
                if (Entry == null)
                    return false;
                string ext = Entry.Picker.Type == PickerType.CloudStorage ? System.IO.Path.GetExtension(Entry.Name) : System.IO.Path.GetExtension(this.SystemPath);
                return PickerRegeditOperationForWPF.SupportAction(action, ext);
            }
            catch
            {
                return false;
            }
        }
        public bool supportEdit
        {
            get
            {
                return SupportAction("edit");
            }
        }
        public bool SupportPrint
        {
            get { return SupportAction("print"); }
        }
        public virtual bool SupportOpenWith
        {
            get
            {
                return false;
            }
        }
        public virtual bool SupportMove
        {
            get { return false; }
        }
        public override string ToString()
        {
            return _name;
        }
        /// <summary>
        /// Deletion needs both the entry's own flag and the local-item check in IsCanBeDelete to
        /// allow it.
        /// </summary>
        public bool SupportDelete
        {
            get { return _entry.SupportDelete && IsCanBeDelete; }
        }
        public bool SupportRename
        {
            get { return _entry.SupportRename; }
        }
        public bool SupportPin
        {
            get { return _entry.CanbePin; } 
        }
        public virtual bool SupportCopy
        {
            get
            {
                return false;
            }
        }

        public bool SupportMoveToRecycleBin
        {
            get { return _entry.SupportMoveToRecycleBin;}
        }

        public bool SupportShareLink
        {
            get { return _entry.SupportShareLink; }
        }
        /// <summary>
        /// Notifies only when the value actually changes, which avoids redundant binding updates.
        /// </summary>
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
        /// <summary>
        /// Each icon getter passes LoadViewIcons the view that displays it, so the notification
        /// after the asynchronous load targets this property. The action rebuilds icons only while
        /// this field is still null.
        /// </summary>
        public override ImageSource Icon
        {
            get
            {
                LoadViewIcons(ViewPropertyName.TallRows, () =>
                {
                    if (_icon == null)
                        SetIcons();
                });
                return _icon;
            }
            // Unlike the other setters, this one notifies even when the value is unchanged, so
            // every SetIcons call refreshes the bindings.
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
            get { return _type; }
            protected set
            {
                if (_type != value)
                {
                    _type = value;
                    Notify("Type");
                }
            }
        }

        public DateTime? DateTaken
        {
            get { return _dateTaken; }
            protected set
            {
                if (_dateTaken != value)
                {
                    _dateTaken = value;
                    Notify("DateTaken");
                    // Each change also reports to FilePaneNotifier that a date-taken value has
                    // arrived.
                    FilePaneNotifier.Instance.LoadDataTakenComplete();
                }
            }
        }
        public DateTime? DateCreated
        {
            get { return _dateCreated; }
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
            get { return _time; }
            protected set
            {
                if (_time != value)
                {
                    _time = value;
                    Notify("Time");
                }
            }
        }

        /// <summary>
        /// Returns the entry's raw preview bitmap handle without converting it to a WPF image.
        /// </summary>
        public IntPtr GetPreviewImage()
        {
            return _entry.GetPreviewThumbnailBitmap();
        }


        /// <summary>
        /// Clearing the flag makes the next icon read start a new asynchronous load. Only Icon is
        /// notified here, so bindings on JumboIcon or SmallIcon are not told of the change.
        /// </summary>
        protected void InvalidateIcon()
        {
            this._isAsynLoadedIcon = false;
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

        /// <summary>
        /// Only local items carry hidden and system flags, so any other entry, or no entry, counts
        /// as not hidden.
        /// </summary>
        public bool IsHidden
        {
            get
            {
                if (_entry != null)
                {
                    var shellItem = _entry.Entry as ILocalItem;
                    if (shellItem != null)
                        return shellItem.IsHidden;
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
                    var shellItem = _entry.Entry as ILocalItem;
                    if (shellItem != null)
                        return shellItem.IsSystem;
                }
                return false;
            }
        }

        /// <summary>
        /// With no entry this gives false. A non-local entry is treated as deletable, and a local
        /// item decides through its own flag.
        /// </summary>
        public bool IsCanBeDelete
        {
            get
            {
                if (_entry != null)
                {
                    var shellItem = _entry.Entry as ILocalItem;
                    return shellItem == null || shellItem.IsShellItemCanBeDelete;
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
        /// The base implementation throws NotSupportedException, so derived types that support
        /// renaming must override it. The same holds for Delete, MoveToRecycleBin and Move below.
        /// </summary>
        public virtual Task Rename(string newFileName)
        {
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

        /// <summary>
        /// Does nothing without an entry. On the first call the flag is set before the load starts,
        /// so repeated property reads during loading start no second load.
        /// </summary>
        private void LoadViewIcons(ViewPropertyName viewPropertyName, Action setIconAction)
        {
            if (_entry != null)
            {
                if (this._isAsynLoadedIcon == false)
                {
                    this._isAsynLoadedIcon = true;
                    // The continuation runs only if the returned task completes without fault or
                    // cancellation. It is scheduled on the synchronization context current at this
                    // call, and FromCurrentSynchronizationContext throws if there is no such
                    // context.
                    this._entry.LoadIcon(_cancellationToken).IgnoreExceptions()
                        .ContinueWith((_) =>
                        {
                            // SetIcons replaces all three images, but only the requesting view's
                            // property is notified again.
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
                // Runs synchronously on every read, so an image built from the entry's current
                // bitmaps is returned before the asynchronous load finishes.
                setIconAction();
            }
        }

        /// <summary>
        /// Converts the entry's large, jumbo and small bitmap handles into WPF bitmap sources. The
        /// large one feeds Icon, the jumbo one JumboIcon and the small one SmallIcon, and each
        /// assignment raises its own notification.
        /// </summary>
        private void SetIcons()
        {
            var bmp = _entry.GetLargeBitmap();
            Icon = Imaging.CreateBitmapSourceFromHBitmap(bmp, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            bmp = _entry.GetJumboBitmap();
            JumboIcon = Imaging.CreateBitmapSourceFromHBitmap(bmp, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            bmp = _entry.GetSysSmallBitmap();
            SmallIcon = Imaging.CreateBitmapSourceFromHBitmap(bmp, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// Builds an icon for a new item from an icon image set rather than from an entry. A file
        /// gets display info from its name, which also sets Type, and a folder uses generic folder
        /// info.
        /// </summary>
        protected void GenerateNewEntryIcon(IconImages iconImages, ViewPropertyName viewPropertyName, bool isFile)
        {
            IntPtr bmp = IntPtr.Zero;
            PickerEntry.DisplayInfo info;
            if (isFile)
            {
                info = FileIcon.GetDisplayInfoByFileName(this.Name, true);
                this.Type = info.typeName;
            }
            else
            {
                info = FileIcon.GetDisplayInfoByFolderName(null);
            }
            // The system icon index is mapped into iconImages' own index, with the shield flag
            // passed along, before any bitmap is fetched.
            info.iconIndex = iconImages.TransferSystemIndex(info.iconIndex, info.shield);
            // Only the image for the given view is produced. For example, Table fills SmallIcon
            // alone and leaves Icon and JumboIcon as they were, and any unlisted view falls back
            // to Icon.
            switch (viewPropertyName)
            {
                case ViewPropertyName.Icon:
                    bmp = iconImages.GetJumboBmp(info.iconIndex, info.overlayIndex);
                    JumboIcon = Imaging.CreateBitmapSourceFromHBitmap(bmp, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    break;
                case ViewPropertyName.Table:
                    bmp = iconImages.GetSysSmallBmp(info.iconIndex, info.overlayIndex);
                    SmallIcon = Imaging.CreateBitmapSourceFromHBitmap(bmp, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    break;
                case ViewPropertyName.TallRows:
                default:
                    bmp = iconImages.GetLargeBmp(info.iconIndex, info.overlayIndex);
                    Icon = Imaging.CreateBitmapSourceFromHBitmap(bmp, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    break;
            }
            NativeMethods.DestroyIcon(bmp); 
        }
    }
}
