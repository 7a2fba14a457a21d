/*
 * Wraps a root picker folder as a bindable tree item carrying a name, icons, authorization state
 * and quota. The constructor only sets placeholder values. The first read of Icon or SmallIcon
 * starts a one-time background icon load, and its continuation, on the reading thread's
 * synchronization context, fills in the real name, authorization and quota and rebuilds both
 * bitmaps. Quota values arrive later still through RefreshQuota. Login returns a new entry for a
 * newly created account instead of changing this one, and Logout removes the account and its
 * parser registration.
 */
using CloudStorageService;
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CloudStoragePicker.V230.WPFUI.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfRootPickerEntry : UIObject
    {
        protected readonly IPickerFolder _rootPickerFolder;

        private ImageSource _icon;
        private ImageSource _smallIcon;
        private string _name;

        /// <summary>
        /// Filled only when the auth id splits into exactly two '|' parts and the second part
        /// contains '@'.
        /// </summary>
        private string _userAccountInfo = string.Empty;

        private bool _isAuthorized;
        private bool _hasQuota;
        private long _freeQuota;
        private long _usedQuota;
        private long? _totalQuota;
        private int _freeQuotaPercent;
        private bool _isEditingNameMode;

        /// <summary>
        /// Lock object guarding _isAsynLoadedIcon and the bitmap creation in SetIcon.
        /// </summary>
        private object _displayAsync = new object();
        /// <summary>
        /// Set by the first LoadDispalyInfo call and never reset, so the background icon load runs
        /// once per instance.
        /// </summary>
        private bool _isAsynLoadedIcon;

        public WpfRootPickerEntry(IPickerFolder pickerFolder)
        {
            _rootPickerFolder = pickerFolder;
            LoadAsync(true);
        }

        /// <summary>
        /// With true, resets to empty placeholders without touching the folder; with false, reads
        /// the folder's current name, login state and quota.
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

                // Folders without login support count as authorized, as do folders that are logged
                // in.
                if (!_rootPickerFolder.SupportLogin || _rootPickerFolder.Loggedin)
                {
                    this.IsAuthorized = true;

                    if (_rootPickerFolder.HasQuota)
                    {
                        this.HasQuota = true;
                        // Quota values are filled in later by the asynchronous refresh.
                        RefreshQuota();
                    }
                    else
                    {
                        this.HasQuota = false;
                    }

                    // When the auth id is not exactly two parts with an '@' in the second,
                    // UserAccountInfo keeps its previous value.
                    var keys = _rootPickerFolder.Picker.PickerAuthId.Split('|');

                    if (keys.Length == 2 && keys[1].Contains("@"))
                    {
                        _userAccountInfo = keys[1];
                    }
                }
                else
                {
                    // SupportLogin is true in this branch, so this always sets false.
                    this.IsAuthorized = !_rootPickerFolder.SupportLogin;
                    this.HasQuota = false;
                    this.FreeQuota = 0;
                    this.TotalQuota = 0;
                    this.FreeQuotaPercent = 0;
                }
            }
        }

        /// <summary>
        /// Creates a new account for this folder's creator, registers the new root folder with the
        /// parser, and resolves with a new entry built for that account's picker; this entry is
        /// left unchanged for the caller to replace.
        /// </summary>
        public virtual Task<WpfRootPickerEntry> Login(IntPtr owner)
        {
            // support multiple login.
            return Task<WpfRootPickerEntry>.Factory.StartNewTCS(tcs =>
            {
                // create new WpfRootPickerEntry whill replace this one.
                // it is easy to get updated entries from Picker Manager.
                PickerManager.Instance.CreateNewAccount(owner, _rootPickerFolder.GetPickerCreatorId()).ContinueWithTCS(tcs, picker =>
                {
                    CloudStoragePicker.PickerEntry.BaseRootPickerFolder folder = picker.CreateRootFolder(null, null, string.Empty, _rootPickerFolder.IconImages);
                    PickerEntryParser.WpfParser.AddParser(folder);
                    tcs.TrySetResult(new WpfRootPickerEntry(folder));
                });
            });
        }

        public virtual void Logout()
        {
            // Logs out by auth id and removes this folder from the parser registry; the entry
            // keeps the values it last displayed.
            PickerManager.Instance.Logout(_rootPickerFolder.Picker.PickerAuthId);
            PickerEntryParser.WpfParser.RemoveParser(_rootPickerFolder as IParserRootFolderCluster);
        }

        public void UpdateCloudState(bool isAuth)
        {
            // Only cloud root folders are refreshed. The refresh runs synchronously on the calling
            // thread and also starts a quota refresh scheduled on that thread's context.
            if (_rootPickerFolder is CloudStoragePicker.PickerEntry.CloudRootPickerFolder)
            {
               LoadAsync(false);
            }
        }

        public virtual PickerType PickerType
        {
            // Looked up from the creator on every read rather than cached.
            get { return PickerManager.Instance.GetPickerCreator(_rootPickerFolder.GetPickerCreatorId()).PickerType; }
        }

        public bool HighPriority
        {
            get { return PickerManager.Instance.GetPickerCreator(_rootPickerFolder.GetPickerCreatorId()).HighPriority; }
        }

        [Obfuscation(Exclude = true)]
        public Picker Picker
        {
            get { return _rootPickerFolder.Picker; }
        }

        [Obfuscation(Exclude = true)]
        public IPickerEntry PickerEntry
        {
            get { return _rootPickerFolder; }
        }

        [Obfuscation(Exclude = true)]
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

        public override string ID
        {
            get { return _rootPickerFolder.Id; }
        }

        [Obfuscation(Exclude = true)]
        public string UserAccountInfo
        {
            get { return _userAccountInfo; }
        }

        [Obfuscation(Exclude = true)]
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

        [Obfuscation(Exclude = true)]
        public virtual bool IsShowOnFilePane
        {
            get 
            {
                // Non-Local roots always report true; only Local roots read the stored setting
                // keyed by the picker's RegKey.
                if (PickerType != PickerType.Local)
                {
                    // is auth then always show when timeout.
                    return true;
                }

                return PickerRegeditOperationForWPF.GetShowOnFilePane(_rootPickerFolder.Picker.RegKey);
            }
            set
            {
                // The setter writes the stored setting for any picker type, and notifies only when
                // the value changes.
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

        [Obfuscation(Exclude = true)]
        public override ImageSource Icon
        {
            get
            {
                // Reading the icon starts the one-time background load. While _icon is still null,
                // the current bitmaps are converted at once so that a value can be returned, and
                // the continuation replaces them when the load ends.
                LoadDispalyInfo();
                if (_icon == null)
                {
                    SetIcon();
                }
                return _icon;
            }

            protected set
            {
                if (!object.ReferenceEquals(_icon, value))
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
            // Resolves with this same entry once the folder rename completes.
            return Task<WpfRootPickerEntry>.Factory.StartNewTCS(tcs =>
            {
                _rootPickerFolder.Rename(newName).ContinueWithTCS(tcs, __ =>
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

        public override bool IsShowOnTreeView
        {
            get
            {
                // Mobile roots never appear in the tree view; all other roots follow
                // IsShowOnFilePane.
                if (PickerType == PickerType.Mobile)
                {
                    return false;
                }
                return IsShowOnFilePane;
            }
        }

        private bool LoadDispalyInfo()
        {
            // The lock makes the check-and-set atomic, so concurrent first reads start only one
            // load; only the call that starts it returns true.
            lock (_displayAsync)
            {
                if (_isAsynLoadedIcon) return false;
                _isAsynLoadedIcon = true;
            }

            // The icon load is waited on in a pool task with its exceptions ignored. The
            // continuation then runs on the caller's synchronization context so that property
            // changes reach WPF on its thread. TaskScheduler.FromCurrentSynchronizationContext
            // throws when the calling thread has no synchronization context.
            Task.Factory.StartNew(() =>
            {
                _rootPickerFolder.LoadIcon().IgnoreExceptions().Wait();
            }).ContinueWith(_ =>
            {
                LoadAsync(false);
                SetIcon();
            }, CancellationToken.None,
                TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
            return true;
        }

        private void SetIcon()
        {
            lock (_displayAsync)
            {
                // Both bitmaps are read and converted under the same lock, so concurrent calls do
                // not interleave.
                IntPtr largeBitmap = _rootPickerFolder.GetLargeBitmap();
                IntPtr smallBitmap = _rootPickerFolder.GetSysSmallBitmap();
                Icon = Imaging.CreateBitmapSourceFromHBitmap(largeBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                SmallIcon = Imaging.CreateBitmapSourceFromHBitmap(smallBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }

        private void RefreshQuota()
        {
            // Exceptions from the quota query are ignored. Values are applied only when the query
            // ran to completion, on the synchronization context of the thread that called this
            // method.
            _rootPickerFolder.GetQuota().IgnoreExceptions().ContinueWith(task =>
            {
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    this.FreeQuota = _rootPickerFolder.QuotaFree;
                    this.UsedQuota = _rootPickerFolder.QuotaUsed;
                    this.TotalQuota = _rootPickerFolder.QuotaTotal;
                    // Computed as the used share of the total: free 30 of total 120 gives
                    // round(75.0) = 75. Math.Round rounds half to even, so 2.5 becomes 2, and a
                    // null total gives 0.
                    this.FreeQuotaPercent = _totalQuota.HasValue ? (int)Math.Round((1.0 - (double)this.FreeQuota / _totalQuota.Value) * 100.0, 0) : 0;
                    // A small but nonzero used share that rounds to 0 is shown as 1. For example,
                    // free 999 of total 1000 gives 0.1, which rounds to 0 and is bumped to 1;
                    // returning here skips the cap.
                    if (this.FreeQuotaPercent == 0 && this.FreeQuota != this.TotalQuota)
                    {
                        this.FreeQuotaPercent++;
                        return;
                    }

                    // A negative free amount pushes the share above 100, for example free -10 of
                    // total 100 gives 110, so the value is capped at 100.
                    if (this.FreeQuotaPercent > 100)
                    {
                        this.FreeQuotaPercent = 100;
                    }
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
