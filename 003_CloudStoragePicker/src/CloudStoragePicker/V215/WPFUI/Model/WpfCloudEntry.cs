/*
 * Wraps an IPickerEntry as a bindable item whose setters raise change notifications. Capability
 * flags read through to the entry or probe shell verbs in the registry, and the mutating
 * operations throw NotSupportedException unless a subclass overrides them. The first read of any
 * icon property builds all three bitmaps synchronously and starts one asynchronous LoadIcon on the
 * entry. When that load completes, its continuation rebuilds the bitmaps on the captured
 * synchronization context. Subclasses must assign _entry, _picker and _cancellationToken; until
 * _entry is set, ID is empty, IsHidden and IsSystem are false, and the icon getters return their
 * stored value, initially null.
 */
using UIObject = CloudStoragePicker.V225.WPFUI.Model.UIObject;

namespace CloudStoragePicker.V215.WPFUI.Model {
    using System;
    using CloudStorageService;

    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class WpfCloudEntry : UIObject {
        public override string ID {
            get {
                if (_entry != null) {
                    return _entry.Id;
                }

                return string.Empty;
            }
        }

        public Picker Picker => _picker;

        public IPickerEntry Entry => _entry;

        /// <summary>
        /// Returns true when a shell verb named action is registered for this item's extension. The
        /// extension comes from Entry.Name when the picker type is HKCR and from SystemPath
        /// otherwise. It looks under HKEY_CLASSES_ROOT at the extension key's default value V,
        /// probing V\shell\action, and at its PerceivedType P, probing
        /// SystemFileAssociations\P\shell\action; either key existing is enough. For example,
        /// ".doc" with default value V and action "print" probes V\shell\print. Any exception,
        /// including a null Entry, yields false.
        /// </summary>
        bool SupportAction(string action) {
            try {
                string ext = Entry.Picker.Type == PickerType.HKCR ? System.IO.Path.GetExtension(Entry.Name) : System.IO.Path.GetExtension(SystemPath);
                string name = string.Empty;
                string perceivedType = string.Empty;
                bool support = false;
                // A name with no extension gives an empty string, so the result is false without
                // touching the registry.
                if (ext != String.Empty) {
                    using (Microsoft.Win32.RegistryKey extkey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ext, false)) {
                        if (extkey != null) {
                            name = extkey.GetValue(null) as string;
                            perceivedType = extkey.GetValue("PerceivedType") as string;
                        }
                    }
                    // GetValue returns null when the value or its key is missing, so both null and
                    // empty skip the probe.
                    if (name != null && name != string.Empty) {
                        string typeNameEditKey = string.Format("{0}\\shell\\{1}", name, action);
                        using (Microsoft.Win32.RegistryKey xkey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(typeNameEditKey, false)) {
                            if (xkey != null) {
                                support = true;
                            }
                        }
                    }
                    if (perceivedType != null && perceivedType != string.Empty) {
                        string perceivedTypeEditKey = string.Format("SystemFileAssociations\\{0}\\shell\\{1}", perceivedType, action);
                        using (Microsoft.Win32.RegistryKey fkey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(perceivedTypeEditKey, false)) {
                            if (fkey != null) {
                                support = true;
                            }
                        }
                    }
                }

                return support;
            } catch {
                return false;
            }
        }

        public bool supportEdit => SupportAction("edit");
        public bool SupportPrint => SupportAction("print");
        public virtual bool SupportOpenWith => false;

        public virtual bool SupportMove => false;

        public override string ToString() {
            return _name;
        }

        /// <summary>
        /// These read _entry with no null check, so they need a subclass to have assigned it first.
        /// </summary>
        public bool SupportDelete => _entry.SupportDelete;

        public bool SupportRename => _entry.SupportRename;
        public bool SupportPin => _entry.CanbePin;

        public virtual bool SupportCopy => false;

        public bool SupportMoveToRecycleBin => _entry.SupportMoveToRecycleBin;

        public bool SupportShareLink => _entry.SupportShareLink;

        public override string Name {
            get => _name;
            set {
                if (_name != value) {
                    _name = value;
                    Notify("Name");
                }
            }
        }

        /// <summary>
        /// After LoadViewIcons, a bitmap that is still null is built synchronously from the entry's
        /// current bitmaps, so the first read returns an image rather than null whenever _entry is
        /// set.
        /// </summary>
        public override System.Windows.Media.ImageSource Icon {
            get {
                LoadViewIcons(ViewPropertyName.TallRows, () => {
                    if (_icon == null) {
                        SetIcons();
                    }
                });

                return _icon;
            }
            protected set {
                _icon = value;
                Notify("Icon");
            }
        }

