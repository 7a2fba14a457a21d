/*
 * Runs the root page of the file pane. It builds three lists and exposes them as notifying
 * properties for WPF binding: recent archives read from registry MRU data, drive and cloud roots,
 * and quick-access pins. The public action methods check that an entry is authorized and still
 * exists, then open, rename, delete, copy, move or pin it, and report each change to the host
 * through RootContext.Callback. The keyboard methods move focus between RecentFilesList,
 * QuickAccessList, CloudRootList and AddCloudButton, so the view must assign those controls before
 * any of them runs. Two DispatcherTimers preload folder trees into three dictionaries that share
 * one key per folder, and a navigation reuses a pending or finished preload, cancels the others
 * and clears them all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using CloudStoragePickerPaneUI.V250.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.V250.WPFUI.Controls;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using CloudStoragePickerPaneUI.V250.WPFUI.View;
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.Properties;
using CloudStoragePicker.WPFUI;
using CloudStorageService;
using VisualTreeHelperUtils = CloudStoragePickerPaneUI.V250.WPFUI.Controls.VisualTreeHelperUtils;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// File Pane Root ViewModel
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class FilePaneRootViewModel : FilePaneViewModelBase
    {
        /// <summary>
        /// Order matters here. InitFilePaneRootViewModel sets _maxRecentFiles, which the recent
        /// list trimming in InitRecentZipFiles reads. InitCloudRoots replaces RootPickerEntries, so
        /// the custom sort is attached afterwards, because a default collection view belongs to one
        /// collection instance.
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
        /// The view assigns these controls. The focus-navigation methods and
        /// RemoveCloudExecuteAction use them without null checks, so they must be set before
        /// keyboard or remove commands arrive.
        /// </summary>
        public ScrollViewer ScrollAroundListBox { get; set; }
        public ListBox CloudRootList { get; set; }
        public RootPaneListView RecentFilesList { get; set; }
        public ListBox QuickAccessList { get; set; }
        public DragHilightButton CollapsedButton { get; set; }
        public Button ExpandButton { get; set; }
        public Button AddCloudButton { get; set; }

        /// <summary>
        /// Recent-file limits read from the registry for each orientation. _maxRecentFiles holds
        /// the one in force, chosen by AdjustTabletPCOrientation and applied by
        /// CheckRecentFilesPinned.
        /// </summary>
        private int _landscapeMaxRecentFiles;
        private int _portraitMaxRecentFiles;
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
        private bool _isShowInCloudContextMenu;

        /// <summary>
        /// The visible, trimmed subset of AllRecentEntries. CheckRecentFilesPinned refills it in
        /// place, so the notification fires only when a new collection is assigned, which happens
        /// once, on first creation.
        /// </summary>
        [Obfuscation(Exclude = true)]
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
        /// Every MRU entry whose picker creator is registered, in MRU order. Unlike the other list
        /// properties, its setter raises no change notification.
        /// </summary>
        [Obfuscation(Exclude = true)]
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

        /// <summary>
        /// Assigned a new collection on every InitCloudRoots call, which raises the notification.
        /// The custom sort must then be re-attached through SetCloudListBoxCustomSort.
        /// </summary>
        [Obfuscation(Exclude = true)]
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

        /// <summary>
        /// InitPinEntries replaces this collection as a whole on each call instead of editing it.
        /// </summary>
        [Obfuscation(Exclude = true)]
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

        /// <summary>
        /// This and the following IsShow flags raise a notification only when the value actually
        /// changes. Of them, this class computes only IsShowRecentFiles, IsShowQuickAccess and
        /// IsShowAddCloudButton; the rest are set from outside.
        /// </summary>
        [Obfuscation(Exclude = true)]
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

        [Obfuscation(Exclude = true)]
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

        [Obfuscation(Exclude = true)]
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

        [Obfuscation(Exclude = true)]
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

        [Obfuscation(Exclude = true)]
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

        [Obfuscation(Exclude = true)]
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

        [Obfuscation(Exclude = true)]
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

        [Obfuscation(Exclude = true)]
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

        [Obfuscation(Exclude = true)]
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

        [Obfuscation(Exclude = true)]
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

        /// <summary>
        /// Header text for the undo menu item, exposed for binding. It notifies only on a real
        /// change.
        /// </summary>
        private string _undoHeader;
        [Obfuscation(Exclude = true)]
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

        private WpfRecentEntries _recentEntries;
        private WpfRecentEntries _allRecentEntries; //Contains RecentEntries which doesn't fit in visible area.
        private WpfRootPickerEntries _rootPickerEntries;
        private WpfPinEntries _pinEntries;

        /// <summary>
        /// Created on first access and bound to this instance, so every command shares the same
        /// view model state.
        /// </summary>
        private FilePaneRootViewCommandModel _viewModelCommands;
        [Obfuscation(Exclude = true)]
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

        /// <summary>
        /// A single comparer instance, attached as CustomSort to the default view of
        /// RootPickerEntries.
        /// </summary>
        private FilePanePickerEntryComparer _filePanePickerEntryComparer = new FilePanePickerEntryComparer();
        /// <summary>
        /// Re-entrancy guard for OpenRecentExecuteAction. It is true only while a recent entry is
        /// being opened through the host callback.
        /// </summary>
        private bool _isRecentFilesEnter;
        /// <summary>
        /// Interval in minutes (used with TimeSpan.FromMinutes) between full preload refreshes.
        /// </summary>
        private const double _refreshProLoadingTime = 30;
        /// <summary>
        /// Delay in milliseconds (used with TimeSpan.FromMilliseconds) before the first preload
        /// starts.
        /// </summary>
        private const double _preLoadingTime = 5000;
        /// <summary>
        /// Both timers are created lazily by InitPreLoadingDispatcherTimer and stay null until it
        /// runs.
        /// </summary>
        private DispatcherTimer _refreshPreLoadingDriveAndCloudDt;
        private DispatcherTimer _preLoadingDriveAndCloudDt;
        /// <summary>
        /// Set when a timer tick starts preloading. Navigation consults the preload dictionaries
        /// only while it is true, and ResetPreLoadingTasks clears it.
        /// </summary>
        private bool _isPreLoadingDtStart;
        /// <summary>
        /// These three dictionaries always receive the same key together in
        /// ExecutePreLoadingCloudView, so a key present in the completion-source map can be looked
        /// up in the other two. They stay null until InitPreLoadingDispatcherTimer runs.
        /// </summary>
        private Dictionary<String, TaskCompletionSource<PreLoadingFolderParents>> _preLoadingTCSDic;
        private Dictionary<String, Task<WpfCloudFolder>> _preLoadingTaskDic;
        private Dictionary<String, CancellationTokenSource> _preLoadingCtsDic;

        /// <summary>
        /// Reads both orientation limits from the registry under the host's global key, then picks
        /// the active limit from the current orientation.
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
        /// Only records the orientation and the limit; the lists are not rebuilt here. For example,
        /// with limits 10 landscape and 5 portrait, switching to portrait shows 5 entries from the
        /// next CheckRecentFilesPinned call on.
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
        /// Flips RootContext.IsExpand and focuses collapsedButton after expanding or expandButton
        /// after collapsing. It then tells the host, and finally re-applies the manage-panel state
        /// so the file pane view model refreshes its dependent values.
        /// </summary>
        public void ExpandFilePaneExecuteAction(DragHilightButton collapsedButton, Button expandButton)
        {
            var expand = !RootContext.IsExpand;
            RootContext.IsExpand = expand;

            if (expand)
            {
                collapsedButton.Focus();
            }
            else
            {
                expandButton.Focus();
            }
            
            //Notify host process
            RootContext.Callback.OnFilePaneMaximizeButton(expand);

            //If expand FilePane it would pass expand = true in which case FilePaneVm changes other values internally
            //refresh all the properties of FilePaneVm
            SetManageFilePanel();
        }

        /// <summary>
        /// Moves keyboard focus out through the host's input site before asking the host to hide
        /// the pane.
        /// </summary>
        public void HideFilePaneExecuteAction()
        {
            //This will remove keyboard focus so the FilePane can hide.
            RootContext.KeyboardInputSite.OnNoMoreTabStops(new TraversalRequest(FocusNavigationDirection.Next));

            //Notify host process
            RootContext.Callback.OnFilePaneHideButton();
        }

        /// <summary>
        /// Rebuilds both recent lists from the registry. If recent archives are disabled, it
        /// returns before touching IsShowRecentFiles, so that flag keeps its previous value.
        /// </summary>
        public void InitRecentZipFiles()
        {
            if (PickerRegeditOperation.IsDisableRecentArchives())
            {
                return;
            }

            // Starts false so a failed registry read or an empty visible list hides the recent
            // section.
            bool showRecentFiles = false;

            Dictionary<string, object> recentZipFilesInfo = new Dictionary<string, object>();
            object mruList = null;
            if (PickerRegeditOperation.GetMRUListInfo(out recentZipFilesInfo, out mruList))
            {
                // If the stored MRU value is not a byte array, the cast yields null, and
                // CreateRecentFilesList then treats the order as empty.
                var mruBytes = mruList as byte[];
                CreateRecentFilesList(recentZipFilesInfo, mruBytes);

                CheckRecentFilesPinned();

                if (RecentEntries != null && RecentEntries.Count != 0)
                {
                    showRecentFiles = true;
                }
            }

            IsShowRecentFiles = showRecentFiles;
        }

        /// <summary>
        /// Marks pinned entries and fills RecentEntries with the first _maxRecentFiles unpinned
        /// entries in MRU order. For example, with 7 entries, 2 of them pinned and a limit of 3,
        /// the first three unpinned entries are shown. IsPinned is only ever set to true here; the
        /// freshly built entries from CreateRecentFilesList supply the false starting value.
        /// </summary>
        private void CheckRecentFilesPinned()
        {
            if (RecentEntries == null)
            {
                RecentEntries = new WpfRecentEntries();
            }

            // Cleared in place rather than replaced, so bound views keep the same collection
            // instance.
            RecentEntries.Clear();

            int currentCount = 0;

            if (AllRecentEntries != null && AllRecentEntries.Count != 0)
            {
                // Pins match only when name, creator id, auth id and nickname are all equal. Pins
                // for zip items never mark a recent entry.
                var pinInfos = PinManager.GetPinnedInfos();

                foreach (WpfRecentEntry recentEntry in AllRecentEntries)
                {
                    foreach (PinFileInfo pinInfo in pinInfos)
                    {
                        if (pinInfo.Name == recentEntry.FullName
                            && pinInfo.PickerAuthId == recentEntry.PickerAuthId
                            && pinInfo.PickerCreatorId == recentEntry.PickerCreatorId
                            && pinInfo.AuthNickName == recentEntry.AuthNickName)
                        {
                            // Accepts either an exact id match or a pin id that contains the
                            // recent entry's id as a substring.
                            if (pinInfo.EntryId == recentEntry.Id || pinInfo.EntryId.Contains(recentEntry.Id))
                            {
                                if (!pinInfo.IsZipItem)
                                {
                                    recentEntry.IsPinned = true;
                                    break;
                                }
                            }
                        }
                    }

                    // Only unpinned entries are counted, and Contains stops the same entry from
                    // being added twice. currentCount keeps growing past the limit, but no further
                    // entries are added.
                    if (!recentEntry.IsPinned && !RecentEntries.Contains(recentEntry))
                    {
                        currentCount++;

                        if (currentCount <= _maxRecentFiles)
                        {
                            RecentEntries.Add(recentEntry);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns registry MRU data into WpfRecentEntry objects in AllRecentEntries. The order bytes
        /// are read two at a time, and only the even-indexed byte is kept as a slot number. For
        /// example, bytes {3,0,1,0} give slots 3 then 1. Each slot needs a path under key "3" and
        /// entry info under "xd3".
        /// </summary>
        private void CreateRecentFilesList(Dictionary<string, object> recentZipFilesInfo, byte[] mruList)
        {
            List<int> mruEntries = new List<int>();
            if (mruList != null)
            {
                for (int i = 0; i < mruList.Length; i += 2)
                {
                    mruEntries.Add((int)mruList[i]);
                }
            }

            if (AllRecentEntries == null)
            {
                AllRecentEntries = new WpfRecentEntries();
            }

            // Cleared in place before refilling, so a rebuild never leaves entries from an earlier
            // MRU state.
            AllRecentEntries.Clear();

            for (int i = 0; i < mruEntries.Count; i++)
            {
                object filePath;
                object containsFilesInfo;
                string entryName;
                string entryId;
                long zipSize;
                long unzipSize;
                int spid;
                string sid;
                string nickname;
                string displayName;
                string sourceRemoteServerName;
                // All three conditions must hold: a path for the slot, an info string under the
                // "xd" key, and info that parses. Otherwise the else branch asks the host to drop
                // the slot.
                if (recentZipFilesInfo.TryGetValue(mruEntries[i].ToString(), out filePath)
                    && recentZipFilesInfo.TryGetValue("xd" + mruEntries[i].ToString(), out containsFilesInfo)
                    && CloudRecentFile.TryGetContainsFilesInfo(containsFilesInfo as string, out entryId, out zipSize, out unzipSize, out entryName, out spid, out sid, out nickname, out displayName, out sourceRemoteServerName))
                {
                    // A zero creator id is replaced by one of two fixed ids, chosen by whether the
                    // path begins with a backslash.
                    if (spid == 0)
                    {
                        if ((filePath as string).StartsWith("\\"))
                        {
                            spid = 32;
                        }
                        else
                        {
                            spid = 30;
                        }
                    }

                    // Entries whose creator is not registered are skipped silently. Unlike
                    // unparseable slots, they are not removed from the MRU.
                    if (PickerManager.Instance.GetPickerCreator(spid) == null)
                    {
                        continue;
                    }

                    // An empty display name falls back to the file name of the path, and an empty
                    // entry name falls back to the full path.
                    string fileName = displayName.Length > 0 ? displayName : Path.GetFileName((string)filePath);
                    WpfRecentEntry fileInfo = new WpfRecentEntry((string)filePath, fileName, entryId, zipSize, unzipSize, entryName.Length > 0 ? entryName : (string)filePath, spid, sid, nickname, sourceRemoteServerName, RootContext.Callback);
                    AllRecentEntries.Add(fileInfo);
                }
                else
                {
                    // filePath is null here when the first lookup failed, so the host receives
                    // null as the item to delete.
                    RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.DeleteRecent, (string)filePath);
                }
            }
        }

        /// <summary>
        /// Gets the root entries from WpfDataManager, optionally asking it to refresh. Replacing
        /// RootPickerEntries raises its notification, and the Add button visibility is then
        /// recomputed against the new list.
        /// </summary>
        private void InitCloudRoots(bool refreshRoot)
        {
            //WPFRootPickerEntries contains Picker instances which contain all Clouds GetService() data using ExtensionActivator.
            RootPickerEntries = WpfDataManager.Instance.GetRootPickerFolders(refreshRoot, null, Operation.UISetting);

            //Show or hide AddCloudButton.
            ShowOrHideAddButton();
        }

        private void SetCloudListBoxCustomSort()
        {
            // The cast assumes WPF created a ListCollectionView for this collection; the sort is
            // applied to that shared default view.
            var view = (ListCollectionView)CollectionViewSource.GetDefaultView(RootPickerEntries);
            if (view != null)
            {
                view.CustomSort = _filePanePickerEntryComparer;
            }
        }

        /// <summary>
        /// Builds a new pin collection from PinManager on every call. Quick access is shown only
        /// when at least one pin exists.
        /// </summary>
        public void InitPinEntries()
        {
            WpfPinEntries pinEntries = new WpfPinEntries();
            var ps = PinManager.GetPinnedInfos();
            foreach (var info in ps)
            {
                var entry = new WpfPinEntry(info);
                pinEntries.Add(entry);
            }
            PinEntries = pinEntries;

            IsShowQuickAccess = (PinEntries.Count != 0);
        }

        /// <summary>
        /// Clears the shared SearchManager lists, then reloads recent search texts and locations
        /// from the registry. Empty strings, and strings that do not parse (the factory returns
        /// null), are skipped.
        /// </summary>
        public void InitRecentSearchInfos()
        {
            string[] srchTexts = PickerRegeditOperationForWPF.GetRecentSearchText();
            SearchManager.RecentSearchTextList.Clear();
            foreach (string text in srchTexts)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    SearchText srchText = SearchText.CreateSearchTextFromFormatString(text);
                    if (srchText != null)
                    {
                        SearchManager.RecentSearchTextList.Add(srchText);
                    }
                }
            }

            string[] srchLocations = PickerRegeditOperationForWPF.GetRecentSearchLocation();
            SearchManager.RecentSearchLocationList.Clear();
            foreach (string location in srchLocations)
            {
                if (!string.IsNullOrEmpty(location))
                {
                    SearchLocation srchLocation = SearchLocation.CreateSearchLocationFromFormatString(location);
                    if (srchLocation != null)
                    {
                        SearchManager.RecentSearchLocationList.Add(srchLocation);
                    }
                }
            }
        }

        /// <summary>
        /// The Add cloud button is shown when at least one cloud entry is hidden from the pane. For
        /// example, if every cloud is already shown, there is nothing left to add and the button
        /// hides.
        /// </summary>
        private void ShowOrHideAddButton()
        {
            bool isShowAddButton = false;
            foreach (var entry in RootPickerEntries)
            {
                if ((!entry.IsShowOnFilePane) && entry.PickerType == PickerType.Cloud)
                {
                    isShowAddButton = true;
                    break;
                }
            }
            IsShowAddCloudButton = isShowAddButton;
        }

        /// <summary>
        /// Enter on the recent list opens whichever recent entry holds keyboard focus. Focus on
        /// another kind of item does nothing.
        /// </summary>
        public void EnterRecentListBoxExecuteAction()
        {
            var entry = GetFocusItemData() as WpfRecentEntry;
            if (entry != null)
            {
                OpenRecentExecuteAction(entry);
            }
        }

        /// <summary>
        /// Moves down from the focused recent item to the next visible one. Items whose container
        /// has not been generated (null) are skipped. For example, with 4 items, focus on index 1
        /// and index 2 hidden, focus moves to index 3. With no later item, focus falls to the first
        /// quick-access item, then to the first cloud root.
        /// </summary>
        public void DownRecentListBoxExecuteAction()
        {
            //get the first item of RecentFileList
            var index = RecentFilesList.Items.Count;
            var tempIndex = -1;
            for (var i = 0; i < index; i++)
            {
                var tempItem = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (tempIndex == -1)
                {
                    if (tempItem != null && tempItem.IsFocused)
                    {
                        tempIndex = i;
                    }
                }
                else
                {
                    if (tempItem != null && tempItem.IsVisible)
                    {
                        tempItem.Focus();
                        return;
                    }
                }
            }
            //get the first item of QuickAccessList
            if (QuickAccessList.Items.Count > 0)
            {
                var quickAccessItem = QuickAccessList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                if (quickAccessItem != null && quickAccessItem.IsVisible)
                {
                    quickAccessItem.Focus();
                    return;
                }
            }
            //get the first item of CloudRootList
            var item = CloudRootList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (item!=null && item.IsVisible)
            {
                item.Focus();
            }
        }

        /// <summary>
        /// The authorization check may prompt the user. The existence check shows a message and
        /// removes a missing entry from the MRU before returning false, so a failed open needs no
        /// extra cleanup.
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
                // If this method is entered again while the host is still opening an entry, the
                // nested call does nothing.
                _isRecentFilesEnter = true;

                // Only cloud entries are checked for remote rename or size change. The ref
                // argument lets a refreshed entry replace the one whose MruItemName is sent to the
                // host.
                if (recentEntry.Picker != null && recentEntry.Picker.Type == PickerType.Cloud)
                {
                    CheckCloudRecentZipFileModified(ref recentEntry);
                }

                RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.OpenRecent, recentEntry.MruItemName);
                _isRecentFilesEnter = false;
            }
        }

        /// <summary>
        /// If the loaded cloud entry's current name differs from the recorded FullName, the host
        /// gets a rename record "mruName|newName|oldId|id", and the entry is swapped for the
        /// refreshed one found in RecentEntries. In every case the host then gets the current size
        /// as "mruName|size|".
        /// </summary>
        private void CheckCloudRecentZipFileModified(ref WpfRecentEntry recentEntry)
        {
            if (recentEntry.Entry != null && recentEntry.Entry.Name != recentEntry.FullName)
            {
                string renameString = recentEntry.MruItemName + "|" + recentEntry.Entry.Name + "|" + recentEntry.OldId + "|" + recentEntry.Id;
                RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.ModifiedRecent, renameString);

                WpfRecentEntry newEntry = GetRecentEntryFormICloudEntry(recentEntry.Entry);
                recentEntry = (newEntry != null) ? newEntry : recentEntry;
            }

            string modifyString = recentEntry.MruItemName + "|" + recentEntry.Entry.FileSize.ToString() + "|";
            RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.UpdataRecentSize, modifyString);
        }

        /// <summary>
        /// Cancels an inline rename on either a recent entry or a cloud root. The text box text is
        /// restored from the model, edit mode ends, and focus goes back to the enclosing list item.
        /// </summary>
        public void EscapeEditTextBoxExecuteAction(TextBox editNameTextBox)
        {
            var recentEntry = editNameTextBox.DataContext as WpfRecentEntry;
            if (recentEntry != null)
            {
                //cancel rename
                editNameTextBox.Text = recentEntry.Name;
                recentEntry.IsEditingNameMode = false;
            }

            var cloudEntry = editNameTextBox.DataContext as WpfRootPickerEntry;
            if (cloudEntry != null)
            {
                //cancel rename
                editNameTextBox.Text = cloudEntry.Name;
                cloudEntry.IsEditingNameMode = false;
            }

            // move focus to entire ListBoxItem
            var listBoxItem = VisualTreeHelperUtils.FindAncestor<ListViewItem>(editNameTextBox);
            if (listBoxItem != null)
            {
                listBoxItem.Focus();
            }
        }

        /// <summary>
        /// The host deletes the MRU item; the lists are then rebuilt from the registry so both
        /// views reflect the deletion.
        /// </summary>
        public void RemoveRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.DeleteRecent, recentEntry.MruItemName);
            InitRecentZipFiles();
        }

        /// <summary>
        /// The pin uses the same name, creator id, auth id and nickname that CheckRecentFilesPinned
        /// compares. The recent list is not rebuilt here.
        /// </summary>
        public void PinToQuickAccessRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            PinManager.PinFile(new PinFileInfo(recentEntry.FullName, recentEntry.PickerCreatorId,
                recentEntry.PickerAuthId, recentEntry.AuthNickName, recentEntry.Id, recentEntry.FullPath, true, false));
        }

        /// <summary>
        /// Legacy data must convert first. The ribbon is refreshed after the copy or move returns,
        /// whether or not it succeeded.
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
        /// Starts editing the list item that holds keyboard focus. A recent entry goes through the
        /// rename checks, a cloud root through nickname editing, and anything else is ignored.
        /// </summary>
        public void DoEditModeExecuteAction()
        {
            object entry = GetFocusItemData();
            var recentEntry = entry as WpfRecentEntry;
            if (recentEntry != null)
            {
                TryToRenameRecentExecuteAction(recentEntry);
                return;
            }

            var cloudEntry = entry as WpfRootPickerEntry;
            if (cloudEntry != null)
            {
                //do edit nickname
                CloudEditNicknameExecuteAction(cloudEntry);
                return;
            }
        }

        /// <summary>
        /// Editing mode is entered only for an authorized, existing entry that is not the archive
        /// currently open in the host. Renaming the open archive is refused with a warning.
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
                    FlatMessageWindows.DisplayWarningMessage(RootContext.Owner, Resources.WARNING_FILE_PANE_NOT_RENAME_OPENED_FILE);
                    return;
                }
                recentEntry.IsEditingNameMode = true;
            }
        }

        /// <summary>
        /// Compares the entry with the archive the host has open. For cloud entries the host path
        /// has the form "authId;#fileId" and is split at the first ";#". For example, "A1;#F9"
        /// gives auth id "A1" and file id "F9". The auth id must match exactly and the file id
        /// ignoring case. A path without the separator never matches. Other entries compare
        /// physical paths ignoring case.
        /// </summary>
        private bool CheckSelectedZipFileIsOpened(WpfRecentEntry selectedEntry)
        {
            string _originalFullArchivePath = RootContext.Callback.OnFileGetOriginalArchivePath();
            if (PickerManager.Instance.GetPickerType(selectedEntry.PickerCreatorId) == PickerType.Cloud)
            {
                string selectAuthId = string.Empty;
                string selectFileId = null;
                int splitFlag = _originalFullArchivePath.IndexOf(";#");
                if (splitFlag != -1)
                {
                    selectAuthId = _originalFullArchivePath.Substring(0, splitFlag);
                    selectFileId = _originalFullArchivePath.Substring(splitFlag + 2);
                }
                if ((selectFileId != null) && selectedEntry.PickerAuthId == selectAuthId && selectedEntry.Id.Equals(selectFileId, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            else
            {
                if (selectedEntry.Entry != null)
                {
                    if (string.Equals(((selectedEntry.Entry) as ILocalItem).PhysicalPath, _originalFullArchivePath, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns focus to the list item of the entry whose edit box lost focus. This assumes the
        /// container has been generated for that item.
        /// </summary>
        public void DoEditBoxLoseFocusExecuteAction(object entry)
        {
            var recentEntry = entry as WpfRecentEntry;
            if (recentEntry != null)
            {
                var reconItem = RecentFilesList.ItemContainerGenerator.ContainerFromItem(recentEntry) as ListBoxItem;
                reconItem.Focus();
                return;
            }
            var cloudEntry = entry as WpfRootPickerEntry;
            if (cloudEntry != null)
            {
                var rootItem = CloudRootList.ItemContainerGenerator.ContainerFromItem(cloudEntry) as ListBoxItem;
                rootItem.Focus();
            }
        }

        public void DoRenameRecentExecuteAction(WpfRecentEntry recentEntry, TextBox element)
        {
            RenameRecent(recentEntry, element);
        }

        /// <summary>
        /// Only the base name is edited, so the stored extension is appended. For example, "report"
        /// plus ".zip" gives "report.zip". Edit mode ends first, so the text box closes whichever
        /// way the checks go.
        /// </summary>
        private void RenameRecent(WpfRecentEntry entry, TextBox element)
        {
            var newName = element.Text + entry.Extension;
            entry.IsEditingNameMode = false;
            if (!entry.TransformLegacyData(Owner))
            {
                return;
            }

            if (!IsRecentEntryAuthorized(entry))
            {
                return;
            }

            //Do rename.
            if (IsRecentEntryExist(entry) && newName != entry.FullName && ValidateName(newName))
            {
                // The name before the rename is captured here, so the undo action can rename the
                // entry back.
                var oldName = entry.Entry.Name;
                // Failures are swallowed. The continuation runs on the UI context because it
                // touches RecentEntries and the host callback, and only a completed rename is
                // reported and made undoable.
                RenameRecentTask(entry, newName).IgnoreExceptions().ContinueWith(task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        string renameString = entry.MruItemName + "|" + entry.FullName + "|" + entry.OldId + "|" + entry.Id;
                        RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.ModifiedRecent, renameString);

                        // The undo step is registered only if the renamed entry can still be found
                        // among the visible recent entries.
                        WpfRecentEntry newEntry = GetRecentEntryFormICloudEntry(entry.Entry);
                        if (newEntry!=null)
                        {
                            var renamedEntry = newEntry.Entry;
                            var mruItemName = newEntry.MruItemName;
                            var oldId = newEntry.Id;
                            UndoContext actions = new UndoContext(Resources.ACTION_NAME_RENAME);
                            // On undo, the entry is re-authorized and renamed back to oldName. The
                            // host gets "mruName|restoredName|oldId|newId", listeners are
                            // notified, and the old id is mapped to the restored entry in
                            // replaceList.
                            actions.AddUndoAction((replaceList) =>
                            {
                                return Task<CloudEntryReplaceList>.Factory.StartNewTCS((tcs) =>
                                {
                                    //check
                                    if (!IsRecentEntryAuthorized(newEntry))
                                    {
                                        tcs.TrySetCanceled();
                                        return;
                                    }
                                    renamedEntry.Rename(oldName).ContinueWithTCSInContext(tcs, result =>
                                    {
                                        string modifyString = mruItemName + "|" + result.Name + "|" + oldId + "|" + result.Id;
                                        RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.ModifiedRecent, modifyString);
                                        UndoContext.TriggerOnChange(renamedEntry, result, newEntry.Picker.PickerAuthId, newEntry.Picker.PickerAuthId, false);
                                        replaceList.Replace(newEntry.Picker.PickerAuthId, renamedEntry.Id, result);
                                        tcs.TrySetResult(replaceList);
                                    });
                                });
                            });
                            UndoContext.AddUndo(actions, false);
                        }
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
                // This ribbon update runs right away, before the asynchronous rename has finished.
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();
            }
            else
            {
                element.Text = entry.Name;
                return;
            }
        }

        /// <summary>
        /// Linear search of the visible recent entries for the one whose loaded entry has the given
        /// id. WaitLoadEntry blocks, and entries whose load throws are skipped. An entry trimmed
        /// off by _maxRecentFiles is never found, so the result is null.
        /// </summary>
        private WpfRecentEntry GetRecentEntryFormICloudEntry(ICloudEntry entry)
        {
            if (entry != null)
            {
                foreach (WpfRecentEntry wpfEntry in RecentEntries)
                {
                    //The layers structure maybe become pickerauthId/fileid/childFolders,
                    //wpfEntry.Entry = null is not to show PropertyDialog Preview image
                    try
                    {
                        wpfEntry.WaitLoadEntry();
                    }
                    catch
                    {
                        continue;
                    }
                    if (wpfEntry.Entry != null && wpfEntry.Entry.Id == entry.Id)
                    {
                        return wpfEntry;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reserved names or invalid file-name characters raise an invalid-name message. A name
        /// with an empty base part, such as ".zip", gets an empty-name error instead.
        /// </summary>
        private bool ValidateName(string name)
        {
            if (FilesOpUtils.IsReservedName(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, new CloudInvaildFileNameException(), false);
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
        /// Runs the duplicate check first and renames only if it succeeds. Any failure from either
        /// step is passed to the returned task.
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
        /// Reloads the entry so that Parent is current, then lists its siblings. A sibling with the
        /// same name ignoring case but a different id fails with CloudDuplicateFileNameException. A
        /// change of case only, on the same entry, passes because its id matches.
        /// </summary>
        private Task ValidateFileName(string name, WpfRecentEntry recentEntry)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                //NOTICE: Should update parent for file duplicate checking.
                recentEntry.Entry.Load().ContinueWithTCS(tcs, () =>
                {
                    recentEntry.Entry.Parent.List(CancellationToken.None).ContinueWithTCS(tcs, (entries) =>
                    {
                        foreach (ICloudEntry entry in entries)
                        {
                            if (string.Equals(entry.Name, name, StringComparison.OrdinalIgnoreCase) && entry.Id != recentEntry.Entry.Id)
                            {
                                // found a duplicate
                                tcs.SetException(new CloudDuplicateFileNameException());
                                return;
                            }
                        }
                        // found no duplicates
                        tcs.SetResult();
                    });
                });
            });
        }

        /// <summary>
        /// Wrapped in _executor with a retry strategy, so a transient failure retries the whole
        /// validate-and-rename sequence.
        /// </summary>
        private Task RenameRecentTask(WpfRecentEntry entry, string newName)
        {
            return _executor.Invoke(() =>
            {
                return RenameRecentFileTask(entry, newName);
            }, RetryStrategy.Create(false, 3, 500));
        }

        /// <summary>
        /// Checks run in order: legacy conversion, authorization, existence, not the open archive,
        /// then user confirmation. Only then is the file deleted and its MRU item removed.
        /// </summary>
        public void DeleteRecentExecuteAction(WpfRecentEntry recentEntry)
        {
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
                    FlatMessageWindows.DisplayWarningMessage(RootContext.Owner, CloudStoragePickerPaneUI.Properties.Resources.WARNING_FILE_PANE_NOT_DELETE_OPENED_FILE);
                    return;
                }

                if (FlatMessageWindows.DisplayConfirmationMessage(RootContext.Owner, Resources.DELETE_FILE_FOLDER_CONFIRM))
                {
                    Delete(recentEntry);
                    // Runs right after Delete returns; the executor calls inside Delete are not
                    // awaited, so the MRU item may go before the deletion finishes.
                    RemoveRecentExecuteAction(recentEntry);
                }
            }
        }

        /// <summary>
        /// Without Shift held, the file goes to the recycle bin and its id and auth id are recorded
        /// in RemovedRecentItems. With Shift held, the entry is deleted directly. The catch handles
        /// only exceptions thrown while the work is being set up.
        /// </summary>
        private void Delete(WpfRecentEntry recentEntry)
        {
            try
            {
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();

                if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == 0)
                {
                    //Can be delete. Move the item to the RecycleBin
                    BasePickerFile pickerEntry = (BasePickerFile)recentEntry.Picker.CreatePickerFile(recentEntry.Entry);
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
                FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false);
            }
        }

        /// <summary>
        /// Shows a properties dialog for an existing recent entry.
        /// </summary>
        public void PropertiesRecentExecuteAction(WpfRecentEntry recentEntry)
        {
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
                FilePropertiesMessageBox.FileProperties fileProperties = new FilePropertiesMessageBox.FileProperties();
                fileProperties.Name = recentEntry.FullName;
                fileProperties.Type = recentEntry.TypeName;
                fileProperties.Size = recentEntry.UnZipedSize;
                fileProperties.CompressedSize = recentEntry.ZipedSize;
                // Compression ratio as a whole percent. For example, 250 compressed over 1000
                // uncompressed gives (1 - 0.25) × 100 = 75%. An uncompressed size of 0 shows "0%".
                // A compressed size larger than the original gives a negative value, such as 1100
                // over 1000 giving -10%.
                fileProperties.Ratio = ((recentEntry.UnZipedSize > 0) ? (Math.Round(((1 - (double)recentEntry.ZipedSize / (double)recentEntry.UnZipedSize) * 100), 0)).ToString() : "0") + "%";
                fileProperties.Modified = recentEntry.Entry.ModifiedDate;
                fileProperties.Path = recentEntry.FilePath;
                fileProperties.Create = recentEntry.Entry.CreateDate;
                fileProperties.IsFile = true;   //for icon image show in properties dialog
                fileProperties.IsCloud = false;
                FilePropertiesMessageBox.ShowDialog(Owner, fileProperties);
            }
        }

        public void LoginAndOpenCloudExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            //check if stylusExandMode
            if (StylusExandMode)
            {
                StylusExandMode = false;
                return;
            }

            // An authorized root is opened; an unauthorized one starts the login flow instead.
            // Exceptions from opening are shown by HandleException.
            if (rootPickerEntry.IsAuthorized)
            {
                try
                {
                    IPickerFolder pickerFolder = (IPickerFolder)rootPickerEntry.PickerEntry;
                    Picker picker = rootPickerEntry.Picker;

                    // Services that support login and expose the UserFiles known folder are opened
                    // at that folder instead of their root.
                    if (pickerFolder.SupportLogin && (picker.ServiceInternal.SupportedFolders & KnownFolderKey.UserFiles) != 0)
                    {
                        //Boxcryptor shows UserFiles folder as root.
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
                }
            }
            else
            {
                LoginCloudExcutor(rootPickerEntry).IgnoreExceptions();
            }
        }

        /// <summary>
        /// Blocks on the known-folder lookup while pumping messages. If preloading has started and
        /// this folder's preload has not faulted, the preloaded task is handed to the view.
        /// Otherwise the folder is opened by id. In both cases the other preloads are cancelled and
        /// the dictionaries and timers reset.
        /// </summary>
        private void NavigateToCustomFolder(WpfRootPickerEntry rootPickerEntry)
        {
            IPickerFolder pickerFolder = (IPickerFolder)rootPickerEntry.PickerEntry;
            Picker picker = rootPickerEntry.Picker;

            ICloudFolder folder = pickerFolder.Picker.ServiceInternal.GetKnownFolder(KnownFolderKey.UserFiles).GetResultWithMsgPump();
            string fileId = folder.Id;

            //start
            if (_isPreLoadingDtStart)
            {
                if (_preLoadingTCSDic.ContainsKey(fileId) && _preLoadingTCSDic[fileId].Task.Exception == null)
                {
                    RootViewModel.NavigateToPreLoadingFilePaneCloudView(rootPickerEntry.Picker, _preLoadingTaskDic[fileId],
                        _preLoadingTCSDic[fileId], _preLoadingCtsDic[fileId]);
                }
                else
                {
                    RootViewModel.NavigateToFolderByFolderId(picker, fileId, null, false);
                }
                CancelPreLoadingTasks(fileId);
                //reset timer
                ResetPreLoadingTimer();
            }
            else
            {
                // Preloading has not started yet, so the timers are stopped and the first tick
                // never fires.
                StopUnStartedPreLoading();
                RootViewModel.NavigateToFolderByFolderId(picker, fileId, null, false);
            }
        }

        /// <summary>
        /// Same flow as NavigateToCustomFolder, but keyed by the root picker entry's own Id and
        /// opening the root view.
        /// </summary>
        private void NavigateRootDefaultFolder(WpfRootPickerEntry rootPickerEntry)
        {
            IPickerFolder pickerEntry = (IPickerFolder)rootPickerEntry.PickerEntry;
            //start
            if (_isPreLoadingDtStart)
            {
                String id = pickerEntry.Id;
                if (_preLoadingTCSDic.ContainsKey(id) && _preLoadingTCSDic[id].Task.Exception == null)
                {
                    RootViewModel.NavigateToPreLoadingFilePaneCloudView(rootPickerEntry.Picker, _preLoadingTaskDic[id],
                        _preLoadingTCSDic[id], _preLoadingCtsDic[id]);
                }
                else
                {
                    RootViewModel.NavigateToFilePaneCloudView(rootPickerEntry.Picker, (IPickerFolder)rootPickerEntry.PickerEntry);
                }
                CancelPreLoadingTasks(id);
                //reset timer
                ResetPreLoadingTimer();
            }
            else
            {
                StopUnStartedPreLoading();
                RootViewModel.NavigateToFilePaneCloudView(rootPickerEntry.Picker, (IPickerFolder)rootPickerEntry.PickerEntry);
            }
        }

        /// <summary>
        /// Logging out an unauthorized entry does nothing, and the ribbon is refreshed only after
        /// an actual logout.
        /// </summary>
        public void LogoutExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            if (rootPickerEntry.IsAuthorized)
            {
                rootPickerEntry.Logout();
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();
            }
        }

        public void LoginExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            LoginCloudExcutor(rootPickerEntry).IgnoreExceptions();
        }

        /// <summary>
        /// Login goes through _executor with its own retry strategy. Callers discard its failures
        /// with IgnoreExceptions.
        /// </summary>
        private Task LoginCloudExcutor(WpfRootPickerEntry cloud)
        {
            return _executor.Invoke(() =>
            {
                return LoginCloudTask(cloud);
            }, RetryStrategy.Create(true, 3, 500));
        }

        /// <summary>
        /// After a successful login, on the UI context, the matching cloud root and its dummy entry
        /// for that creator are shown on the pane. A shared-files root is then opened directly, and
        /// the ribbon is refreshed.
        /// </summary>
        private Task LoginCloudTask(WpfRootPickerEntry cloud)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                cloud.Login(Owner)
                .ContinueWithTCSInContext(tcs, wpfPickerEntry =>
                {
                    foreach (WpfRootPickerEntry tempEntry in RootPickerEntries)
                    {
                        if (tempEntry.PickerEntry.Id == wpfPickerEntry.PickerEntry.Id && wpfPickerEntry.PickerType == PickerType.Cloud)
                        {
                            tempEntry.IsShowOnFilePane = true;
                            DummyWpfRootPickerEntry.SetShowOnFilePane(wpfPickerEntry.PickerEntry.GetPickerCreatorId(), true);
                            break;
                        }
                    }
                    if (cloud is SharedFilesRootPickerEntry)
                    {
                        RootViewModel.NavigateToFilePaneCloudView(cloud.Picker, (IPickerFolder)cloud.PickerEntry);
                    }

                    RootContext.Callback.OnPaneUpdateRibbonCloudStates();
                    tcs.TrySetResult();
                });
            });
        }

        /// <summary>
        /// Hides the root entry. The dummy entry for its creator is hidden too, but only if no
        /// other visible entry shares the creator id. For example, with two accounts of the same
        /// creator, removing one keeps the dummy. The layout is then updated and the Add button
        /// recomputed, since a hidden cloud can now be added.
        /// </summary>
        public void RemoveCloudExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            rootPickerEntry.IsShowOnFilePane = false;

            //avoid remove dummy custom cloud if there is other visible custom cloud
            bool isRemoveDummyCloud = true;
            foreach (WpfRootPickerEntry tempEntry in _rootPickerEntries)
            {
                if (tempEntry.IsShowOnFilePane && rootPickerEntry.PickerEntry.GetPickerCreatorId() == tempEntry.PickerEntry.GetPickerCreatorId())
                {
                    isRemoveDummyCloud = false;
                    break;
                }
            }
            if (isRemoveDummyCloud)
            {
                DummyWpfRootPickerEntry.SetShowOnFilePane(rootPickerEntry.PickerEntry.GetPickerCreatorId(), false);
            }

            ScrollAroundListBox.UpdateLayout();
            ShowOrHideAddButton();
        }

        /// <summary>
        /// Nickname editing starts only for roots that support renaming; other roots ignore the
        /// request.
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
        /// Leaves edit mode and renames to the trimmed text. The rename's outcome is copied to tcs.
        /// On success, the list layout is updated so the renamed item's container exists, and that
        /// item gets focus. On failure, the text box shows the old name again.
        /// </summary>
        private Task EditCloudNickname(WpfRootPickerEntry rootPickerEntry, TextBox textbox)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                rootPickerEntry.IsEditingNameMode = false;
                string newNickname = textbox.Text.Trim();
                rootPickerEntry.Rename(newNickname).ContinueWithTCSTaskInContext(tcs, task =>
                {
                    task.TransferToTCS(tcs);
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        var entry = task.Result;
                        foreach (WpfRootPickerEntry rEntry in _rootPickerEntries)
                        {
                            if (rEntry.PickerEntry.Id == entry.PickerEntry.Id)
                            {
                                CloudRootList.UpdateLayout();
                                var item = CloudRootList.ItemContainerGenerator.ContainerFromItem(rEntry) as ListBoxItem;
                                item.Focus();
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
        /// Quota refresh is attempted only for roots that report a quota; failures are discarded.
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

        public void EnterCloudListBoxExecuteAction()
        {
            var entry = GetFocusItemData() as WpfRootPickerEntry;
            if (entry != null)
            {
                LoginAndOpenCloudExecuteAction(entry);
            }
        }

        /// <summary>
        /// Mirrors DownRecentListBoxExecuteAction in reverse. It moves to the previous visible
        /// cloud root, then falls back to the last quick-access item, then to the last recent item.
        /// </summary>
        public void UpCloudListBoxExecuteAction()
        {
            //get the last item of CloudRootList
            var index = CloudRootList.Items.Count;
            var tempIndex = -1;
            for (var i = index - 1; i >= 0; i--)
            {
                var tempItem = CloudRootList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (tempIndex == -1)
                {
                    if (tempItem != null && tempItem.IsFocused)
                    {
                        tempIndex = i;
                    }
                }
                else
                {
                    if (tempItem != null && tempItem.IsVisible)
                    {
                        tempItem.Focus();
                        return;
                    }
                }
            }
            //get the last item of QuickAccessList
            if (QuickAccessList.Items.Count > 0)
            {
                var quickAccessItem = QuickAccessList.ItemContainerGenerator.ContainerFromIndex(QuickAccessList.Items.Count - 1) as ListBoxItem;
                if (quickAccessItem != null && quickAccessItem.IsVisible)
                {
                    quickAccessItem.Focus();
                    return;
                }
            }
            //get the last item of RecentFileList
            if (RecentFilesList.Items.Count > 0)
            {
                var item = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(RecentFilesList.Items.Count - 1) as ListBoxItem;
                if (item != null && item.IsVisible)
                {
                    item.Focus();
                }
            }
        }

        /// <summary>
        /// Moves to the next visible cloud root after the focused one. Reaching the check below
        /// means no later visible item was found, or no item had focus. The outer scroller is then
        /// moved to the end so the Add cloud button is in view, and the button gets focus.
        /// </summary>
        public void DownCloudListBoxExecuteAction()
        {
            var index = CloudRootList.Items.Count;
            var tempIndex = -1;
            var visibleLastIndex = -1;
            for (var i = 0; i < index; i++)
            {
                var tempItem = CloudRootList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (tempIndex == -1)
                {
                    if (tempItem != null && tempItem.IsFocused)
                    {
                        tempIndex = i;
                    }
                }
                else
                {
                    if (tempItem != null && tempItem.IsVisible)
                    {
                        visibleLastIndex = i;
                        tempItem.Focus();
                        return;
                    }
                }
            }
            if (visibleLastIndex == -1)
            {
                ScrollAroundListBox.ScrollToEnd();
                //focus "Add cloud" button
                AddCloudButton.Focus();
            }
        }

        public void AddCloudExecuteAction()
        {
            RootViewModel.NavigateToFilePaneAddView();
        }

        /// <summary>
        /// Moves to the previous visible pin. From the first pin, focus falls back to the last
        /// recent item.
        /// </summary>
        public void UpPinListBoxExecuteAction()
        {
            var index = QuickAccessList.Items.Count;
            var tempIndex = -1;
            for (var i = index - 1; i >= 0; i--)
            {
                var tempItem = QuickAccessList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (tempIndex == -1)
                {
                    if (tempItem != null && tempItem.IsFocused)
                    {
                        tempIndex = i;
                    }
                }
                else
                {
                    if (tempItem != null && tempItem.IsVisible)
                    {
                        tempItem.Focus();
                        return;
                    }
                }
            }
            //get the last item of RecentFileList
            if (RecentFilesList.Items.Count > 0)
            {
                var item = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(RecentFilesList.Items.Count - 1) as ListBoxItem;
                if (item != null && item.IsVisible)
                {
                    item.Focus();
                }
            }
        }

        /// <summary>
        /// Moves to the next visible pin. From the last pin, focus goes to the first cloud root.
        /// </summary>
        public void DownPinListBoxExecuteAction()
        {
            var index = QuickAccessList.Items.Count;
            var tempIndex = -1;
            for (var i = 0; i < index; i++)
            {
                var tempItem = QuickAccessList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (tempIndex == -1)
                {
                    if (tempItem != null && tempItem.IsFocused)
                    {
                        tempIndex = i;
                    }
                }
                else
                {
                    if (tempItem != null && tempItem.IsVisible)
                    {
                        tempItem.Focus();
                        return;
                    }
                }
            }
            //get the first item of PCRootList
            var item = CloudRootList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (item != null && item.IsVisible)
            {
                item.Focus();
            }
        }

        public void EnterPinListBoxExecuteAction()
        {
            var entry = GetFocusItemData() as WpfPinEntry;
            if (entry != null)
            {
                OpenPinExecuteAction(entry);
            }
        }

        /// <summary>
        /// Opening a pin runs through _executor with retries, and its failures are discarded.
        /// </summary>
        public void OpenPinExecuteAction(WpfPinEntry pinEntry)
        {
            _executor.Invoke(() =>
            {
                return OpenPinExecuteActionTask(pinEntry);
            }, RetryStrategy.Create(false, 3, 500)).IgnoreExceptions();
        }

        /// <summary>
        /// If legacy conversion fails, the task completes without error and nothing opens.
        /// Otherwise an existing picker is reused, or a new account is created from the pin's
        /// creator id, auth id and nickname, and PingTask opens the pin.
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
                Picker currentPicker = PickerManager.Instance.GetPicker(pinEntry.PinInfo.PickerAuthId);
                Task<Picker> pickerTask;
                if (currentPicker != null)
                {
                    pickerTask = Task<Picker>.Factory.CompletedTask(currentPicker);
                }
                else
                {
                    pickerTask = PickerManager.Instance.CreateNewAccount(Owner, pinEntry.PinInfo.PickerCreatorId,
                        pinEntry.PinInfo.PickerAuthId, pinEntry.PinInfo.AuthNickName);
                }
                pickerTask.ContinueWithTCS(tcs, pinEntryPicker => {
                    PingTask(pinEntry, pinEntryPicker, tcs);
                });
            });
        }

        /// <summary>
        /// Opens a pin by kind: zip members through WPFPinManager, folders by navigation, and files
        /// through WPFPinManager. lastSplitFlag is the last "||" position in ParsePath, or -1 when
        /// absent.
        /// </summary>
        private void PingTask(WpfPinEntry pinEntry, Picker picker, TaskCompletionSource<VoidTaskResult> tcs)
        {
            bool navigated = true;
            int lastSplitFlag = pinEntry.PinInfo.ParsePath.LastIndexOf("||");
            if (pinEntry.PinInfo.IsZipItem)
            {
                WPFPinManager.OpenZipMemberItem(picker, pinEntry, lastSplitFlag, RootContext)
                    .ContinueWithTCS(tcs, () =>
                    {
                        tcs.TrySetResult();
                    });
                return;
            }

            // Recorded before navigating, for every pin that is not a zip member.
            PinManager.CurrentSelectItem = pinEntry.PinInfo;
            if (!pinEntry.PinInfo.IsFile)
            {
                try
                {
                    if (_isPreLoadingDtStart)
                    {
                        ICloudFolder cloudFolder = picker.ServiceInternal.GetFolderById(pinEntry.PinInfo.EntryId, null);
                        // The key is built with FakePickerFolder, the same way
                        // ExecutePreLoadingCloudViewForPinEntires builds it, so a preloaded pin
                        // folder can be found. When the preloaded view is used, the pin info is
                        // not reloaded.
                        String key = new FakePickerFolder(picker.ShortDesc, picker, cloudFolder, RootContext.IconImages).Id;
                        if (_preLoadingTCSDic.ContainsKey(key) && _preLoadingTCSDic[key].Task.Exception == null)
                        {
                            RootViewModel.NavigateToPreLoadingFilePaneCloudView(picker, _preLoadingTaskDic[key],
                                _preLoadingTCSDic[key], _preLoadingCtsDic[key]);
                        }
                        else
                        {
                            navigated = RootViewModel.NavigateToFolderByFolderId(picker, pinEntry.PinInfo.EntryId, null, false);
                            if (navigated)
                            {
                                PinManager.LoadAndUpdatePinEntriesInfo(picker, pinEntry.PinInfo.EntryId);
                            }
                        }
                        CancelPreLoadingTasks(key);
                        //reset timer
                        ResetPreLoadingTimer();
                    }
                    else
                    {
                        navigated = RootViewModel.NavigateToFolderByFolderId(picker, pinEntry.PinInfo.EntryId, null, false);
                        if (navigated)
                        {
                            PinManager.LoadAndUpdatePinEntriesInfo(picker, pinEntry.PinInfo.EntryId);
                        }
                    }
                    // A navigation that reports false is turned into PinItemNotFoundException.
                    if (!navigated)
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
                    //if has network,don't navigate to Pin item,or show warning message.
                    Exception innerEx = ex.InnerException;
                    // Network and connection failures pass through unchanged. Any other failure is
                    // reported as a missing pin item.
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
                WPFPinManager.OpenLocalOrCloudFile(picker, pinEntry, RootContext)
                    .ContinueWithTCS(tcs, () =>
                    {
                        tcs.TrySetResult();
                    });
            }
        }

        public void UnpinExecuteAction(WpfPinEntry pinEntry)
        {
            PinManager.UnPinFile(pinEntry.PinInfo);
        }

        /// <summary>
        /// SelectFolderPicker receives the action by ref, starting as Copy, and may change it to
        /// Move. A null destination means the user cancelled. Only a Move that succeeds records the
        /// entry in RemovedRecentItems and drops it from the MRU, because the file no longer exists
        /// at its old place.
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

                Picker srcPicker = recentEntry.Picker;
                SavePickerAction action = SavePickerAction.Copy;
                IPickerEntry destFolder = SelectFolderPicker(srcPicker, ref action, null);
                if (destFolder != null)
                {
                    if (!ValidateDestFolder(destFolder, recentEntry))
                    {
                        return;
                    }

                    var downloadList = CreateDownLoadList(recentEntry);
                    try
                    {
                        string[] renamedFileNames;
                        if (PickerManager.Instance.MoveCopyFile(Owner, downloadList, destFolder, (action == SavePickerAction.Move),
                            MoveCopyOptions.Default, out renamedFileNames) && action == SavePickerAction.Move)
                        {
                            WpfRecentEntry.RemovedRecentItems.Add(WpfRecentEntry.MakeKey(recentEntry.Id, recentEntry.PickerAuthId), recentEntry.MruItemName);
                            this.RemoveRecentExecuteAction(recentEntry);
                        }
                    }
                    catch (Exception ex)
                    {
                        FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false);
                    }
                }
            }
            catch (Exception ex)
            {
                FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false);
            }
        }

        /// <summary>
        /// Load errors are swallowed, so a failed load shows up as a null Entry. A missing Entry or
        /// Parent means the file is gone. Non-cloud entries are also checked on disk by physical
        /// path. A missing file shows a message and is removed from the MRU here, so callers only
        /// need to stop.
        /// </summary>
        private bool IsRecentEntryExist(WpfRecentEntry recentEntry)
        {
            //get recentEntry.Entry so that we can check if zip file exist or not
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
                FlatMessageWindows.DisplayInformationMessage(Owner, string.Format(Resources.ERROR_CLOUD_FILE_NOT_FOUND, recentEntry.Name));
                RemoveRecentExecuteAction(recentEntry);
            }

            return exist;
        }

        /// <summary>
        /// Rejects a destination that is the file's own parent in the same account.
        /// </summary>
        private bool ValidateDestFolder(IPickerEntry destFolder, WpfRecentEntry recentEntry)
        {
            // Can't be same folder.
            if (destFolder.Picker.PickerAuthId == recentEntry.PickerAuthId && destFolder.Entry.Id == recentEntry.Entry.Parent.Id)
            {
                FlatMessageWindows.DisplayInformationMessage(Owner, Resources.DRAG_FILE_SOURCE_DESTINATION_ARE_THE_SAME);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Wraps the single recent entry in a one-item DownloadList for MoveCopyFile.
        /// </summary>
        private DownloadList CreateDownLoadList(WpfRecentEntry recentEntry)
        {
            return new DownloadList(new DownloadItem[]{new DownloadItem(recentEntry.Picker, recentEntry.Entry,
                                    string.Empty, false)});
        }

        /// <summary>
        /// Shows every exception to the user and reports it as handled by returning true.
        /// </summary>
        protected override bool HandleException(Exception ex)
        {
            FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false);
            return true;
        }

        private object GetFocusItemData()
        {
            // Walks up from the keyboard-focused element to a ListBoxItem. ListViewItem derives
            // from ListBoxItem, so this works for all three lists. The result is null when focus
            // is outside any list item.
            var item= VisualTreeHelperUtils.FindSelfOrAncestor<ListBoxItem>(Keyboard.FocusedElement as DependencyObject);
            if (item!=null)
            {
                return item.DataContext;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Only the first root whose picker has the given creator id is updated.
        /// </summary>
        public void UpdateCloudState (int spid, bool isAuth)
        {
            foreach (var entry in this.RootPickerEntries)
            {
                if ((entry.Picker != null) && (entry.Picker.PickerCreatorId == spid))
                {
                    entry.UpdateCloudState(isAuth);
                    break;
                }
            }
        }

        /// <summary>
        /// Reloads everything shown on the root page. The cloud roots are replaced before the sort
        /// is attached again, because the new collection has its own default view.
        /// </summary>
        public void RefreshCloudProvider(bool refreshRoot)
        {
            InitRecentZipFiles();
            InitCloudRoots(refreshRoot);
            InitPinEntries();
            //Reset cloud items sort
            SetCloudListBoxCustomSort();
            InitRecentSearchInfos();
        }

        /// <summary>
        /// Authorization may prompt. On success the ribbon's cloud state is refreshed.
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

        /// <summary>
        /// On Vista this returns at once, so neither the timers nor the dictionaries exist and
        /// _isPreLoadingDtStart stays false; the navigation paths then never touch them. Otherwise
        /// the timers are created once, the dictionaries cleared, and both timers started.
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
                // First preload after the short delay; stopping the timer inside the tick makes it
                // fire only once.
                _preLoadingDriveAndCloudDt.Tick += (object sender, EventArgs e) =>
                {
                    //start
                    _isPreLoadingDtStart = true;

                    PreLoadingCloudView();

                    _preLoadingDriveAndCloudDt.Stop();
                };
            }

            //30 minutes to refresh cloud preloading data
            if (_refreshPreLoadingDriveAndCloudDt == null)
            {
                _refreshPreLoadingDriveAndCloudDt = new DispatcherTimer();
                _refreshPreLoadingDriveAndCloudDt.Interval = TimeSpan.FromMinutes(_refreshProLoadingTime);
                // Every refresh interval, the saved preloads are dropped without cancelling them,
                // and everything is preloaded again.
                _refreshPreLoadingDriveAndCloudDt.Tick += (object sender, EventArgs e) =>
                {
                    //reset task list
                    ResetPreLoadingTasks();

                    //start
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
        /// Each timer is started only if it is not already running.
        /// </summary>
        private void StartPreLoadingTimer()
        {
            /// start timer to preload drive and cloud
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
        /// The null checks cover the case where InitPreLoadingDispatcherTimer returned early or has
        /// not run yet.
        /// </summary>
        private void StopUnStartedPreLoading()
        {
            if (_preLoadingDriveAndCloudDt != null)
            {
                if (_preLoadingDriveAndCloudDt.IsEnabled)
                {
                    _preLoadingDriveAndCloudDt.Stop();
                }
            }

            if (_refreshPreLoadingDriveAndCloudDt != null)
            {
                if (_refreshPreLoadingDriveAndCloudDt.IsEnabled)
                {
                    _refreshPreLoadingDriveAndCloudDt.Stop();
                }
            }
        }

        /// <summary>
        /// Acts only after preloading has started. It stops both timers and clears all preload
        /// state, so preloading resumes only through InitPreLoadingDispatcherTimer.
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
        /// Forgets the preload entries without cancelling their token sources.
        /// </summary>
        private void ResetPreLoadingTasks()
        {
            _preLoadingTCSDic.Clear();
            _preLoadingTaskDic.Clear();
            _preLoadingCtsDic.Clear();
            _isPreLoadingDtStart = false;
        }

        /// <summary>
        /// Cancel all the preloading tasks
        /// </summary>
        /// <param name="folderId">drive/cloud root folder id</param>
        public void CancelPreLoadingTasks(string folderId)
        {
            try
            {
                // Cancels every preload except the one for folderId. For example, with keys A, B
                // and C and folderId B, A and C are cancelled while B continues for the view that
                // took it over. Any exception raised while cancelling is swallowed.
                if (_isPreLoadingDtStart)
                {
                    foreach (string key in _preLoadingCtsDic.Keys)
                    {
                        CancellationTokenSource cts = _preLoadingCtsDic[key];
                        if (key != folderId)
                        {
                            //Cancel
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
            catch (Exception) { }
        }

        /// <summary>
        /// Drive roots of the five listed drive types are preloaded from their root folder. Every
        /// entry is also offered to the custom-folder method, which acts only on authorized clouds.
        /// Folder pins are preloaded last.
        /// </summary>
        private void PreLoadingCloudView()
        {
            // enumeration root pickers
            foreach (WpfRootPickerEntry entry in RootPickerEntries)
            {
                if (((entry.PickerType == PickerType.LocalDisk) || (entry.PickerType == PickerType.FixedDrive) ||
                    (entry.PickerType == PickerType.NetworkDrive) || (entry.PickerType == PickerType.UnknownDrive) ||
                    (entry.PickerType == PickerType.RamDrive)))
                {
                    // prelad Drive
                    ExecutePreLoadingCloudView((IPickerFolder)entry.PickerEntry);
                }
                // preloading cloud unlogged folder
                ExecutePreLoadingCloudViewForCustomFolder(entry);
            }

            // preloading Pin Entry
            ExecutePreLoadingCloudViewForPinEntires();
        }

        private void ExecutePreLoadingCloudViewForCustomFolder(WpfRootPickerEntry wpfRootPickerEntry)
        {
            // Authorized clouds that support login and expose UserFiles preload that folder,
            // resolved by a blocking lookup; lookup failures are ignored. Other authorized clouds
            // preload their root. Unauthorized clouds are skipped.
            if (wpfRootPickerEntry.PickerType == PickerType.Cloud && wpfRootPickerEntry.IsAuthorized)
            {
                IPickerFolder pickerFolder = wpfRootPickerEntry.PickerEntry as IPickerFolder;
                if ((pickerFolder != null) && pickerFolder.SupportLogin && ((pickerFolder.Picker.ServiceInternal.SupportedFolders & KnownFolderKey.UserFiles) != 0))
                {
                    try
                    {
                        ICloudFolder folder
                            = pickerFolder.Picker.ServiceInternal.GetKnownFolder(KnownFolderKey.UserFiles).GetResultWithMsgPump();
                        IPickerFolder userFiles = new FakePickerFolder(pickerFolder.Picker.ShortDesc, pickerFolder.Picker, folder, RootContext.IconImages);
                        if (!_preLoadingTCSDic.ContainsKey(folder.Id))
                        {
                            ExecutePreLoadingCloudView(userFiles);
                        }
                    }
                    catch (Exception ex)
                    {
                        Exception realEx = ex.InnerException;
                    }
                }
                else
                {
                    ExecutePreLoadingCloudView((IPickerFolder)wpfRootPickerEntry.PickerEntry);
                }
            }
        }

        /// <summary>
        /// Only folder pins whose account's picker exists are preloaded, and those already present
        /// in the dictionary are skipped. The folder lookup blocks, and failures are ignored.
        /// </summary>
        private void ExecutePreLoadingCloudViewForPinEntires()
        {
            foreach (WpfPinEntry entry in PinEntries)
            {
                if (!entry.PinInfo.IsFile && !entry.PinInfo.IsZipItem)
                {
                    Picker picker = PickerManager.Instance.GetPicker(entry.PinInfo.PickerAuthId);
                    if (picker != null)
                    {
                        try
                        {
                            ICloudFolder cloudFolder = picker.ServiceInternal.GetFolderById(entry.PinInfo.EntryId, null);
                            IPickerFolder pinFolder = new FakePickerFolder(picker.ShortDesc, picker, cloudFolder, RootContext.IconImages);
                            if (!_preLoadingTCSDic.ContainsKey(pinFolder.Id))
                            {
                                ExecutePreLoadingCloudView(pinFolder);
                            }
                        }
                        catch (Exception e)
                        {
                            Exception realEx = e.InnerException;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers the completion source, the wrapping task and the cancellation source under
        /// WpfCloudFolder.ID before any work starts, so navigation can take over a preload that is
        /// still pending. Dictionary.Add throws if the key already exists. The wrapping task is
        /// already complete, so the continuation starts the tree expansion right away with this
        /// preload's token.
        /// </summary>
        private void ExecutePreLoadingCloudView(IPickerFolder pickerFolder)
        {
            TaskCompletionSource<PreLoadingFolderParents> tcs = new TaskCompletionSource<PreLoadingFolderParents>();
            WpfCloudFolder wpfCloudFolder = new WpfCloudFolder(pickerFolder);
            Task<WpfCloudFolder> task = Task<WpfCloudFolder>.Factory.CompletedTask(wpfCloudFolder);
            CancellationTokenSource cts = new CancellationTokenSource();
            _preLoadingTCSDic.Add(wpfCloudFolder.ID, tcs);
            _preLoadingTaskDic.Add(wpfCloudFolder.ID, task);
            _preLoadingCtsDic.Add(wpfCloudFolder.ID, cts);
            task.ContinueWithTCSInContext(tcs, (folder) =>
            {
                folder.ExpandAllLevelTreeView(cts.Token).ContinueWithTCSInContext(tcs, (parentsList) =>
                {
                    // PreLoadingFolderParents is a struct, so its fields can be assigned on an
                    // unassigned local before it is passed as the result.
                    PreLoadingFolderParents preLoadingFolderParents;
                    preLoadingFolderParents.folder = folder;
                    preLoadingFolderParents.parentsList = parentsList;
                    tcs.TrySetResult(preLoadingFolderParents);
                });
            });
        }
    }
}
