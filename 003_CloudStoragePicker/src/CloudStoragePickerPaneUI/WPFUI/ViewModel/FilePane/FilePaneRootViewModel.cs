/*
 * Backs the root view of a file pane with three bound lists: recent archives rebuilt from registry
 * MRU data, quick access items from the pin manager, and root storage locations such as computer,
 * network and cloud accounts. View commands call the public ExecuteAction methods. For a recent
 * entry these check authorization and existence before opening, renaming, deleting, moving or
 * copying, or showing properties, and report each change to the host through RootContext.Callback.
 * Keyboard handlers move focus across the recent, quick access and cloud list boxes, so the view
 * must assign those control properties first. Two DispatcherTimers preload folder views in the
 * background and keep each load in three dictionaries under one folder id, so a later navigation
 * can take over a preloaded view and cancel the rest.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.WPFUI;
using CloudStorageService;
using CloudStoragePickerPaneUI.WPFUI.Commands;
using CloudStoragePickerPaneUI.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.WPFUI.Controls;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Threading;
using CloudStoragePickerPaneUI.WPFUI.Model;
using VisualTreeHelperUtils = CloudStoragePicker.VisualTreeHelperUtils;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Root pane view model built on FilePaneViewModelBase, whose RootContext, Owner,
    /// RootViewModel, _executor, Notify and StylusExandMode are used throughout; every long-running
    /// cloud call goes through _executor with a RetryStrategy.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class FilePaneRootViewModel : FilePaneViewModelBase
    {
        /// <summary>
        /// The landscape and portrait caps are read once from the registry; _maxRecentFiles holds
        /// whichever one matches the current orientation and limits how many unpinned recent
        /// entries CheckRecentFilesPinned shows.
        /// </summary>
        private int _landscapeMaxRecentFiles, _portraitMaxRecentFiles, _maxRecentFiles;
        /// <summary>
        /// Installed as CustomSort on the default collection view of RootPickerEntries by
        /// SetCloudListBoxCustomSort, so the order of the cloud list comes from this comparer
        /// rather than from insertion order.
        /// </summary>
        private FilePanePickerEntryComparer _filePanePickerEntryComparer = new FilePanePickerEntryComparer();
        private bool _isShowRecentFiles;
        private bool _isShowQuickAccess;
        private bool _isShowAddCloudButton;
        private bool _isShowLogoutMenuItem;
        private bool _isShowLoginMenuItem;
        private bool _isShowUndoMenuItem;
        private bool _isShowEditNickName;
        private bool _isShowAddNewAccount;
        private bool _isShowRefresh;
        private bool _isShowEmptyTrash;
        private bool _isShowInCloudContextMenu;
        private string _undoHeader;
        /// <summary>
        /// _recentEntries is the shown list: unpinned entries only, capped at _maxRecentFiles.
        /// _allRecentEntries holds every entry parsed from the MRU data, in MRU order.
        /// </summary>
        private WpfRecentEntries _recentEntries;
        private WpfRecentEntries _allRecentEntries;
        private WpfRootPickerEntries _rootPickerEntries;
        private WpfPinEntries _pinEntries;
        private FilePaneRootViewCommandModel _viewModelCommands;
        /// <summary>
        /// Re-entrancy guard for OpenRecentExecuteAction; a second open is ignored while the first
        /// is still inside the host callback.
        /// </summary>
        private bool _isRecentFilesEnter;

        /// <summary>
        /// Refresh timer: each tick clears the preload dictionaries and preloads every folder
        /// again.
        /// </summary>
        private DispatcherTimer _refreshPreLoadingDriveAndCloudDt = null;
        /// <summary>
        /// One-shot timer that runs the first preload and then stops itself in its own Tick
        /// handler.
        /// </summary>
        private DispatcherTimer _preLoadingDriveAndCloudDt = null;
        /// <summary>
        /// Read as minutes by TimeSpan.FromMinutes, so the refresh timer ticks every 30 minutes.
        /// </summary>
        private const double _refreshProLoadingTime = 30;
        /// <summary>
        /// Read as milliseconds by TimeSpan.FromMilliseconds, so 5 * 1000 gives a 5 second delay
        /// before the first preload.
        /// </summary>
        private const double _preLoadingTime = 5 * 1000;
        /// <summary>
        /// Set by the timer ticks just before preloading and cleared by ResetPreLoadingTasks; the
        /// navigation methods read the preload dictionaries only while it is true.
        /// </summary>
        private bool _isPreLoadingDtStart = false;
        /// <summary>
        /// These three dictionaries always gain and lose keys together: ExecutePreLoadingCloudView
        /// adds the completion source, the load task and the cancellation source under one folder
        /// id, and ResetPreLoadingTasks clears all three.
        /// </summary>
        private Dictionary<string, TaskCompletionSource<PreLoadingFolderParents>> _preLoadingTCSDic = null;
        private Dictionary<string, Task<WpfCloudFolder>> _preLoadingTaskDic = null;
        private Dictionary<string, CancellationTokenSource> _preLoadingCtsDic = null;

        /// <summary>
        /// The order matters. InitFilePaneRootViewModel sets _maxRecentFiles before
        /// InitRecentZipFiles caps the list with it, and InitCloudRoots replaces RootPickerEntries
        /// before SetCloudListBoxCustomSort takes the default view of the new collection.
        /// </summary>
        public FilePaneRootViewModel(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
            : base(filePaneViewModel, adjustPaneCursor)
        {
            InitFilePaneRootViewModel();
            InitRecentZipFiles();
            InitCloudRoots(false);
            SetCloudListBoxCustomSort();
        }

        /// <summary>
        /// The control properties are set by the view and stay null until then; the keyboard
        /// navigation, nickname and cloud removal methods dereference them directly.
        /// </summary>
        public ScrollViewer ScrollAroundListBox
        {
            get;
            set;
        }

        public ListBox CloudRootList
        {
            get;
            set;
        }
        public RootPaneListView RecentFilesList
        {
            get;
            set;
        }
        public ListBox QuickAccessList
        {
            get;
            set;
        }
        public DragHilightButton CollapsedButton
        {
            get;
            set;
        }
        public Button ExpandButton
        {
            get;
            set;
        }
        public Button AddCloudButton
        {
            get;
            set;
        }

        /// <summary>
        /// The setter notifies only when a different collection instance is assigned.
        /// CheckRecentFilesPinned clears and refills the same instance after it is first created.
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public WpfRecentEntries RecentEntries
        {
            get
            {
                return _recentEntries;
            }
            private set
            {
                if (_recentEntries != value)
                {
                    _recentEntries = value;
                    Notify("RecentEntries");
                }
            }
        }

        /// <summary>
        /// Raises no change notification, because it only feeds CheckRecentFilesPinned and is not
        /// used for display.
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public WpfRecentEntries AllRecentEntries
        {
            get
            {
                return _allRecentEntries;
            }
            private set
            {
                if (_allRecentEntries != value)
                {
                    _allRecentEntries = value;
                }
            }
        }

        [global::System.Reflection.Obfuscation(Exclude = true)]
        public WpfRootPickerEntries RootPickerEntries
        {
            get
            {
                return _rootPickerEntries;
            }
            private set
            {
                if (_rootPickerEntries != value)
                {
                    _rootPickerEntries = value;
                    Notify("RootPickerEntries");
                }
            }
        }

        [global::System.Reflection.Obfuscation(Exclude = true)]
        public WpfPinEntries PinEntries
        {
            get
            {
                return _pinEntries;
            }
            private set
            {
                if (_pinEntries != value)
                {
                    _pinEntries = value;
                    Notify("PinEntries");
                }
            }
        }

        [global::System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowRecentFiles
        {
            get
            {
                return _isShowRecentFiles;
            }
            set
            {
                if (_isShowRecentFiles != value)
                {
                    _isShowRecentFiles = value;
                    Notify("IsShowRecentFiles");
                }
            }
        }

        [global::System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowQuickAccess
        {
            get
            {
                return _isShowQuickAccess;
            }
            set
            {
                if (_isShowQuickAccess != value)
                {
                    _isShowQuickAccess = value;
                    Notify("IsShowQuickAccess");
                }
            }
        }

        [global::System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowAddCloudButton
        {
            get
            {
                return _isShowAddCloudButton;
            }
            set
            {
                if (_isShowAddCloudButton != value)
                {
                    _isShowAddCloudButton = value;
                    Notify("IsShowAddCloudButton");
                }
            }
        }

        [global::System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowLogoutMenuItem
        {
            get
            {
                return _isShowLogoutMenuItem;
            }
            set
            {
                if (_isShowLogoutMenuItem != value)
                {
                    _isShowLogoutMenuItem = value;
                    Notify("IsShowLogoutMenuItem");
                }
            }
        }

        [global::System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowLoginMenuItem
        {
            get
            {
                return _isShowLoginMenuItem;
            }
            set
            {
                if (_isShowLoginMenuItem != value)
                {
                    _isShowLoginMenuItem = value;
                    Notify("IsShowLoginMenuItem");
                }
            }
        }

        [global::System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowEditNickName
        {
            get
            {
                return _isShowEditNickName;
            }
            set
            {
                if (_isShowEditNickName != value)
                {
                    _isShowEditNickName = value;
                    Notify("IsShowEditNickName");
                }
            }
        }

        [global::System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowAddNewAccount
        {
            get
            {
                return _isShowAddNewAccount;
            }
            set
            {
                if (_isShowAddNewAccount != value)
                {
                    _isShowAddNewAccount = value;
                    Notify("IsShowAddNewAccount");
                }
            }
        }
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowRefresh
        {
            get
            {
                return _isShowRefresh;
            }
            set
            {
                if (_isShowRefresh != value)
                {
                    _isShowRefresh = value;
                    Notify("IsShowRefresh");
                }
            }
        }
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowEmptyTrash
        {
            get
            {
                return _isShowEmptyTrash;
            }
            set
            {
                if (_isShowEmptyTrash != value)
                {
                    _isShowEmptyTrash = value;
                    Notify("IsShowEmptyTrash");
                }
            }
        }

        [global::System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowInCloudContextMenu
        {
            get
            {
                return _isShowInCloudContextMenu;
            }
            set
            {
                if (_isShowInCloudContextMenu != value)
                {
                    _isShowInCloudContextMenu = value;
                    Notify("IsShowInCloudContextMenu");
                }
            }
        }

        [global::System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowUndoMenuItem
        {
            get
            {
                return _isShowUndoMenuItem;
            }
            set
            {
                if (_isShowUndoMenuItem != value)
                {
                    _isShowUndoMenuItem = value;
                    Notify("IsShowUndoMenuItem");
                }
            }
        }

        [global::System.Reflection.Obfuscation(Exclude = true)]
        public string UndoHeader
        {
            get
            {
                return _undoHeader;
            }
            set
            {
                if (_undoHeader != value)
                {
                    _undoHeader = value;
                    Notify("UndoHeader");
                }
            }
        }

        /// <summary>
        /// Created lazily on first read and cached, so the view's bindings share one command model
        /// that holds a reference back to this view model.
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public FilePaneRootViewCommandModel ViewModelCommands
        {
            get
            {
                if (_viewModelCommands == null)
                {
                    _viewModelCommands = new FilePaneRootViewCommandModel(this);
                }
                return _viewModelCommands;
            }
        }

        #region Initialize

        /// <summary>
        /// Reads both MRU caps from the registry under HostApp.GlobalKey, then applies the current
        /// orientation so _maxRecentFiles is ready. The empty RootPickerEntries made here is
        /// replaced by InitCloudRoots.
        /// </summary>
        private void InitFilePaneRootViewModel()
        {
            _isRecentFilesEnter = false;

            CloudStoragePicker.PickerRegeditOperationForWPF.GetWPFMaxMRU(out _landscapeMaxRecentFiles, out _portraitMaxRecentFiles, CloudStoragePicker.HostApp.GlobalKey);

            AdjustTabletPCOrientation(RootContext.IsLandscape);

            if (RootPickerEntries == null)
            {
                RootPickerEntries = new CloudStoragePickerPaneUI.WPFUI.Model.WpfRootPickerEntries();
            }
        }

        /// <summary>
        /// Stores the orientation and picks the matching cap; with caps of 10 and 6, landscape true
        /// gives 10. The shown list changes only the next time CheckRecentFilesPinned runs, for
        /// example through InitRecentZipFiles.
        /// </summary>
        public void AdjustTabletPCOrientation(bool landscape)
        {
            RootContext.IsLandscape = landscape;
            _maxRecentFiles = RootContext.IsLandscape ? _landscapeMaxRecentFiles : _portraitMaxRecentFiles;
        }

        public void SetManageFilePanel()
        {
            _filePaneViewModel.SetManageFilePanel(true);
        }

        /// <summary>
        /// Flips the expanded state, then focuses the button that would undo the change:
        /// collapsedButton after expanding, expandButton after collapsing. The host is told the new
        /// state before the manage panel is refreshed.
        /// </summary>
        public void ExpandFilePaneExecuteAction(DragHilightButton collapsedButton, Button expandButton)
        {
            RootContext.IsExpand = !RootContext.IsExpand;
            if (RootContext.IsExpand)
            {
                collapsedButton.Focus();
            }
            else
            {
                expandButton.Focus();
            }
            RootContext.Callback.OnFilePaneMaximizeButton(RootContext.IsExpand);
            SetManageFilePanel();
        }

        /// <summary>
        /// Hands keyboard focus to the next tab stop outside the pane through the KeyboardInputSite
        /// before asking the host to hide the pane, so focus does not remain on a hidden element.
        /// </summary>
        public void HideFilePaneExecuteAction()
        {
            RootContext.KeyboardInputSite.OnNoMoreTabStops(new TraversalRequest(FocusNavigationDirection.Next));
            RootContext.Callback.OnFilePaneHideButton();
        }

        /// <summary>
        /// Returns without touching IsShowRecentFiles when recent archives are disabled. Otherwise
        /// rebuilds AllRecentEntries from the MRU data, then derives RecentEntries from it. The
        /// local isEmpty ends up true only when RecentEntries has at least one item, and that value
        /// is what shows the recent section.
        /// </summary>
        public void InitRecentZipFiles()
        {
            if (PickerRegeditOperation.IsDisableRecentArchives())
            {
                return;
            }

            bool isEmpty = false;
            Dictionary<string, object> recentZipFilesInfo = new Dictionary<string, object>();
            object mruListIn;
            if (PickerRegeditOperation.GetMRUListInfo(out recentZipFilesInfo, out mruListIn))
            {
                // The MRU list arrives as object; any value that is not a byte array becomes null,
                // which CreateRecentFilesList treats as an empty list.
                byte[] mruList = mruListIn as byte[];

                CreateRecentFilesList(recentZipFilesInfo, mruList);

                CheckRecentFilesPinned();

                if (RecentEntries != null && RecentEntries.Count != 0)
                {
                    isEmpty = true;
                }
            }
            IsShowRecentFiles = isEmpty;
        }

        /// <summary>
        /// Walks AllRecentEntries in MRU order. An entry is marked pinned when a pin info matches
        /// its name, auth id, creator id and nickname, has an entry id equal to or containing the
        /// entry's Id, and is not a zip item. Pinned entries are left out because quick access
        /// already shows them. Unpinned ones are counted, and only the first _maxRecentFiles are
        /// added; with a cap of 3 and five unpinned entries, the first three are shown.
        /// </summary>
        private void CheckRecentFilesPinned()
        {
            if (RecentEntries == null)
            {
                RecentEntries = new WpfRecentEntries();
            }

            RecentEntries.Clear();

            int unPinCount = 0;
            if (AllRecentEntries != null && AllRecentEntries.Count != 0)
            {
                WpfPinEntries pinEntries = new WpfPinEntries();
                List<PinFileInfo> infos = CloudStoragePicker.PinManager.GetPinnedInfos();
                foreach (WpfRecentEntry recentFileEntry in AllRecentEntries)
                {
                    foreach (PinFileInfo pinInfo in infos)
                    {
                        if (pinInfo.Name == recentFileEntry.FullName && pinInfo.PickerAuthId == recentFileEntry.PickerAuthId && pinInfo.PickerCreatorId == recentFileEntry.PickerCreatorId && pinInfo.AuthNickName == recentFileEntry.AuthNickName)
                        {
                            // Besides equality, a substring match counts, so a pin whose EntryId
                            // contains the recent entry's Id is treated as the same item.
                            if (pinInfo.EntryId == recentFileEntry.Id || (pinInfo.EntryId.Contains(recentFileEntry.Id)))
                            {
                                if (!pinInfo.IsZipItem)
                                {
                                    recentFileEntry.IsPinned = true;
                                    break;
                                }
                            }
                        }
                    }

                    // The Contains check stops an entry that is already in the shown list from
                    // being added or counted a second time.
                    if (!recentFileEntry.IsPinned && !RecentEntries.Contains(recentFileEntry))
                    {
                        unPinCount++;
                        if (unPinCount <= _maxRecentFiles)
                        {
                            RecentEntries.Add(recentFileEntry);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds AllRecentEntries from the registry data. The ids are taken from the bytes at
        /// even indexes only, so a 4 byte list yields two ids, read from indexes 0 and 2. Each id
        /// looks up a path under its own text and details under "xd" plus the id. Entries without a
        /// path or with unparsable details are removed from the MRU through the host. Entries whose
        /// creator is unknown are skipped but kept in the MRU.
        /// </summary>
        private void CreateRecentFilesList(Dictionary<string, object> recentZipFilesInfo, byte[] mruList)
        {
            List<int> recentZipFileSPID = new List<int>();
            if (mruList != null)
            {
                for (int i = 0; i < mruList.Length; i += 2)
                {
                    recentZipFileSPID.Add(mruList[i]);
                }
            }

            if (AllRecentEntries == null)
            {
                AllRecentEntries = new WpfRecentEntries();
            }

            AllRecentEntries.Clear();

            for (int i = 0; i < recentZipFileSPID.Count; ++i)
            {

                object recentItemPath;
                object recentInfo;
                if (recentZipFilesInfo.TryGetValue(recentZipFileSPID[i].ToString(), out recentItemPath))
                {
                    string name;
                    string accountNickName;
                    string accountId;
                    long zipedSize;
                    long unZipedSize;
                    int spid;
                    string recentAuthNickName, recentPickerAuthId, recentPickerCreatorId;
                    if (recentZipFilesInfo.TryGetValue("xd" + recentZipFileSPID[i].ToString(), out recentInfo)
                        && CloudRecentFile.TryGetContainsFilesInfo(recentInfo as string, out accountNickName, out zipedSize, out unZipedSize, out accountId, out spid, out recentAuthNickName, out recentPickerAuthId, out name, out recentPickerCreatorId))
                    {
                        // Details with a zero id are resolved from the path: a path starting with
                        // a backslash, such as a UNC share path, becomes Network, and any other
                        // path becomes SelfZip.
                        if (spid == 0)
                        {
                            if ((recentItemPath as string).StartsWith("\\"))
                            {
                                spid = (int)PickerSPID.Network;
                            }
                            else
                            {
                                spid = (int)PickerSPID.SelfZip;
                            }
                        }

                        // If no picker creator is registered for the id, the entry is skipped with
                        // continue, which also bypasses the MRU removal below.
                        var fileformat = PickerManager.Instance.GetPickerCreator(spid);
                        if (fileformat == null)
                        {
                            continue;
                        }

                        // An empty stored name falls back to the file name of the path, and an
                        // empty account id falls back to the full path, so every entry gets a
                        // non-empty name and Id.
                        WpfRecentEntry recentEntry = new WpfRecentEntry(
                            recentItemPath as string,
                            (name.Length > 0) ? name : Path.GetFileName(recentItemPath as string),
                            accountNickName, zipedSize, unZipedSize, (accountId.Length > 0) ? accountId : recentItemPath as string,
                            spid, recentAuthNickName, recentPickerAuthId, recentPickerCreatorId, RootContext.Callback);
                        AllRecentEntries.Add(recentEntry);
                        continue;
                    }
                }
                // Reached when the path key is missing or the details cannot be parsed;
                // recentItemPath is null when the path key itself was missing.
                RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.RemoveRecentFilesInfo, recentItemPath as string);
            }
        }

        /// <summary>
        /// Replaces RootPickerEntries with a new collection from WpfDataManager, passing
        /// refreshRoot through, and then recomputes the add button from the new entries.
        /// </summary>
        private void InitCloudRoots(bool refreshRoot)
        {
            RootPickerEntries = WpfDataManager.Instance.GetRootPickerFolders(refreshRoot, null, Operation.Undefine);

            ShowOrHideAddButton();
        }

        /// <summary>
        /// The default view belongs to the collection instance, so this must run again each time
        /// RootPickerEntries is replaced, as RefreshCloudProvider does after InitCloudRoots.
        /// </summary>
        private void SetCloudListBoxCustomSort()
        {
            var collectionViewSource = (ListCollectionView)CollectionViewSource.GetDefaultView(RootPickerEntries);
            if (collectionViewSource != null)
            {
                collectionViewSource.CustomSort = _filePanePickerEntryComparer;
            }
        }

        /// <summary>
        /// Builds a new collection on every call and assigns it, which raises the change
        /// notification. The quick access section is shown only when at least one pin exists.
        /// </summary>
        public void InitPinEntries()
        {
            WpfPinEntries pinEntries = new WpfPinEntries();
            foreach (PinFileInfo pinInfo in PinManager.GetPinnedInfos())
            {
                var pinEntry = new WpfPinEntry(pinInfo);
                pinEntries.Add(pinEntry);
            }
            PinEntries = pinEntries;
            IsShowQuickAccess = PinEntries.Count != 0;
        }

        /// <summary>
        /// Refills the shared SearchManager lists in registry order. Empty strings and strings that
        /// the parsers turn into null are skipped, so a bad registry value drops only its own item.
        /// </summary>
        public void InitRecentSearchInfos()
        {
            string[] recentSearchTexts = PickerRegeditOperationForWPF.GetRecentSearchText();
            SearchManager.RecentSearchTextList.Clear();

            foreach (string recentSearchText in recentSearchTexts)
            {
                if (!string.IsNullOrEmpty(recentSearchText))
                {
                    SearchText searchText = SearchText.CreateSearchTextFromFormatString(recentSearchText);
                    if (searchText != null)
                    {
                        SearchManager.RecentSearchTextList.Add(searchText);
                    }
                }
            }

            string[] recentSearchLocations = PickerRegeditOperationForWPF.GetRecentSearchLocation();
            SearchManager.RecentSearchLocationList.Clear();
            foreach (string recentSearchLocation in recentSearchLocations)
            {
                if (!string.IsNullOrEmpty(recentSearchLocation))
                {
                    SearchLocation searchLocation = SearchLocation.CreateSearchLocationFromFormatString(recentSearchLocation);
                    if (searchLocation != null)
                    {
                        SearchManager.RecentSearchLocationList.Add(searchLocation);
                    }
                }
            }
        }

        /// <summary>
        /// The add button is shown when at least one cloud root is hidden from the pane, since
        /// there is then something to add back. The local hideAddButton holds that result, and
        /// stays false when every cloud root is shown.
        /// </summary>
        private void ShowOrHideAddButton()
        {
            bool hideAddButton = false;
            foreach (var refreshRootPickerEntry in RootPickerEntries)
            {
                if (refreshRootPickerEntry.IsShowOnFilePane == false && refreshRootPickerEntry.PickerType == PickerType.Cloud)
                {
                    hideAddButton = true;
                    break;
                }
            }
            IsShowAddCloudButton = hideAddButton;
        }

        #endregion

        #region Recent

        /// <summary>
        /// Acts on whichever list item currently has keyboard focus, and only when it holds a
        /// recent entry.
        /// </summary>
        public void EnterRecentListBoxExecuteAction()
        {
            WpfRecentEntry recentEntry = GetFocusItemData() as WpfRecentEntry;
            if (recentEntry != null)
            {
                OpenRecentExecuteAction(recentEntry);
            }
        }

        /// <summary>
        /// Finds the focused recent item and focuses the next visible container after it. Past the
        /// last item, focus moves to the first quick access item, or to the first cloud root if
        /// that item is missing or hidden. ContainerFromIndex returns null for items that have no
        /// generated container, and those items are skipped.
        /// </summary>
        public void DownRecentListBoxExecuteAction()
        {
            int itemCount = RecentFilesList.Items.Count;
            int oldFocingIndex = -1;
            for (int i = 0; i < itemCount; i++)
            {
                ListBoxItem listBoxItem = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (oldFocingIndex == -1)
                {
                    if (listBoxItem != null && listBoxItem.IsFocused)
                    {
                        oldFocingIndex = i;
                    }
                }
                else
                {
                    if (listBoxItem != null && listBoxItem.IsVisible)
                    {
                        listBoxItem.Focus();
                        return;
                    }
                }
            }

            if (QuickAccessList.Items.Count > 0)
            {
                ListBoxItem pinListBoxItem = QuickAccessList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                if (pinListBoxItem != null && pinListBoxItem.IsVisible)
                {
                    pinListBoxItem.Focus();
                    return;
                }
            }

            ListBoxItem listboxItem = CloudRootList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (listboxItem != null && listboxItem.IsVisible)
            {
                listboxItem.Focus();
            }
        }

        /// <summary>
        /// Authorization and existence are checked first; a missing entry is removed by
        /// IsRecentEntryExist before the method returns. The guard then brackets the host call that
        /// opens the archive.
        /// </summary>
        public void OpenRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (!IsRecentEntryAuthorized(recentEntry))
            {
                return;
            }

            if (!IsRecentEntryExist(recentEntry))
            {
                return;
            }

            if (!_isRecentFilesEnter)
            {
                _isRecentFilesEnter = true;

                if (recentEntry.Picker != null && recentEntry.Picker.Type == PickerType.Cloud)
                {
                    // Cloud entries first sync a rename and the current size to the host. The ref
                    // parameter lets the check swap in a refreshed entry, so MruItemName below is
                    // read from it.
                    CheckCloudRecentZipFileModified(ref recentEntry);
                }
                string openZipFileFullName = recentEntry.MruItemName;

                RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.GotoMRUArchive, openZipFileFullName);
                _isRecentFilesEnter = false;
            }
        }

        /// <summary>
        /// Expects Entry to be loaded, which IsRecentEntryExist has already checked. If the remote
        /// name differs from FullName, the host gets a rename message in the form
        /// "mru|name|oldId|id", and the entry is replaced by the shown entry with the same Id when
        /// one exists. The size message is always sent, in the form "mru|size|".
        /// </summary>
        private void CheckCloudRecentZipFileModified(ref WpfRecentEntry recentEntry)
        {
            if (recentEntry.Entry != null && recentEntry.Entry.Name != recentEntry.FullName)
            {
                string entryChanged = recentEntry.MruItemName + "|" + recentEntry.Entry.Name + "|" + recentEntry.OldId + "|" + recentEntry.Id;
                RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.RecentItemRename, entryChanged);

                WpfRecentEntry refreshRecentEntry = GetRecentEntryFormICloudEntry(recentEntry.Entry);
                recentEntry = (refreshRecentEntry != null) ? refreshRecentEntry : recentEntry;
            }

            string entryString = recentEntry.MruItemName + "|" + recentEntry.Entry.FileSize.ToString() + "|";
            RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.UpdateRemoteArchiveSize, entryString);
        }

        /// <summary>
        /// Cancels an inline edit for either a recent entry or a cloud root, depending on the
        /// TextBox's DataContext. The text is restored from the entry's Name before leaving edit
        /// mode, and focus goes back to the enclosing ListViewItem.
        /// </summary>
        public void EscapeEditTextBoxExecuteAction(TextBox editNameTextBox)
        {
            var recentEntry = editNameTextBox.DataContext as WpfRecentEntry;
            if (recentEntry != null)
            {
                editNameTextBox.Text = recentEntry.Name;
                recentEntry.IsEditingNameMode = false;
            }
            var rootPickerEntry = editNameTextBox.DataContext as WpfRootPickerEntry;
            if (rootPickerEntry != null)
            {
                editNameTextBox.Text = rootPickerEntry.Name;
                rootPickerEntry.IsEditingNameMode = false;
            }
            ListViewItem listViewItem = VisualTreeHelperUtils.FindAncestor<ListViewItem>(editNameTextBox);
            if (listViewItem != null)
            {
                listViewItem.Focus();
            }
        }

        /// <summary>
        /// The host removes the item from the MRU, and then the lists are rebuilt from the
        /// registry, so RecentEntries is a new set of entry objects afterwards.
        /// </summary>
        public void RemoveRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.RemoveRecentFilesInfo, recentEntry.MruItemName);
            InitRecentZipFiles();
        }

        /// <summary>
        /// Only records the pin with the pin manager; no list in this view model is refreshed here.
        /// </summary>
        public void PinToQuickAccessRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            CloudStoragePicker.PinManager.PinFile(new PinFileInfo(recentEntry.FullName, recentEntry.PickerCreatorId, recentEntry.PickerAuthId, recentEntry.AuthNickName, recentEntry.Id, recentEntry.FullPath, true, false));
        }

        /// <summary>
        /// Legacy data must be converted first; if the conversion fails, nothing happens. The
        /// ribbon is refreshed after the move or copy attempt, whatever its outcome.
        /// </summary>
        public void CopyMoveToRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (!recentEntry.TransformLegacyData(Owner))
            {
                return;
            }

            MoveCopyToExcutor(recentEntry);
            RootContext.Callback.OnPaneUpdateRibbonCloudStates();
        }

        public void RenameRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            TryToRenameRecentExecuteAction(recentEntry);
        }

        /// <summary>
        /// Starts editing whatever is focused: a recent entry enters rename mode, and a cloud root
        /// enters nickname mode if it supports renaming.
        /// </summary>
        public void DoEditModeExecuteAction()
        {
            var focusedItemData = GetFocusItemData();
            var recentEntry = focusedItemData as WpfRecentEntry;
            if (recentEntry != null)
            {
                TryToRenameRecentExecuteAction(recentEntry);
                return;
            }

            var rootPickerEntry = focusedItemData as WpfRootPickerEntry;
            if (rootPickerEntry != null)
            {
                CloudEditNicknameExecuteAction(rootPickerEntry);
                return;
            }
        }

        /// <summary>
        /// Edit mode starts only for an authorized, existing entry that is not the archive
        /// currently open in the host; for the open archive, a warning is shown instead.
        /// </summary>
        private void TryToRenameRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (!IsRecentEntryAuthorized(recentEntry))
            {
                return;
            }

            if (IsRecentEntryExist(recentEntry))
            {
                if (CheckSelectedZipFileIsOpened(recentEntry))
                {
                    FlatMessageWindows.DisplayWarningMessage(RootContext.Owner, CloudStoragePicker.Properties.Resources.WARNING_FILE_PANE_NOT_RENAME_OPENED_FILE);
                    return;
                }
                recentEntry.IsEditingNameMode = true;
            }
        }

        /// <summary>
        /// The host reports the path of the archive it has open. For a cloud entry that path has
        /// the form "authId;#remotePath", so "A1;#/docs/x.zip" splits into "A1" and "/docs/x.zip",
        /// and both parts must match the entry's PickerAuthId and Id, ignoring case. For any other
        /// entry, the entry's physical path is compared with the whole string.
        /// </summary>
        private bool CheckSelectedZipFileIsOpened(WpfRecentEntry selectedEntry)
        {
            string openedFilePath = RootContext.Callback.OnFileGetOriginalArchivePath();
            if (PickerManager.Instance.GetPickerType(selectedEntry.PickerCreatorId) == PickerType.Cloud)
            {
                string remoteFilePickerAuthId = string.Empty;
                string remoteFileFullPath = null;
                const string cacheRemoteIdentify = ";#";
                int index = openedFilePath.IndexOf(cacheRemoteIdentify);
                if (index != -1)
                {
                    remoteFilePickerAuthId = openedFilePath.Substring(0, index);
                    remoteFileFullPath = openedFilePath.Substring(index + cacheRemoteIdentify.Length);
                }

                if (remoteFileFullPath != null && selectedEntry.PickerAuthId == remoteFilePickerAuthId && selectedEntry.Id.Equals(remoteFileFullPath, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            else
            {
                if (selectedEntry.Entry != null && string.Equals((selectedEntry.Entry as ILocalItem).PhysicalPath, openedFilePath, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns focus to the list container of the edited item after its TextBox loses focus,
        /// using the recent list or the cloud list depending on the entry type.
        /// </summary>
        public void DoEditBoxLoseFocusExecuteAction(object entry)
        {
            var recentEntry = entry as WpfRecentEntry;
            if (recentEntry != null)
            {
                var listBoxItem = RecentFilesList.ItemContainerGenerator.ContainerFromItem(recentEntry) as ListBoxItem;
                listBoxItem.Focus();
                return;
            }
            var rootPickerEntry = entry as WpfRootPickerEntry;
            if (rootPickerEntry != null)
            {
                var listBoxItem = CloudRootList.ItemContainerGenerator.ContainerFromItem(rootPickerEntry) as ListBoxItem;
                listBoxItem.Focus();
                return;
            }
        }

        public void DoRenameRecentExecuteAction(WpfRecentEntry recentEntry, TextBox element)
        {
            RenameRecent(recentEntry, element);
        }

        /// <summary>
        /// The user edits only the base name and the extension is added back, so "report" with
        /// ".zip" becomes "report.zip". Edit mode ends before any check. If the legacy conversion
        /// or authorization fails, the method returns and the text is not reset. If the name is
        /// unchanged or invalid, or the entry is missing, the TextBox gets the old name back.
        /// </summary>
        private void RenameRecent(WpfRecentEntry entry, TextBox element)
        {
            string entryNewName = element.Text + entry.Extension;
            entry.IsEditingNameMode = false;

            // Transform legacy data
            if (!entry.TransformLegacyData(Owner))
            {
                return;
            }

            if (!IsRecentEntryAuthorized(entry))
            {
                return;
            }

            if (IsRecentEntryExist(entry) && entryNewName != entry.FullName && ValidateName(entryNewName))
            {
                // The name before the rename is kept so the undo action can rename back to it.
                string oldName = entry.Entry.Name;

                // The rename runs through the executor with retries. The continuation runs on the
                // UI context and acts only when the rename completes successfully; faults are
                // discarded by IgnoreExceptions.
                CloudStorageService.TaskExtension.IgnoreExceptions(RenameRecentTask(entry, entryNewName))
                .ContinueWith((task) =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        // After a successful rename, FullName and Id carry the new values and
                        // OldId the previous one, all passed to the host in one pipe-separated
                        // message.
                        string entryString = entry.MruItemName + "|" + entry.FullName + "|" + entry.OldId + "|" + entry.Id;
                        RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.RecentItemRename, entryString);

                        // The renamed entry is found again among the shown entries by Id; if none
                        // is shown, no undo step is registered.
                        WpfRecentEntry newEntry = GetRecentEntryFormICloudEntry(entry.Entry);

                        if (newEntry != null)
                        {
                            var renamedEntry = newEntry.Entry;
                            var mruItemName = newEntry.MruItemName;
                            var oldId = newEntry.Id;
                            UndoContext undoContext = new UndoContext(CloudStoragePicker.Properties.Resources.ACTION_NAME_RENAME);
                            // The undo action checks authorization again and cancels when it
                            // fails. Otherwise it renames the entry back to oldName, reports the
                            // rename to the host with the MRU name and Id captured at rename time,
                            // raises the change event, and records that the old Id now maps to the
                            // restored entry.
                            undoContext.AddUndoAction(
                                (replaceList) =>
                                {
                                    return TaskFactoryExtension.StartNewTCS(Task<CloudEntryReplaceList>.Factory,
                                        (tcs) =>
                                        {
                                            if (!IsRecentEntryAuthorized(newEntry))
                                            {
                                                tcs.TrySetCanceled();
                                                return;
                                            }
                                            renamedEntry.Rename(oldName).ContinueWithTCSInContext(tcs,
                                                (result) =>
                                                {
                                                    string entryStringNew = mruItemName + "|" + result.Name + "|" + oldId + "|" + result.Id;
                                                    RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.RecentItemRename, entryStringNew);

                                                    UndoContext.TriggerOnChange(renamedEntry, result, newEntry.Picker.PickerAuthId, newEntry.Picker.PickerAuthId);
                                                    replaceList.Replace(newEntry.Picker.PickerAuthId, renamedEntry.Id, result);
                                                    tcs.TrySetResult(replaceList);
                                                });
                                        });
                                }
                            );
                            UndoContext.AddUndo(undoContext, false);
                        }
                    }
                }
                , TaskScheduler.FromCurrentSynchronizationContext());
                // Runs immediately, without waiting for the rename task to finish.
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();
                return;
            }
            element.Text = entry.Name;
        }

        /// <summary>
        /// This blocks on each entry's load in turn; an entry that cannot be loaded is skipped.
        /// Only the displayed entries are searched, not AllRecentEntries.
        /// </summary>
        private WpfRecentEntry GetRecentEntryFormICloudEntry(ICloudEntry entry)
        {
            if (entry != null)
            {
                foreach (WpfRecentEntry recentEntry in RecentEntries)
                {
                    try
                    {
                        recentEntry.WaitLoadEntry();
                    }
                    catch
                    {
                        continue;
                    }
                    // Matching is by Id rather than name, so an entry still matches after its name
                    // has changed.
                    if (recentEntry.Entry != null && recentEntry.Entry.Id == entry.Id)
                    {
                        return recentEntry;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Shows its own message on failure, so callers just stop. A reserved name or any invalid
        /// file name character fails first. A name with an empty base, such as ".zip", fails next
        /// because GetFileNameWithoutExtension returns an empty string.
        /// </summary>
        private bool ValidateName(string name)
        {
            if (FilesOpUtils.IsReservedName(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, new CloudInvaildFileNameException(), false, false);
                return false;
            }
            if (Path.GetFileNameWithoutExtension(name) == string.Empty)
            {
                FlatMessageWindows.DisplayErrorMessage(RootContext.Owner, CloudStoragePicker.Properties.Resources.ERROR_EMPTY_NAME);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Chains the duplicate check before the rename on one completion source, so a failed or
        /// faulted check completes the task without renaming.
        /// </summary>
        private Task RenameRecentFileTask(WpfRecentEntry recentEntry, string newName)
        {
            return TaskFactoryExtension.StartNewTCS(
                  Task.Factory,
                  (tcs) =>
                  {
                      ValidateFileName(newName, recentEntry).ContinueWithTCS(tcs,
                          () =>
                          {
                              recentEntry.Rename(newName).CompleteWithTCS(tcs);
                          });
                  });
        }

        /// <summary>
        /// Loads the entry, lists its parent folder and fails with CloudDuplicateFileNameException
        /// when another item has the same name ignoring case. The item's own Id is excluded, so
        /// renaming "A.zip" to "a.zip" passes.
        /// </summary>
        private Task ValidateFileName(string name, WpfRecentEntry recentEntry)
        {
            return TaskFactoryExtension.StartNewTCS(
                Task.Factory,
                (tcs) =>
                {
                    recentEntry.Entry.Load().ContinueWithTCS(tcs,
                        () =>
                        {
                            recentEntry.Entry.Parent.List().ContinueWithTCS(tcs,
                                (entries) =>
                                {
                                    foreach (var entry in entries)
                                    {
                                        if (string.Compare(entry.Name, name, StringComparison.OrdinalIgnoreCase) == 0 && entry.Id != recentEntry.Entry.Id)
                                        {
                                            tcs.SetException(new CloudDuplicateFileNameException());
                                            return;
                                        }
                                    }
                                    tcs.SetResult();
                                });
                        });
                });
        }

        /// <summary>
        /// Wraps the validate-and-rename chain in the executor so the whole chain is retried
        /// together under the given RetryStrategy.
        /// </summary>
        private Task RenameRecentTask(WpfRecentEntry entry, string newName)
        {
            return _executor.Invoke(() =>
            {
                return RenameRecentFileTask(entry, newName);
            }, RetryStrategy.Create(false, 3, 500));
        }
        #endregion

        #region Delete

        /// <summary>
        /// The order is legacy conversion, authorization, existence, an open-archive check, and
        /// then user confirmation. After confirmation, the entry is deleted and removed from the
        /// recent list; Delete shows its own errors, so removal from the list follows even after a
        /// delete error.
        /// </summary>
        public void DeleteRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            // Transform legacy data
            if (!recentEntry.TransformLegacyData(Owner))
            {
                return;
            }

            if (!IsRecentEntryAuthorized(recentEntry))
            {
                return;
            }

            if (IsRecentEntryExist(recentEntry))
            {
                if (CheckSelectedZipFileIsOpened(recentEntry))
                {
                    FlatMessageWindows.DisplayWarningMessage(RootContext.Owner, Properties.Resources.WARNING_FILE_PANE_NOT_DELETE_OPENED_FILE);
                    return;
                }
                if (FlatMessageWindows.DisplayConfirmationMessage(RootContext.Owner, CloudStoragePicker.Properties.Resources.DELETE_FILE_FOLDER_CONFIRM))
                {
                    Delete(recentEntry);
                    RemoveRecentExecuteAction(recentEntry);
                }
            }
        }

        /// <summary>
        /// The ribbon is refreshed before deleting. Without Shift, the file goes to the recycle
        /// bin, and the removal is recorded in RemovedRecentItems under the key of Id and
        /// PickerAuthId together with the MRU name. With Shift held, the entry's own Delete is
        /// called instead. The key state is read through WinForms at the moment of the call, not
        /// from the triggering input event.
        /// </summary>
        private void Delete(WpfRecentEntry recentEntry)
        {
            try
            {
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();
                if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == 0)
                {
                    var pickerEntry = recentEntry.Picker.CreatePickerFile(recentEntry.Entry, null);
                    _executor.Invoke(() =>
                    {
                        return new IPickerEntry[] { pickerEntry }.MoveEntriesToRecycleBin(Owner, true);
                    }, RetryStrategy.Create(false, 0, 500));
                    WpfRecentEntry.RemovedRecentItems.Add(WpfRecentEntry.MakeKey(recentEntry.Id, recentEntry.PickerAuthId), recentEntry.MruItemName);
                }
                else
                {
                    _executor.Invoke(() =>
                    {
                        return recentEntry.Delete(false, Owner);
                    }, RetryStrategy.Create(false, 0, 500));
                }
            }
            catch (Exception ex)
            {
                FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false, false);
            }
        }
        #endregion
        #region Properties

        /// <summary>
        /// Fills the properties dialog from the recent entry and its loaded Entry.
        /// </summary>
        public void PropertiesRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            // Transform legacy data
            if (!recentEntry.TransformLegacyData(Owner))
            {
                return;
            }

            if (!IsRecentEntryAuthorized(recentEntry))
            {
                return;
            }

            if (IsRecentEntryExist(recentEntry))
            {
                FilePropertiesMessageBox.FileProperties properties = new FilePropertiesMessageBox.FileProperties();
                properties.Name = recentEntry.FullName;
                properties.Type = recentEntry.TypeName;
                properties.Size = recentEntry.UnZipedSize;
                properties.CompressedSize = recentEntry.ZipedSize;
                // The ratio is the saved fraction rounded to a whole percent: 300 compressed out
                // of 1000 gives 1 - 0.3 = 0.7, shown as "70%". An uncompressed size of 0 or less
                // shows "0%" to avoid dividing by zero.
                properties.Ratio = (recentEntry.UnZipedSize > 0 ? Math.Round((1 - ((double)recentEntry.ZipedSize / (double)recentEntry.UnZipedSize)) * 100, 0).ToString() : "0") + "%";
                properties.Modified = recentEntry.Entry.ModifiedDate;
                properties.Path = recentEntry.FilePath;
                properties.Create = recentEntry.Entry.CreateDate;
                properties.IsFile = true;
                properties.IsCloud = false;

                FilePropertiesMessageBox.ShowDialog(Owner, properties);
            }
        }

        #endregion

        #region Cloud

        /// <summary>
        /// A pending StylusExandMode flag is consumed, and the call does nothing else. For an
        /// authorized root, the method navigates to the service's known cloud folder when both
        /// login and that folder are supported, and to the root folder otherwise. For an
        /// unauthorized root, a cloud account that PickerManager still holds as authorized is
        /// logged out first, waiting with a message pump, and then login starts without being
        /// awaited.
        /// </summary>
        public void LoginAndOpenCloudExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            if (StylusExandMode)
            {
                StylusExandMode = false;
                return;
            }
            if (rootPickerEntry.IsAuthorized)
            {
                try
                {
                    IPickerFolder pickerFoler = rootPickerEntry.PickerEntry as IPickerFolder;
                    Picker picker = rootPickerEntry.Picker;


                    if (pickerFoler.SupportLogin && (picker.ServiceInternal.SupportedFolders & KnownFolderKey.CloudFolder) != 0)
                    {
                        NavigateToCustomFolder(rootPickerEntry);
                    }
                    else
                    {
                        NavigateRootDefaultFolder(rootPickerEntry);
                    }
                }
                catch (Exception ex)
                {
                    this.HandleException(ex);
                }
            }
            else
            {
                if (!rootPickerEntry.IsAuthorized && rootPickerEntry.Picker != null && rootPickerEntry.PickerType == PickerType.Cloud && PickerManager.Instance.IsAuthorized(rootPickerEntry.Picker.PickerAuthId))
                {
                    CloudStorageService.TaskExtension.IgnoreExceptions(LogoutCloudExcutor(rootPickerEntry)).WaitWithMsgPump();
                }
                CloudStorageService.TaskExtension.IgnoreExceptions(LoginCloudExcutor(rootPickerEntry));
            }
        }

        /// <summary>
        /// Resolves the known cloud folder id synchronously with a message pump. After preloading
        /// has started, a preload under that id whose completion source is not faulted is handed
        /// over to the navigation; otherwise the navigation loads the folder normally. Every other
        /// preload is then cancelled, and the timers and dictionaries are reset. Before preloading
        /// starts, the timers are stopped so preloading never begins.
        /// </summary>
        private void NavigateToCustomFolder(WpfRootPickerEntry rootPickerEntry)
        {
            IPickerFolder pickerFoler = rootPickerEntry.PickerEntry as IPickerFolder;
            Picker picker = rootPickerEntry.Picker;

            string cloudFolderId = pickerFoler.Picker.ServiceInternal.GetKnownFolder(KnownFolderKey.CloudFolder).GetResultWithMsgPump().Id;

            if (_isPreLoadingDtStart)
            {
                // Task.Exception is null for tasks that are running, completed or cancelled, so
                // only a faulted preload falls back to normal navigation.
                if (_preLoadingTCSDic.ContainsKey(cloudFolderId) && _preLoadingTCSDic[cloudFolderId].Task.Exception == null)
                {
                    RootViewModel.NavigateToPreLoadingFilePaneCloudView(rootPickerEntry.Picker, _preLoadingTaskDic[cloudFolderId], _preLoadingTCSDic[cloudFolderId], _preLoadingCtsDic[cloudFolderId]);
                }
                else
                {
                    RootViewModel.NavigateToFolderByFolderId(picker, cloudFolderId, null);
                }
                CancelPreLoadingTasks(cloudFolderId);
                ResetPreLoadingTimer();
            }
            else
            {
                StopUnStartedPreLoading();

                RootViewModel.NavigateToFolderByFolderId(picker, cloudFolderId, null);
            }
        }

        /// <summary>
        /// Same flow as NavigateToCustomFolder, but the preload is looked up by the root folder's
        /// own Id, and the fallback opens the root folder view.
        /// </summary>
        private void NavigateRootDefaultFolder(WpfRootPickerEntry rootPickerEntry)
        {
            IPickerFolder pickerFoler = rootPickerEntry.PickerEntry as IPickerFolder;
            if (_isPreLoadingDtStart)
            {
                string cloudFolderId = pickerFoler.Id;
                if (_preLoadingTCSDic.ContainsKey(cloudFolderId) && _preLoadingTCSDic[cloudFolderId].Task.Exception == null)
                {
                    RootViewModel.NavigateToPreLoadingFilePaneCloudView(rootPickerEntry.Picker, _preLoadingTaskDic[cloudFolderId], _preLoadingTCSDic[cloudFolderId], _preLoadingCtsDic[cloudFolderId]);
                }
                else
                {
                    RootViewModel.NavigateToFilePaneCloudView(rootPickerEntry.Picker, (rootPickerEntry.PickerEntry as IPickerFolder), null);
                }
                CancelPreLoadingTasks(cloudFolderId);
                ResetPreLoadingTimer();
            }
            else
            {
                StopUnStartedPreLoading();

                RootViewModel.NavigateToFilePaneCloudView(rootPickerEntry.Picker, (rootPickerEntry.PickerEntry as IPickerFolder), null);
            }
        }

        /// <summary>
        /// Logout is started only for an authorized root and is not awaited.
        /// </summary>
        public void LogoutExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            if (rootPickerEntry.IsAuthorized)
            {
                CloudStorageService.TaskExtension.IgnoreExceptions(LogoutCloudExcutor(rootPickerEntry));
            }
        }

        public void LoginExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            CloudStorageService.TaskExtension.IgnoreExceptions(LoginCloudExcutor(rootPickerEntry));
        }

        private Task LogoutCloudExcutor(WpfRootPickerEntry cloud)
        {
            return _executor.Invoke(() =>
            {
                return LogoutCloudTask(cloud);
            }, RetryStrategy.Create(true, 3, 500));
        }

        /// <summary>
        /// Logs out, refreshes the ribbon and then completes the task; whatever code follows the
        /// returned task sees the ribbon already updated.
        /// </summary>
        private Task LogoutCloudTask(WpfRootPickerEntry cloud)
        {
            return TaskFactoryExtension.StartNewTCS(
                Task.Factory,
                (tcs) =>
                {
                    cloud.Logout();
                    RootContext.Callback.OnPaneUpdateRibbonCloudStates();
                    tcs.TrySetResult();
                });
        }

        private Task LoginCloudExcutor(WpfRootPickerEntry cloud)
        {
            return _executor.Invoke(() =>
            {
                return LoginCloudTask(cloud);
            }, RetryStrategy.Create(true, 3, 500));
        }

        /// <summary>
        /// After login succeeds, runs on the UI context. The root entry with the same PickerEntry
        /// Id is marked shown, and the show flag for its creator id is recorded in
        /// DummyWpfRootPickerEntry. A shared-files root also opens its folder view. The ribbon is
        /// refreshed before the task completes.
        /// </summary>
        private Task LoginCloudTask(WpfRootPickerEntry cloud)
        {
            return TaskFactoryExtension.StartNewTCS(
                Task.Factory,
                (tcs) =>
                {
                    cloud.Login(Owner).ContinueWithTCSInContext(tcs,
                        (wpfPickerEntry) =>
                        {
                            foreach (var refreshRootPickerEntry in RootPickerEntries)
                            {
                                if (refreshRootPickerEntry.PickerEntry.Id == wpfPickerEntry.PickerEntry.Id && wpfPickerEntry.PickerType == PickerType.Cloud)
                                {
                                    refreshRootPickerEntry.IsShowOnFilePane = true;
                                    DummyWpfRootPickerEntry.SetShowOnFilePane(wpfPickerEntry.PickerEntry.GetPickerCreatorId(), true);

                                    break;
                                }
                            }
                            if (cloud is SharedFilesRootPickerEntry)
                            {
                                RootViewModel.NavigateToFilePaneCloudView(cloud.Picker, (cloud.PickerEntry as IPickerFolder), null);
                            }
                            RootContext.Callback.OnPaneUpdateRibbonCloudStates();
                            tcs.TrySetResult();
                        });
                });
        }

        /// <summary>
        /// Hides this root. The show flag for its creator id is cleared only when no other shown
        /// root has the same creator id; with two accounts of one creator, removing one leaves the
        /// flag set. The layout is updated and the add button recomputed, which now shows because a
        /// cloud root is hidden.
        /// </summary>
        public void RemoveCloudExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            rootPickerEntry.IsShowOnFilePane = false;

            bool needRemove = true;
            foreach (WpfRootPickerEntry refreshRootPickerEntry in _rootPickerEntries)
            {
                if (refreshRootPickerEntry.IsShowOnFilePane && refreshRootPickerEntry.PickerEntry.GetPickerCreatorId() == rootPickerEntry.PickerEntry.GetPickerCreatorId())
                {
                    needRemove = false;
                    break;
                }
            }
            if (needRemove)
            {
                DummyWpfRootPickerEntry.SetShowOnFilePane(rootPickerEntry.PickerEntry.GetPickerCreatorId(), false);
            }

            ScrollAroundListBox.UpdateLayout();
            ShowOrHideAddButton();
        }

        /// <summary>
        /// Roots that do not support renaming never enter edit mode.
        /// </summary>
        public void CloudEditNicknameExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            if (rootPickerEntry.SupportRename)
            {
                rootPickerEntry.IsEditingNameMode = true;
            }
        }

        public void DoCloudEditNicknameExecuteAction(WpfRootPickerEntry rootPickerEntry, TextBox textbox)
        {
            CloudStorageService.TaskExtension.IgnoreExceptions(_executor.Invoke(() =>
            {
                return EditCloudNickname(rootPickerEntry, textbox);
            }, RetryStrategy.Create(false, 3, 500))
            );
        }

        /// <summary>
        /// Ends edit mode and renames to the trimmed text. The outcome is transferred to the
        /// completion source before the UI work. On success, the layout is updated so the item's
        /// container exists, and that container is focused. On failure or cancellation, the TextBox
        /// gets the current name back.
        /// </summary>
        private Task EditCloudNickname(WpfRootPickerEntry rootPickerEntry, TextBox textbox)
        {

            return TaskFactoryExtension.StartNewTCS(Task.Factory, (tcs) =>
            {
                rootPickerEntry.IsEditingNameMode = false;
                string newName = textbox.Text.Trim();

                rootPickerEntry.Rename(newName).ContinueWithTCSTaskInContext(tcs, (task) =>
                {
                    task.TransferToTCS(tcs);
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        var refreshRootPickerEntry = task.Result;
                        foreach (var cloudPickerEntry in _rootPickerEntries)
                        {
                            if (cloudPickerEntry.PickerEntry.Id == refreshRootPickerEntry.PickerEntry.Id)
                            {
                                CloudRootList.UpdateLayout();
                                var listBoxItem = CloudRootList.ItemContainerGenerator.ContainerFromItem(cloudPickerEntry) as ListBoxItem;
                                listBoxItem.Focus();
                                break;
                            }
                        }
                    }
                    else
                    {
                        textbox.Text = rootPickerEntry.Name;
                    }
                });
            }
            );
        }

        /// <summary>
        /// Roots without a quota skip the refresh entirely.
        /// </summary>
        public void DoRefreshQuotaExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            if (rootPickerEntry.HasQuota)
            {
                CloudStorageService.TaskExtension.IgnoreExceptions(_executor.Invoke(() =>
                {
                    return rootPickerEntry.RefreshQuota();
                }, RetryStrategy.Create(false, 3, 500))
                );
            }
        }

        /// <summary>
        /// The confirmation text quotes the root's name when it equals the account nickname, so a
        /// nickname "Work" appears as "'Work'". After confirmation, services that can list trashed
        /// items empty the trash through the progress dialog, and a false result from it shows the
        /// finished message. Other services empty it through the executor without awaiting.
        /// </summary>
        public void DoEmptyTrashExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            string fileName = string.Empty;
            if (!string.IsNullOrEmpty(rootPickerEntry.Picker.AuthNickName) && rootPickerEntry.Picker.AuthNickName == rootPickerEntry.Name)
            {
                fileName = string.Format("\'{0}\'", rootPickerEntry.Name);
            }
            else
            {
                fileName = rootPickerEntry.Name;
            }
            if (FlatMessageWindows.DisplayConfirmationMessage(RootContext.Owner, string.Format(CloudStoragePicker.Properties.Resources.CLOUD_EMPTY_TRASH, fileName)))
            {
                if (rootPickerEntry.Picker.ServiceInternal.SupportGetTrashedItems)
                {
                    if (!WPFPickerManager.Instance.EmptyTrashWithProgress(RootContext.Owner, rootPickerEntry))
                    {
                        FlatMessageWindows.DisplayInformationMessage(RootContext.Owner, CloudStoragePicker.Properties.Resources.CLOUD_EMPTY_TRASH_FINISHED);
                    }
                }
                else
                {
                    CloudStorageService.TaskExtension.IgnoreExceptions(_executor.Invoke(() =>
                    {
                        return rootPickerEntry.EmptyTrash(RootContext.Owner);
                    }, RetryStrategy.Create(false, 3, 500)));
                }
            }
        }

        /// <summary>
        /// Opens, or logs into, the cloud root whose list item has keyboard focus.
        /// </summary>
        public void EnterCloudListBoxExecuteAction()
        {
            WpfRootPickerEntry rootPickerEntry = GetFocusItemData() as WpfRootPickerEntry;
            if (rootPickerEntry != null)
            {
                LoginAndOpenCloudExecuteAction(rootPickerEntry);
            }
        }

        /// <summary>
        /// Scans the cloud roots from the bottom up and focuses the nearest visible container above
        /// the focused one. From the first root, focus moves to the last quick access item, and
        /// then to the last recent item if that is missing or hidden.
        /// </summary>
        public void UpCloudListBoxExecuteAction()
        {
            int itemCount = CloudRootList.Items.Count;
            int oldFocingIndex = -1;
            for (int i = itemCount - 1; i >= 0; i--)
            {
                ListBoxItem listBoxItem = CloudRootList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (oldFocingIndex == -1)
                {
                    if (listBoxItem != null && listBoxItem.IsFocused)
                    {
                        oldFocingIndex = i;
                    }
                }
                else
                {
                    if (listBoxItem != null && listBoxItem.IsVisible)
                    {
                        listBoxItem.Focus();
                        return;
                    }
                }
            }

            if (QuickAccessList.Items.Count > 0)
            {
                ListBoxItem pinListBoxItem = QuickAccessList.ItemContainerGenerator.ContainerFromIndex(QuickAccessList.Items.Count - 1) as ListBoxItem;
                if (pinListBoxItem != null && pinListBoxItem.IsVisible)
                {
                    pinListBoxItem.Focus();
                    return;
                }
            }

            if (RecentFilesList.Items.Count > 0)
            {
                ListBoxItem recentListBoxItem = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(RecentFilesList.Items.Count - 1) as ListBoxItem;
                if (recentListBoxItem != null && recentListBoxItem.IsVisible)
                {
                    recentListBoxItem.Focus();
                }
            }
        }

        /// <summary>
        /// Focuses the next visible cloud root below the focused one. When there is none, including
        /// when no root had focus, the outer ScrollViewer scrolls to its end and the add button is
        /// focused. The return inside the loop means the final check is reached only when no root
        /// was focused.
        /// </summary>
        public void DownCloudListBoxExecuteAction()
        {
            int itemCount = CloudRootList.Items.Count;

            int oldFocingIndex = -1;
            int newFocingIndex = -1;
            for (int i = 0; i < itemCount; i++)
            {
                ListBoxItem listBoxItem = CloudRootList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (oldFocingIndex == -1)
                {
                    if (listBoxItem != null && listBoxItem.IsFocused)
                    {
                        oldFocingIndex = i;
                    }
                }
                else
                {
                    if (listBoxItem != null && listBoxItem.IsVisible)
                    {
                        newFocingIndex = i;
                        listBoxItem.Focus();
                        return;
                    }
                }
            }

            if (newFocingIndex == -1)
            {
                ScrollAroundListBox.ScrollToEnd();
                AddCloudButton.Focus();
            }
        }

        /// <summary>
        /// Switches the pane to the add-cloud view.
        /// </summary>
        public void AddCloudExecuteAction()
        {
            RootViewModel.NavigateToFilePaneAddView();
        }

        #endregion

        #region Pin

        /// <summary>
        /// Moves focus upward in quick access; from the first pin it falls through to the last
        /// recent item.
        /// </summary>
        public void UpPinListBoxExecuteAction()
        {
            int itemCount = QuickAccessList.Items.Count;
            int oldFocingIndex = -1;
            for (int i = itemCount - 1; i >= 0; i--)
            {
                ListBoxItem listBoxItem = QuickAccessList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (oldFocingIndex == -1)
                {
                    if (listBoxItem != null && listBoxItem.IsFocused)
                    {
                        oldFocingIndex = i;
                    }
                }
                else
                {
                    if (listBoxItem != null && listBoxItem.IsVisible)
                    {
                        listBoxItem.Focus();
                        return;
                    }
                }
            }

            if (RecentFilesList.Items.Count > 0)
            {
                ListBoxItem recentListBoxItem = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(RecentFilesList.Items.Count - 1) as ListBoxItem;
                if (recentListBoxItem != null && recentListBoxItem.IsVisible)
                {
                    recentListBoxItem.Focus();
                }
            }
        }

        /// <summary>
        /// Moves focus downward in quick access; from the last pin it falls through to the first
        /// cloud root.
        /// </summary>
        public void DownPinListBoxExecuteAction()
        {
            int itemCount = QuickAccessList.Items.Count;
            int oldFocingIndex = -1;
            for (int i = 0; i < itemCount; i++)
            {
                ListBoxItem listBoxItem = QuickAccessList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (oldFocingIndex == -1)
                {
                    if (listBoxItem != null && listBoxItem.IsFocused)
                    {
                        oldFocingIndex = i;
                    }
                }
                else
                {
                    if (listBoxItem != null && listBoxItem.IsVisible)
                    {
                        listBoxItem.Focus();
                        return;
                    }
                }
            }

            ListBoxItem listboxItem = CloudRootList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (listboxItem != null && listboxItem.IsVisible)
            {
                listboxItem.Focus();
            }
        }

        /// <summary>
        /// Opens the pin whose list item has keyboard focus.
        /// </summary>
        public void EnterPinListBoxExecuteAction()
        {
            WpfPinEntry pinEntry = GetFocusItemData() as WpfPinEntry;
            if (pinEntry != null)
            {
                OpenPinExecuteAction(pinEntry);
            }
        }

        /// <summary>
        /// Runs the open through the executor with retries; faults are discarded by
        /// IgnoreExceptions.
        /// </summary>
        public void OpenPinExecuteAction(WpfPinEntry pinEntry)
        {
            CloudStorageService.TaskExtension.IgnoreExceptions(_executor.Invoke(
                () =>
                {
                    return OpenPinExecuteActionTask(pinEntry);
                }, RetryStrategy.Create(false, 3, 500)));
        }

        /// <summary>
        /// A failed legacy conversion completes the task without opening anything, so it is not
        /// retried. An existing picker for the pin's auth id is reused as an already completed
        /// task; otherwise one is created through CreateNewAccount with the creator id, auth id and
        /// nickname from the pin.
        /// </summary>
        private Task OpenPinExecuteActionTask(WpfPinEntry pinEntry)
        {
            return TaskFactoryExtension.StartNewTCS(
            Task.Factory,
            (tcs) =>
            {
                if (!pinEntry.PinInfo.TransformLegacyData(Owner))
                {
                    tcs.TrySetResult();
                    return;
                }
                Task<Picker> getPickerTask;
                Picker reselectPinEntryPicker = CloudStoragePicker.PickerManager.Instance.GetPicker(pinEntry.PinInfo.PickerAuthId);
                if (reselectPinEntryPicker != null)
                {
                    getPickerTask = TaskFactoryExtension.CompletedTask(Task<Picker>.Factory, reselectPinEntryPicker);
                }
                else
                {
                    getPickerTask = CloudStoragePicker.PickerManager.Instance.CreateNewAccount(Owner, pinEntry.PinInfo.PickerCreatorId, pinEntry.PinInfo.PickerAuthId, pinEntry.PinInfo.AuthNickName);
                }
                getPickerTask.ContinueWithTCS(tcs, (pinEntryPicker) =>
                    {
                        PingTask(pinEntry, pinEntryPicker, tcs);
                    });
            });
        }

        /// <summary>
        /// Zip members open through WPFPinManager at the last "||" in ParsePath, so
        /// "a.zip||inner.txt" gives index 5, and a path with no "||" gives -1. Folders are
        /// navigated to, and files open through OpenLocalOrCloudFile. Each branch completes the
        /// given completion source itself.
        /// </summary>
        private void PingTask(WpfPinEntry pinEntry, Picker picker, TaskCompletionSource<VoidTaskResult> tcs)
        {
            bool result = true;
            int index = pinEntry.PinInfo.ParsePath.LastIndexOf("||");

            if (pinEntry.PinInfo.IsZipItem)
            {
                WPFPinManager.OpenZipMemberItem(picker, pinEntry, index, RootContext).ContinueWithTCS(tcs, () =>
                {
                    tcs.TrySetResult();
                });
            }
            else
            {
                // Set before any navigation, for both folders and files.
                CloudStoragePicker.PinManager.CurrentSelectItem = pinEntry.PinInfo;
                if (!pinEntry.PinInfo.IsFile)
                {
                    try
                    {
                        if (_isPreLoadingDtStart)
                        {
                            ICloudFolder existFolder = picker.ServiceInternal.GetFolderById(pinEntry.PinInfo.EntryId, null);
                            // The preload is looked up by the Id of a FakePickerFolder, built the
                            // same way ExecutePreLoadingCloudViewForPinEntires builds it for
                            // pinned folders.
                            string pinFolderId = (new FakePickerFolder(picker.ShortDesc, picker, existFolder, RootContext.IconImages)).Id;
                            if (_preLoadingTCSDic.ContainsKey(pinFolderId) && _preLoadingTCSDic[pinFolderId].Task.Exception == null)
                            {
                                RootViewModel.NavigateToPreLoadingFilePaneCloudView(picker, _preLoadingTaskDic[pinFolderId], _preLoadingTCSDic[pinFolderId], _preLoadingCtsDic[pinFolderId]);
                            }
                            else
                            {
                                // A successful navigation also refreshes the stored pin info from
                                // the folder; a failed one leaves result false and reports
                                // PinItemNotFoundException below.
                                result = RootViewModel.NavigateToFolderByFolderId(picker, pinEntry.PinInfo.EntryId, null);
                                if (result)
                                {
                                    CloudStoragePicker.PinManager.LoadAndUpdatePinEntriesInfo(picker, pinEntry.PinInfo.EntryId);
                                }
                            }
                            CancelPreLoadingTasks(pinFolderId);
                            ResetPreLoadingTimer();
                        }
                        else
                        {
                            result = RootViewModel.NavigateToFolderByFolderId(picker, pinEntry.PinInfo.EntryId, null);
                            if (result)
                            {
                                CloudStoragePicker.PinManager.LoadAndUpdatePinEntriesInfo(picker, pinEntry.PinInfo.EntryId);
                            }
                        }
                        if (!result)
                        {
                            tcs.TrySetException(new PinItemNotFoundException());
                        }
                        else
                        {
                            tcs.TrySetResult();
                        }
                    }
                    catch (Exception exp)
                    {
                        // Only the inner exception is examined. Lost network or connection
                        // failures are passed on as they are, and any other exception, including
                        // one with no inner exception, becomes PinItemNotFoundException.
                        Exception ex = exp.InnerException;
                        if (ex is CloudNoNetworkConnnectionException || ex is CloudConnectFailureException)
                        {
                            tcs.TrySetException(ex);
                        }
                        else
                        {
                            tcs.TrySetException(new PinItemNotFoundException());
                        }
                    }

                }
                else
                {
                    WPFPinManager.OpenLocalOrCloudFile(picker, pinEntry, RootContext).ContinueWithTCS(tcs, () =>
                    {
                        tcs.TrySetResult();
                    });
                }
            }
        }

        /// <summary>
        /// Only removes the pin from the pin manager.
        /// </summary>
        public void UnpinExecuteAction(WpfPinEntry pinEntry)
        {
            PinManager.UnPinFile(pinEntry.PinInfo);
        }

        #endregion

        #region Move & Copy

        /// <summary>
        /// After authorization and existence checks, the folder picker starts with CopyHere and may
        /// change the action to MoveHere. A destination equal to the entry's current folder is
        /// refused. After a successful move, the removal is recorded in RemovedRecentItems and the
        /// entry is dropped from the recent list; a copy leaves the list as it is.
        /// </summary>
        private void MoveCopyToExcutor(WpfRecentEntry recentEntry)
        {
            try
            {
                if (!IsRecentEntryAuthorized(recentEntry))
                {
                    return;
                }

                if (!IsRecentEntryExist(recentEntry))
                {
                    return;
                }

                Picker recentEntryPicker = recentEntry.Picker;

                SavePickerAction action = SavePickerAction.CopyHere;

                IPickerEntry destFolder = SelectFolderPicker(recentEntryPicker, ref action);
                if (destFolder != null)
                {
                    if (!ValidateDestFolder(destFolder, recentEntry))
                    {
                        return;
                    }

                    DownloadList downloadList = CreateDownLoadList(recentEntry);
                    try
                    {
                        string[] destFullPaths;
                        bool bSucceed = PickerManager.Instance.MoveCopyFile(Owner, downloadList, destFolder, action == SavePickerAction.MoveHere, MoveCopyOptions.DontCheckRecentArchives, out destFullPaths);
                        if (bSucceed && action == SavePickerAction.MoveHere)
                        {
                            WpfRecentEntry.RemovedRecentItems.Add(WpfRecentEntry.MakeKey(recentEntry.Id, recentEntry.PickerAuthId), recentEntry.MruItemName);
                            RemoveRecentExecuteAction(recentEntry);
                        }
                    }
                    catch (Exception ex)
                    {
                        FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false, false);
                    }
                }
            }
            catch (Exception ex)
            {
                FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false, false);
                return;
            }
        }

        /// <summary>
        /// Load errors are swallowed, and the entry counts as missing when its Entry or Parent is
        /// still null. For non-cloud pickers, the file must also exist on disk. A missing entry
        /// shows a message and is removed from the MRU, so after a false result RecentEntries has
        /// already been rebuilt.
        /// </summary>
        private bool IsRecentEntryExist(WpfRecentEntry recentEntry)
        {
            try
            {
                recentEntry.WaitLoadEntry();
            }
            catch { }
            bool exist = true;
            if (recentEntry.Entry == null || recentEntry.Entry.Parent == null)
            {
                exist = false;
            }
            else if (PickerManager.Instance.GetPickerType(recentEntry.PickerCreatorId) != PickerType.Cloud)
            {
                exist = File.Exists((recentEntry.Entry as ILocalItem).PhysicalPath);
            }
            if (!exist)
            {
                FlatMessageWindows.DisplayInformationMessage(Owner, String.Format(CloudStoragePicker.Properties.Resources.ERROR_CLOUD_FILE_NOT_FOUND, recentEntry.Name));
                RemoveRecentExecuteAction(recentEntry);
            }
            return exist;
        }

        /// <summary>
        /// Refuses a destination in the same account whose Id equals the entry's parent folder Id,
        /// since moving or copying there would target the same folder.
        /// </summary>
        private bool ValidateDestFolder(IPickerEntry destFolder, WpfRecentEntry recentEntry)
        {
            if ((destFolder.Picker.PickerAuthId == recentEntry.PickerAuthId) && (destFolder.Entry.Id == recentEntry.Entry.Parent.Id))
            {
                FlatMessageWindows.DisplayInformationMessage(Owner, CloudStoragePicker.Properties.Resources.DRAG_FILE_SOURCE_DESTINATION_ARE_THE_SAME);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wraps the single recent entry in a one-item DownloadList for MoveCopyFile.
        /// </summary>
        private DownloadList CreateDownLoadList(WpfRecentEntry recentEntry)
        {
            DownloadItem[] item = new DownloadItem[] { new DownloadItem(recentEntry.Picker, recentEntry.Entry, String.Empty, false) };

            return new DownloadList(item);
        }

        #endregion

        #region Exception and utils

        /// <summary>
        /// Shows the exception and returns true, so it is treated as handled.
        /// </summary>
        protected override bool HandleException(Exception ex)
        {
            FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false, false);
            return true;
        }

        /// <summary>
        /// Walks up from the keyboard-focused element to the nearest ListBoxItem and returns its
        /// DataContext. ListViewItem derives from ListBoxItem, so this works for all three lists.
        /// Returns null when focus is outside any list item.
        /// </summary>
        private object GetFocusItemData()
        {
            var listBoxItem = VisualTreeHelperUtils.FindSelfOrAncestor<ListBoxItem>(Keyboard.FocusedElement as DependencyObject);
            if (listBoxItem != null)
            {
                return listBoxItem.DataContext;
            }
            return null;
        }

        /// <summary>
        /// Updates only the first root whose picker creator id equals spid; roots without a picker
        /// are skipped.
        /// </summary>
        public void UpdateCloudState(int spid, bool isAuth)
        {
            foreach (WpfRootPickerEntry wpfRootPickerEntry in RootPickerEntries)
            {
                if (wpfRootPickerEntry.Picker != null && wpfRootPickerEntry.Picker.PickerCreatorId == spid)
                {
                    wpfRootPickerEntry.UpdateCloudState(isAuth);
                    break;
                }
            }
        }

        /// <summary>
        /// The order matters: InitCloudRoots replaces RootPickerEntries, so
        /// SetCloudListBoxCustomSort must follow it to sort the new collection.
        /// </summary>
        public void RefreshCloudProvider(bool refreshRoot)
        {
            InitRecentZipFiles();
            InitCloudRoots(refreshRoot);
            InitPinEntries();
            SetCloudListBoxCustomSort();
            InitRecentSearchInfos();
        }

        /// <summary>
        /// Authorization can change the login state, so the ribbon is refreshed whenever it
        /// succeeds.
        /// </summary>
        private bool IsRecentEntryAuthorized(WpfRecentEntry recentEntry)
        {
            if (recentEntry.PickerAuthorize(Owner))
            {
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();
                return true;
            }

            return false;
        }
        #endregion

        #region PreLoadingCloudView

        /// <summary>
        /// Does nothing on Vista, leaving the timers and dictionaries null; preloading then never
        /// starts because only the timer ticks set _isPreLoadingDtStart. Timers and dictionaries
        /// are created once and reused, so the Tick handlers are attached only once. Each call
        /// clears the dictionaries and starts any stopped timer, and this is the only way to
        /// restart preloading after a navigation stops it.
        /// </summary>
        public void InitPreLoadingDispatcherTimer()
        {
            if (UIFeature.IsVista)
            {
                return;
            }
            if (_preLoadingDriveAndCloudDt == null)
            {
                _preLoadingDriveAndCloudDt = new DispatcherTimer();
                _preLoadingDriveAndCloudDt.Interval = TimeSpan.FromMilliseconds(_preLoadingTime);
                // The first tick sets the flag, preloads every folder and stops this timer, so it
                // runs once per start.
                _preLoadingDriveAndCloudDt.Tick += new EventHandler((sender, e) =>
                {
                    _isPreLoadingDtStart = true;
                    PreLoadingCloudView();
                    _preLoadingDriveAndCloudDt.Stop();
                });
            }
            if (_refreshPreLoadingDriveAndCloudDt == null)
            {
                _refreshPreLoadingDriveAndCloudDt = new DispatcherTimer();
                _refreshPreLoadingDriveAndCloudDt.Interval = TimeSpan.FromMinutes(_refreshProLoadingTime);
                // Clears the old entries before preloading again; ResetPreLoadingTasks also clears
                // the flag, so it is set again afterwards.
                _refreshPreLoadingDriveAndCloudDt.Tick += new EventHandler((sender, e) =>
                {
                    ResetPreLoadingTasks();
                    _isPreLoadingDtStart = true;
                    PreLoadingCloudView();
                });
            }

            if (_preLoadingTCSDic == null)
            {
                _preLoadingTCSDic = new Dictionary<string, TaskCompletionSource<PreLoadingFolderParents>>();
            }
            if (_preLoadingTaskDic == null)
            {
                _preLoadingTaskDic = new Dictionary<string, Task<WpfCloudFolder>>();
            }
            if (_preLoadingCtsDic == null)
            {
                _preLoadingCtsDic = new Dictionary<string, CancellationTokenSource>();
            }
            ResetPreLoadingTasks();

            StartPreLoadingTimer();
        }

        /// <summary>
        /// Timers that are already running are left alone.
        /// </summary>
        private void StartPreLoadingTimer()
        {
            if (!_preLoadingDriveAndCloudDt.IsEnabled)
            {
                _preLoadingDriveAndCloudDt.Start();
            }
            if (!_refreshPreLoadingDriveAndCloudDt.IsEnabled)
            {
                _refreshPreLoadingDriveAndCloudDt.Start();
            }
        }

        /// <summary>
        /// The null checks cover the case where InitPreLoadingDispatcherTimer never ran. Only the
        /// timers are stopped; the dictionaries are left as they are.
        /// </summary>
        private void StopUnStartedPreLoading()
        {
            if (_preLoadingDriveAndCloudDt != null && _preLoadingDriveAndCloudDt.IsEnabled)
            {
                _preLoadingDriveAndCloudDt.Stop();
            }
            if (_refreshPreLoadingDriveAndCloudDt != null && _refreshPreLoadingDriveAndCloudDt.IsEnabled)
            {
                _refreshPreLoadingDriveAndCloudDt.Stop();
            }
        }

        /// <summary>
        /// Acts only after preloading has started. Both timers are stopped and the dictionaries are
        /// cleared without cancelling anything, so callers cancel unwanted preloads first with
        /// CancelPreLoadingTasks.
        /// </summary>
        public void ResetPreLoadingTimer()
        {
            if (_isPreLoadingDtStart)
            {
                if (_preLoadingDriveAndCloudDt.IsEnabled)
                {
                    _preLoadingDriveAndCloudDt.Stop();
                }
                if (_refreshPreLoadingDriveAndCloudDt.IsEnabled)
                {
                    _refreshPreLoadingDriveAndCloudDt.Stop();
                }
                ResetPreLoadingTasks();
            }
        }

        /// <summary>
        /// Expects all three dictionaries to exist; every caller reaches it only after
        /// InitPreLoadingDispatcherTimer has created them.
        /// </summary>
        private void ResetPreLoadingTasks()
        {
            _preLoadingTCSDic.Clear();
            _preLoadingTaskDic.Clear();
            _preLoadingCtsDic.Clear();
            _isPreLoadingDtStart = false;
        }

        /// <summary>
        /// Cancels every preload except the one stored under folderId, which the caller has just
        /// handed to the navigation. Exceptions are swallowed so cancellation never interrupts
        /// navigation.
        /// </summary>
        public void CancelPreLoadingTasks(string folderId)
        {
            try
            {
                if (_isPreLoadingDtStart)
                {
                    foreach (var key in _preLoadingCtsDic.Keys)
                    {
                        var cts = _preLoadingCtsDic[key];
                        if (key != folderId)
                        {
                            if (cts.Token.CanBeCanceled)
                            {
                                if (!cts.Token.IsCancellationRequested)
                                {
                                    cts.Cancel();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Cancels every preload whose key ends with folderId, so both a key equal to it and a
        /// longer key ending in it, for example one ending in "42" when folderId is "42", are
        /// cancelled.
        /// </summary>
        public void CancelPreLoadingTask(string folderId)
        {
            try
            {
                if (_isPreLoadingDtStart)
                {
                    foreach (var key in _preLoadingCtsDic.Keys)
                    {
                        var cts = _preLoadingCtsDic[key];
                        if (key.EndsWith(folderId))
                        {
                            if (cts.Token.CanBeCanceled)
                            {
                                if (!cts.Token.IsCancellationRequested)
                                {
                                    cts.Cancel();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Root types computer, network, manage device, application and local preload their root
        /// folder, except the shared-to-me virtual root. Every root also goes to the custom-folder
        /// method, which acts only on authorized clouds. Pinned folders come last.
        /// </summary>
        private void PreLoadingCloudView()
        {
            foreach (WpfRootPickerEntry rootPickerEntry in RootPickerEntries)
            {
                if (rootPickerEntry.PickerType == PickerType.Computer || rootPickerEntry.PickerType == PickerType.Network || rootPickerEntry.PickerType == PickerType.ManageDevice || rootPickerEntry.PickerType == PickerType.Application || rootPickerEntry.PickerType == PickerType.Local)
                {
                    if (!(rootPickerEntry.PickerEntry as IPickerFolder is CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder))
                    {
                        ExecutePreLoadingCloudView(rootPickerEntry.PickerEntry as IPickerFolder);
                    }
                }
                ExecutePreLoadingCloudViewForCustomFolder(rootPickerEntry);
            }
            ExecutePreLoadingCloudViewForPinEntires();
        }

        /// <summary>
        /// For an authorized cloud root that supports login and the known cloud folder, that folder
        /// is preloaded unless a preload is already stored under its Id; other authorized clouds
        /// preload their root folder. Any failure while resolving the known folder is swallowed, so
        /// that account is simply skipped.
        /// </summary>
        private void ExecutePreLoadingCloudViewForCustomFolder(WpfRootPickerEntry wpfRootPickerEntry)
        {
            if (wpfRootPickerEntry.PickerType == PickerType.Cloud && wpfRootPickerEntry.IsAuthorized)
            {
                IPickerFolder pickerFoler = wpfRootPickerEntry.PickerEntry as IPickerFolder;
                if (pickerFoler != null && pickerFoler.SupportLogin && (pickerFoler.Picker.ServiceInternal.SupportedFolders & KnownFolderKey.CloudFolder) != 0)
                {
                    try
                    {
                        ICloudFolder existFolder = pickerFoler.Picker.ServiceInternal.GetKnownFolder(KnownFolderKey.CloudFolder).GetResultWithMsgPump();
                        IPickerFolder customFolder = new FakePickerFolder(pickerFoler.Picker.ShortDesc, pickerFoler.Picker, existFolder, RootContext.IconImages);
                        if (!_preLoadingTCSDic.ContainsKey(existFolder.Id))
                        {
                            ExecutePreLoadingCloudView(customFolder);
                        }
                    }
                    catch (Exception ex)
                    {
                        Exception tempEx = ex.InnerException;
                    }
                }
                else
                {
                    ExecutePreLoadingCloudView(wpfRootPickerEntry.PickerEntry as IPickerFolder);
                }
            }
        }

        /// <summary>
        /// Only pinned folders whose account already has a loaded picker are preloaded; file and
        /// zip-item pins are skipped, and no account is created here. Failures are swallowed for
        /// each pin.
        /// </summary>
        private void ExecutePreLoadingCloudViewForPinEntires()
        {
            foreach (WpfPinEntry pinEntry in PinEntries)
            {
                if (!pinEntry.PinInfo.IsFile && !pinEntry.PinInfo.IsZipItem)
                {
                    Picker picker = CloudStoragePicker.PickerManager.Instance.GetPicker(pinEntry.PinInfo.PickerAuthId);
                    if (picker != null)
                    {
                        try
                        {
                            ICloudFolder existFolder = picker.ServiceInternal.GetFolderById(pinEntry.PinInfo.EntryId, null);
                            IPickerFolder customFolder = new FakePickerFolder(picker.ShortDesc, picker, existFolder, RootContext.IconImages);
                            if (!_preLoadingTCSDic.ContainsKey(customFolder.Id))
                            {
                                ExecutePreLoadingCloudView(customFolder);
                            }
                        }
                        catch (Exception ex)
                        {
                            Exception tempEx = ex.InnerException;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The WpfCloudFolder is wrapped in an already completed task, so the real work is
        /// ExpandAllLevelTreeView, which gets the token of the stored cancellation source. All
        /// three dictionary entries are added under the folder's ID before that work starts. The
        /// completion source receives the folder with its parents list, and the navigation methods
        /// pass the task, completion source and cancellation source on together.
        /// </summary>
        private void ExecutePreLoadingCloudView(IPickerFolder pickerFolder)
        {
            TaskCompletionSource<PreLoadingFolderParents> tcs = new TaskCompletionSource<PreLoadingFolderParents>();
            WpfCloudFolder wpfFolder = new WpfCloudFolder(pickerFolder, CancellationToken.None);
            Task<WpfCloudFolder> loadFolderTask = TaskFactoryExtension.CompletedTask(Task<WpfCloudFolder>.Factory, wpfFolder);
            CancellationTokenSource cts = new CancellationTokenSource();
            _preLoadingTCSDic.Add(wpfFolder.ID, tcs);
            _preLoadingTaskDic.Add(wpfFolder.ID, loadFolderTask);
            _preLoadingCtsDic.Add(wpfFolder.ID, cts);
            loadFolderTask.ContinueWithTCSInContext(tcs, (folder) =>
            {
                folder.ExpandAllLevelTreeView(cts.Token).ContinueWithTCSInContext(tcs, (parentsList) =>
                {
                    tcs.TrySetResult(new PreLoadingFolderParents { folder = folder, parentsList = parentsList });
                });
            });
        }

        #endregion
    }
}