        public override System.Windows.Media.ImageSource JumboIcon {
            get {
                LoadViewIcons(ViewPropertyName.Icon, () => {
                    if (_jumboIcon == null) {
                        SetIcons();
                    }
                });
                return _jumboIcon;
            }
            protected set {
                _jumboIcon = value;
                Notify("JumboIcon");
            }
        }

        public override System.Windows.Media.ImageSource SmallIcon {
            get {
                LoadViewIcons(ViewPropertyName.Table, () => {
                    if (_smallIcon == null) {
                        SetIcons();
                    }
                });
                return _smallIcon;
            }
            protected set {
                _smallIcon = value;
                Notify("SmallIcon");
            }
        }

        public string Type {
            get => _type;
            protected set {
                if (_type != value) {
                    _type = value;
                    Notify("Type");
                }
            }
        }

        public System.DateTime Time {
            get => _time;
            protected set {
                if (_time != value) {
                    _time = value;
                    Notify("Time");
                }
            }
        }

        public IntPtr GetPreviewImage() {
            return _entry.GetPreviewThumbnailBitmap();
        }

        /// <summary>
        /// Clearing the flag makes the next icon read start a fresh LoadIcon. Notifying Icon
        /// prompts bindings to read it, which triggers that read.
        /// </summary>
        protected void InvalidateIcon() {
            _isAsynLoadedIcon = false;
            Notify("Icon");
        }

        public string SystemPath => Entry.SystemPath;

        public bool IsEditingNameMode {
            get => _isEditingNameMode;
            set {
                if (_isEditingNameMode != value) {
                    _isEditingNameMode = value;
                    Notify("IsEditingNameMode");
                }
            }
        }

        public SortGroup SortGroup { get; protected set; }

        public bool IsHidden {
            get {
                if (_entry != null) {
                    var localItem = _entry.Entry as CloudStorageService.ILocalItem;
                    if (localItem != null) {
                        return localItem.IsHidden;
                    }
                }
                return false;
            }
        }

        public bool IsSystem {
            get {
                if (_entry != null) {
                    var localItem = _entry.Entry as CloudStorageService.ILocalItem;
                    if (localItem != null) {
                        return localItem.IsSystem;
                    }
                }
                return false;
            }
        }

        public virtual System.Threading.Tasks.Task Rename(string newFileName) {
            throw new System.NotSupportedException();
        }

        public virtual System.Threading.Tasks.Task Delete() {
            throw new System.NotSupportedException();
        }

        public virtual System.Threading.Tasks.Task MoveToRecycleBin(IntPtr owner) {
            throw new System.NotSupportedException();
        }


        public virtual System.Threading.Tasks.Task Move(WpfCloudFolder folder) {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// The flag is set before the load starts, so repeated reads start at most one load until
        /// InvalidateIcon clears it. The continuation runs only if the load ran to completion;
        /// otherwise the synchronously built icons remain. FromCurrentSynchronizationContext
        /// captures the reading thread's context and throws InvalidOperationException when there is
        /// none, so icon properties must be read on a thread that has one, such as the WPF
        /// dispatcher.
        /// </summary>
        void LoadViewIcons(ViewPropertyName viewPropertyName, System.Action setIconAction) {
            if (_entry != null) {

                if (!_isAsynLoadedIcon) {
                    _isAsynLoadedIcon = true;

                    _entry.LoadIcon(_cancellationToken).IgnoreExceptions().ContinueWith(_ => {
                        // SetIcons assigns through the setters, which already notify all three
                        // properties. The switch then notifies the property that started the load
                        // once more.
                        SetIcons();
                        switch (viewPropertyName) {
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
                    }, System.Threading.CancellationToken.None, System.Threading.Tasks.TaskContinuationOptions.OnlyOnRanToCompletion, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
                }

                // This runs on every read, whether or not a load was just started.
                setIconAction();
            }
        }

        /// <summary>
        /// Converts the entry's large, jumbo and system-small HBITMAPs into WPF BitmapSources over
        /// the whole bitmap, with no palette. Each assignment goes through its setter and raises a
        /// notification.
        /// </summary>
        void SetIcons() {
            IntPtr iconBitmap = _entry.GetLargeBitmap();
            Icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(iconBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            iconBitmap = _entry.GetJumboBitmap();
            JumboIcon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(iconBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            iconBitmap = _entry.GetSysSmallBitmap();
            SmallIcon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(iconBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }

        string _name;
        System.Windows.Media.ImageSource _icon;
        System.Windows.Media.ImageSource _jumboIcon;
        System.Windows.Media.ImageSource _smallIcon;
        string _type;
        System.DateTime _time;
        bool _isEditingNameMode;
        /// <summary>
        /// True once an icon load has been started; only InvalidateIcon resets it.
        /// </summary>
        bool _isAsynLoadedIcon;
        protected Picker _picker;
        protected System.Threading.CancellationToken _cancellationToken;
        protected IPickerEntry _entry;
    }
}
