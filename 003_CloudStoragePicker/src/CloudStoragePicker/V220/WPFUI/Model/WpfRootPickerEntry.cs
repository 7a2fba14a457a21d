/*
 * Wraps a root picker folder as a bindable view-model entry that shows a storage account's name,
 * authorization, account text, quota figures and icons, with subclasses for unauthorized
 * placeholders and the shared-files root. The constructor reads login and quota state from the
 * folder at once. Quota numbers and the final icons arrive later, through continuations scheduled
 * on the synchronization context that was current when they started. Login and Rename return tasks
 * that complete with an entry: Login builds a fresh entry around a newly created root folder and
 * registers it with the WPF parser, and Logout removes that registration. File-pane visibility is
 * read from and written to the registry through PickerRegeditOperation, using the picker's key or,
 * in the unauthorized subclass, the creator's root key.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using CloudStorageService;
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.V220.WPFUI;
using UIObject = CloudStoragePicker.V225.WPFUI.Model.UIObject;

namespace CloudStoragePicker.V220.WPFUI.Model
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfRootPickerEntry : UIObject
    {
        /// <summary>
        /// Stays empty unless the picker auth id carries an account part containing an '@'; it is
        /// exposed read-only through UserAccountInfo.
        /// </summary>
        string _userAccountInfo = string.Empty;
        /// <summary>
        /// The single folder that every property and operation delegates to; it is fixed for the
        /// entry's lifetime, so Login produces a new entry instead of replacing it.
        /// </summary>
        protected readonly IPickerFolder _rootPickerFolder;

        public WpfRootPickerEntry(IPickerFolder pickerFolder)
        {
            _rootPickerFolder = pickerFolder;
            LoadAsync();
        }
        /// <summary>
        /// Runs synchronously despite its name; only the quota refresh it may start finishes later.
        /// An entry counts as authorized when the folder needs no login or is already logged in.
        /// </summary>
        private void LoadAsync()
        {
            Name = _rootPickerFolder.DisplayName;
            if (!_rootPickerFolder.SupportLogin || _rootPickerFolder.Loggedin)
            {
                IsAuthorized = true;
                if (_rootPickerFolder.HasQuota)
                {
                    HasQuota = true;
                    // HasQuota is set before the refresh starts, so bindings see it while the
                    // quota figures still hold their old values.
                    RefreshQuota();
                }
                else
                {
                    HasQuota = false;
                }

                // The account part is the text after a single '|': an id such as "a|b@c" yields
                // "b@c", while "abc" or "a|b|c@d" leave UserAccountInfo unchanged. Notify is
                // raised by hand because UserAccountInfo has no setter.
                string[] account_auth_pair = _rootPickerFolder.Picker.PickerAuthId.Split('|');
                if (account_auth_pair.Length == 2 && account_auth_pair[1].Contains("@"))
                {
                    _userAccountInfo = account_auth_pair[1];
                    Notify("UserAccountInfo");
                }
            }
            else
            {
                // Reaching this branch means the folder supports login and is not logged in, so
                // this always sets false. Free, total and percent quota figures are zeroed so no
                // values from an earlier logged-in load remain.
                IsAuthorized = !_rootPickerFolder.SupportLogin;
                HasQuota = false;
                FreeQuota = 0;
                TotalQuota = 0;
                FreeQuotaPercent = 0;
            }
        }

        /// <summary>
        /// Asks PickerManager for a new account of the same creator and builds its root folder with
        /// this folder's icon images. It then registers that folder with the WPF parser and
        /// completes with a new entry around it, leaving this entry unchanged. The owner handle is
        /// passed through to account creation.
        /// </summary>
        public virtual Task<WpfRootPickerEntry> Login(IntPtr owner)
        {
            return Task<WpfRootPickerEntry>.Factory.StartNewTCS(tcs =>
            {
                PickerManager.Instance.CreateNewAccount(owner, _rootPickerFolder.GetPickerCreatorId()).
                    ContinueWithTCS(tcs, picker =>
                    {
                        var rootPickerFolder = picker.CreateRootFolder(null, null, string.Empty,
                            _rootPickerFolder.IconImages);
                        // The direct cast throws if the created root folder does not implement
                        // IParserRootFolderCluster.
                        PickerEntryParser.WpfParser.AddParser((IParserRootFolderCluster)rootPickerFolder);
                        tcs.TrySetResult(new WpfRootPickerEntry(rootPickerFolder));
                    });
            });
        }

        /// <summary>
        /// Logs the account out by its auth id and drops the folder from the WPF parser, the
        /// reverse of Login; properties such as IsAuthorized are not refreshed here.
        /// </summary>
        public virtual void Logout()
        {
            PickerManager.Instance.Logout(_rootPickerFolder.Picker.PickerAuthId);
            PickerEntryParser.WpfParser.RemoveParser(_rootPickerFolder as IParserRootFolderCluster);
        }

        /// <summary>
        /// Re-reads name, authorization, account and quota state from the folder, but only for
        /// cloud root folders; isAuth is not read because the state comes from the folder itself.
        /// </summary>
        public void UpdateCloudState(bool isAuth)
        {
            if (_rootPickerFolder is CloudRootPickerFolder)
            {
                LoadAsync();
            }
        }

        /// <summary>
        /// Looked up from the picker creator on each read rather than cached; HighPriority works
        /// the same way.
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
            get { return _rootPickerFolder; }
        }

        string _name;
        [System.Reflection.Obfuscation(Exclude = true)]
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

        [System.Reflection.Obfuscation(Exclude = true)]
        public string UserAccountInfo
        {
            get
            {
                return _userAccountInfo;
            }
        }

        bool _isAuthorized;
        [System.Reflection.Obfuscation(Exclude = true)]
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

        [System.Reflection.Obfuscation(Exclude = true)]
        public virtual bool IsShowOnFilePane
        {
            get
            {
                // Non-cloud roots always report true. Cloud roots read the flag from the registry
                // under the picker's key on each access, so no field caches it.
                if (this.PickerType != PickerType.CloudRoot)
                    return true;
                else
                    return PickerRegeditOperation.GetShowOnFilePane(_rootPickerFolder.Picker.RegKey);
            }
            set
            {
                // The setter writes the registry whatever the picker type, and it notifies only
                // when the stored value actually changes.
                if (PickerRegeditOperation.GetShowOnFilePane(_rootPickerFolder.Picker.RegKey) != value)
                {
                    PickerRegeditOperation.SetShowOnFilePane(value, _rootPickerFolder.Picker.RegKey);
                    Notify("IsShowOnFilePane");
                }
            }
        }

        bool _hasQuota;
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

        long _freeQuota;
        [System.Reflection.Obfuscation(Exclude = true)]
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
        long _usedQuota;
        [System.Reflection.Obfuscation(Exclude = true)]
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

        long? _totalQuota;
        [System.Reflection.Obfuscation(Exclude = true)]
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

        int _freeQuotaPercent;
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

        ImageSource _icon;
        /// <summary>
        /// Shared by Icon and SmallIcon, so only the first read of either one starts LoadIcon.
        /// </summary>
        bool _isAsynLoadedIcon = false;

        /// <summary>
        /// Normally this property will return a big icon.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public override ImageSource Icon
        {
            get
            {
                // The first read starts loading the folder's icon. When that load runs to
                // completion, the bitmaps are rebuilt on the captured synchronization context, so
                // this getter must first be read on a thread that has one, such as the WPF UI
                // thread, or FromCurrentSynchronizationContext throws. A load that does not run to
                // completion skips the rebuild and leaves the icon built below.
                if (!_isAsynLoadedIcon)
                {
                    _isAsynLoadedIcon = true;
                    _rootPickerFolder.LoadIcon().IgnoreExceptions().ContinueWith(_ =>
                    {
                        SetIcon();
                        Notify("Icon");
                    }, System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
                }
                // Until the load finishes, the icon is built straight away from whatever bitmaps
                // the folder returns now.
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

        bool _isEditingNameMode;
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
        /// Completes with this same entry once the folder's rename finishes; Name is not changed
        /// here.
        /// </summary>
        public Task<WpfRootPickerEntry> Rename(string newName)
        {
            return Task<WpfRootPickerEntry>.Factory.StartNewTCS(tcs =>
            {
                _rootPickerFolder.Rename(newName).ContinueWithTCS(tcs, _ =>
                {
                    tcs.SetResult(this);
                });
            });
        }

        ImageSource _smallIcon;
        [System.Reflection.Obfuscation(Exclude = true)]
        public override ImageSource SmallIcon
        {
            get
            {
                // This getter uses the same flag as Icon. If Icon was read first, no second load
                // starts, and the Icon continuation also sets SmallIcon through SetIcon.
                if (!_isAsynLoadedIcon)
                {
                    _isAsynLoadedIcon = true;
                    _rootPickerFolder.LoadIcon().IgnoreExceptions().ContinueWith(_ =>
                    {
                        SetIcon();
                    }, System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
                }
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
                // Shared-files roots are kept out of the tree even though they always show on the
                // file pane; other roots follow IsShowOnFilePane.
                if (this.PickerType == PickerType.SharedFilesRoot)
                    return false;
                else
                    return IsShowOnFilePane;
            }
        }

        /// <summary>
        /// Converts the folder's large and system small bitmap handles into WPF bitmap sources
        /// covering the whole bitmap with no palette. Assigning through the setters raises the Icon
        /// and SmallIcon change notifications.
        /// </summary>
        void SetIcon()
        {
            var largeIcon = _rootPickerFolder.GetLargeBitmap();
            var smallIcon = _rootPickerFolder.GetSysSmallBitmap();
            Icon = Imaging.CreateBitmapSourceFromHBitmap(largeIcon, IntPtr.Zero,
                            Int32Rect.Empty,
                            BitmapSizeOptions.FromEmptyOptions());

            SmallIcon = Imaging.CreateBitmapSourceFromHBitmap(smallIcon, IntPtr.Zero,
                            Int32Rect.Empty,
                            BitmapSizeOptions.FromEmptyOptions());
        }

        #region queries information of quota

        /// <summary>
        /// Fetches quota and, on the captured synchronization context, copies free, used and total
        /// from the folder only when the fetch ran to completion. FreeQuotaPercent holds the
        /// rounded share that is not free: free 250 of total 1000 gives (1 - 0.25) * 100 = 75.
        /// </summary>
        private void RefreshQuota()
        {
            _rootPickerFolder.GetQuota()
                .IgnoreExceptions()
                .ContinueWith(
                    task =>
                    {
                        if (task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                        {
                            this.FreeQuota = _rootPickerFolder.QuotaFree;
                            this.UsedQuota = _rootPickerFolder.QuotaUsed;
                            this.TotalQuota = _rootPickerFolder.QuotaTotal;

                            if (_totalQuota.HasValue)
                                FreeQuotaPercent =
                                    (int)Math.Round(((1 - (double)FreeQuota / _totalQuota.Value) * 100), 0);
                            else
                                FreeQuotaPercent = 0;

                            // A share that rounds to zero is bumped to 1 whenever free differs
                            // from total: free 999 of 1000 gives 0.1, which rounds to 0 and is
                            // shown as 1. With no total, FreeQuota never equals the null
                            // TotalQuota, so the value also becomes 1.
                            if (FreeQuotaPercent == 0 && FreeQuota != TotalQuota)
                                FreeQuotaPercent++;

                            // Caps the value at 100.
                            if (FreeQuotaPercent > 100)
                                FreeQuotaPercent = 100;
                        }
                    },
                    System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }
        #endregion
    }

    /// <summary>
    /// Entry for a creator without an authorized account, built on a NotAuthPickerFolder. Its
    /// file-pane visibility is stored under the creator's root key rather than a picker's key.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class DummyWpfRootPickerEntry : WpfRootPickerEntry
    {
        bool _isOnFilePane;

        public DummyWpfRootPickerEntry(NotAuthPickerFolder pickerFolder, bool isOnFilePane)
            : base(pickerFolder)
        {
            _isOnFilePane = isOnFilePane;
        }

        public override void Logout()
        {
            // Always throws NotSupportedException.
            throw new NotSupportedException();
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public override bool IsShowOnFilePane
        {
            get
            {
                var pickerCreator = PickerManager.Instance.GetPickerCreator(_rootPickerFolder.GetPickerCreatorId());
                // An entry constructed with isOnFilePane false always reports false; otherwise the
                // creator's registry flag decides.
                if (!_isOnFilePane)
                    return false;
                else
                    return PickerRegeditOperation.GetShowOnFilePane(pickerCreator.RootKey);
            }
            set
            {
                // Writes through the static helper, which touches the registry only on a change,
                // but raises the notification on every assignment.
                SetShowOnFilePane(_rootPickerFolder.GetPickerCreatorId(), value);

                Notify("IsShowOnFilePane");
            }
        }

        /// <summary>
        /// Takes the creator id directly, so it can be called without an entry instance.
        /// </summary>
        public static void SetShowOnFilePane(int creatorId, bool value)
        {
            var pickerCreator = PickerManager.Instance.GetPickerCreator(creatorId);

            if (PickerRegeditOperation.GetShowOnFilePane(pickerCreator.RootKey) != value)
            {
                PickerRegeditOperation.SetShowOnFilePane(value, pickerCreator.RootKey);
            }
        }
    }

    /// <summary>
    /// Root entry for shared files: always on the file pane, kept out of the tree by
    /// IsShowOnTreeView, and its Login shows a dialog instead of creating an account.
    /// </summary>
    internal class SharedFilesRootPickerEntry : WpfRootPickerEntry
    {
        public SharedFilesRootPickerEntry(IPickerFolder pickerFolder)
            : base(pickerFolder)
        {
        }

        public override bool IsShowOnFilePane
        {
            get
            {
                // ALWAYS SHOW
                return true;
            }
        }

        public override PickerType PickerType
        {
            get
            {
                return PickerType.SharedFilesRoot;
            }
        }

        /// <summary>
        /// Completes with this same entry when the shared-files dialog returns true, and cancels
        /// the task otherwise. The cast expects the folder to be a VirtualSharedFilesFolder.
        /// </summary>
        public override Task<WpfRootPickerEntry> Login(IntPtr owner)
        {
            return Task<WpfRootPickerEntry>.Factory.StartNewTCS(tcs =>
            {
                var sharedFilePickerFolder = this.PickerEntry as VirtualSharedFilesFolder;
                if (!sharedFilePickerFolder.ShowSharedFilesDlg())
                {
                    tcs.TrySetCanceled();
                    return;
                }
                tcs.TrySetResult(this);
            });
        }
    }

    /// <summary>
    /// Bindable list of root entries that adds nothing to ObservableCollection.
    /// </summary>
    public class WpfRootPickerEntries : ObservableCollection<WpfRootPickerEntry>
    {
    }

}
