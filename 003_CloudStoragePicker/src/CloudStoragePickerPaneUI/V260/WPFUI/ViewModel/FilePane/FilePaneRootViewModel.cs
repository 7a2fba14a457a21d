/*
 * Drives the root page of a WPF file pane. It builds the recent-archive list from registry MRU
 * data, the cloud and drive root list, the quick access (pinned) list and the recent search
 * history, and moves keyboard focus between those lists and the add-cloud button. Commands on
 * recent files, roots and pins check authorization and existence first, and run long work through
 * _executor.Invoke with a retry strategy. Two DispatcherTimers preload folder trees into three
 * dictionaries keyed by folder id; navigation uses a matching preload, then cancels the rest and
 * clears them. InitPreLoadingDispatcherTimer must run before any preloading state is used, and the
 * view must assign the control properties before the navigation handlers run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePicker;
using CloudStoragePicker.Properties;
using CloudStoragePicker.WPFUI;
using CloudStoragePickerPaneUI.V260.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.V260.WPFUI.Controls;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using CloudStorageService;
using System.Threading;
using System.Windows.Threading;
using CloudStoragePicker.PickerEntry;
using System.IO;
using Form = System.Windows.Forms.Form;
using System.Threading.Tasks;
using WpfRootPickerEntries = CloudStoragePickerPaneUI.WPFUI.Model.WpfRootPickerEntries;
using DummyWpfRootPickerEntry = CloudStoragePickerPaneUI.WPFUI.Model.DummyWpfRootPickerEntry;
using SharedFilesRootPickerEntry = CloudStoragePickerPaneUI.WPFUI.Model.SharedFilesRootPickerEntry;
using WPFPickerManager = CloudStoragePickerPaneUI.WPFUI.WPFPickerManager;
using WpfRootPickerEntry = CloudStoragePickerPaneUI.WPFUI.Model.WpfRootPickerEntry;

namespace CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// View model for the pane's root page. Recent-file actions check legacy data, authorization,
    /// existence and whether the archive is currently open before acting. Failures are reported
    /// through FlatMessageWindows rather than thrown back to the caller.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    class FilePaneRootViewModel : FilePaneViewModelBase
    {
        #region
        /// <summary>
        /// Recent-file limits for each orientation, read from the registry by GetWPFMaxMRU in
        /// InitFilePaneRootViewModel. AdjustTabletPCOrientation copies one of them into
        /// _maxRecentFiles.
        /// </summary>
        private int _landscapeMaxRecentFiles;
        private int _portraitMaxRecentFiles;

        /// <summary>
        /// Limit that CheckRecentFilesPinned applies to the number of unpinned recent entries
        /// shown. Changing it does not trim the current list; it takes effect on the next rebuild.
        /// </summary>
        private int _maxRecentFiles;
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
        private string _undoHeader = null;
        /// <summary>
        /// _allRecentEntries holds every entry parsed from the MRU data. _recentEntries is the
        /// displayed subset: the unpinned entries, up to _maxRecentFiles of them.
        /// </summary>
        private WpfRecentEntries _recentEntries = null;
        private WpfRecentEntries _allRecentEntries = null;
        private WpfRootPickerEntries _rootPickerEntries = null;
        private WpfPinEntries _pinEntries = null;
        private FilePaneRootViewCommandModel _viewModelCommands = null;
        /// <summary>
        /// Assigned as CustomSort on the default view of RootPickerEntries by
        /// SetCloudListBoxCustomSort.
        /// </summary>
        private FilePanePickerEntryComparer _filePanePickerEntryComparer = new FilePanePickerEntryComparer();
        /// <summary>
        /// Reentrancy guard for OpenRecentExecuteAction. While it is true, a further open request
        /// does nothing.
        /// </summary>
        private bool _isRecentFilesEnter;

        /// <summary>
        /// The one-shot timer fires once after _preLoadingTime and then stops itself. The refresh
        /// timer repeats every _refreshProLoadingTime. Both are created only by
        /// InitPreLoadingDispatcherTimer and are null until then.
        /// </summary>
        private DispatcherTimer _refreshPreLoadingDriveAndCloudDt;
        private DispatcherTimer _preLoadingDriveAndCloudDt;
        private const double _refreshProLoadingTime = 30; // min
        private const double _preLoadingTime = 5000; // ms
        /// <summary>
        /// Set by each timer tick before preloading starts and cleared by ResetPreLoadingTasks. The
        /// navigation paths read the preload dictionaries only while it is true.
        /// </summary>
        private bool _isPreLoadingDtStart = false;

        /// <summary>
        /// Three parallel maps that share the same folder-id key: the completion source for the
        /// expanded tree, the folder task, and the cancellation source for the expansion.
        /// ExecutePreLoadingCloudView adds to all three together, and ResetPreLoadingTasks clears
        /// all three together.
        /// </summary>
        private Dictionary<string, TaskCompletionSource<PreLoadingFolderParents>> _preLoadingTCSDic;
        private Dictionary<string, Task<WpfCloudFolder>> _preLoadingTaskDic;
        private Dictionary<string, CancellationTokenSource> _preLoadingCtsDic;

        /// <summary>
        /// The order of calls matters. InitFilePaneRootViewModel loads the recent-file limits that
        /// InitRecentZipFiles uses. SetCloudListBoxCustomSort must come after InitCloudRoots,
        /// because it attaches the comparer to the view of the collection that InitCloudRoots has
        /// just assigned.
        /// </summary>
        public FilePaneRootViewModel(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
            : base(filePaneViewModel, adjustPaneCursor)
        {
            InitFilePaneRootViewModel();

            InitRecentZipFiles();
            InitCloudRoots(false);

            SetCloudListBoxCustomSort();
        }
        #endregion

        #region Properties
        /// <summary>
        /// View elements assigned from outside. The keyboard navigation, focus and rename handlers
        /// dereference them, so they must be set before those handlers run.
        /// </summary>
        public ScrollViewer ScrollAroundListBox { get; set; }

        public ListBox CloudRootList { get; set; }

        public RootPaneListView RecentFilesList { get; set; }

        public ListBox QuickAccessList { get; set; }

        public DragHilightButton CollapsedButton { get; set; }

        public Button ExpandButton { get; set; }

        public Button AddCloudButton { get; set; }

        /// <summary>
        /// Raises a change notification only when a different collection instance is assigned. The
        /// in-place Clear and Add calls in CheckRecentFilesPinned do not go through this setter.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public WpfRecentEntries RecentEntries
        {
            get { return _recentEntries; }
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
        /// Filled by CreateRecentFilesList and filtered by CheckRecentFilesPinned. Unlike the other
        /// collection properties, its setter raises no change notification.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public WpfRecentEntries AllRecentEntries
        {
            get { return _allRecentEntries; }
            private set
            {
                if (_allRecentEntries != value)
                {
                    _allRecentEntries = value;
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public WpfRootPickerEntries RootPickerEntries
        {
            get { return _rootPickerEntries; }
            private set
            {
                if (_rootPickerEntries != value)
                {
                    _rootPickerEntries = value;
                    Notify("RootPickerEntries");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public WpfPinEntries PinEntries
        {
            get { return _pinEntries; }
            private set
            {
                if (_pinEntries != value)
                {
                    _pinEntries = value;
                    Notify("PinEntries");
                }
            }
        }

        /// <summary>
        /// The IsShow flags and UndoHeader follow one pattern: assigning an equal value is ignored,
        /// otherwise the field changes and Notify is called with the property's name. Only
        /// IsShowRecentFiles, IsShowQuickAccess and IsShowAddCloudButton are set inside this class.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowRecentFiles
        {
            get { return _isShowRecentFiles; }
            set
            {
                if (_isShowRecentFiles != value)
                {
                    _isShowRecentFiles = value;
                    Notify("IsShowRecentFiles");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowQuickAccess
        {
            get { return _isShowQuickAccess; }
            set
            {
                if (_isShowQuickAccess != value)
                {
                    _isShowQuickAccess = value;
                    Notify("IsShowQuickAccess");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowAddCloudButton
        {
            get { return _isShowAddCloudButton; }
            set
            {
                if (_isShowAddCloudButton != value)
                {
                    _isShowAddCloudButton = value;
                    Notify("IsShowAddCloudButton");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowLogoutMenuItem
        {
            get { return _isShowLogoutMenuItem; }
            set
            {
                if (_isShowLogoutMenuItem != value)
                {
                    _isShowLogoutMenuItem = value;
                    Notify("IsShowLogoutMenuItem");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowLoginMenuItem
        {
            get { return _isShowLoginMenuItem; }
            set
            {
                if (_isShowLoginMenuItem != value)
                {
                    _isShowLoginMenuItem = value;
                    Notify("IsShowLoginMenuItem");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowEditNickName
        {
            get { return _isShowEditNickName; }
            set
            {
                if (_isShowEditNickName != value)
                {
                    _isShowEditNickName = value;
                    Notify("IsShowEditNickName");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowAddNewAccount
        {
            get { return _isShowAddNewAccount; }
            set
            {
                if (_isShowAddNewAccount != value)
                {
                    _isShowAddNewAccount = value;
                    Notify("IsShowAddNewAccount");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowRefresh
        {
            get { return _isShowRefresh; }
            set
            {
                if (_isShowRefresh != value)
                {
                    _isShowRefresh = value;
                    Notify("IsShowRefresh");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowEmptyTrash
        {
            get { return _isShowEmptyTrash; }
            set
            {
                if (_isShowEmptyTrash != value)
                {
                    _isShowEmptyTrash = value;
                    Notify("IsShowEmptyTrash");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowInCloudContextMenu
        {
            get { return _isShowInCloudContextMenu; }
            set
            {
                if (_isShowInCloudContextMenu != value)
                {
                    _isShowInCloudContextMenu = value;
                    Notify("IsShowInCloudContextMenu");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowUndoMenuItem
        {
            get { return _isShowUndoMenuItem; }
            set
            {
                if (_isShowUndoMenuItem != value)
                {
                    _isShowUndoMenuItem = value;
                    Notify("IsShowUndoMenuItem");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string UndoHeader
        {
            get { return _undoHeader; }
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
        /// Created on first access and bound to this view model. Later reads return the same
        /// instance.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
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
        #endregion

        #region Initial
        /// <summary>
        /// Runs first in the constructor. The registry read must come before
        /// AdjustTabletPCOrientation, which uses RootContext.IsLandscape to choose _maxRecentFiles
        /// from the two values just loaded. The empty RootPickerEntries created here is replaced by
        /// InitCloudRoots shortly afterwards.
        /// </summary>
        private void InitFilePaneRootViewModel()
        {
            _isRecentFilesEnter = false;

            PickerRegeditOperationForWPF.GetWPFMaxMRU(out _landscapeMaxRecentFiles, out _portraitMaxRecentFiles, HostApp.GlobalKey);
            AdjustTabletPCOrientation(RootContext.IsLandscape);
            if (RootPickerEntries == null)
            {
                RootPickerEntries = new WpfRootPickerEntries();
            }
        }

        /// <summary>
        /// Example: with a landscape limit of 8 and a portrait limit of 5, passing false sets
        /// _maxRecentFiles to 5. The displayed recent list is not trimmed here; the new limit
        /// applies on the next InitRecentZipFiles.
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
        /// Toggles RootContext.IsExpand. Focus moves to collapsedButton when the pane is now
        /// expanded and to expandButton otherwise. The host is then told the new state, and
        /// SetManageFilePanel is called.
        /// </summary>
        public void ExpandFilePaneExecuteAction(DragHilightButton collapsedButton, Button expandButton)
        {
            RootContext.IsExpand = !RootContext.IsExpand;
            if (RootContext.IsExpand)
                collapsedButton.Focus();
            else
                expandButton.Focus();

            RootContext.Callback.OnFilePaneMaximizeButton(RootContext.IsExpand);
            SetManageFilePanel();
        }

        /// <summary>
        /// Keyboard focus is passed out of the pane with a Next traversal request before the host
        /// is asked to hide it.
        /// </summary>
        public void HideFilePaneExecuteAction()
        {
            RootContext.KeyboardInputSite.OnNoMoreTabStops(new TraversalRequest(FocusNavigationDirection.Next));
            RootContext.Callback.OnFilePaneHideButton();
        }

        /// <summary>
        /// Rebuilds both recent lists from the registry MRU data, then sets IsShowRecentFiles to
        /// whether any recent entry survived filtering. When recent archives are disabled it
        /// returns before touching the flag, so the flag keeps its previous value. When
        /// GetMRUListInfo fails, the flag becomes false but the existing lists are left as they
        /// were.
        /// </summary>
        public void InitRecentZipFiles()
        {
            if (PickerRegeditOperation.IsDisableRecentArchives()) return;

            var hasRecentFiles = false;

            Dictionary<string, object> recentZipFilesInfo = new Dictionary<string, object>();
            object mruList;
            if (PickerRegeditOperation.GetMRUListInfo(out recentZipFilesInfo, out mruList))
            {
                // An MRU value that is not a byte array becomes null here, and
                // CreateRecentFilesList then produces an empty list.
                byte[] mru = mruList as byte[];
                CreateRecentFilesList(recentZipFilesInfo, mru);
                CheckRecentFilesPinned();
                if (RecentEntries != null && RecentEntries.Count != 0)
                {
                    hasRecentFiles = true;
                }
            }

            IsShowRecentFiles = hasRecentFiles;
        }

        /// <summary>
        /// Refills RecentEntries from AllRecentEntries. An entry counts as pinned when some pin
        /// info matches its name, auth id, creator id and nickname, has an EntryId equal to or
        /// containing the entry's Id, and is not a zip item. Pinned entries are left out of this
        /// list; the same pin infos populate PinEntries.
        /// </summary>
        private void CheckRecentFilesPinned()
        {
            if (RecentEntries == null)
            {
                RecentEntries = new WpfRecentEntries();
            }

            RecentEntries.Clear();

            // maxCount counts every unpinned entry not yet in the list, but only the first
            // _maxRecentFiles of them are added. Example: with a limit of 3 and five unpinned
            // entries A to E, A, B and C are shown and D and E are dropped.
            int maxCount = 0;
            if (AllRecentEntries != null && AllRecentEntries.Count != 0)
            {
                List<PinFileInfo> infos = PinManager.GetPinnedInfos();
                foreach (WpfRecentEntry recenet in AllRecentEntries)
                {
                    foreach (PinFileInfo info in infos)
                    {
                        if (info.Name == recenet.FullName && info.PickerAuthId == recenet.PickerAuthId && info.PickerCreatorId == recenet.PickerCreatorId && info.AuthNickName == recenet.AuthNickName)
                        {
                            if (info.EntryId == recenet.Id || info.EntryId.Contains(recenet.Id))
                            {
                                if (!info.IsZipItem)
                                {
                                    recenet.IsPinned = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (!recenet.IsPinned)
                    {
                        if (!RecentEntries.Contains(recenet))
                        {
                            maxCount++;
                            if (maxCount <= _maxRecentFiles)
                            {
                                RecentEntries.Add(recenet);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds AllRecentEntries in MRU order. Only the bytes at even offsets are read as slot
        /// numbers. Each slot N keys two values: "N" for the archive path, and "xd"+N for a
        /// descriptor string parsed by CloudRecentFile.TryGetContainsFilesInfo. Example: bytes
        /// {2,0,5,0} give slots 2 and 5, looked up as "2"/"xd2" and then "5"/"xd5".
        /// </summary>
        private void CreateRecentFilesList(Dictionary<string, object> recentZipFilesInfo, byte[] mruList)
        {
            List<int> zipIndexs = new List<int>();
            if (mruList != null)
            {
                for (int i = 0; i < mruList.Length; i += 2)
                {
                    zipIndexs.Add(mruList[i]);
                }
            }

            if (AllRecentEntries == null)
            {
                AllRecentEntries = new WpfRecentEntries();
            }

            AllRecentEntries.Clear();

            for (int i = 0; i < zipIndexs.Count; i++)
            {
                object zipFile;
                object containsFilesInfo;
                
                if (recentZipFilesInfo.TryGetValue(zipIndexs[i].ToString(), out zipFile))
                {
                    string zipPath, filename, originalPath, recentName, pickerType, originalPrefix;
                    long zipSize, unZipSize;
                    int pickerId;
                    if (recentZipFilesInfo.TryGetValue("xd" + zipIndexs[i].ToString(), out containsFilesInfo) && CloudRecentFile.TryGetContainsFilesInfo(containsFilesInfo as string, out zipPath, out zipSize, out unZipSize, out originalPath, out pickerId, out pickerType, out originalPrefix, out filename, out recentName))
                    {
                        // A descriptor with pickerId 0 names no picker, so one is chosen from the
                        // path: 32 when the path starts with a backslash, 30 otherwise.
                        if (pickerId == 0)
                        {
                            if ((zipFile as string).StartsWith("\\")) // Network path
                            {
                                pickerId = 32;
                            }
                            else
                            {
                                pickerId = 30;
                            }
                        }

                        // Entries whose picker creator is not registered are skipped silently and
                        // stay in the MRU data, unlike entries that fail to parse.
                        if (PickerManager.Instance.GetPickerCreator(pickerId) == null)
                        {
                            continue;
                        }

                        // An empty filename falls back to the file-name part of the archive path,
                        // and an empty originalPath falls back to the archive path itself.
                        WpfRecentEntry recentEntry = new WpfRecentEntry((string)zipFile, (filename.Length > 0 ? filename : Path.GetFileName((string)zipFile)), zipPath, zipSize, unZipSize, originalPath.Length > 0 ? originalPath : (string)zipFile, pickerId, pickerType, originalPrefix, recentName, RootContext.Callback);
                        AllRecentEntries.Add(recentEntry);
                        continue;
                    }
                }

                // Reached when the slot has no path, has no descriptor, or its descriptor fails to
                // parse. The host is asked to delete that MRU item.
                RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.MenuDelete, (string)zipFile);
            }
        }

        /// <summary>
        /// Replaces RootPickerEntries with the collection returned by WpfDataManager. A sort set on
        /// the previous collection's view no longer applies, so callers reapply
        /// SetCloudListBoxCustomSort.
        /// </summary>
        private void InitCloudRoots(bool refreshRoot)
        {
            RootPickerEntries = WpfDataManager.Instance.GetRootPickerFolders(refreshRoot);
            ShowOrHideAddButton();
        }

        /// <summary>
        /// The default collection view belongs to one collection instance. That is why this runs
        /// again after every InitCloudRoots.
        /// </summary>
        private void SetCloudListBoxCustomSort()
        {
            System.Windows.Data.ListCollectionView lcv = (System.Windows.Data.ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(RootPickerEntries);
            if (lcv != null)
            {
                lcv.CustomSort = _filePanePickerEntryComparer;
            }
        }

        /// <summary>
        /// Builds a new collection from the current pin infos and assigns it as a whole, so the
        /// setter's notification fires. Quick access is shown only when at least one pin exists.
        /// </summary>
        public void InitPinEntries()
        {
            WpfPinEntries pinEntries = new WpfPinEntries();
            List<PinFileInfo> infos = PinManager.GetPinnedInfos();
            foreach (PinFileInfo info in infos)
            {
                WpfPinEntry entry = new WpfPinEntry(info);
                pinEntries.Add(entry);
            }
            PinEntries = pinEntries;
            IsShowQuickAccess = PinEntries.Count != 0;
        }

        /// <summary>
        /// Reloads both recent-search lists of SearchManager from the registry, clearing each list
        /// first. Empty strings are dropped, and so are strings for which the FromFormatString
        /// parsers return null.
        /// </summary>
        public void InitRecentSearchInfos()
        {
            string[] recentSearch = PickerRegeditOperationForWPF.GetRecentSearchText();
            SearchManager.RecentSearchTextList.Clear();
            foreach (string search in recentSearch)
            {
                if (!string.IsNullOrEmpty(search))
                {
                    SearchText text = SearchText.CreateSearchTextFromFormatString(search);
                    if (text != null)
                    {
                        SearchManager.RecentSearchTextList.Add(text);
                    }
                }
            }

            string[] recentSearchLocation = PickerRegeditOperationForWPF.GetRecentSearchLocation();
            SearchManager.RecentSearchLocationList.Clear();
            foreach (string search in recentSearchLocation)
            {
                if (!string.IsNullOrEmpty(search))
                {
                    SearchLocation searchLocation = SearchLocation.CreateSearchLocationFromFormatString(search);
                    if (searchLocation != null)
                    {
                        SearchManager.RecentSearchLocationList.Add(searchLocation);
                    }
                }
            }
        }
        #endregion

        #region Cloud Operation
        /// <summary>
        /// The add-cloud button is shown when at least one cloud-type root is hidden from the pane.
        /// Example: three cloud roots, one of them with IsShowOnFilePane false, gives true. Roots
        /// of other picker types never count.
        /// </summary>
        private void ShowOrHideAddButton()
        {
            bool isEmpty = false;
            foreach (WpfRootPickerEntry cloud in RootPickerEntries)
            {
                if (!cloud.IsShowOnFilePane && cloud.PickerType == PickerType.Cloud)
                {
                    isEmpty = true;
                    break;
                }
            }
            IsShowAddCloudButton = isEmpty;
        }
        #endregion

        #region RecentListBox
        /// <summary>
        /// Handles Enter on a recent item. The data context of the focused ListBoxItem is used, so
        /// nothing happens when focus is elsewhere or on another kind of item.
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
        /// Handles Down from the recent list. Scanning forward, the loop first finds the focused
        /// container, then focuses the next one that is realized and visible. Example: with five
        /// items, focus on index 2 and index 3 hidden, index 4 gets focus. If there is no such
        /// item, focus goes to the first quick access item, or else to the first cloud root.
        /// </summary>
        public void DownRecentListBoxExecuteAction()
        {
            int listBoxCount = RecentFilesList.Items.Count;

            int focusedIndex = -1;
            for (int i = 0; i < listBoxCount; i++)
            {
                ListBoxItem currItem = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;

                if (focusedIndex == -1)
                {
                    if (currItem != null && currItem.IsFocused)
                    {
                        focusedIndex = i;
                    }
                }
                else
                {
                    if (currItem != null && currItem.IsVisible)
                    {
                        currItem.Focus();
                        return;
                    }
                }
            }

            if (QuickAccessList.Items.Count > 0)
            {
                ListBoxItem quickItem = QuickAccessList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;

                if (quickItem != null && quickItem.IsVisible)
                {
                    quickItem.Focus();
                    return;
                }
            }

            // cloud never is null, but maybe not display.
            ListBoxItem firstItem = CloudRootList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;

            if (firstItem != null && firstItem.IsVisible)
            {
                firstItem.Focus();
            }
        }

        /// <summary>
        /// Authorization and existence are checked first; IsRecentEntryExist already reports and
        /// removes a missing entry. For cloud entries the MRU record is brought up to date (rename,
        /// download) before the host is asked to open it. recentEntry may be swapped there for a
        /// refreshed instance, and its MruItemName is what gets opened.
        /// </summary>
        public void OpenRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (!IsRecentEntryAuthorized(recentEntry)) return;

            if (!IsRecentEntryExist(recentEntry)) return;

            if (!_isRecentFilesEnter)
            {
                _isRecentFilesEnter = true;

                if (recentEntry.Picker != null && recentEntry.Picker.Type == PickerType.Cloud)
                {
                    CheckCloudRecentZipFileModified(ref recentEntry);
                }

                RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.MenuOpen, recentEntry.MruItemName);
                _isRecentFilesEnter = false;
            }
        }

        /// <summary>
        /// When the loaded cloud entry's name differs from the stored FullName, the host receives a
        /// MenuRename key of the form mruItem|newName|OldId|Id. The caller's reference is then
        /// replaced by the matching entry from RecentEntries, if there is one. A MenuDownload key
        /// is always sent afterwards. Example: item "a" whose entry is 1200 bytes gives "a|1200|".
        /// </summary>
        private void CheckCloudRecentZipFileModified(ref WpfRecentEntry recentEntry)
        {
            if (recentEntry.Entry != null && recentEntry.Entry.Name != recentEntry.FullName)
            {
                string key1 = recentEntry.MruItemName + '|' + recentEntry.Entry.Name + '|' + recentEntry.OldId + '|' + recentEntry.Id;
                RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.MenuRename, key1);

                WpfRecentEntry newRecentEntry = GetRecentEntryFormICloudEntry(recentEntry.Entry);
                recentEntry = newRecentEntry != null ? newRecentEntry : recentEntry;
            }
            string key = recentEntry.MruItemName + '|' + recentEntry.Entry.FileSize.ToString() + '|';
            RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.MenuDownload, key);
        }

        /// <summary>
        /// Cancels an in-place edit for either a recent entry or a root entry: the box text goes
        /// back to the entry's Name and edit mode ends. Focus then returns to the enclosing
        /// ListViewItem, if any.
        /// </summary>
        public void EscapeEditTextBoxExecuteAction(TextBox editNameTextBox)
        {
            WpfRecentEntry recentEntry = editNameTextBox.DataContext as WpfRecentEntry;
            if (recentEntry != null)
            {
                editNameTextBox.Text = recentEntry.Name;
                recentEntry.IsEditingNameMode = false;
            }

            WpfRootPickerEntry rootEntry = editNameTextBox.DataContext as WpfRootPickerEntry;
            if (rootEntry != null)
            {
                editNameTextBox.Text = rootEntry.Name;
                rootEntry.IsEditingNameMode = false;
            }

            ListViewItem item = VisualTreeHelperUtils.FindAncestor<ListViewItem>(editNameTextBox);
            if (item != null)
            {
                item.Focus();
            }
        }

        /// <summary>
        /// Tells the host to delete the MRU record, then rebuilds both recent lists from the
        /// registry, so the removal shows at once.
        /// </summary>
        public void RemoveRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.MenuDelete, recentEntry.MruItemName);
            InitRecentZipFiles();
        }

        /// <summary>
        /// Passes the file's identity fields to PinManager.PinFile. Neither PinEntries nor
        /// RecentEntries is rebuilt in this method.
        /// </summary>
        public void PinToQuickAccessRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            PinManager.PinFile(new PinFileInfo(recentEntry.FullName, recentEntry.PickerCreatorId, recentEntry.PickerAuthId, recentEntry.AuthNickName, recentEntry.Id, recentEntry.FullPath, true, false));
        }

        /// <summary>
        /// The ribbon state is refreshed only when legacy data could be transformed and the move or
        /// copy flow ran.
        /// </summary>
        public void CopyMoveToRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (recentEntry.TransformLegacyData(Owner))
            {
                MoveCopyToExcutor(recentEntry);
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();
            }
        }

        public void RenameRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            TryToRenameRecentExecuteAction(recentEntry);
        }

        /// <summary>
        /// Starts in-place editing for whatever is focused: a recent file is renamed, while a cloud
        /// root gets its nickname edited.
        /// </summary>
        public void DoEditModeExecuteAction()
        {
            object data = GetFocusItemData();
            WpfRecentEntry recentEntry = data as WpfRecentEntry;
            if (recentEntry != null)
            {
                TryToRenameRecentExecuteAction(recentEntry);
                return;
            }

            // WpfRootPickerEntry
            WpfRootPickerEntry rootEntry = data as WpfRootPickerEntry;
            if (rootEntry != null)
            {
                CloudEditNicknameExecuteAction(rootEntry);
            }
        }

        /// <summary>
        /// Edit mode is entered only for an authorized, existing entry that is not the archive the
        /// host currently has open. The open case shows a warning instead.
        /// </summary>
        private void TryToRenameRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (!IsRecentEntryAuthorized(recentEntry)) return;

            if (IsRecentEntryExist(recentEntry))
            {
                if (CheckSelectedZipFileIsOpened(recentEntry))
                {
                    FlatMessageWindows.DisplayWarningMessage(RootContext.Owner, Resources.WARNING_FILE_PANE_NOT_RENAME_OPENED_FILE);
                    return;
                }
                recentEntry.IsEditingNameMode = true;
            }
        }

        /// <summary>
        /// Compares the entry with the archive the host has open. For cloud pickers the host path
        /// is split at the first ";#" into auth id and original path. Example:
        /// "acct1;#folder/x.zip" gives "acct1" and "folder/x.zip". A match then needs equal auth
        /// ids and an Id equal to that path, ignoring case. Without ";#" no cloud entry matches.
        /// Other pickers compare the local physical path, ignoring case.
        /// </summary>
        private bool CheckSelectedZipFileIsOpened(WpfRecentEntry selectedEntry)
        {
            string openedFile = RootContext.Callback.OnFileGetOriginalArchivePath();

            if (PickerManager.Instance.GetPickerType(selectedEntry.PickerCreatorId) == PickerType.Cloud)
            {
                string pickerAuthId = string.Empty;
                string originalPath = null;

                int index = openedFile.IndexOf(";#");
                if (index != -1)
                {
                    pickerAuthId = openedFile.Substring(0, index);
                    originalPath = openedFile.Substring(index + 2);
                }

                if (originalPath != null && selectedEntry.PickerAuthId == pickerAuthId && selectedEntry.Id.Equals(originalPath, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            else
            {
                if (selectedEntry.Entry != null && string.Equals((selectedEntry.Entry as ILocalItem).PhysicalPath, openedFile, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns focus to the list container of the entry whose edit box lost focus, in the
        /// recent list or the cloud root list depending on the entry's type.
        /// </summary>
        public void DoEditBoxLoseFocusExecuteAction(object entry)
        {
            WpfRecentEntry recentEntry = entry as WpfRecentEntry;
            if (recentEntry != null)
            {
                (RecentFilesList.ItemContainerGenerator.ContainerFromItem(recentEntry) as ListBoxItem).Focus();
                return;
            }

            WpfRootPickerEntry rootEntry = entry as WpfRootPickerEntry;
            if (rootEntry != null)
            {
                (CloudRootList.ItemContainerGenerator.ContainerFromItem(rootEntry) as ListBoxItem).Focus();
                return;
            }
        }

        public void DoRenameRecentExecuteAction(WpfRecentEntry recentEntry, TextBox element)
        {
            RenameRecent(recentEntry, element);
        }

        /// <summary>
        /// The text box holds the name without its extension, so the extension is appended:
        /// "report" plus ".zip" gives "report.zip". Edit mode ends before any check, so the box
        /// closes even when the rename is refused. A refused or unchanged name restores the box
        /// text to the entry's Name.
        /// </summary>
        private void RenameRecent(WpfRecentEntry entry, TextBox element)
        {
            string newName = element.Text + entry.Extension;
            entry.IsEditingNameMode = false;

            if (!entry.TransformLegacyData(Owner)) return;

            if (!IsRecentEntryAuthorized(entry)) return;

            if (IsRecentEntryExist(entry) && newName != entry.FullName && ValidateName(newName))
            {
                // The old name is captured before renaming so that the undo action can rename back
                // to it.
                string oldName = entry.Entry.Name;
                // IgnoreExceptions swallows the rename's exceptions. The continuation runs on the
                // captured UI synchronization context and acts only when the rename ran to
                // completion.
                RenameRecentTask(entry, newName).IgnoreExceptions().ContinueWith((task) =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        // The key is built from entry after the rename has finished:
                        // mruItem|FullName|OldId|Id.
                        string key1 = entry.MruItemName + '|' + entry.FullName + '|' + entry.OldId + '|' + entry.Id;
                        RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.MenuRename, key1);

                        WpfRecentEntry newEntry = GetRecentEntryFormICloudEntry(entry.Entry);

                        if (newEntry != null)
                        {
                            // Do in undo
                            ICloudFile renamedEntry = newEntry.Entry;
                            string mruItemName = newEntry.MruItemName;
                            string oldId = newEntry.Id;

                            // The undo renames the cloud entry back to oldName, tells the host
                            // about the reverse MRU rename, raises TriggerOnChange and swaps the
                            // entry in replaceList. It is cancelled when the picker cannot be
                            // authorized.
                            UndoContext undo = new UndoContext(Resources.ACTION_NAME_RENAME);
                            undo.AddUndoAction((replaceList) =>
                            {
                                return Task<CloudEntryReplaceList>.Factory.StartNewTCS((tcs) =>
                                {
                                    if (!IsRecentEntryAuthorized(newEntry))
                                    {
                                        tcs.TrySetCanceled();
                                        return;
                                    }

                                    renamedEntry.Rename(oldName).ContinueWithTCSInContext(tcs, (result) =>
                                    {
                                        string key = mruItemName + '|' + result.Name + '|' + oldId + '|' + result.Id;
                                        RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.MenuRename, key);

                                        UndoContext.TriggerOnChange(renamedEntry, result, newEntry.Picker.PickerAuthId, newEntry.Picker.PickerAuthId, false);
                                        replaceList.Replace(newEntry.Picker.PickerAuthId, renamedEntry.Id, result);
                                        tcs.TrySetResult(replaceList);
                                    });
                                });
                            });
                            UndoContext.AddUndo(undo);
                        }
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());

                // Runs right after the rename task is started, not after it completes.
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();
            }
            else
            {
                element.Text = entry.Name;
            }
        }

        /// <summary>
        /// Finds the displayed recent entry backed by the same cloud id, making each entry load
        /// first. Entries that fail to load are skipped. Returns null for a null entry or when
        /// nothing matches.
        /// </summary>
        private WpfRecentEntry GetRecentEntryFormICloudEntry(ICloudEntry entry)
        {
            if (entry != null)
            {
                foreach (WpfRecentEntry recent in RecentEntries)
                {
                    try
                    {
                        recent.WaitLoadEntry();
                    }
                    catch
                    {
                        continue;
                    }
                    if (recent.Entry != null && recent.Entry.Id == entry.Id)
                    {
                        return recent;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Rejects reserved names and names with invalid file-name characters, then names whose
        /// part before the extension is empty. Example: ".zip" passes the first check but fails the
        /// second. Each rejection shows its own message.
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
                FlatMessageWindows.DisplayErrorMessage(RootContext.Owner, Resources.ERROR_EMPTY_NAME);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validation against the sibling names must succeed before the rename starts; a validation
        /// failure ends tcs without renaming.
        /// </summary>
        private Task RenameRecentFileTask(WpfRecentEntry recentEntry, string newName)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                ValidateFileName(newName, recentEntry).ContinueWithTCS(tcs, () =>
                {
                    recentEntry.Rename(newName).CompleteWithTCS(tcs);
                });
            });
        }

        /// <summary>
        /// Loads the entry, lists its parent folder, and fails with CloudDuplicateFileNameException
        /// when a sibling already has the name, ignoring case. The entry itself is excluded by id,
        /// so changing only the case of its own name passes. Example: renaming a.zip to B.zip fails
        /// when b.zip exists.
        /// </summary>
        private Task ValidateFileName(string name, WpfRecentEntry recentEntry)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                recentEntry.Entry.Load().ContinueWithTCS(tcs, () =>
                {
                    recentEntry.Entry.Parent.List(CancellationToken.None).ContinueWithTCS(tcs, (entries) =>
                    {
                        foreach (ICloudEntry entry in entries)
                        {
                            if (string.Equals(entry.Name, name, StringComparison.OrdinalIgnoreCase) && entry.Id != recentEntry.Entry.Id)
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

        private Task RenameRecentTask(WpfRecentEntry entry, string newName)
        {
            return _executor.Invoke(() =>
            {
                return RenameRecentFileTask(entry, newName);
            }, RetryStrategy.Create(false, 3, 500));
        }

        /// <summary>
        /// After the opened-file check and user confirmation, the file is deleted and its MRU
        /// record removed, which rebuilds the recent lists.
        /// </summary>
        public void DeleteRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (!recentEntry.TransformLegacyData(Owner)) return;

            if (!IsRecentEntryAuthorized(recentEntry)) return;

            if (IsRecentEntryExist(recentEntry))
            {
                if (CheckSelectedZipFileIsOpened(recentEntry))
                {
                    FlatMessageWindows.DisplayWarningMessage(RootContext.Owner, CloudStoragePickerPaneUI.Properties.Resources.WARNING_FILE_PANE_NOT_DELETE_OPENED_FILE);
                    return;
                }

                if (FlatMessageWindows.DisplayConfirmationMessage(RootContext.Owner, Resources.DELETE_FILE_FOLDER_CONFIRM))
                {
                    Delete(recentEntry);
                    RemoveRecentExecuteAction(recentEntry);
                }
            }
        }

        /// <summary>
        /// The Shift key is read from WinForms Control.ModifierKeys at the time of the call.
        /// Without Shift the file is moved to the recycle bin and recorded in RemovedRecentItems.
        /// With Shift, recentEntry.Delete(false, Owner) is invoked and nothing is recorded.
        /// </summary>
        private void Delete(WpfRecentEntry recentEntry)
        {
            try
            {
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();

                bool holdShift = (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) != 0;
                if (!holdShift)
                {
                    BasePickerFile pickerEntry = recentEntry.Picker.CreatePickerFile(recentEntry.Entry, null, null);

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

        /// <summary>
        /// Shows a properties dialog for an authorized, existing recent archive. Example ratio: 250
        /// bytes zipped and 1000 unzipped gives 1 - 0.25 = 0.75, rounded to "75%". An unzipped size
        /// of 0 gives "0%".
        /// </summary>
        public void PropertiesRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (!recentEntry.TransformLegacyData(Owner)) return;

            if (!IsRecentEntryAuthorized(recentEntry)) return;

            if (IsRecentEntryExist(recentEntry))
            {
                FilePropertiesMessageBox.FileProperties fileProperties = new FilePropertiesMessageBox.FileProperties();
                fileProperties.Name = recentEntry.FullName;
                fileProperties.Type = recentEntry.TypeName;
                fileProperties.Size = recentEntry.UnZipedSize;
                fileProperties.CompressedSize = recentEntry.ZipedSize;
                fileProperties.Ratio = (recentEntry.UnZipedSize > 0 ? Math.Round((1 - ((double)recentEntry.ZipedSize / (double)recentEntry.UnZipedSize)) * 100, 0).ToString() : "0") + "%";
                fileProperties.Modified = recentEntry.Entry.ModifiedDate;
                fileProperties.Path = recentEntry.FilePath;
                fileProperties.Create = recentEntry.Entry.CreateDate;
                fileProperties.IsFile = true;
                fileProperties.IsCloud = false;

                FilePropertiesMessageBox.ShowDialog(Owner, fileProperties);
            }
        }
        #endregion

        #region RootCloudListBox
        /// <summary>
        /// A pending StylusExandMode flag consumes this activation: the flag is cleared and nothing
        /// else happens. An authorized root opens its custom known folder when the folder supports
        /// login and the service lists Custom among its supported folders, and its default folder
        /// otherwise. Navigation exceptions go to HandleException.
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
                    IPickerFolder pickerFolder = (IPickerFolder)rootPickerEntry.PickerEntry;
                    Picker picker = rootPickerEntry.Picker;
                    if (pickerFolder.SupportLogin && (picker.ServiceInternal.SupportedFolders & KnownFolderKey.Custom) == KnownFolderKey.Custom)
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
                    HandleException(ex);
                    return;
                }
            }
            else
            {
                if (!rootPickerEntry.IsAuthorized && rootPickerEntry.Picker != null && PickerManager.Instance.IsAuthorized(rootPickerEntry.Picker.PickerAuthId))
                {
                    // The manager already considers the account authorized while the entry does
                    // not, so the account is logged out first, pumping messages until done, before
                    // a fresh login.
                    LogoutCloudExcutor(rootPickerEntry).IgnoreExceptions().WaitWithMsgPump();
                }

                LoginCloudExcutor(rootPickerEntry).IgnoreExceptions();
            }
        }

        /// <summary>
        /// The custom folder id is fetched synchronously with message pumping. The same id is the
        /// key under which ExecutePreLoadingCloudViewForCustomFolder stores its preload.
        /// </summary>
        private void NavigateToCustomFolder(WpfRootPickerEntry rootPickerEntry)
        {
            IPickerFolder pickerFolder = (IPickerFolder)rootPickerEntry.PickerEntry;
            Picker picker = rootPickerEntry.Picker;
            string id = pickerFolder.Picker.ServiceInternal.GetKnownFolder(KnownFolderKey.Custom).GetResultWithMsgPump().Id;

            if (_isPreLoadingDtStart)
            {
                // A preload is used only when one exists for this id and its task has no
                // exception, which is also the case while it is still running. Otherwise the
                // folder is opened normally.
                if (_preLoadingTCSDic.ContainsKey(id) && _preLoadingTCSDic[id].Task.Exception == null)
                {
                    RootViewModel.NavigateToPreLoadingFilePaneCloudView(rootPickerEntry.Picker, _preLoadingTaskDic[id], _preLoadingTCSDic[id], _preLoadingCtsDic[id]);
                }
                else
                {
                    RootViewModel.NavigateToFolderByFolderId(picker, id, null);
                }
                // Cancelling must come before ResetPreLoadingTimer, which clears the dictionaries
                // that CancelPreLoadingTasks iterates. The preload just used is the only one not
                // cancelled.
                CancelPreLoadingTasks(id);
                ResetPreLoadingTimer();
            }
            else
            {
                // Preloading has not fired yet, so both timers are stopped. They stay stopped
                // until InitPreLoadingDispatcherTimer runs again.
                StopUnStartedPreLoading();
                RootViewModel.NavigateToFolderByFolderId(picker, id, null);
            }
        }

        /// <summary>
        /// Same preload-or-navigate pattern as NavigateToCustomFolder, keyed by the root folder's
        /// own Id.
        /// </summary>
        private void NavigateRootDefaultFolder(WpfRootPickerEntry rootPickerEntry)
        {
            IPickerFolder pickerFolder = (IPickerFolder)rootPickerEntry.PickerEntry;

            if (_isPreLoadingDtStart)
            {
                string id = pickerFolder.Id;
                if (_preLoadingTCSDic.ContainsKey(id) && _preLoadingTCSDic[id].Task.Exception == null)
                {
                    RootViewModel.NavigateToPreLoadingFilePaneCloudView(rootPickerEntry.Picker, _preLoadingTaskDic[id], _preLoadingTCSDic[id], _preLoadingCtsDic[id]);
                }
                else
                {
                    RootViewModel.NavigateToFilePaneCloudView(rootPickerEntry.Picker, (IPickerFolder)rootPickerEntry.PickerEntry, null);
                }
                CancelPreLoadingTasks(id);
                ResetPreLoadingTimer();
            }
            else
            {
                StopUnStartedPreLoading();
                RootViewModel.NavigateToFilePaneCloudView(rootPickerEntry.Picker, (IPickerFolder)rootPickerEntry.PickerEntry, null);
            }
        }

        /// <summary>
        /// Logout is attempted only for an authorized root. Exceptions from the retried task are
        /// ignored.
        /// </summary>
        public void LogoutExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            if (rootPickerEntry.IsAuthorized)
            {
                LogoutCloudExcutor(rootPickerEntry).IgnoreExceptions();
            }
        }

        public void LoginExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            LoginCloudExcutor(rootPickerEntry).IgnoreExceptions();
        }

        private Task LogoutCloudExcutor(WpfRootPickerEntry cloud)
        {
            return _executor.Invoke(() =>
            {
                return LogoutCloudTask(cloud);
            }, RetryStrategy.Create(true, 3, 500));
        }

        /// <summary>
        /// Logout runs synchronously inside the task, followed by a ribbon refresh. The task then
        /// completes successfully.
        /// </summary>
        private Task LogoutCloudTask(WpfRootPickerEntry cloud)
        {
            return Task.Factory.StartNewTCS((tcs) =>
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
        /// After a successful login, the first root with the same picker entry id, when the
        /// logged-in entry is cloud-type, is marked as shown, and its creator is marked as shown
        /// through DummyWpfRootPickerEntry. A SharedFilesRootPickerEntry also opens its view at
        /// once.
        /// </summary>
        private Task LoginCloudTask(WpfRootPickerEntry cloud)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                cloud.Login(Owner).ContinueWithTCSInContext(tcs, (wpfPickerEntry) =>
                {
                    foreach (WpfRootPickerEntry entry in RootPickerEntries)
                    {
                        if (entry.PickerEntry.Id == wpfPickerEntry.PickerEntry.Id && wpfPickerEntry.PickerType == PickerType.Cloud)
                        {
                            entry.IsShowOnFilePane = true;
                            DummyWpfRootPickerEntry.SetShowOnFilePane(wpfPickerEntry.PickerEntry.GetPickerCreatorId(), true);
                            break;
                        }
                    }

                    if (cloud is SharedFilesRootPickerEntry)
                    {
                        RootViewModel.NavigateToFilePaneCloudView(cloud.Picker, (IPickerFolder)cloud.PickerEntry, null);
                    }
                    RootContext.Callback.OnPaneUpdateRibbonCloudStates();
                    tcs.TrySetResult();
                });
            });
        }
        #endregion

        #region RootCloudListBoxMenu
        /// <summary>
        /// Hides the root, then hides its creator as well when no other shown root has the same
        /// creator id. Example: two accounts of one creator, hide one, and the creator stays shown
        /// because the other is still shown. Layout is refreshed before the add-button state is
        /// recomputed.
        /// </summary>
        public void RemoveCloudExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            rootPickerEntry.IsShowOnFilePane = false;
            bool isCloudSameCreator = true;
            foreach (WpfRootPickerEntry entry in _rootPickerEntries)
            {
                if (entry.IsShowOnFilePane && entry.PickerEntry.GetPickerCreatorId() == rootPickerEntry.PickerEntry.GetPickerCreatorId())
                {
                    isCloudSameCreator = false;
                    break;
                }
            }
            if (isCloudSameCreator)
                DummyWpfRootPickerEntry.SetShowOnFilePane(rootPickerEntry.PickerEntry.GetPickerCreatorId(), false);

            ScrollAroundListBox.UpdateLayout();
            ShowOrHideAddButton();
        }

        /// <summary>
        /// Nickname editing is offered only for roots that support renaming.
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
            _executor.Invoke(() =>
            {
                return EditCloudNickname(rootPickerEntry, textbox);
            }, RetryStrategy.Create(false, 3, 500)).IgnoreExceptions();
        }

        /// <summary>
        /// Edit mode ends and the trimmed text is used as the new nickname.
        /// </summary>
        private Task EditCloudNickname(WpfRootPickerEntry rootPickerEntry, TextBox textbox)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                rootPickerEntry.IsEditingNameMode = false;

                string newName = textbox.Text.Trim();

                // TransferToTCS copies the rename's outcome onto tcs first. On success the renamed
                // root's container is refocused; on failure the box text is restored to the
                // current Name.
                rootPickerEntry.Rename(newName).ContinueWithTCSTaskInContext(tcs, (task) =>
                {
                    task.TransferToTCS(tcs);

                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        WpfRootPickerEntry newRootPickerEntry = task.Result;

                        foreach (WpfRootPickerEntry entry in _rootPickerEntries)
                        {
                            if (entry.PickerEntry.Id == newRootPickerEntry.PickerEntry.Id)
                            {
                                // UpdateLayout forces the containers to be generated, so
                                // ContainerFromItem can find the renamed entry.
                                CloudRootList.UpdateLayout();
                                (CloudRootList.ItemContainerGenerator.ContainerFromItem(entry) as ListBoxItem).Focus();
                                break;
                            }
                        }
                    }
                    else
                    {
                        textbox.Text = rootPickerEntry.Name;
                    }
                });
            });
        }

        /// <summary>
        /// Quota is refreshed only for roots that report HasQuota.
        /// </summary>
        public void DoRefreshQuotaExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            if (rootPickerEntry.HasQuota)
            {
                _executor.Invoke(() =>
                {
                    return rootPickerEntry.RefreshQuota();
                }, RetryStrategy.Create(false, 3, 500)).IgnoreExceptions();
            }
        }

        /// <summary>
        /// The drive name is put in single quotes when the account nickname equals the root's name.
        /// Example: a root named "Work" with nickname "Work" appears as 'Work' in the confirmation
        /// text.
        /// </summary>
        public void DoEmptyTrashExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            // In case of getting cloud (eg, google drive, dropbox) nickname is same as drive name.
            string dirveName = string.Empty;
            if (!string.IsNullOrEmpty(rootPickerEntry.Picker.AuthNickName)
                && rootPickerEntry.Picker.AuthNickName == rootPickerEntry.Name)
            {
                dirveName = string.Format("'{0}'", rootPickerEntry.Name);
            }
            else
            {
                dirveName = rootPickerEntry.Name;
            }

            if (FlatMessageWindows.DisplayConfirmationMessage(RootContext.Owner, string.Format(Resources.CLOUD_EMPTY_TRASH, dirveName)))
            {
                // Services that support listing trashed items use the progress dialog, and the
                // finished message appears only when EmptyTrashWithProgress returns false. Other
                // services empty the trash through the retried executor.
                if (rootPickerEntry.Picker.ServiceInternal.SupportGetTrashedItems)
                {
                    if (!WPFPickerManager.Instance.EmptyTrashWithProgress(RootContext.Owner, rootPickerEntry))
                    {
                        FlatMessageWindows.DisplayInformationMessage(RootContext.Owner, Resources.CLOUD_EMPTY_TRASH_FINISHED);
                    }
                }
                else
                {
                    _executor.Invoke(() =>
                    {
                        return rootPickerEntry.EmptyTrash(RootContext.Owner);
                    }, RetryStrategy.Create(false, 3, 500)).IgnoreExceptions();
                }
            }
        }
        #endregion

        #region CloudListBox
        /// <summary>
        /// Handles Enter on a cloud root, using the focused item's data context. Focus on any other
        /// kind of item does nothing.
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
        /// Handles Up from the cloud list, scanning backward for the focused container and then the
        /// previous visible one. When none is found, focus falls back to the last quick access
        /// item, then to the last recent item, each only if it is realized and visible.
        /// </summary>
        public void UpCloudListBoxExecuteAction()
        {
            int listBoxCount = CloudRootList.Items.Count;

            int focusedIndex = -1;
            for (int i = listBoxCount - 1; i >= 0; i--)
            {
                ListBoxItem currItem = CloudRootList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;

                if (focusedIndex == -1)
                {
                    if (currItem != null && currItem.IsFocused)
                    {
                        focusedIndex = i;
                    }
                }
                else
                {
                    if (currItem != null && currItem.IsVisible)
                    {
                        currItem.Focus();
                        return;
                    }
                }
            }

            if (QuickAccessList.Items.Count > 0)
            {
                ListBoxItem quickItem = QuickAccessList.ItemContainerGenerator.ContainerFromIndex(QuickAccessList.Items.Count - 1) as ListBoxItem;

                if (quickItem != null && quickItem.IsVisible)
                {
                    quickItem.Focus();
                    return;
                }
            }

            if (RecentFilesList.Items.Count > 0)
            {
                ListBoxItem recentItem = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(RecentFilesList.Items.Count - 1) as ListBoxItem;

                if (recentItem != null && recentItem.IsVisible)
                {
                    recentItem.Focus();
                }
            }
        }

        /// <summary>
        /// Handles Down from the cloud list. Focus moves to the next visible root after the focused
        /// one, or else to the add-cloud button.
        /// </summary>
        public void DownCloudListBoxExecuteAction()
        {
            int listBoxCount = CloudRootList.Items.Count;

            int lastFocusedIndex = -1;
            int focusedIndex = -1;
            for (int i = 0; i < listBoxCount; i++)
            {
                ListBoxItem currItem = CloudRootList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;

                if (focusedIndex == -1)
                {
                    if (currItem != null && currItem.IsFocused)
                    {
                        focusedIndex = i;
                    }
                }
                else
                {
                    if (currItem != null && currItem.IsVisible)
                    {
                        lastFocusedIndex = i;
                        currItem.Focus();
                        return;
                    }
                }
            }

            // lastFocusedIndex is set only just before returning, so reaching this point always
            // means no later visible root was found.
            if (lastFocusedIndex == -1)
            {
                ScrollAroundListBox.ScrollToEnd(); // force to refresh listbox
                AddCloudButton.Focus();
            }
        }

        public void AddCloudExecuteAction()
        {
            RootViewModel.NavigateToFilePaneAddView();
        }
        #endregion

        #region Pin ListBox
        /// <summary>
        /// Handles Up in the quick access list. Focus moves to the previous visible pin, or else to
        /// the last recent item when it is realized and visible.
        /// </summary>
        public void UpPinListBoxExecuteAction()
        {
            int listBoxCount = QuickAccessList.Items.Count;

            int focusedIndex = -1;
            for (int i = listBoxCount - 1; i >= 0; i--)
            {
                ListBoxItem currItem = QuickAccessList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;

                if (focusedIndex == -1)
                {
                    if (currItem != null && currItem.IsFocused)
                    {
                        focusedIndex = i;
                    }
                }
                else
                {
                    if (currItem != null && currItem.IsVisible)
                    {
                        currItem.Focus();
                        return;
                    }
                }
            }

            if (RecentFilesList.Items.Count > 0)
            {
                ListBoxItem recentItem = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(RecentFilesList.Items.Count - 1) as ListBoxItem;

                if (recentItem != null && recentItem.IsVisible)
                {
                    recentItem.Focus();
                }
            }
        }

        /// <summary>
        /// Handles Down in the quick access list. Focus moves to the next visible pin, or else to
        /// the first cloud root when it is realized and visible.
        /// </summary>
        public void DownPinListBoxExecuteAction()
        {
            int listBoxCount = QuickAccessList.Items.Count;

            int focusedIndex = -1;
            for (int i = 0; i < listBoxCount; i++)
            {
                ListBoxItem currItem = QuickAccessList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;

                if (focusedIndex == -1)
                {
                    if (currItem != null && currItem.IsFocused)
                    {
                        focusedIndex = i;
                    }
                }
                else
                {
                    if (currItem != null && currItem.IsVisible)
                    {
                        currItem.Focus();
                        return;
                    }
                }
            }
            // cloud never is null, but maybe not display.
            ListBoxItem firstItem = CloudRootList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;

            if (firstItem != null && firstItem.IsVisible)
            {
                firstItem.Focus();
            }
        }

        public void EnterPinListBoxExecuteAction()
        {
            WpfPinEntry pinEntry = GetFocusItemData() as WpfPinEntry;

            if (pinEntry != null)
            {
                OpenPinExecuteAction(pinEntry);
            }
        }

        /// <summary>
        /// Opens a pin through the retried executor. Exceptions, including
        /// PinItemNotFoundException, are ignored at this level.
        /// </summary>
        public void OpenPinExecuteAction(WpfPinEntry pinEntry)
        {
            _executor.Invoke(() =>
            {
                return OpenPinExecuteActionTask(pinEntry);
            }, RetryStrategy.Create(false, 3, 500)).IgnoreExceptions();
        }

        /// <summary>
        /// A pin whose legacy data cannot be transformed completes successfully without opening
        /// anything. An account that is not loaded goes through CreateNewAccount with the pin's ids
        /// and nickname before PingTask runs.
        /// </summary>
        private Task OpenPinExecuteActionTask(WpfPinEntry pinEntry)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                if (!pinEntry.PinInfo.TransformLegacyData(Owner))
                {
                    tcs.TrySetResult();
                    return;
                }

                Picker pinEntryPicker = PickerManager.Instance.GetPicker(pinEntry.PinInfo.PickerAuthId);
                Task<Picker> loginTask;
                if (pinEntryPicker != null)
                {
                    loginTask = Task<Picker>.Factory.CompletedTask(pinEntryPicker);
                }
                else
                {
                    loginTask = PickerManager.Instance.CreateNewAccount(Owner, pinEntry.PinInfo.PickerCreatorId, pinEntry.PinInfo.PickerAuthId, pinEntry.PinInfo.AuthNickName);
                }

                loginTask.ContinueWithTCS(tcs, (pickerTask) =>
                {
                    PingTask(pinEntry, pickerTask, tcs);
                });
            });
        }

        /// <summary>
        /// Zip members, folders and files take separate paths. Folders try a matching preload and
        /// otherwise navigate by id, refreshing the pin info when the folder exists. A missing
        /// folder fails tcs with PinItemNotFoundException. Network and connect failures found as
        /// the inner exception are passed on as they are; any other exception also becomes
        /// PinItemNotFoundException.
        /// </summary>
        private void PingTask(WpfPinEntry pinEntry, Picker picker, TaskCompletionSource<VoidTaskResult> tcs)
        {
            bool exists = true;

            // Position of the last "||" in ParsePath, or -1 when it is absent. It is used only for
            // zip members.
            int index = pinEntry.PinInfo.ParsePath.LastIndexOf("||");
            if (pinEntry.PinInfo.IsZipItem)
            {
                WPFPinManager.OpenZipMemberItem(picker, pinEntry, index, RootContext).ContinueWithTCS(tcs, () =>
                {
                    tcs.TrySetResult();
                });
                return;
            }

            PinManager.CurrentSelectItem = pinEntry.PinInfo;
            if (!pinEntry.PinInfo.IsFile)
            {
                try
                {
                    // PreLoading Fix
                    if (_isPreLoadingDtStart)
                    {
                        // The preload key is built from a FakePickerFolder, the same way
                        // ExecutePreLoadingCloudViewForPinEntires wraps pinned folders.
                        ICloudFolder folder = picker.ServiceInternal.GetFolderById(pinEntry.PinInfo.EntryId, null);
                        string id = new FakePickerFolder(picker.ShortDesc, picker, folder, RootContext.IconImages).Id;

                        if (_preLoadingTCSDic.ContainsKey(id) && _preLoadingTCSDic[id].Task.Exception == null)
                        {
                            RootViewModel.NavigateToPreLoadingFilePaneCloudView(picker, _preLoadingTaskDic[id], _preLoadingTCSDic[id], _preLoadingCtsDic[id]);
                        }
                        else
                        {
                            exists = RootViewModel.NavigateToFolderByFolderId(picker, pinEntry.PinInfo.EntryId, null);
                            if (exists)
                            {
                                PinManager.LoadAndUpdatePinEntriesInfo(picker, pinEntry.PinInfo.EntryId);
                            }
                        }
                        CancelPreLoadingTasks(id);
                        ResetPreLoadingTimer();
                    }
                    else
                    {
                        exists = RootViewModel.NavigateToFolderByFolderId(picker, pinEntry.PinInfo.EntryId, null);
                        if (exists)
                        {
                            PinManager.LoadAndUpdatePinEntriesInfo(picker, pinEntry.PinInfo.EntryId);
                        }
                    }

                    if (!exists)
                    {
                        tcs.TrySetException(new PinItemNotFoundException());
                    }
                    else
                    {
                        tcs.TrySetResult();
                    }
                }
                catch (Exception ex)
                {
                    Exception innerEx = ex.InnerException;
                    if (innerEx is CloudNoNetworkConnnectionException || innerEx is CloudConnectFailureException)
                    {
                        tcs.TrySetException(innerEx);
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

        /// <summary>
        /// Removes the pin through PinManager. PinEntries is not rebuilt in this method.
        /// </summary>
        public void UnpinExecuteAction(WpfPinEntry pinEntry)
        {
            PinManager.UnPinFile(pinEntry.PinInfo);
        }
        #endregion

        #region RecentFile CopyMoveTo
        /// <summary>
        /// A single recent file is moved or copied to a folder the user selects. Only a successful
        /// Move records the item in RemovedRecentItems and removes it from the MRU list; a copy
        /// leaves the recent entry in place.
        /// </summary>
        private void MoveCopyToExcutor(WpfRecentEntry recentEntry)
        {
            try
            {
                if (!IsRecentEntryAuthorized(recentEntry)) return;

                if (!IsRecentEntryExist(recentEntry)) return;

                Picker picker = recentEntry.Picker;

                SavePickerAction action = SavePickerAction.MoveOrCopy;
                // action starts as MoveOrCopy and is passed by reference to the folder picker,
                // which sets the chosen action. A null folder ends the operation without a
                // message.
                IPickerEntry folderPicker = SelectFolderPicker(picker, ref action);
                if (folderPicker != null)
                {
                    if (!ValidateDestFolder(folderPicker, recentEntry)) return;

                    DownloadList items = CreateDownLoadList(recentEntry);

                    try
                    {
                        string[] failedPath;
                        if (PickerManager.Instance.MoveCopyFile(Owner, items, folderPicker, action == SavePickerAction.Move, MoveCopyOptions.ConfirmOverwrite, out failedPath, false))
                        {
                            if (action == SavePickerAction.Move)
                            {
                                WpfRecentEntry.RemovedRecentItems.Add(WpfRecentEntry.MakeKey(recentEntry.Id, recentEntry.PickerAuthId), recentEntry.MruItemName);
                                RemoveRecentExecuteAction(recentEntry);
                            }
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
            }
        }

        /// <summary>
        /// Loads the entry and ignores load failures. It is missing when the entry or its parent is
        /// null, and, for non-cloud pickers, also when the physical file does not exist. A missing
        /// entry is reported and removed from the MRU list here, so callers only need to return.
        /// </summary>
        private bool IsRecentEntryExist(WpfRecentEntry recentEntry)
        {
            try
            {
                recentEntry.WaitLoadEntry();
            }
            catch
            {
                // ignore exception
            }
            bool isExist = true;
            if (recentEntry.Entry == null || recentEntry.Entry.Parent == null)
            {
                isExist = false;
            }
            else if (PickerManager.Instance.GetPickerType(recentEntry.PickerCreatorId) != PickerType.Cloud)
            {
                isExist = File.Exists((recentEntry.Entry as ILocalItem).PhysicalPath);
            }

            if (!isExist)
            {
                FlatMessageWindows.DisplayInformationMessage(Owner, string.Format(Resources.ERROR_CLOUD_FILE_NOT_FOUND, recentEntry.Name));
                RemoveRecentExecuteAction(recentEntry);
            }

            return isExist;
        }

        /// <summary>
        /// Refuses a destination that is the source's own parent folder on the same account, with
        /// an information message.
        /// </summary>
        private bool ValidateDestFolder(IPickerEntry destFolder, WpfRecentEntry recentEntry)
        {
            if (destFolder.Picker.PickerAuthId == recentEntry.PickerAuthId && destFolder.Entry.Id == recentEntry.Entry.Parent.Id)
            {
                FlatMessageWindows.DisplayInformationMessage(Owner, Resources.DRAG_FILE_SOURCE_DESTINATION_ARE_THE_SAME);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wraps the entry in a one-item DownloadList with an empty string argument and false.
        /// </summary>
        private DownloadList CreateDownLoadList(WpfRecentEntry recentEntry)
        {
            return new DownloadList(new DownloadItem[]
            {
                new DownloadItem(recentEntry.Picker, recentEntry.Entry, string.Empty, false)
            });
        }
        #endregion

        #region Helper Method
        /// <summary>
        /// Shows the exception to the user and returns true.
        /// </summary>
        protected override bool HandleException(Exception ex)
        {
            FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false, false);
            return true;
        }

        /// <summary>
        /// Walks up from the keyboard-focused element, including the element itself, to a
        /// ListBoxItem and returns its data context. Returns null when focus is outside any list
        /// item.
        /// </summary>
        private object GetFocusItemData()
        {
            ListBoxItem item = VisualTreeHelperUtils.FindSelfOrAncestor<ListBoxItem>(Keyboard.FocusedElement as DependencyObject);

            if (item != null)
            {
                return item.DataContext;
            }

            return null;
        }
        #endregion

        #region Call from RootView
        /// <summary>
        /// Updates only the first root whose picker creator id equals spid.
        /// </summary>
        public void UpdateCloudState(int spid, bool isAuth)
        {
            foreach (WpfRootPickerEntry entry in RootPickerEntries)
            {
                if (entry.Picker != null && entry.Picker.PickerCreatorId == spid)
                {
                    entry.UpdateCloudState(isAuth);
                    break;
                }
            }
        }

        /// <summary>
        /// Reloads everything in a fixed order. The sort is reapplied after InitCloudRoots because
        /// that call replaces the collection.
        /// </summary>
        public void RefreshCloudProvider(bool refreshRoot)
        {
            InitRecentZipFiles();
            InitCloudRoots(refreshRoot);
            InitPinEntries();
            SetCloudListBoxCustomSort();
            InitRecentSearchInfos();
        }
        #endregion

        /// <summary>
        /// On successful authorization the ribbon is refreshed so that it matches the new account
        /// state.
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

        #region Preloadings
        /// <summary>
        /// Returns at once on Vista, leaving timers and dictionaries null. The Tick handlers are
        /// attached only when each timer is created, so repeated calls do not stack handlers. Each
        /// call clears the preload state and starts any timer that is not running.
        /// </summary>
        public void InitPreLoadingDispatcherTimer()
        {
            if (UIFeature.IsVista) return;

            if (_preLoadingDriveAndCloudDt == null)
            {
                _preLoadingDriveAndCloudDt = new DispatcherTimer();
                _preLoadingDriveAndCloudDt.Interval = TimeSpan.FromMilliseconds(_preLoadingTime);
                // The first tick marks preloading as started, preloads every root and pin folder,
                // and stops the timer so that it fires only once.
                _preLoadingDriveAndCloudDt.Tick += (sender, e) =>
                {
                    _isPreLoadingDtStart = true;
                    PreLoadingCloudView();
                    _preLoadingDriveAndCloudDt.Stop();
                };
            }

            if (_refreshPreLoadingDriveAndCloudDt == null)
            {
                _refreshPreLoadingDriveAndCloudDt = new DispatcherTimer();
                _refreshPreLoadingDriveAndCloudDt.Interval = TimeSpan.FromMinutes(_refreshProLoadingTime);
                // Every refresh tick discards the stored preloads (the dictionaries and the flag)
                // before preloading again.
                _refreshPreLoadingDriveAndCloudDt.Tick += (sender, e) =>
                {
                    ResetPreLoadingTasks();
                    _isPreLoadingDtStart = true;
                    PreLoadingCloudView();
                };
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
        /// Starts only the timers that are not already running.
        /// </summary>
        private void StartPreLoadingTimer()
        {
            if (_preLoadingDriveAndCloudDt.IsEnabled == false)
            {
                _preLoadingDriveAndCloudDt.Start();
            }

            if (_refreshPreLoadingDriveAndCloudDt.IsEnabled == false)
            {
                _refreshPreLoadingDriveAndCloudDt.Start();
            }
        }

        /// <summary>
        /// Null checks allow a call before InitPreLoadingDispatcherTimer, or when it returned
        /// early. The dictionaries are left untouched.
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
        /// Acts only after a tick has started preloading: stops both timers and clears all preload
        /// state.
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
        /// Clears the three dictionaries and the started flag. The cancellation sources are removed
        /// without being cancelled.
        /// </summary>
        private void ResetPreLoadingTasks()
        {
            _preLoadingTCSDic.Clear();
            _preLoadingTaskDic.Clear();
            _preLoadingCtsDic.Clear();

            _isPreLoadingDtStart = false;
        }

        /// <summary>
        /// Cancels every stored preload except folderId's, skipping those already cancelled or not
        /// cancellable. Example: keys A, B and C with folderId B cancel A and C. Exceptions are
        /// swallowed.
        /// </summary>
        public void CancelPreLoadingTasks(string folderId)
        {
            try
            {
                if (_isPreLoadingDtStart)
                {
                    foreach (string cts in _preLoadingCtsDic.Keys)
                    {
                        CancellationTokenSource preLoadingFolderCancel = _preLoadingCtsDic[cts];
                        if (cts != folderId)
                        {
                            if (preLoadingFolderCancel.Token.CanBeCanceled)
                            {
                                if (!preLoadingFolderCancel.Token.IsCancellationRequested)
                                {
                                    preLoadingFolderCancel.Cancel();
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
        /// Cancels each preload whose key ends with folderId, so an exact key matches as well as
        /// any longer key with that suffix. Exceptions are swallowed.
        /// </summary>
        public void CancelPreLoadingTask(string folderId)
        {
            try
            {
                if (_isPreLoadingDtStart)
                {
                    foreach (string cts in _preLoadingCtsDic.Keys)
                    {
                        CancellationTokenSource preLoadingFolderCancel = _preLoadingCtsDic[cts];
                        if (cts.EndsWith(folderId))
                        {
                            if (preLoadingFolderCancel.Token.CanBeCanceled)
                            {
                                if (!preLoadingFolderCancel.Token.IsCancellationRequested)
                                {
                                    preLoadingFolderCancel.Cancel();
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
        /// Roots of the listed non-cloud picker types are preloaded directly, except a
        /// VirtualShared2MeRootFolder. Every root also goes through the custom-folder step, which
        /// acts only on cloud roots. Pinned folders are preloaded last.
        /// </summary>
        private void PreLoadingCloudView()
        {
            foreach (WpfRootPickerEntry entry in RootPickerEntries)
            {
                if (entry.PickerType == PickerType.Local || entry.PickerType == PickerType.VirtualCloud ||
                   entry.PickerType == PickerType.Custom || entry.PickerType == PickerType.Invalid || entry.PickerType == PickerType.Recent)
                {
                    if (!((IPickerFolder)entry.PickerEntry is VirtualShared2MeRootFolder))
                    {
                        ExecutePreLoadingCloudView((IPickerFolder)entry.PickerEntry);
                    }
                }
                ExecutePreLoadingCloudViewForCustomFolder(entry);
            }
            ExecutePreLoadingCloudViewForPinEntires();
        }

        /// <summary>
        /// Only authorized cloud roots are preloaded. When the Custom known folder is supported,
        /// that folder is preloaded under its own id unless it already has an entry. Failures are
        /// swallowed so that one account does not stop the others. Otherwise the root folder itself
        /// is preloaded.
        /// </summary>
        private void ExecutePreLoadingCloudViewForCustomFolder(WpfRootPickerEntry wpfRootPickerEntry)
        {
            if (wpfRootPickerEntry.PickerType == PickerType.Cloud)
            {
                if (wpfRootPickerEntry.IsAuthorized)
                {
                    IPickerFolder pickerFolder = wpfRootPickerEntry.PickerEntry as IPickerFolder;

                    if (pickerFolder != null && pickerFolder.SupportLogin && (pickerFolder.Picker.ServiceInternal.SupportedFolders & KnownFolderKey.Custom) == KnownFolderKey.Custom)
                    {
                        try
                        {
                            ICloudFolder custom = pickerFolder.Picker.ServiceInternal.GetKnownFolder(KnownFolderKey.Custom).GetResultWithMsgPump();
                            IPickerFolder newFolder = new FakePickerFolder(pickerFolder.Picker.ShortDesc, pickerFolder.Picker, custom, RootContext.IconImages);

                            if (!_preLoadingTCSDic.ContainsKey(custom.Id))
                            {
                                ExecutePreLoadingCloudView(newFolder);
                            }

                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        ExecutePreLoadingCloudView((IPickerFolder)wpfRootPickerEntry.PickerEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Preloads pinned folders only, skipping files and zip items, and only for accounts
        /// already loaded in PickerManager. Folders with an existing entry and lookup failures are
        /// skipped.
        /// </summary>
        private void ExecutePreLoadingCloudViewForPinEntires()
        {
            foreach (WpfPinEntry pinEntryInfo in PinEntries)
            {
                if (pinEntryInfo.PinInfo.IsFile || pinEntryInfo.PinInfo.IsZipItem)
                {
                    continue;
                }

                Picker picker = PickerManager.Instance.GetPicker(pinEntryInfo.PinInfo.PickerAuthId);
                if (picker != null)
                {
                    try
                    {
                        ICloudFolder pinEntryFolder = picker.ServiceInternal.GetFolderById(pinEntryInfo.PinInfo.EntryId, null);
                        IPickerFolder newFolder = new FakePickerFolder(picker.ShortDesc, picker, pinEntryFolder, RootContext.IconImages);

                        if (!_preLoadingTCSDic.ContainsKey(newFolder.Id))
                        {
                            ExecutePreLoadingCloudView(newFolder);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Registers the three preload records under cloudFolder.ID before any work starts. The
        /// folder task is already completed, so the continuation immediately expands the whole tree
        /// with preLoadingFolderCancel's token. PreLoadingFolderParents is filled field by field
        /// without new, so it is a value type.
        /// </summary>
        private void ExecutePreLoadingCloudView(IPickerFolder pickerFolder)
        {
            var preLoadingParentsTCS = new TaskCompletionSource<PreLoadingFolderParents>();
            WpfCloudFolder cloudFolder = new WpfCloudFolder(pickerFolder, new CancellationToken());
            Task<WpfCloudFolder> cloudFolderTask = Task<WpfCloudFolder>.Factory.CompletedTask(cloudFolder);
            var preLoadingFolderCancel = new CancellationTokenSource();

            _preLoadingTCSDic.Add(cloudFolder.ID, preLoadingParentsTCS);
            _preLoadingTaskDic.Add(cloudFolder.ID, cloudFolderTask);
            _preLoadingCtsDic.Add(cloudFolder.ID, preLoadingFolderCancel);

            cloudFolderTask.ContinueWithTCSInContext(preLoadingParentsTCS, (folder) =>
            {
                folder.ExpandAllLevelTreeView(preLoadingFolderCancel.Token).ContinueWithTCSInContext(preLoadingParentsTCS, (parentsList) =>
                {
                    PreLoadingFolderParents pfParents;
                    pfParents.folder = folder;
                    pfParents.parentsList = parentsList;

                    preLoadingParentsTCS.TrySetResult(pfParents);
                });
            });
        }
        #endregion
    }
}
