/*
 * View model for one root folder in the picker list, exposing name, icons, login state, account
 * text and quota for binding; each setter notifies only when the value changes. Construction only
 * resets these to blank placeholders. The first read of Icon or SmallIcon starts a one-time
 * background icon load. Its continuation, run on the caller's synchronization context, fills in
 * the real name, authorization and quota and rebuilds the icons. Quota values arrive later again
 * through a second asynchronous request, while Login, Logout and UpdateCloudState go through
 * PickerManager, the WPF parser and the folder itself.
 */
using CloudStoragePicker.PickerEntry;
using CloudStorageService;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UIObject = CloudStoragePicker.V225.WPFUI.Model.UIObject;

namespace CloudStoragePicker.V215.WPFUI.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfRootPickerEntry : UIObject
    {
        #region Private Field
        /// <summary>
        /// The backing folder; every property and operation reads through it, and derived entries
        /// share it.
        /// </summary>
        protected readonly IPickerFolder _rootPickerFolder;

        private ImageSource _icon;
        private ImageSource _smallIcon;
        private string _name;
        private string _userAccountInfo = string.Empty;
        private bool _isAuthorized;
        private bool _hasQuota;
        private long _freeQuota;
        private long _usedQuota;
        private long? _totalQuota;
        private int _freeQuotaPercent;
        private bool _isEditingNameMode;
        /// <summary>
        /// Set once by the first LoadDispalyInfo call under _displayAsync, so the background load
        /// runs at most once per entry.
        /// </summary>
        private bool _isAsynLoadedIcon;
        /// <summary>
        /// Lock object guarding _isAsynLoadedIcon and serializing SetIcon.
        /// </summary>
        private readonly object _displayAsync = new object();
        #endregion

        #region Construction

        public WpfRootPickerEntry(IPickerFolder pickerFolder)
        {
            _rootPickerFolder = pickerFolder;
            // Passing true only blanks the bindable values; nothing is read from the folder until
            // LoadDispalyInfo runs.
            LoadAsync(true);
        }

        /// <summary>
        /// With async true, resets the bound values to blanks and returns. With false, reads name,
        /// login state, quota and account text from the folder and sets notifying properties;
        /// LoadDispalyInfo runs this path on the synchronization context it captured.
        /// </summary>
        private void LoadAsync(bool async = false)
        {
            if (async)
            {
                Name = string.Empty;
                IsAuthorized = false;
                HasQuota = false;
                TotalQuota = 0;//for avoid overlapped with real quota data
                FreeQuotaPercent = 0;
                return;
            }

            Name = _rootPickerFolder.DisplayName;

            // Entries without login support count as authorized; entries with it count only once
            // logged in.
            if (!_rootPickerFolder.SupportLogin || _rootPickerFolder.Loggedin)
            {

                IsAuthorized = true;
                if (_rootPickerFolder.HasQuota)
                {
                    HasQuota = true;
                    // Starts an asynchronous request, so the quota values keep their earlier
                    // values until it completes.
                    RefreshQuota();
                }
                else
                {
                    HasQuota = false;
                }

                // The account text is taken only when PickerAuthId has exactly two '|'-separated
                // parts and the second contains '@', e.g. "a|b@c" gives "b@c"; otherwise
                // UserAccountInfo keeps its previous value.
                var pickerauthIdArray = _rootPickerFolder.Picker.PickerAuthId.Split('|');
                if (pickerauthIdArray.Length == 2 && pickerauthIdArray[1].Contains("@"))
                {
                    // Written to the field directly because UserAccountInfo has no setter, hence
                    // the manual notification.
                    _userAccountInfo = pickerauthIdArray[1];
                    Notify("UserAccountInfo");
                }
            }
            else
            {
                // In this branch login is supported but not done, so this evaluates to false.
                IsAuthorized = !_rootPickerFolder.SupportLogin;
                HasQuota = false;
                FreeQuota = 0;
                TotalQuota = 0;

                FreeQuotaPercent = 0;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a new account for this entry's picker creator through PickerManager. Builds a
        /// root folder from the resulting picker with this entry's icon images and registers it
        /// with the WPF parser. Completes with a new entry for that folder, leaving this entry
        /// unchanged.
        /// </summary>
        public virtual Task<WpfRootPickerEntry> Login(IntPtr owner)
        {
            return Task<WpfRootPickerEntry>.Factory.StartNewTCS<WpfRootPickerEntry>((tcs) =>
            {
                PickerManager.Instance.CreateNewAccount(owner, _rootPickerFolder.GetPickerCreatorId(), null, null).ContinueWithTCS(tcs, (Picker picker) =>
                {
                    var pickerRootFolder = picker.CreateRootFolder(null, null, string.Empty, _rootPickerFolder.IconImages, false);

                    PickerEntryParser.WpfParser.AddParser(pickerRootFolder);

                    tcs.TrySetResult(new WpfRootPickerEntry(pickerRootFolder));
                });
            });
        }

        /// <summary>
        /// Logs out by the picker's auth id, then unregisters the root folder from the WPF parser.
        /// The as-cast passes null for a folder that is not an IParserRootFolderCluster.
        /// </summary>
        public virtual void Logout()
        {
            PickerManager.Instance.Logout(_rootPickerFolder.Picker.PickerAuthId);

            PickerEntryParser.WpfParser.RemoveParser(_rootPickerFolder as IParserRootFolderCluster);
        }

        #endregion

        #region Update

        /// <summary>
        /// Reloads name, authorization and quota only for CloudRootPickerFolder roots; the state is
        /// read back from the folder itself.
        /// </summary>
        public void UpdateCloudState(bool isAuth)
        {
            if (_rootPickerFolder is CloudRootPickerFolder)
            {
                LoadAsync();
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Resolved on every read through the creator registered for the folder's creator id;
        /// derived entries override it.
        /// </summary>
        public virtual PickerType PickerType
        {
            get { return PickerManager.Instance.GetPickerCreator(_rootPickerFolder.GetPickerCreatorId()).PickerType; }
        }

        public bool HighPriority
        { get { return PickerManager.Instance.GetPickerCreator(_rootPickerFolder.GetPickerCreatorId()).HighPriority; } }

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

        /// <summary>
        /// The name shown on the ListBox
        /// </summary>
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

        public override string ID => _rootPickerFolder.Id;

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
                if (PickerType != PickerType.EnterpriseStorage)
                    return true;
                else
                    return PickerRegeditOperationForWPF.GetShowOnFilePane(_rootPickerFolder.Picker.RegKey);
            }
            // Writes the registry flag and notifies only when it differs, for any picker type,
            // though only EnterpriseStorage reads it back.
            set
            {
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

        [Obfuscation(Exclude = true)]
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

        [Obfuscation(Exclude = true)]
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

        [Obfuscation(Exclude = true)]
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

        [Obfuscation(Exclude = true)]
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

        /// <summary>
        /// The Icon shown on the ListBox
        /// </summary>
        [Obfuscation(Exclude = true)]
        public override ImageSource Icon
        {
            // Reading the icon triggers the one-time display load. If no icon exists yet, one is
            // built at once from the folder's current bitmaps, and the load's continuation
            // replaces it after the folder icon is loaded.
            get
            {
                LoadDispalyInfo();
                if (_icon == null) SetIcon();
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

        public bool SupportRename
        {
            get { return _rootPickerFolder.SupportRename; }
        }

        /// <summary>
        /// Awaits the folder rename and then returns this entry. An exception from the rename
        /// surfaces from the awaited call, and no result is set.
        /// </summary>
        public async Task<WpfRootPickerEntry> Rename(string newName)
        {
            var taskCompletionSource = new TaskCompletionSource<WpfRootPickerEntry>();
            await _rootPickerFolder.Rename(newName);
            taskCompletionSource.SetResult(this);
            return await taskCompletionSource.Task;
        }

        [Obfuscation(Exclude = true)]
        public override ImageSource SmallIcon
        {
            get
            {
                LoadDispalyInfo();
                if (_smallIcon == null) SetIcon();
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

        /// <summary>
        /// SharePoint entries are never shown in the tree; others follow IsShowOnFilePane.
        /// </summary>
        public override bool IsShowOnTreeView
        {
            get
            {
                if (PickerType == PickerType.SharePoint)
                    return false;
                else
                    return IsShowOnFilePane;
            }
        }
        #endregion Properties

        #region Method
        /// <summary>
        /// Only the first caller passes the flag check and gets true; later calls return false at
        /// once. The icon is loaded on the thread pool with its failure ignored. The continuation
        /// runs LoadAsync and SetIcon on the synchronization context current at the first call,
        /// which must exist for FromCurrentSynchronizationContext to succeed.
        /// </summary>
        private bool LoadDispalyInfo()
        {
            lock (_displayAsync) // prevent duplicate asynchronous display.
            {
                if (_isAsynLoadedIcon) return false;
                _isAsynLoadedIcon = true;
            }

            var t1 = Task.Factory.StartNew(() =>
            {
                // display other information 
                _rootPickerFolder.LoadIcon().IgnoreExceptions().Wait();
            });

            var t2 = t1.ContinueWith(_ =>
            {
                LoadAsync();
                SetIcon();
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

            return true;
        }

        /// <summary>
        /// Converts the folder's large and system small bitmap handles to new BitmapSource objects.
        /// Each call makes new objects, so the Icon and SmallIcon setters notify every time.
        /// Holding _displayAsync keeps two calls from interleaving.
        /// </summary>
        private void SetIcon()
        {
            lock (_displayAsync) // prevent repeat setting icon.
            {
                var largeIconHBitmap = _rootPickerFolder.GetLargeBitmap();
                var smallIconHBitmap = _rootPickerFolder.GetSysSmallBitmap();
                Icon = Imaging.CreateBitmapSourceFromHBitmap(largeIconHBitmap, IntPtr.Zero, Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
                SmallIcon = Imaging.CreateBitmapSourceFromHBitmap(smallIconHBitmap, IntPtr.Zero, Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }
        }

        private void RefreshQuota()
        {
            // The continuation runs on the caller's synchronization context and copies quota only
            // when the request ran to completion.
            _rootPickerFolder.GetQuota().IgnoreExceptions().ContinueWith((task) =>
            {
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    FreeQuota = _rootPickerFolder.QuotaFree;
                    UsedQuota = _rootPickerFolder.QuotaUsed;
                    TotalQuota = _rootPickerFolder.QuotaTotal;
                    // Despite its name, this is the used share: free 30 of total 120 gives
                    // round((1 - 0.25) * 100) = 75. Without a total it is 0. Math.Round here
                    // rounds halves to even.
                    FreeQuotaPercent = TotalQuota.HasValue
                        ? (int)Math.Round((1 - (double)FreeQuota / (double)TotalQuota) * 100, 0)
                        : 0;
                    // A small but nonzero use rounds to 0, e.g. free 999 of 1000 gives 0.1, so it
                    // is raised to 1 while free differs from total. Values above 100 are capped.
                    if (FreeQuotaPercent == 0 && FreeQuota != TotalQuota)
                    {
                        FreeQuotaPercent++;
                    }
                    else if (FreeQuotaPercent > 100)
                    {
                        FreeQuotaPercent = 100;
                    }
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());

        }
        #endregion Method
    }
}
