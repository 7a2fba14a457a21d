/*
 * Wraps a picker entry as a bindable WPF item, exposing its name, type, time, capability flags and
 * icons. Derived classes assign the protected _entry, _picker and _cancellationToken fields; until
 * _entry is set, ID is empty and the icon getters return null without loading anything. The first
 * read of any icon getter starts one asynchronous LoadIcon on the entry and fills all three icons
 * at once from the entry's current bitmaps. After that load completes, the icons are filled again
 * on the captured synchronization context. InvalidateIcon clears the load flag so the next icon
 * read repeats this cycle.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using CloudStorageService;
using ViewPropertyName = CloudStoragePicker.V230.WPFUI.ViewPropertyName;

namespace CloudStoragePicker.V225.WPFUI.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class WpfCloudEntry : UIObject
    {
        private string _name;
        private ImageSource _icon;
        private ImageSource _jumboIcon;
        private ImageSource _smallIcon;
        private string _type;
        private DateTime _time;
        private bool _isEditingNameMode;
        /// <summary>
        /// True once an icon load has been started; it is shared by all three icon getters, so only
        /// one load runs until InvalidateIcon clears it.
        /// </summary>
        private bool _isAsynLoadedIcon;
        protected Picker _picker;
        protected CancellationToken _cancellationToken;
        protected IPickerEntry _entry;

        public override string ID
        {
            get
            {
                if (_entry != null)
                {
                    return _entry.Id;
                }
                return string.Empty;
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
            get
            {
                return _entry;
            }
        }

        /// <summary>
        /// Box entries take the extension from the entry's Name and other pickers take it from
        /// SystemPath, so "report.docx" gives ".docx" for
        /// PickerRegeditOperationForWPF.SupportAction; any exception, such as a missing Entry,
        /// yields false.
        /// </summary>
        private bool SupportAction(string action)
        {
            try
            {
                var fileExtension = Entry.Picker.Type == PickerType.Box ? System.IO.Path.GetExtension(Entry.Name) : System.IO.Path.GetExtension(SystemPath);

                return PickerRegeditOperationForWPF.SupportAction(action, fileExtension);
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
            get
            {
                return SupportAction("print");
            }
        }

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

        /// <summary>
        /// These capability flags read _entry without a null check, so the entry must be assigned
        /// before they are read.
        /// </summary>
        public bool SupportDelete
        {
            get
            {
                return _entry.SupportDelete;
            }
        }

        public bool SupportRename
        {
            get
            {
                return _entry.SupportRename;
            }
        }

        public bool SupportPin
        {
            get { return _entry.CanbePin; }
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
            get
            {
                return _name;
            }
            set
            {
                // Equal values are skipped, so repeated assignments raise no notification.
                if (_name != value)
                {
                    _name = value;
                    Notify("Name");
                }
            }
        }

        /// <summary>
        /// Starts the shared load keyed to the TallRows view, then fills the icons from the entry's
        /// current bitmaps only if this field is still null.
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

        /// <summary>
        /// Same pattern keyed to the Icon view; the icons are filled only while the jumbo field is
        /// null.
        /// </summary>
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

        /// <summary>
        /// Same pattern keyed to the Table view, checking the small icon field.
        /// </summary>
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

        public DateTime Time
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
        /// Only Icon is notified, but with the flag cleared, a read of any icon getter starts a new
        /// load.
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
        /// Only entries whose inner Entry is an ILocalItem report file attributes; other items and
        /// a missing entry give false.
        /// </summary>
        public bool IsHidden
        {
            get
            {
                if (_entry != null)
                {
                    var localEntry = _entry.Entry as CloudStorageService.ILocalItem;
                    if (localEntry != null)
                    {
                        return localEntry.IsHidden;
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
                    var localEntry = _entry.Entry as CloudStorageService.ILocalItem;
                    if (localEntry != null)
                    {
                        return localEntry.IsSystem;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// These base operations throw synchronously instead of returning a faulted task; derived
        /// classes such as WpfCloudFile override them.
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
        /// Does nothing while _entry is null. The flag is set before the load starts, so reads made
        /// during the load do not start another one. setIconAction runs immediately in either case,
        /// so a first read shows the entry's bitmaps as they are before LoadIcon finishes.
        /// </summary>
        private void LoadViewIcons(ViewPropertyName viewPropertyName, Action setIconAction)
        {
            if (_entry != null)
            {
                if (!_isAsynLoadedIcon)
                {
                    _isAsynLoadedIcon = true;
                    // FromCurrentSynchronizationContext throws InvalidOperationException on a
                    // thread with no synchronization context, so icons must be read on such a
                    // thread, normally the UI thread; the continuation runs only when the task ran
                    // to completion.
                    _entry.LoadIcon(_cancellationToken).IgnoreExceptions().ContinueWith(_ =>
                    {
                        SetIcons();
                        // Maps the view that triggered the load to its property: Icon view to
                        // JumboIcon, Table to SmallIcon, and TallRows or any other value to Icon.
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

                    }, System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
                }
                setIconAction.Invoke();
            }
        }

        /// <summary>
        /// Converts the entry's large, jumbo and system-small bitmap handles into WPF bitmap
        /// sources, using no palette and the full bitmap; each setter notifies, and once all three
        /// fields are set the getters stop calling this synchronously.
        /// </summary>
        private void SetIcons()
        {
            var bitmap = _entry.GetLargeBitmap();
            this.Icon = Imaging.CreateBitmapSourceFromHBitmap(bitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            bitmap = _entry.GetJumboBitmap();
            this.JumboIcon = Imaging.CreateBitmapSourceFromHBitmap(bitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            bitmap = _entry.GetSysSmallBitmap();
            this.SmallIcon = Imaging.CreateBitmapSourceFromHBitmap(bitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
