/*
 * Wraps a picker root folder as a bindable UI entry whose name, sign-in state, quota and icons are
 * filled in lazily. The constructor sets only empty placeholders. The first read of Icon or
 * SmallIcon starts a one-time background icon load, after which LoadAsync(false) copies the
 * folder's name, authorization and account text, may start a quota refresh, and SetIcon converts
 * the folder's bitmaps. Login, Logout and Rename delegate to PickerManager or the folder and keep
 * the WpfParser registry in step. Subclasses cover placeholders for services with no account, and
 * SharedFiles entries.
 */
using UIObject = CloudStoragePickerPaneUI.UIObject;

namespace CloudStoragePicker.V240.WPFUI.Model
{
    using System;
    using System.Collections.ObjectModel;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using CloudStoragePicker.PickerEntry;
    using CloudStorageService;

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfRootPickerEntry : UIObject {
        protected readonly IPickerFolder _rootPickerFolder;
        private ImageSource _icon;
        private ImageSource _smallIcon;
        private string _name;
        private bool _isAuthorized;
        private bool _hasQuota;
        private long _freeQuota;
        private long _usedQuota;
        private long? _totalQuota;
        private int _freeQuotaPercent;
        private bool _isEditingNameMode;
        private bool _isAsynLoadedIcon;
        /// <summary>
        /// Lock shared by LoadDispalyInfo and SetIcon; it guards the one-time load flag and the
        /// bitmap conversion.
        /// </summary>
        private object _displayAsync = new object();
        private string _userAccountInfo = string.Empty;

        public WpfRootPickerEntry(IPickerFolder pickerFolder) {
            _rootPickerFolder = pickerFolder;
            // Passing true only resets the fields to empty values; the real values arrive later
            // through LoadDispalyInfo.
            LoadAsync(true);
        }

        /// <summary>
        /// With false, the folder state is read. An entry is authorized when its folder needs no
        /// login or is logged in, and only then are quota and account text loaded.
        /// </summary>
        private void LoadAsync(bool async) {
            if (async) {
                Name = string.Empty;
                IsAuthorized = false;
                HasQuota = false;
                TotalQuota = 0;
                FreeQuotaPercent = 0;
            } else {
                Name = _rootPickerFolder.DisplayName;

                if (!_rootPickerFolder.SupportLogin || _rootPickerFolder.Loggedin) {
                    IsAuthorized = true;
                    if (_rootPickerFolder.HasQuota) {
                        HasQuota = true;
                        RefreshQuota();
                    } else {
                        HasQuota = false;
                    }

                    // The account text is taken only from an auth id of exactly two '|' parts
                    // whose second part contains '@'. For example, "id|name@host" yields
                    // "name@host", while "id" or "a|b|c" leave it empty.
                    var pickerAuthIdSplit = _rootPickerFolder.Picker.PickerAuthId.Split('|');
                    if (pickerAuthIdSplit.Length == 2 && pickerAuthIdSplit[1].Contains("@")) {
                        _userAccountInfo = pickerAuthIdSplit[1];
                    }
                } else {
                    // This branch is reached only when login is supported but not done, so
                    // IsAuthorized ends false.
                    IsAuthorized = !_rootPickerFolder.SupportLogin;
                    HasQuota = false;
                    FreeQuota = 0;
                    TotalQuota = 0;
                    FreeQuotaPercent = 0;
                }
            }
        }

        /// <summary>
        /// Creates a new account for the same creator, registers its root folder as a parser and
        /// completes with a new entry; this entry itself stays unchanged.
        /// </summary>
        public virtual Task<WpfRootPickerEntry> Login(IntPtr owner) {
            return Task<WpfRootPickerEntry>.Factory.StartNewTCS(tcs => {
                PickerManager.Instance.CreateNewAccount(owner, _rootPickerFolder.GetPickerCreatorId(), null, null).ContinueWithTCS(tcs, picker => {
                    BaseRootPickerFolder rootPicker = picker.CreateRootFolder(null, null, string.Empty, _rootPickerFolder.IconImages, false);
                    PickerEntryParser.WpfParser.AddParser(rootPicker);
                    tcs.TrySetResult(new WpfRootPickerEntry(rootPicker));
                });
            });
        }

        public virtual void Logout() {
            PickerManager.Instance.Logout(_rootPickerFolder.Picker.PickerAuthId);
            // The parser is removed after logging out; the cast yields null when the folder is not
            // a parser cluster.
            PickerEntryParser.WpfParser.RemoveParser(_rootPickerFolder as IParserRootFolderCluster);
        }

        public void UpdateCloudState(bool isAuth) {
            // Only entries over a cloud root folder re-read their state from the folder.
            var cloudRootFolder = _rootPickerFolder as CloudRootPickerFolder;
            if (cloudRootFolder != null) {
                LoadAsync(false);
            }
        }

        /// <summary>
        /// Looked up from the creator on every read rather than stored.
        /// </summary>
        public virtual PickerType PickerType {
            get {
                return PickerManager.Instance.GetPickerCreator(_rootPickerFolder.GetPickerCreatorId()).PickerType;
            }
        }

        public bool HighPriority {
            get {
                return PickerManager.Instance.GetPickerCreator(_rootPickerFolder.GetPickerCreatorId()).HighPriority;
            }
        }

        [Obfuscation(Exclude = true)]
        public Picker Picker {
            get { return _rootPickerFolder.Picker; }
        }

        [Obfuscation(Exclude = true)]
        public IPickerEntry PickerEntry {
            get { return _rootPickerFolder; }
        }

        [Obfuscation(Exclude = true)]
        public override string Name {
            get {
                return _name;
            }
            set {
                if (this._name != value) {
                    this._name = value;
                    this.Notify("Name");
                }
            }
        }

        public override string ID {
            get {
                return _rootPickerFolder.Id;
            }
        }

        [Obfuscation(Exclude = true)]
        public string UserAccountInfo {
            get {
                return _userAccountInfo;
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsAuthorized {
            get {
                return _isAuthorized;
            }
            private set {
                if (this._isAuthorized != value) {
                    this._isAuthorized = value;
                    this.Notify("IsAuthorized");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public virtual bool IsShowOnFilePane {
            get {
                if (PickerType != PickerType.MultiSearch && PickerType != PickerType.ExternalCloud) {
                    return true;
                }
                // Only MultiSearch and cloud entries read the registry flag; other types always show.
                return PickerRegeditOperationForWPF.GetShowOnFilePane(_rootPickerFolder.Picker.RegKey);
            }
            // The registry is written, and the change announced, only when the value differs from
            // the stored one.
            set {
                if (PickerRegeditOperationForWPF.GetShowOnFilePane(_rootPickerFolder.Picker.RegKey) != value) {
                    PickerRegeditOperationForWPF.SetShowOnFilePane(value, _rootPickerFolder.Picker.RegKey);
                    this.Notify("IsShowOnFilePane");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public bool HasQuota {
            get {
                return _hasQuota;
            }
            set {
                if (_hasQuota != value) {
                    _hasQuota = value;
                    Notify("HasQuota");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public long FreeQuota {
            get {
                return _freeQuota;
            }
            set {
                if (_freeQuota != value) {
                    _freeQuota = value;
                    Notify("FreeQuota");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public long UsedQuota {
            get {
                return _usedQuota;
            }
            set {
                if (_usedQuota != value) {
                    _usedQuota = value;
                    Notify("UsedQuota");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public long? TotalQuota {
            get {
                return _totalQuota;
            }
            set {
                if (_totalQuota != value) {
                    _totalQuota = value;
                    Notify("TotalQuota");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public int FreeQuotaPercent {
            get {
                return _freeQuotaPercent;
            }
            set {
                if (_freeQuotaPercent != value) {
                    _freeQuotaPercent = value;
                    Notify("FreeQuotaPercent");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public override ImageSource Icon {
            // Starts the one-time load, then, if no icon exists yet, converts the current bitmaps
            // at once so the first read already returns an image. The load's continuation converts
            // them again when it ends.
            get {
                LoadDispalyInfo();
                if (_icon == null) {
                    SetIcon();
                }
                return _icon;
            }
            protected set {
                if (_icon != value) {
                    _icon = value;
                    Notify("Icon");
                }
            }
        }

        public bool IsEditingNameMode {
            get {
                return _isEditingNameMode;
            }
            set {
                if (_isEditingNameMode != value) {
                    _isEditingNameMode = value;
                    this.Notify("IsEditingNameMode");
                }
            }
        }

        public bool SupportRename {
            get { return _rootPickerFolder.SupportRename; }
        }

        /// <summary>
        /// Completes with this same entry once the folder rename ends; Name is not changed here.
        /// </summary>
        public Task<WpfRootPickerEntry> Rename(string newName) {
            return Task<WpfRootPickerEntry>.Factory.StartNewTCS(tcs => {
                _rootPickerFolder.Rename(newName).ContinueWithTCS(tcs, newFolder => {
                    tcs.SetResult(this);
                });
            });
        }

        [Obfuscation(Exclude = true)]
        public override ImageSource SmallIcon {
            get {
                LoadDispalyInfo();
                if (_smallIcon == null) {
                    SetIcon();
                }
                return _smallIcon;
            }
            protected set {
                if (_smallIcon != value) {
                    _smallIcon = value;
                    Notify("SmallIcon");
                }
            }
        }

        /// <summary>
        /// SharedFiles entries never appear in the tree; other types follow IsShowOnFilePane.
        /// </summary>
        public override bool IsShowOnTreeView {
            get { 
                if (PickerType == PickerType.SharedFiles) {
                    return false;
                }
                return this.IsShowOnFilePane;
            }
        }

        /// <summary>
        /// Returns true only on the first call, and later calls return false at once. The flag is
        /// set under the lock so two threads cannot both start a load. The continuation runs on the
        /// synchronization context current at that first call, which must exist, so the first icon
        /// read belongs on a thread that has one, such as the WPF UI thread.
        /// </summary>
        private bool LoadDispalyInfo() {

            lock (this._displayAsync) {
                if (this._isAsynLoadedIcon)
                    return false;
                this._isAsynLoadedIcon = true;
            }

            Task.Factory.StartNew(() =>
            {
                // Load exceptions are ignored, so the continuation still runs and fills in the
                // entry when loading fails.
                _rootPickerFolder.LoadIcon(CancellationToken.None).IgnoreExceptions().Wait();
            }).ContinueWith(_ =>
            {
                LoadAsync(false);
                SetIcon();
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

            return true;
        }

        /// <summary>
        /// Converts both native bitmaps under the shared lock; the Icon and SmallIcon setters
        /// announce the new images.
        /// </summary>
        private void SetIcon() {
            lock (_displayAsync) {
                IntPtr largeNativeImage = _rootPickerFolder.GetLargeBitmap();
                IntPtr smallNativeImage = _rootPickerFolder.GetSysSmallBitmap();

                this.Icon = Imaging.CreateBitmapSourceFromHBitmap(largeNativeImage, IntPtr.Zero,
                                                                                     Int32Rect.Empty,
                                                                                     BitmapSizeOptions.FromEmptyOptions());
                this.SmallIcon = Imaging.CreateBitmapSourceFromHBitmap(smallNativeImage, IntPtr.Zero,
                                                                                     Int32Rect.Empty,
                                                                                     BitmapSizeOptions.FromEmptyOptions());
            }
        }
        /// <summary>
        /// Copies the figures only when the fetch succeeds, on the context current when this is
        /// called. FreeQuotaPercent is computed as 100 minus the free share, so free 250 of 1000
        /// gives 75. A result that rounds to 0 while free differs from total becomes 1: free 99,900
        /// of 100,000 gives 0.1, which rounds to 0 and is then raised to 1. Results above 100 are
        /// capped, and a null total gives 0.
        /// </summary>
        private void RefreshQuota() {
            _rootPickerFolder.GetQuota().IgnoreExceptions().ContinueWith((task) => {
                if (task.Status == TaskStatus.RanToCompletion) {
                    this.FreeQuota = _rootPickerFolder.QuotaFree;
                    this.UsedQuota = _rootPickerFolder.QuotaUsed;
                    this.TotalQuota = _rootPickerFolder.QuotaTotal;
                    this.FreeQuotaPercent = _totalQuota != null ? (int)Math.Round((1 - (double)FreeQuota / _totalQuota.Value) * 100, 0) : 0;
                    if (FreeQuotaPercent == 0 && FreeQuota != _totalQuota) {
                        FreeQuotaPercent++;
                    } else if (FreeQuotaPercent > 100) {
                        FreeQuotaPercent = 100;
                    }
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }

    /// <summary>
    /// Placeholder for a creator with no signed-in account; with no account to sign out of, Logout
    /// throws NotSupportedException.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class DummyWpfRootPickerEntry : WpfRootPickerEntry {
        private bool _isOnFilePane;

        public DummyWpfRootPickerEntry(NotAuthPickerFolder pickerFolder, bool isOnFilePane) : base(pickerFolder) {
            _isOnFilePane = isOnFilePane;
        }

        public override void Logout() {
            throw new NotSupportedException();
        }

        [Obfuscation(Exclude = true)]
        public override bool IsShowOnFilePane {
            // Entries built with isOnFilePane false never show. The others read the flag under the
            // creator's root key, not a picker's key.
            get {
                PickerCreator pickerCreator = PickerManager.Instance.GetPickerCreator(_rootPickerFolder.GetPickerCreatorId());
                if (!_isOnFilePane) {
                    return false;
                }
                return PickerRegeditOperationForWPF.GetShowOnFilePane(pickerCreator.RootKey);
            }
            // Announces the change on every set, even when the registry already held the value.
            set {
                SetShowOnFilePane(_rootPickerFolder.GetPickerCreatorId(), value);
                this.Notify("IsShowOnFilePane");
            }
        }

        /// <summary>
        /// Writes the creator-level flag only when it differs, and needs no entry instance.
        /// </summary>
        public static void SetShowOnFilePane(int creatorId, bool value) {
            PickerCreator pickerCreator = PickerManager.Instance.GetPickerCreator(creatorId);
            if (PickerRegeditOperationForWPF.GetShowOnFilePane(pickerCreator.RootKey) != value) {
                PickerRegeditOperationForWPF.SetShowOnFilePane(value, pickerCreator.RootKey);
            }
        }
    }

    /// <summary>
    /// Always shows on the file pane and reports SharedFiles as its type without asking the
    /// creator.
    /// </summary>
    internal class SharedFilesRootPickerEntry : WpfRootPickerEntry {
        public SharedFilesRootPickerEntry(IPickerFolder pickerFolder) : base(pickerFolder) {
        }

        public override bool IsShowOnFilePane {
            get {
                return true;
            }
        }
        public override PickerType PickerType {
            get {
                return PickerType.SharedFiles;
            }
        }

        /// <summary>
        /// Expects the wrapped folder to be a VirtualSharedFilesFolder. A false result from the
        /// dialog cancels the task; otherwise the task completes with this entry.
        /// </summary>
        public override Task<WpfRootPickerEntry> Login(IntPtr owner) {
            return Task<WpfRootPickerEntry>.Factory.StartNewTCS(tcs => {
                if (!(PickerEntry as VirtualSharedFilesFolder).ShowSharedFilesDlg()) {
                    tcs.TrySetCanceled();
                } else {
                    tcs.TrySetResult(this);
                }
            });
        }
        
        public IParserRootFolderCluster GetParserRootFolderCluster() {
            return _rootPickerFolder as IParserRootFolderCluster;
        }
    }

    public class WpfRootPickerEntries : ObservableCollection<WpfRootPickerEntry> {
    }
}
