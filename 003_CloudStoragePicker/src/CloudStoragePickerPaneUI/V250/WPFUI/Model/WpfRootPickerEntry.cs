/*
 * A bindable view-model for one root picker folder: display name, authorization, quota figures and
 * icons, each setter notifying only on change. The constructor fills placeholders. The real values
 * arrive lazily when Icon or SmallIcon is first read: the folder's icon loads on a worker thread,
 * then, on the captured synchronization context, LoadAsync(false) fills name, authorization and
 * quota and the bitmaps are built. Login, Logout and Rename delegate to PickerManager or the
 * folder, keeping the shared WpfParser registry in step. Subclasses cover placeholder entries for
 * creators without an account and the shared-files root. WpfRootPickerEntries is the observable
 * list the factory fills.
 */
using System;
using System.Windows;
using System.Reflection;
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;
using CloudStorageService;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Threading;
#pragma warning disable 1591
namespace CloudStoragePickerPaneUI.V250.WPFUI.Model
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfRootPickerEntry : UIObject, ICloudPageRootEntry
    {
        protected readonly IPickerFolder _rootPickerFolder = null;

        private System.Windows.Media.ImageSource _icon = null;
        private System.Windows.Media.ImageSource _smallIcon = null;

        private string _name = null;
        private string _userAccountInfo = string.Empty;

        private bool _isAuthorized = false;
        private bool _hasQuota = false;
        private long _freeQuota = 0;
        private long _usedQuota = 0;
        private long? _totalQuota = null;
        private int _freeQuotaPercent = 0;

        private bool _isEditingNameMode = false;
        private bool _isAsynLoadedIcon = false;

        /// <summary>
        /// Guards both the one-time load flag and bitmap creation.
        /// </summary>
        private object _displayAsync = new object();

        public WpfRootPickerEntry(IPickerFolder pickerFolder)
        {
            _rootPickerFolder = pickerFolder;
            // Only sets placeholders; no folder data is read until an icon getter runs.
            LoadAsync(true);
        }

        /// <summary>
        /// true resets placeholder values; false reads the folder's current state synchronously.
        /// </summary>
        private void LoadAsync(bool async)
        {
            if (async)
            {
                this.Name = string.Empty;
                this.IsAuthorized = false;
                this.HasQuota = false;
                this.TotalQuota = 0;
                this.FreeQuotaPercent = 0;
            }
            else
            {
                this.Name = _rootPickerFolder.DisplayName;

                // Authorized when the folder has no login concept or is already logged in.
                if (!_rootPickerFolder.SupportLogin || _rootPickerFolder.Loggedin)
                {
                    this.IsAuthorized = true;

                    if (_rootPickerFolder.HasQuota)
                    {
                        // Quota is fetched only when HasQuota turns from false to true, so
                        // repeated reloads do not refetch. The returned task is not awaited.
                        if (!this.HasQuota)
                        {
                            this.HasQuota = true;
                            RefreshQuota();
                        }
                    }
                    else
                    {
                        this.HasQuota = false;
                    }

                    // Account info is taken only when the id splits into exactly two '|'-separated
                    // parts and the second contains '@'. It is written without a change
                    // notification and is never cleared by this method.
                    var pickerAuthIds = _rootPickerFolder.Picker.PickerAuthId.Split('|');
                    if (pickerAuthIds.Length == 2 && pickerAuthIds[1].Contains("@"))
                    {
                        this._userAccountInfo = pickerAuthIds[1];
                    }
                }
                else
                {
                    // In this branch SupportLogin must be true, so IsAuthorized becomes false.
                    this.IsAuthorized = !_rootPickerFolder.SupportLogin;
                    this.HasQuota = false;
                    this.FreeQuota = 0;
                    this.TotalQuota = 0;
                    this.FreeQuotaPercent = 0;
                }
            }
        }

        /// <summary>
        /// The result is a new entry for the newly created account's root folder, registered with
        /// the parser; this instance itself is left unchanged.
        /// </summary>
        public virtual Task<WpfRootPickerEntry> Login(IntPtr owner)
        {
            return Task<WpfRootPickerEntry>.Factory.StartNewTCS(tcs =>
            {
                PickerManager.Instance.CreateNewAccount(owner, _rootPickerFolder.GetPickerCreatorId(), null, null).ContinueWithTCS(tcs, picker =>
                {
                    var pickerFolder = picker.CreateRootFolder(null, null, string.Empty, _rootPickerFolder.IconImages);
                    PickerEntryParser.WpfParser.AddParser(pickerFolder);

                    tcs.TrySetResult(new WpfRootPickerEntry(pickerFolder));
                });
            });
        }

        public virtual void Logout()
        {
            PickerManager.Instance.Logout(_rootPickerFolder.Picker.PickerAuthId);

            // The as-cast passes null when the folder is not an IParserRootFolderCluster.
            PickerEntryParser.WpfParser.RemoveParser(_rootPickerFolder as IParserRootFolderCluster);
        }

        public void UpdateCloudState(bool isAuth)
        {
            // Only CloudRootPickerFolder roots reload, and the reload runs synchronously on the
            // calling thread.
            if (_rootPickerFolder is CloudRootPickerFolder)
            {
                LoadAsync(false);
            }
        }

        public virtual PickerType PickerType
        {
            // The creator is looked up on every read; subclasses may override the result.
            get { return PickerManager.Instance.GetPickerCreator(_rootPickerFolder.GetPickerCreatorId()).PickerType; }
        }

        public bool HighPriority
        {
            get { return PickerManager.Instance.GetPickerCreator(_rootPickerFolder.GetPickerCreatorId()).HighPriority; }
        }

        #region public properties
        [System.Reflection.Obfuscation(Exclude = true)]
        public Picker Picker
        {
            get { return _rootPickerFolder.Picker; }
        }
        [System.Reflection.Obfuscation(Exclude = true)]
        public IPickerEntry PickerEntry
        {
            get { return _rootPickerFolder; }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        override public string Name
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
        override public string ID{get{return _rootPickerFolder.Id;}} 
        [System.Reflection.Obfuscation(Exclude = true)]
        public string UserAccountInfo
        {
            get { return _userAccountInfo; }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsAuthorized
        {
            get { return _isAuthorized; }
            private set
            {
                if (_isAuthorized != value)
                {
                    _isAuthorized = value;
                    Notify("IsAuthorized");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public virtual bool IsShowOnFilePane
        {
            // Non-ToolBar entries always report shown; ToolBar entries read the flag stored under
            // the picker's RegKey.
            get { return (PickerType != PickerType.ToolBar) || PickerRegeditOperationForWPF.GetShowOnFilePane(_rootPickerFolder.Picker.RegKey); }
            set
            {
                // Compares against the stored registry value, not a cached field, and notifies
                // only when the stored value changes.
                if(PickerRegeditOperationForWPF.GetShowOnFilePane(_rootPickerFolder.Picker.RegKey) != value)
                {
                    PickerRegeditOperationForWPF.SetShowOnFilePane(value, _rootPickerFolder.Picker.RegKey);
                    Notify("IsShowOnFilePane");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool HasQuota
        {
            get { return _hasQuota; }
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
        public long FreeQuota
        {
            get { return _freeQuota; }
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
        public long UsedQuota
        {
            get { return _usedQuota; }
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
        public long? TotalQuota
        {
            get { return _totalQuota; }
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
            get { return _freeQuotaPercent; }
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
        override public ImageSource Icon
        {
            get
            {
                // The first read starts the background load. Until it finishes, SetIcon builds
                // bitmaps from the folder's not-yet-loaded state, and the continuation replaces
                // them later.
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
            get { return _isEditingNameMode; }
            set
            {
                if (_isEditingNameMode != value)
                {
                    _isEditingNameMode = value;
                    Notify("IsEditingNameMode");
                }
            }
        }
        public bool SupportRename { get { return _rootPickerFolder.SupportRename; } }
        public Task<WpfRootPickerEntry> Rename(string newName)
        {
            return Task<WpfRootPickerEntry>.Factory.StartNewTCS(tcs =>
            {
                _rootPickerFolder.Rename(newName).ContinueWithTCS(tcs, t2 =>
                {
                    {
                        // This entry is returned as is; its Name is not changed by this method.
                        tcs.SetResult(this);
                    }
                });
            });
        }
        #endregion
        [System.Reflection.Obfuscation(Exclude = true)]
        override public  ImageSource SmallIcon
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
                // WindowsShared entries are never shown in the tree, whatever their file-pane
                // setting.
                if (PickerType == PickerType.WindowsShared)
                    return false;
                return IsShowOnFilePane;
            }
        }
        #region
        /// <summary>
        /// Runs its body at most once per instance. The flag is set under the lock, so concurrent
        /// icon reads cannot start two loads, and only the call that started loading returns true.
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
            // TaskScheduler.FromCurrentSynchronizationContext throws when the current thread has
            // no synchronization context, so the first icon read must happen on a thread that has
            // one, such as the UI thread.
            Task.Factory.StartNew(() =>
            {
                _rootPickerFolder.LoadIcon().IgnoreExceptions().Wait();
            }).ContinueWith(task =>
               {
                   // TaskContinuationOptions.None lets this continuation run however the icon task
                   // ended, so name, state and icons refresh even after a failed load.
                   LoadAsync(false);
                   SetIcon();
               }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

            return true;
        }

        void SetIcon()
        {
            // Bitmaps are built from the folder's native bitmap handles for both sizes at once,
            // whichever getter triggered the call.
            lock (_displayAsync)
            {
                IntPtr largeBitmap = _rootPickerFolder.GetLargeBitmap();
                IntPtr smallSysBitmap = _rootPickerFolder.GetSysSmallBitmap();

                this.Icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    largeBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

                this.SmallIcon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    smallSysBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
        }
        #endregion
        public Task RefreshQuota()
        {
            // The continuation runs on the caller's synchronization context and leaves the values
            // untouched unless the quota task ran to completion.
            return _rootPickerFolder.GetQuota().IgnoreExceptions().ContinueWith(task =>
            {
                if (task.Status != TaskStatus.RanToCompletion)
                {
                    return;
                }

                this.FreeQuota = _rootPickerFolder.QuotaFree;
                this.UsedQuota = _rootPickerFolder.QuotaUsed;
                this.TotalQuota = _rootPickerFolder.QuotaTotal;

                // This is the used share: free 25 of total 100 gives round(75) = 75. A null total
                // gives 0. Math.Round uses banker's rounding, so 12.5 becomes 12.
                this.FreeQuotaPercent = _totalQuota != null ? (int)Math.Round((1 - (double)this.FreeQuota / _totalQuota.Value) * 100, 0) : 0;

                //A percentage below 1 (but not 0) is shown as 1 Percent
                //If the space is zero, percent will be shown as 0 automatically
                if (this.FreeQuotaPercent == 0)
                {
                    // E.g. free 999 of total 1000 gives 0.1, which rounds to 0 and is raised to 1.
                    // The return also skips the cap below.
                    if (this.FreeQuota != this.TotalQuota)
                    {
                        this.FreeQuotaPercent += 1;
                        return;
                    }
                }
                // A negative free value pushes the result above 100: free -10 of total 100 gives
                // 110, which is capped to 100.
                if (this.FreeQuotaPercent > 100)
                {
                    this.FreeQuotaPercent = 100;
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }

    /// <summary>
    /// A placeholder for a creator with no authorized account. Its visibility is keyed to the
    /// creator's RootKey rather than a picker's RegKey, and instances built with isOnFilePane false
    /// always report hidden.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    class DummyWpfRootPickerEntry : WpfRootPickerEntry
    {
        private bool _isOnFilePane;
        public DummyWpfRootPickerEntry(NotAuthPickerFolder pickerFolder, bool isOnFilePane)
            : base(pickerFolder)
        {
            this._isOnFilePane = isOnFilePane;
        }

        public override void Logout()
        {
            // Placeholders have no session, so Logout throws.
            throw new NotSupportedException();
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public override bool IsShowOnFilePane
        {
            get
            {
                var pickerCreator = PickerManager.Instance.GetPickerCreator(_rootPickerFolder.GetPickerCreatorId());
                if (!this._isOnFilePane)
                {
                    return false;
                }
                return PickerRegeditOperationForWPF.GetShowOnFilePane(pickerCreator.RootKey);
            }
            set
            {
                // Writes the creator-level flag even when _isOnFilePane is false, and always
                // raises the notification.
                SetShowOnFilePane(_rootPickerFolder.GetPickerCreatorId(), value);
                Notify("IsShowOnFilePane");
            }
        }

        /// <summary>
        /// Static so the creator-level flag can be changed without an entry instance; the registry
        /// is written only when the value differs.
        /// </summary>
        public static void SetShowOnFilePane(int creatorId, bool value)
        {
            var pickerCreator = PickerManager.Instance.GetPickerCreator(creatorId);
            if (PickerRegeditOperationForWPF.GetShowOnFilePane(pickerCreator.RootKey) != value)
            {
                PickerRegeditOperationForWPF.SetShowOnFilePane(value, pickerCreator.RootKey);
            }
        }
    }
    // Display as the root picker folder for WindowsShared service in WPF interface.
    class SharedFilesRootPickerEntry : WpfRootPickerEntry
    {
        public SharedFilesRootPickerEntry(IPickerFolder pickerFolder)
            : base(pickerFolder)
        {
        }

        /// <summary>
        /// Always shown on the file pane, bypassing the registry. PickerType below is fixed to
        /// WindowsShared, so IsShowOnTreeView is always false for this entry.
        /// </summary>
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
                return PickerType.WindowsShared;
            }
        }

        public override Task<WpfRootPickerEntry> Login(IntPtr owner)
        {
            return Task<WpfRootPickerEntry>.Factory.StartNewTCS(tcs =>
            {
                // PickerEntry must be a VirtualSharedFilesFolder, since the as-cast gives null
                // otherwise. A false dialog result cancels the task; a true one returns this same
                // entry.
                if (!(this.PickerEntry as VirtualSharedFilesFolder).ShowSharedFilesDlg())
                {
                    tcs.TrySetCanceled();
                    return;
                }
                tcs.TrySetResult(this);
            });
        }

        public IParserRootFolderCluster GetParserRootFolderCluster()
        {
            // Returns null when the folder is not an IParserRootFolderCluster.
            return _rootPickerFolder as IParserRootFolderCluster;
        }
    }

    /// <summary>
    /// The collection raises add and remove notifications, so a bound list updates as the factory
    /// fills it.
    /// </summary>
    public class WpfRootPickerEntries : System.Collections.ObjectModel.ObservableCollection<WpfRootPickerEntry>
    {
    }
}
