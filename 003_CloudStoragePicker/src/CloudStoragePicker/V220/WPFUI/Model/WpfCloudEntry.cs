/*
 * Wraps a picker entry as a bindable WPF item, exposing its name, type, time and icons, and
 * answering which actions it supports. Capabilities come either from the entry itself or from the
 * Windows registry's shell verbs for the item's file type. Icons load lazily: any icon getter
 * starts one asynchronous LoadIcon on the entry. When that load finishes, SetIcons converts three
 * native bitmaps into WPF images on the captured synchronization context. Subclasses must assign
 * _entry and _picker, and may call InvalidateIcon to allow another load. Mutating operations throw
 * NotSupportedException unless a subclass overrides them.
 */
using CloudStorageService;
using Microsoft.Win32;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UIObject = CloudStoragePicker.V225.WPFUI.Model.UIObject;
using ViewPropertyName = CloudStoragePicker.V215.WPFUI.ViewPropertyName;

namespace CloudStoragePicker.V220.WPFUI.Model
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class WpfCloudEntry : UIObject
    {
        private string _name;
        private ImageSource _icon;
        private ImageSource _jumboIcon;
        private ImageSource _smallIcon;
        private string _type;
        private DateTime _time;
        private bool _isEditingNameMode;

        private bool _isAsynLoadedIcon;

        protected Picker _picker;
        protected CancellationToken _cancellationToken = CancellationToken.None;

        protected IPickerEntry _entry;

        /// <summary>
        /// Empty until a subclass assigns _entry, so items that are not yet loaded report an empty
        /// ID.
        /// </summary>
        public override string ID => _entry != null ? _entry.Id : String.Empty;

        public Picker Picker => _picker;

        public IPickerEntry Entry => _entry;

        /// <summary>
        /// Tells whether the Windows shell registers the given verb for this item's file type. Box
        /// entries take the extension from the display name, other entries from the local system
        /// path. The extension's key under HKEY_CLASSES_ROOT supplies a ProgID (its default value)
        /// and a PerceivedType; either ProgID\shell\verb or
        /// SystemFileAssociations\PerceivedType\shell\verb existing is enough. For example, ".abc"
        /// with default value "abc.Doc" and action "edit" checks "abc.Doc\shell\edit".
        /// </summary>
        private bool SupportAction(string action)
        {
            try
            {
                string ext = Entry.Picker.Type == PickerType.Box ?
                                    System.IO.Path.GetExtension(Entry.Name) :
                                    System.IO.Path.GetExtension(this.SystemPath);
                string regTypeName = string.Empty;
                string perceivedTypeName = string.Empty;
                bool supported = false;

                // With no extension there is no association to look up, so the result stays false.
                if (ext != string.Empty)
                {
                    using (RegistryKey rkExt = Registry.ClassesRoot.OpenSubKey(ext, false))
                    {
                        if (rkExt != null)
                        {
                            // GetValue(null) reads the key's default value; the as-cast turns a
                            // missing or non-string value into null, which the checks below treat
                            // like empty.
                            regTypeName = rkExt.GetValue(null) as string;
                            perceivedTypeName = rkExt.GetValue("PerceivedType") as string;
                        }
                    }

                    if (regTypeName != null && regTypeName != string.Empty)
                    {
                        string path = string.Format(@"{0}\shell\{1}", regTypeName, action);
                        using (RegistryKey rkApp = Registry.ClassesRoot.OpenSubKey(path, false))
                        {
                            if (rkApp != null)
                            {
                                supported = true;
                            }
                        }
                    }

                    if (perceivedTypeName != null && perceivedTypeName != string.Empty)
                    {
                        string path = string.Format(@"SystemFileAssociations\{0}\shell\{1}", perceivedTypeName, action);
                        using (RegistryKey rkApp = Registry.ClassesRoot.OpenSubKey(path, false))
                        {
                            if (rkApp != null)
                            {
                                supported = true;
                            }
                        }
                    }
                }

                return supported;
            }
            catch
            {
                return false;
            }
        }

        public bool supportEdit => SupportAction("edit");

        public bool SupportPrint => SupportAction("print");

        public virtual bool SupportOpenWith => false;

        public virtual bool SupportMove => false;

        public override string ToString()
        {
            return _name;
        }

        public bool SupportDelete => _entry.SupportDelete;

        public bool SupportRename => _entry.SupportRename;

        public bool SupportPin => _entry.CanbePin;

        public virtual bool SupportCopy => false;

        public bool SupportMoveToRecycleBin => _entry.SupportMoveToRecycleBin;

        public bool SupportShareLink => _entry.SupportShareLink;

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
            get
            {
                // Each read requests the async load at most once per invalidation. It then fills
                // the icons synchronously from the entry's current bitmaps if this one is still
                // null, so a binding gets an image before the load finishes.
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

        public DateTime Time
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

        public IntPtr GetPreviewImage() => _entry.GetPreviewThumbnailBitmap();

        /// <summary>
        /// Clears the load gate and notifies Icon, so a bound view reads Icon again and starts a
        /// fresh LoadIcon; JumboIcon and SmallIcon are not notified here.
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
                return this.Entry.SystemPath;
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
        /// False when there is no entry or the wrapped item is not an ILocalItem.
        /// </summary>
        public bool IsHidden => _entry != null && _entry.Entry is ILocalItem ? (_entry.Entry as ILocalItem).IsHidden : false;

        public bool IsSystem => _entry != null && _entry.Entry is ILocalItem ? (_entry.Entry as ILocalItem).IsSystem : false;

        /// <summary>
        /// WpfCloudFile overrides these operations; any other subclass inherits the
        /// NotSupportedException.
        /// </summary>
        public virtual Task Rename(string newFileName) => throw new NotSupportedException();

        public virtual Task Delete() => throw new NotSupportedException();

        public virtual Task MoveToRecycleBin(IntPtr owner) => throw new NotSupportedException();

        public virtual Task Move(WpfCloudFolder folder) => throw new NotSupportedException();

        /// <summary>
        /// Does nothing while _entry is null. The _isAsynLoadedIcon flag makes only the first read
        /// start the entry's LoadIcon; later reads skip it until InvalidateIcon clears the flag.
        /// </summary>
        private void LoadViewIcons(ViewPropertyName viewPropertyName, Action setIconAction)
        {
            if (_entry != null)
            {
                if (!_isAsynLoadedIcon)
                {
                    _isAsynLoadedIcon = true;

                    // The continuation runs only when the load ran to completion, and on the
                    // synchronization context captured here, so the WPF image properties are set
                    // on the thread that read the icon. FromCurrentSynchronizationContext throws
                    // if that thread has no context.
                    _entry.LoadIcon(_cancellationToken).IgnoreExceptions().ContinueWith(
                        _ =>
                        {
                            SetIcons();

                            // SetIcons already notifies all three properties; this adds a
                            // notification for the property of the view that triggered the load,
                            // e.g. a Table view reading SmallIcon gets SmallIcon raised again.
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
                        },
                        CancellationToken.None,
                        TaskContinuationOptions.OnlyOnRanToCompletion,
                        TaskScheduler.FromCurrentSynchronizationContext());
                }

                // Runs on every read, right after the load is requested rather than after it
                // completes.
                setIconAction();
            }
        }

        /// <summary>
        /// Converts the entry's large, jumbo and small system bitmaps into BitmapSources through
        /// the protected setters, so all three fields become non-null together and each raises its
        /// change notification.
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
    }
}
