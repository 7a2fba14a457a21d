/*
 * Presents a root picker folder to WPF bindings as an observable entry with name, authorisation,
 * account text, quota and icons. The constructor only sets placeholder values. The first read of
 * Icon or SmallIcon starts a one-time background icon load, and its continuation, running on the
 * captured synchronization context, reads the real display info and builds both bitmaps. Property
 * setters raise Notify only when a value changes. RefreshQuota fills the quota values when the
 * folder first reports that it has quota. Subclasses change visibility, login and logout for dummy
 * creator entries and for shared files.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CloudStorageService;
using CloudStoragePicker;
using PickerEntry = CloudStoragePicker.PickerEntry;

namespace CloudStoragePickerPaneUI.WPFUI.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfRootPickerEntry : UIObject, ICloudPageRootEntry
    {
        /// <summary>
        /// Protected so that subclasses can read creator ids and registry keys through it; every
        /// property reads from this folder.
        /// </summary>
        protected readonly IPickerFolder _rootPickerFolder;
        private ImageSource _icon;
        private ImageSource _smallIcon;
        private string _name;
        private bool _isAuthorized;
        private bool _hasQuota;
        private bool _isEmptyTrashSupport;
        private long _freeQuota;
        private long _usedQuota;
        private long? _totalQuota;
        private Int32 _freeQuotaPercent;
        /// <summary>
        /// Stays empty unless PickerAuthId splits on '|' into exactly two parts and the second part
        /// contains '@'.
        /// </summary>
        private string _userAccountInfo = string.Empty;
        private bool _isEditingNameMode;
        /// <summary>
        /// Set once the icon load has started, so the load runs at most once per entry. It is
        /// guarded by the _displayAsync lock, which also serialises SetIcon.
        /// </summary>
        private bool _isAsynLoadedIcon;
        object _displayAsync = new Object();

        public WpfRootPickerEntry(IPickerFolder pickerFolder)
        {
            _rootPickerFolder = pickerFolder;
            LoadAsync(true);
        }

        /// <summary>
        /// With async set to true this only resets placeholders, so the constructor makes no folder
        /// calls. With false it reads real values. HasQuota's false-to-true change is the only
        /// thing that starts RefreshQuota, so later reloads do not fetch quota again.
        /// </summary>
        private void LoadAsync(bool async)
        {
            if (async)
            {
                Name = string.Empty;
                IsAuthorized = false;
                HasQuota = false;
                TotalQuota = 0;
                FreeQuotaPercent = 0;
                return;
            }

            Name = _rootPickerFolder.DisplayName;
            if (!_rootPickerFolder.SupportLogin || _rootPickerFolder.Loggedin)
            {
                IsAuthorized = true;
                if (_rootPickerFolder.HasQuota)
                {
                    if (!HasQuota)
                    {
                        HasQuota = true;
                        RefreshQuota();
                    }
                }
                else
                {
                    HasQuota = false;
                }

                // For example, an id with two parts and '@' in the second part fills the account
                // text, while an id with three parts leaves it unchanged.
                var splits = _rootPickerFolder.Picker.PickerAuthId.Split('|');
                if (splits.Length == 2 && splits[1].Contains("@"))
                {
                    _userAccountInfo = splits[1];
                    Notify("UserAccountInfo");
                }
            }
            else
            {
                // Reaching this branch means the folder supports login but is not logged in, so
                // this evaluates to false.
                IsAuthorized = _rootPickerFolder.SupportLogin ? false : true;
                HasQuota = false;
                FreeQuota = 0;
                TotalQuota = 0;
                FreeQuotaPercent = 0;
            }
        }

        virtual public Task<WpfRootPickerEntry> Login(IntPtr owner)
        {
            // Creates a new account for the same creator and completes with a new entry for the
            // new picker's root, registered with the parser. This entry itself is left unchanged,
            // so the caller must add the returned entry.
            return Task<WpfRootPickerEntry>.Factory.StartNewTCS(tcs =>
                {
                    PickerManager.Instance.CreateNewAccount(owner, _rootPickerFolder.GetPickerCreatorId()).ContinueWithTCS(tcs, picker =>
                    {
                        var newRootPickerFolder = picker.CreateRootFolder(null, null, string.Empty, _rootPickerFolder.IconImages, false);
                        PickerEntryParser.WpfParser.AddParser(newRootPickerFolder);
                        tcs.TrySetResult(new WpfRootPickerEntry(newRootPickerFolder));
                    });
                });
        }

        virtual public void Logout()
        {
            PickerManager.Instance.Logout(_rootPickerFolder.Picker.PickerAuthId);
            // The as-cast passes null when the root folder does not implement
            // IParserRootFolderCluster.
            PickerEntryParser.WpfParser.RemoveParser(_rootPickerFolder as IParserRootFolderCluster);
        }

        public void UpdateCloudState(bool isAuth)
        {
            // Only CloudRootPickerFolder roots are reloaded; other roots keep their current
            // values.
            if (_rootPickerFolder is CloudStoragePicker.PickerEntry.CloudRootPickerFolder)
            {
                LoadAsync(false);
            }
        }

        virtual public PickerType PickerType
        {
            get
            {
                // Looked up through the creator on every read rather than cached.
                return PickerManager.Instance.GetPickerCreator(_rootPickerFolder.GetPickerCreatorId()).PickerType;
            }
        }

        public bool HighPriority
        {
            get
            {
                return PickerManager.Instance.GetPickerCreator(_rootPickerFolder.GetPickerCreatorId()).HighPriority;
            }
        }

        [Obfuscation(Exclude = true)]
        public Picker Picker
        {
            get
            {
                return _rootPickerFolder.Picker;
            }
        }

        [Obfuscation(Exclude = true)]
        public IPickerEntry PickerEntry
        {
            get
            {
                return _rootPickerFolder;
            }
        }

        [Obfuscation(Exclude = true)]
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

        public override string ID
        {
            get
            {
                return _rootPickerFolder.Id;
            }
        }

        [Obfuscation(Exclude = true)]
        public string UserAccountInfo
        {
            get
            {
                return _userAccountInfo;
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsAuthorized
        {
            get
            {
                return _isAuthorized;
            }
            private set
            {
                if (_isAuthorized != value)
                {
                    _isAuthorized = value;
                    Notify("IsAuthorized");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public virtual bool IsShowOnFilePane
        {
            get
            {
                if (PickerType != PickerType.Sharefile)
                {
                    return true;
                }
                // Only ShareFile entries consult the registry flag under the picker's RegKey;
                // every other type is shown.
                return PickerRegeditOperationForWPF.GetShowOnFilePane(_rootPickerFolder.Picker.RegKey);
            }

            set
            {
                // Writes and notifies only when the stored flag differs, so assigning the same
                // value raises no change.
                if (PickerRegeditOperationForWPF.GetShowOnFilePane(_rootPickerFolder.Picker.RegKey) != value)
                {
                    PickerRegeditOperationForWPF.SetShowOnFilePane(value, _rootPickerFolder.Picker.RegKey);
                    Notify("IsShowOnFilePane");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool HasQuota
        {
            get
            {
                return _hasQuota;
            }

            set
            {
                if (_hasQuota != value)
                {
                    _hasQuota = value;
                    Notify("HasQuota");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsEmptyTrashSupport
        {
            get
            {
                return _isEmptyTrashSupport;
            }

            set
            {
                if (_isEmptyTrashSupport != value)
                {
                    _isEmptyTrashSupport = value;
                    Notify("IsEmptyTrashSupport");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public long FreeQuota
        {
            get
            {
                return _freeQuota;
            }

            set
            {
                if (_freeQuota != value)
                {
                    _freeQuota = value;
                    Notify("FreeQuota");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public long UsedQuota
        {
            get
            {
                return _usedQuota;
            }

            set
            {
                if (_usedQuota != value)
                {
                    _usedQuota = value;
                    Notify("UsedQuota");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public long? TotalQuota
        {
            get
            {
                return _totalQuota;
            }

            set
            {
                if (_totalQuota != value)
                {
                    _totalQuota = value;
                    Notify("TotalQuota");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public Int32 FreeQuotaPercent
        {
            get
            {
                return _freeQuotaPercent;
            }

            set
            {
                if (_freeQuotaPercent != value)
                {
                    _freeQuotaPercent = value;
                    Notify("FreeQuotaPercent");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public override ImageSource Icon
        {
            get
            {
                // Reading the icon starts the one-time background load. If no icon exists yet, it
                // is built at once from the folder's current bitmaps so the binding gets an image
                // straight away.
                LoadDispalyInfo();
                if (_icon == null)
                {
                    SetIcon();
                }
                return _icon;
            }

            protected set
            {
                if (_icon != value)
                {
                    _icon = value;
                    Notify("Icon");
                }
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

        public bool SupportRename
        {
            get
            {
                return _rootPickerFolder.SupportRename;
            }
        }

        public Task<WpfRootPickerEntry> Rename(string newName)
        {
            // Completes with this same entry once the folder rename finishes. Name is not updated
            // here.
            return Task<WpfRootPickerEntry>.Factory.StartNewTCS(tcs =>
            {
                _rootPickerFolder.Rename(newName).ContinueWithTCS(tcs, _ =>
                {
                    tcs.SetResult(this);
                });
            });
        }

        [Obfuscation(Exclude = true)]
        public override ImageSource SmallIcon
        {
            get
            {
                LoadDispalyInfo();
                if (_smallIcon == null)
                {
                    SetIcon();
                }
                return _smallIcon;
            }

            protected set
            {
                if (_smallIcon != value)
                {
                    _smallIcon = value;
                    Notify("SmallIcon");
                }
            }
        }

        override public bool IsShowOnTreeView
        {
            get
            {
                // Shared entries never appear in the tree view; all others follow
                // IsShowOnFilePane.
                if (PickerType == PickerType.Shared)
                {
                    return false;
                }
                return IsShowOnFilePane;
            }
        }

        /// <summary>
        /// Returns false if the load has already started.
        /// TaskScheduler.FromCurrentSynchronizationContext throws when no synchronization context
        /// exists, so the first icon read must happen on the UI thread; the continuation then runs
        /// LoadAsync(false) and SetIcon there.
        /// </summary>
        bool LoadDispalyInfo()
        {
            lock (_displayAsync)
            {
                if (_isAsynLoadedIcon)
                {
                    return false;
                }
                _isAsynLoadedIcon = true;
            }
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // IgnoreExceptions keeps a failed icon load from stopping the continuation that
                // reloads the display info.
                _rootPickerFolder.LoadIcon().IgnoreExceptions().Wait();
            }).ContinueWith(_ =>
            {
                LoadAsync(false);
                SetIcon();
            }, CancellationToken.None, TaskContinuationOptions.None, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
            return true;
        }

        void SetIcon()
        {
            lock (_displayAsync)
            {

                // Both bitmap handles come from the folder and are converted to WPF BitmapSource
                // objects. The setters notify only when the new reference differs.
                var imgBigBitmap = _rootPickerFolder.GetLargeBitmap();
                var imgSmallBitmap = _rootPickerFolder.GetSysSmallBitmap();

                Icon = (ImageSource)Imaging.CreateBitmapSourceFromHBitmap(
                 imgBigBitmap,
                 IntPtr.Zero,
                 System.Windows.Int32Rect.Empty,
                 BitmapSizeOptions.FromEmptyOptions());

                SmallIcon = (ImageSource)Imaging.CreateBitmapSourceFromHBitmap(
                 imgSmallBitmap,
                 IntPtr.Zero,
                 System.Windows.Int32Rect.Empty,
                 BitmapSizeOptions.FromEmptyOptions());
            }
        }

        public Task RefreshQuota()
        {
            // FreeQuotaPercent holds the used share: (1 - free/total) * 100, rounded. For example,
            // free 25 of a total of 100 gives 75. Free 995 of 1000 gives 0.5, which Math.Round
            // rounds to even, giving 0; because free differs from total, it is raised to 1. Values
            // over 100 are capped at 100, and a missing total gives 0. A fault caused by
            // CloudUnauthorizedAccessException clears IsAuthorized. The continuation runs on the
            // caller's synchronization context.
            return _rootPickerFolder.GetQuota().ContinueWith(task =>
            {
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    FreeQuota = _rootPickerFolder.QuotaFree;
                    UsedQuota = _rootPickerFolder.QuotaUsed;
                    TotalQuota = _rootPickerFolder.QuotaTotal;

                    FreeQuotaPercent = TotalQuota.HasValue ? (Int32)Math.Round((1 - (double)FreeQuota / TotalQuota.Value) * 100, 0) : 0;
                    if (FreeQuotaPercent == 0)
                    {
                        if (FreeQuota != TotalQuota)
                        {
                            FreeQuotaPercent++;
                        }
                    }
                    else if (FreeQuotaPercent > 100)
                    {
                        FreeQuotaPercent = 100;
                    }
                }
                else if (task.Status == TaskStatus.Faulted)
                {
                    if (task.Exception.InnerException is CloudUnauthorizedAccessException)
                    {
                        IsAuthorized = false;
                    }
                    task.IgnoreExceptions();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public Task EmptyTrash(IntPtr owner)
        {
            // After a successful empty, shows a message naming the entry and refreshes the quota.
            // The name is wrapped in single quotes when it equals the account nickname.
            return _rootPickerFolder.EmptyTrash().IgnoreExceptions().ContinueWith(task =>
            {
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    string displayName = string.Empty;
                    if (!string.IsNullOrEmpty(Picker.AuthNickName) && Picker.AuthNickName == Name)
                    {
                        displayName = string.Format("'{0}'", Name);
                    }
                    else
                    {
                        displayName = Name;
                    }

                    FlatMessageWindows.DisplayInformationMessage(owner, string.Format(CloudStoragePicker.Properties.Resources.CLOUD_EMPTY_TRASH_BACKGROUND, displayName));
                    RefreshQuota();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }

    /// <summary>
    /// Entry for a creator without an authorised picker, wrapping a NotAuthPickerFolder. It is
    /// visible on the file pane only when built with isOnFilePane true and the creator's RootKey
    /// registry flag is set; Logout is not supported.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class DummyWpfRootPickerEntry : WpfRootPickerEntry
    {
        bool _isOnFilePane;
        public DummyWpfRootPickerEntry(PickerEntry.NotAuthPickerFolder pickerFolder, bool isOnFilePane)
            : base(pickerFolder)
        {
            _isOnFilePane = isOnFilePane;
        }

        override public void Logout()
        {
            throw new NotSupportedException();
        }

        [Obfuscation(Exclude = true)]
        override public bool IsShowOnFilePane
        {
            get
            {
                PickerCreator creator = PickerManager.Instance.GetPickerCreator(_rootPickerFolder.GetPickerCreatorId());
                if (!_isOnFilePane)
                {
                    return false;
                }
                return PickerRegeditOperationForWPF.GetShowOnFilePane(creator.RootKey);
            }
            set
            {
                // Writes through the static helper and then notifies whether or not the value
                // changed.
                SetShowOnFilePane(_rootPickerFolder.GetPickerCreatorId(), value);
                Notify("IsShowOnFilePane");
            }
        }

        /// <summary>
        /// Static so that the flag can be set with only a creator id. The registry is written only
        /// when the stored value differs.
        /// </summary>
        public static void SetShowOnFilePane(int creatorId, bool value)
        {
            PickerCreator creator = PickerManager.Instance.GetPickerCreator(creatorId);
            if (PickerRegeditOperationForWPF.GetShowOnFilePane(creator.RootKey) != value)
            {
                PickerRegeditOperationForWPF.SetShowOnFilePane(value, creator.RootKey);
            }
        }
    }

    /// <summary>
    /// Always shown and always reports the Shared type, whatever its creator says. Login shows the
    /// shared-files dialog and completes with this same entry, or is cancelled when the dialog
    /// returns false. The root folder must be a VirtualSharedFilesFolder for Login to work.
    /// </summary>
    class SharedFilesRootPickerEntry : WpfRootPickerEntry
    {
        public SharedFilesRootPickerEntry(IPickerFolder pickerFolder)
            : base(pickerFolder)
        {
        }

        override public bool IsShowOnFilePane
        {
            get
            {
                return true;
            }
        }

        override public PickerType PickerType
        {
            get
            {
                return PickerType.Shared;
            }
        }

        public override Task<WpfRootPickerEntry> Login(IntPtr owner)
        {
            return Task<WpfRootPickerEntry>.Factory.StartNewTCS(tcs =>
            {
                if (!(PickerEntry as CloudStoragePicker.PickerEntry.VirtualSharedFilesFolder).ShowSharedFilesDlg())
                {
                    tcs.TrySetCanceled();
                    return;
                }
                tcs.TrySetResult(this);
            });
        }

        public IParserRootFolderCluster GetParserRootFolderCluster()
        {
            return _rootPickerFolder as IParserRootFolderCluster;
        }
    }

    /// <summary>
    /// Observable list of root entries that the factory fills; collection changes are raised to WPF
    /// bindings.
    /// </summary>
    public class WpfRootPickerEntries : System.Collections.ObjectModel.ObservableCollection<WpfRootPickerEntry>
    {
    }
}
