/*
 * View model for one root picker folder in the WPF picker UI. The constructor only sets
 * placeholder values. The first read of Icon or SmallIcon starts a one-time background icon load.
 * When it finishes, a continuation on the UI context fills in name, authorization state, account
 * info and quota, and sets the icons. Quota is fetched asynchronously and applied through the same
 * context. Login and Rename wrap asynchronous service calls in tasks that complete with a model
 * entry. Two subclasses change behaviour: DummyWpfRootPickerEntry is a placeholder for a creator
 * with no signed-in account, and SharedFilesRootPickerEntry has a fixed type and shows a dialog on
 * login.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Media;
using CloudStoragePicker.V225.WPFUI;

using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows;
using CloudStoragePicker.PickerEntry;
using CloudStorageService;

namespace CloudStoragePicker.V225.WPFUI.Model
{
    // The root class of GUI model instance
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfRootPickerEntry : UIObject
    {
        /// <summary>
        /// The wrapped folder; every property that is not a cached field reads through it or
        /// through its picker creator.
        /// </summary>
        protected readonly IPickerFolder _rootPickerFolder;

        private ImageSource _icon;

        private ImageSource _smallIcon;

        private string _name;

        private bool _isAuthorized;

        private bool _hasQuota;

        private Int64 _freeQuota;

        private Int64 _usedQuota;

        private Int64? _totalQuota;

        private int _freeQuotaPercent;

        private bool _isEditingNameMode;

        /// <summary>
        /// Set once, under _displayAsync, by the first LoadDispalyInfo call, so that the background
        /// load runs only once per entry.
        /// </summary>
        private bool _isAsynLoadedIcon;

        private string _userAccountInfo = string.Empty;
        /// <summary>
        /// Lock object that guards the load-once flag and the conversion of the folder bitmaps into
        /// icons.
        /// </summary>
        object _displayAsync = new object();
        

        public WpfRootPickerEntry(IPickerFolder pickerFolder)
        {
            _rootPickerFolder = pickerFolder;
            LoadAsync(true);
        }

        /// <summary>
        /// With true it only resets the bindable fields to empty placeholders. With false it reads
        /// the real state from the folder, and it must run on the UI context, because RefreshQuota
        /// schedules its continuation on the current synchronization context.
        /// </summary>
        void LoadAsync(bool async)
        {
            if (async)
            {
                this.Name = string.Empty;
                this.IsAuthorized = false;
                this.HasQuota = false;
                this.TotalQuota = 0;
                this.FreeQuotaPercent = 0;
                return;
            }

            // supports multi-account. 
            this.Name = _rootPickerFolder.DisplayName;
            // Authorized when the folder has no login or is already logged in.
            if ((!_rootPickerFolder.SupportLogin) || _rootPickerFolder.Loggedin)
            {
                this.IsAuthorized = true;

                if (_rootPickerFolder.HasQuota)
                {
                    this.HasQuota = true;
                    RefreshQuota();
                }
                else
                {
                    this.HasQuota = false;
                }
                
                // The account info is taken only when the auth id splits on '|' into exactly two
                // parts and the second part contains '@'. No setter exists, so the change
                // notification is raised by hand.
                string[] items = _rootPickerFolder.Picker.PickerAuthId.Split(new char[] { '|' });
                if (items.Length == 2)
                {
                    // verify if it is an email account or not.
                    if (items[1].Contains("@"))
                    {
                        _userAccountInfo = items[1];
                        Notify("UserAccountInfo");
                    }
                }
            }
            else
            {
                // This branch runs only when login is supported and not done, so the result here
                // is false.
                this.IsAuthorized = !_rootPickerFolder.SupportLogin;
                this.HasQuota = false;
                this.FreeQuota = 0;
                this.TotalQuota = 0;
                this.FreeQuotaPercent = 0;
            }
        }

        /// <summary>
        /// Creates a new account for this folder's creator. On success it builds and registers a
        /// new root folder and completes with a new entry for it, not with this one.
        /// </summary>
        public virtual Task<WpfRootPickerEntry> Login(IntPtr owner)
        {
            return TaskFactoryExtension.StartNewTCS<WpfRootPickerEntry>(Task<WpfRootPickerEntry>.Factory, tcs =>
            {
                PickerManager.Instance.CreateNewAccount(owner, _rootPickerFolder.GetPickerCreatorId(), null)
                    .ContinueWithTCS<Picker, WpfRootPickerEntry>(tcs, picker =>
                    {
                        BaseRootPickerFolder pickerInstance = picker.CreateRootFolder(null, null, string.Empty, _rootPickerFolder.IconImages);
                        PickerEntryParser.WpfParser.AddParser(pickerInstance as IParserRootFolderCluster);
                        tcs.TrySetResult(new WpfRootPickerEntry(pickerInstance));
                    });
            });
        }

        /// <summary>
        /// The folder is unregistered from the parser after the picker manager logs out the auth
        /// id.
        /// </summary>
        public virtual void Logout()
        {
            PickerManager.Instance.Logout(_rootPickerFolder.Picker.PickerAuthId);
            PickerEntryParser.WpfParser.RemoveParser(_rootPickerFolder as IParserRootFolderCluster);
        }

        /// <summary>
        /// The argument is not read; for cloud root folders the state is re-read from the folder,
        /// and any other folder type is left as it is.
        /// </summary>
        public void UpdateCloudState(Boolean isAuth)
        {
            if (_rootPickerFolder is CloudRootPickerFolder)
            {
                LoadAsync(false);
            }
        }

        /// <summary>
        /// Looked up from the picker creator on each read, so nothing is cached here.
        /// </summary>
        public virtual PickerType PickerType
        {
            get
            {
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

        [System.Reflection.Obfuscation(Exclude = true)]
        public Picker Picker
        {
            get
            {
                return _rootPickerFolder.Picker;
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public IPickerEntry PickerEntry
        {
            get
            {
                return _rootPickerFolder;
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public override string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != (string)value)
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

         [System.Reflection.Obfuscation(Exclude = true)]
        public String UserAccountInfo
        {
            get
            {
                return _userAccountInfo;
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsAuthorized
        {
            get
            {
                return _isAuthorized;
            }
            private set
            {
                if (_isAuthorized != (bool)value)
                {
                    _isAuthorized = value;
                    Notify("IsAuthorized");
                }
            }
        }
         
         [System.Reflection.Obfuscation(Exclude = true)]
        public virtual bool IsShowOnFilePane
        {
            get
            {
                // For cloud pickers the flag is read from the registry under the picker's key;
                // every other type is always shown.
                if (PickerType == PickerType.CloudPicker)
                {
                    return PickerRegeditOperationForWPF.GetShowOnFilePane(_rootPickerFolder.Picker.RegKey);
                }
                else
                {
                    return true;
                }
            }
            set
            {
                // The registry is written, and the change notified, only when the value differs
                // from the stored one.
                bool oldV = PickerRegeditOperationForWPF.GetShowOnFilePane(_rootPickerFolder.Picker.RegKey);
                if (oldV != value)
                {
                    PickerRegeditOperationForWPF.SetShowOnFilePane(value, _rootPickerFolder.Picker.RegKey);
                    Notify("IsShowOnFilePane");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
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

        [System.Reflection.Obfuscation(Exclude = true)]
        public Int64 FreeQuota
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

        [System.Reflection.Obfuscation(Exclude = true)]
        public Int64 UsedQuota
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

        [System.Reflection.Obfuscation(Exclude = true)]
        public Int64? TotalQuota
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

        [System.Reflection.Obfuscation(Exclude = true)]
        public int FreeQuotaPercent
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

        [System.Reflection.Obfuscation(Exclude = true)]
        public override ImageSource Icon
        {
            get
            {
                // The first read starts the asynchronous load. If no icon exists yet, SetIcon runs
                // at once so the binding gets an image now; the async continuation later replaces
                // it.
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

        /// <summary>
        /// Completes with this same entry after the folder's rename finishes; the name shown is
        /// refreshed only when LoadAsync(false) runs again.
        /// </summary>
        public Task<WpfRootPickerEntry> Rename(string newName)
        {
            return TaskFactoryExtension.StartNewTCS<WpfRootPickerEntry>(Task<WpfRootPickerEntry>.Factory, tcs =>
            {
                _rootPickerFolder.Rename(newName)
                    .ContinueWithTCS(tcs, _ =>
                    {
                        tcs.SetResult(this);
                    });
            });
        }

        [System.Reflection.Obfuscation(Exclude = true)]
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

        public override bool IsShowOnTreeView
        {
            get
            {
                // Shared archive files never appear in the tree, whatever the file-pane flag says.
                return PickerType != PickerType.SharedArchiveFiles && IsShowOnFilePane;
            }
        }

        /// <summary>
        /// Returns true only for the first caller. The folder icon loads on a pool thread with its
        /// exceptions ignored. The continuation runs LoadAsync(false) and SetIcon on the
        /// synchronization context captured here. TaskScheduler.FromCurrentSynchronizationContext
        /// throws if the calling thread has none, so the first icon read must come from the UI
        /// thread.
        /// </summary>
        private bool LoadDispalyInfo()
        {
            lock (_displayAsync)
            {
                if (_isAsynLoadedIcon)
                {
                    return false;
                }

                _isAsynLoadedIcon = true;
            }
            Task.Factory.StartNew(() =>
            {
                _rootPickerFolder.LoadIcon(CancellationToken.None).IgnoreExceptions().Wait();
            })
            .ContinueWith(_ =>
            {
                LoadAsync(false);
                SetIcon();
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

            return true;
        }

        /// <summary>
        /// Converts the folder's large and small bitmap handles into WPF bitmap sources under the
        /// display lock; the setters notify only when the new image differs.
        /// </summary>
        private void SetIcon()
        {
            lock (_displayAsync)
            {
                var h1 = _rootPickerFolder.GetLargeBitmap();
                var h2 = _rootPickerFolder.GetSysSmallBitmap();
                Icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                       h1,
                       IntPtr.Zero,
                       Int32Rect.Empty,
                       System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

                SmallIcon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    h2,
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
        }

        /// <summary>
        /// The continuation runs only for a completed quota task, so a failed fetch leaves the last
        /// values. The percent is the share of the total that is not free. For example, free 25 of
        /// a total of 100 gives round((1 - 0.25) * 100) = 75; with no total it is 0.
        /// </summary>
        private void RefreshQuota()
        {
            _rootPickerFolder.GetQuota()
                .IgnoreExceptions()
                .ContinueWith(task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        FreeQuota = _rootPickerFolder.QuotaFree;
                        UsedQuota = _rootPickerFolder.QuotaUsed;
                        TotalQuota = _rootPickerFolder.QuotaTotal;
                        FreeQuotaPercent = TotalQuota.HasValue 
                            ? (int)Math.Round((1 - ((double)FreeQuota) / TotalQuota.Value) * 100, 0)
                            : 0;
                        // A small but nonzero share rounds to 0 and is raised to 1. For example,
                        // free 999 of 1000 gives 0.1, which rounds to 0 and then becomes 1.
                        if (FreeQuotaPercent == 0 && FreeQuota != TotalQuota)
                        {
                            ++FreeQuotaPercent;
                        }
                        
                        if (FreeQuotaPercent > 100)
                        {
                            //There may be some overflow exceptions in progress which will result in overtop the totalquota
                            FreeQuotaPercent = 100;
                        }
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }

    // dummy root picker entry
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    class DummyWpfRootPickerEntry : WpfRootPickerEntry
    {
        /// <summary>
        /// False for the account-pane-only placeholder, which then never reports itself as shown on
        /// the file pane.
        /// </summary>
        private bool _isOnFilePane;

        public DummyWpfRootPickerEntry(NotAuthPickerFolder pickerFolder, bool isOnFilePane)
            : base(pickerFolder)
        {
            _isOnFilePane = isOnFilePane;
        }

        /// <summary>
        /// Writes the flag under the creator's root key, and only when it differs from the stored
        /// value.
        /// </summary>
        public static void SetShowOnFilePane(int creatorId, bool value)
        {
            PickerCreator creator = PickerManager.Instance.GetPickerCreator(creatorId);
            if (PickerRegeditOperationForWPF.GetShowOnFilePane(creator.RootKey) != value)
            {
                PickerRegeditOperationForWPF.SetShowOnFilePane(value, creator.RootKey);
            }
        }

        public override void Logout()
        {
            throw new NotSupportedException();
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public override bool IsShowOnFilePane
        {
            get
            {
                // We need to reload the creator to avoid cache.
                PickerCreator creator = PickerManager.Instance.GetPickerCreator(_rootPickerFolder.GetPickerCreatorId());
                // When this is false the registry is not consulted, though the creator has already
                // been fetched.
                if (!_isOnFilePane)
                {
                    return false;
                }
                return PickerRegeditOperationForWPF.GetShowOnFilePane(creator.RootKey);
            }
            set
            {
                // Notifies on every set, even when SetShowOnFilePane found nothing to change.
                SetShowOnFilePane(_rootPickerFolder.GetPickerCreatorId(), value);
                Notify("IsShowOnFilePane");
            }
        }
    }

    class SharedFilesRootPickerEntry : WpfRootPickerEntry
    {
        public SharedFilesRootPickerEntry(IPickerFolder pickerFolder)
            : base(pickerFolder)
        { }

        public override bool IsShowOnFilePane
        {
            get
            {
                return true;
            }
        }

        public override PickerType PickerType
        {
            get
            {
                return PickerType.SharedArchiveFiles;
            }
        }

        /// <summary>
        /// Shows the shared-files dialog. A false result cancels the task, and anything else
        /// completes it with this same entry. The cast assumes the wrapped entry is a
        /// VirtualSharedFilesFolder.
        /// </summary>
        public override Task<WpfRootPickerEntry> Login(IntPtr owner)
        {
            return TaskFactoryExtension.StartNewTCS<WpfRootPickerEntry>(Task<WpfRootPickerEntry>.Factory, tcs =>
            {
                if (!((this.PickerEntry as VirtualSharedFilesFolder).ShowSharedFilesDlg()))
                {
                    tcs.TrySetCanceled();
                    return;
                }
                tcs.TrySetResult(this);
            });
        }
    }
}
