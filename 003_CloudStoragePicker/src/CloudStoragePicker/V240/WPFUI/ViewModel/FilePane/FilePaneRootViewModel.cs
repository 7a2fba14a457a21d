/*
 * Drives the root page of a file pane, which shows three lists: recent archive files, pinned
 * quick-access items, and storage roots (local, network and cloud). The constructor reads the
 * recent-file limits, builds the recent list from stored MRU data, loads the roots and sorts them;
 * RefreshCloudProvider later repeats that work and also loads pins and recent searches. Actions on
 * recent files (rename, delete, copy/move, properties) first pass shared authorization and
 * existence checks. They report each change to the host through RootContext.Callback and then
 * re-read the MRU data. Arrow-key handlers move focus from the recent list to quick access to the
 * roots, and back. Two dispatcher timers preload folder trees for roots and pinned folders into
 * three dictionaries keyed by folder id, and open actions hand those preloads to navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.IO;
using System.Windows.Threading;
using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.V240.WPFUI.Commands.FilePane;
using CloudStorageService;
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.Properties;
using System.Diagnostics;
using Media = System.Windows.Media;
using WF = System.Windows.Forms;
using System.Threading;
using CloudStoragePicker.WPFUI;
using CloudStoragePicker.V240.WPFUI.Controls;
using FilePropertiesMessageBox = CloudStoragePicker.V230.WPFUI.Controls.FilePropertiesMessageBox;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Derives from FilePaneViewModelBase, which supplies RootContext, RootViewModel, Owner and
    /// _executor; nearly every handler below goes through them to reach the host, navigation and
    /// retrying task execution.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class FilePaneRootViewModel : FilePaneViewModelBase
    {
        #region private member
        /// <summary>
        /// Recent-file limit used in landscape orientation; read once in InitFilePaneRootViewModel.
        /// </summary>
        private int _landscapeMaxRecentFiles;
        /// <summary>
        /// Recent-file limit used in portrait orientation; read together with the landscape limit.
        /// </summary>
        private int _portraitMaxRecentFiles;
        /// <summary>
        /// The limit in effect, picked by AdjustTabletPCOrientation; CheckRecentFilesPinned stops
        /// adding unpinned entries once this count is reached.
        /// </summary>
        private int _maxRecentFiles;

        private bool _isShowRecentFiles;
        private bool _isShowQuickAccess;
        private bool _isShowAddCloudButton;
        private bool _isShowLogoutMenuItem;
        private bool _isShowUndoMenuItem;
        private bool _isShowEditNickName;
        private bool _isShowAddNewAccount;
        private string _undoHeader;

        /// <summary>
        /// The displayed recent list: the unpinned part of _allRecentEntries, cut to
        /// _maxRecentFiles.
        /// </summary>
        private WpfRecentEntries _recentEntries;
        /// <summary>
        /// Every MRU entry that resolved to a picker creator, pinned ones included; rebuilt by
        /// CreateRecentFilesList and filtered into _recentEntries.
        /// </summary>
        private WpfRecentEntries _allRecentEntries; 
        private WpfRootPickerEntries _rootPickerEntries;
        private WpfPinEntries _pinEntries;

        private FilePaneRootViewCommandModel _viewModelCommands;

        /// <summary>
        /// Re-entrancy guard for OpenRecentExecuteAction; it is true only while the host callback
        /// that opens a recent file is running.
        /// </summary>
        private bool _isRecentFilesEnter;
        /// <summary>
        /// Repeating timer; each tick discards the preload bookkeeping and starts a fresh round of
        /// preloading.
        /// </summary>
        private DispatcherTimer _refreshPreLoadingDriveAndCloudDt;//refresh total preloading task.
        /// <summary>
        /// One-shot timer: its first tick starts preloading and then stops the timer.
        /// </summary>
        private DispatcherTimer _preLoadingDriveAndCloudDt;//mouse idle 5 sec,then start preloading task

        //Refresh every 30 minutes.
        private const double _refreshProLoadingTime = 30d;

        /// <summary>
        /// Interval of the one-shot preload timer in milliseconds: 5000 ms = 5 s.
        /// </summary>
        private const double _preLoadingTime = 5000d;
        /// <summary>
        /// Set when a timer tick starts preloading and cleared by ResetPreLoadingTasks; open
        /// actions check it before looking up the preload dictionaries.
        /// </summary>
        private bool _isPreLoadingDtStart = false;
        /// <summary>
        /// Completion sources for preloaded folder trees, keyed by folder id; a source that has
        /// faulted is ignored when a folder is opened.
        /// </summary>
        private Dictionary<string, TaskCompletionSource<PreLoadingFolderParents>> _preLoadingTCSDic;
        /// <summary>
        /// Already-completed tasks that hold the root WpfCloudFolder of each preload, under the
        /// same keys as _preLoadingTCSDic.
        /// </summary>
        private Dictionary<string, Task<WpfCloudFolder>> _preLoadingTaskDic;
        /// <summary>
        /// Cancellation sources for each preload, under the same keys; CancelPreLoadingTasks
        /// cancels all of them except the folder being opened.
        /// </summary>
        private Dictionary<string, CancellationTokenSource> _preLoadingCtsDic;
        /// <summary>
        /// Installed as the CustomSort of the roots' default collection view by
        /// SetCloudListBoxCustomSort.
        /// </summary>
        private FilePanePickerEntryComparer _filePanePickerEntryComparer = new FilePanePickerEntryComparer();
        #endregion

        #region public member
        /// <summary>
        /// Assigned from outside after construction; RemoveCloudExecuteAction and
        /// DownCloudListBoxExecuteAction call into it directly.
        /// </summary>
        public ScrollViewer ScrollAroundListBox { get; set; }
        /// <summary>
        /// The roots list control; the keyboard handlers turn its item indexes into containers
        /// through ItemContainerGenerator.
        /// </summary>
        public ListBox CloudRootList { get; set; }
        /// <summary>
        /// The recent-files list control; its containers are focused by the arrow-key handlers and
        /// by DoEditBoxLoseFocusExecuteAction.
        /// </summary>
        public RootPaneListView RecentFilesList { get; set; }
        /// <summary>
        /// The quick-access list control; it sits between recent files and roots in the focus order
        /// of the arrow keys.
        /// </summary>
        public ListBox QuickAccessList { get; set; }
        /// <summary>
        /// The collapse button, which gets focus once the pane is expanded.
        /// </summary>
        public DragHilightButton CollapsedButton { get; set; }
        /// <summary>
        /// The expand button, which gets focus once the pane is collapsed.
        /// </summary>
        public Button ExpandButton { get; set; }
        /// <summary>
        /// The add-cloud button; DownCloudListBoxExecuteAction focuses it after the last root.
        /// </summary>
        public Button AddCloudButton { get; set; }

        [Obfuscation(Exclude = true)]
        public WpfRecentEntries RecentEntries
        {
            get
            {
                // Replaced through the private setter only when InitRecentZipFiles finds no
                // collection yet; later rebuilds reuse the same instance.
                return _recentEntries;
            }
            private set
            {
                // Raises a change notification only when the reference changes, so clearing and
                // refilling the same collection does not notify through this property.
                if (_recentEntries != value)
                {
                    _recentEntries = value;
                    Notify("RecentEntries");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public WpfRecentEntries AllRecentEntries
        {
            get
            {
                return _allRecentEntries;
            }
            // Unlike the other collection setters, this one raises no change notification.
            private set
            {
                if (_allRecentEntries != value)
                {
                    _allRecentEntries = value;
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public WpfRootPickerEntries RootPickerEntries
        {
            get
            {
                // Replaced whole by InitCloudRoots; a new instance needs SetCloudListBoxCustomSort
                // again because the sort is attached to the collection's default view.
                return _rootPickerEntries;
            }
            // Assigning a new collection notifies the binding; SetCloudListBoxCustomSort must be
            // called again afterwards.
            private set
            {
                if (_rootPickerEntries != value)
                {
                    _rootPickerEntries = value;
                    Notify("RootPickerEntries");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public WpfPinEntries PinEntries
        {
            get
            {
                // Replaced whole by InitPinEntries each time it runs.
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
                    // Set by InitRecentZipFiles from whether any recent entry remains after
                    // filtering.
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
                    // Set by InitPinEntries to whether any pin exists.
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
                    // Computed by ShowOrHideAddButton.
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
        [Obfuscation(Exclude = true)]
        public FilePaneRootViewCommandModel ViewModelCommands
        {
            get
            {
                // Created on first read and cached, so every binding shares one command model that
                // points back at this view model.
                if (_viewModelCommands == null)
                {
                    _viewModelCommands = new FilePaneRootViewCommandModel(this);
                }

                return _viewModelCommands;
            }
        }
        #endregion

        #region construct
        public FilePaneRootViewModel(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
            : base(filePaneViewModel, adjustPaneCursor)
        {
            // Must run before InitRecentZipFiles: it sets _maxRecentFiles, which
            // CheckRecentFilesPinned uses to cut the recent list.
            InitFilePaneRootViewModel();
            InitRecentZipFiles();
            //Init Cloud roots after CloudRootList's Events
            InitCloudRoots(false);
            // Runs after InitCloudRoots because it sorts the default view of whatever collection
            // RootPickerEntries holds at that moment.
            SetCloudListBoxCustomSort();
        }

        private void InitFilePaneRootViewModel()
        {
            _isRecentFilesEnter = false;
            int landscapeMaxRecentFiles, portraitMaxRecentFiles;

            // Reads both orientation limits under HostApp.GlobalKey; the active one is chosen
            // right after.
            PickerRegeditOperationForWPF.GetWPFMaxMRU(out landscapeMaxRecentFiles, out portraitMaxRecentFiles, HostApp.GlobalKey);

            _landscapeMaxRecentFiles = landscapeMaxRecentFiles;
            _portraitMaxRecentFiles = portraitMaxRecentFiles;
            // Applies the current orientation so _maxRecentFiles is valid before the first recent
            // list is built.
            AdjustTabletPCOrientation(RootContext.IsLandscape);

            // Gives ShowOrHideAddButton and the other readers a collection even before
            // InitCloudRoots replaces it.
            if (RootPickerEntries == null)
            {
                RootPickerEntries = new WpfRootPickerEntries();
            }
        }

        /// <summary>
        /// Only records the orientation and picks the limit; for example, with limits 10
        /// (landscape) and 6 (portrait), passing false gives 6. The shown list keeps its size until
        /// CheckRecentFilesPinned runs again through InitRecentZipFiles.
        /// </summary>
        public void AdjustTabletPCOrientation(bool landscape)
        {
            RootContext.IsLandscape = landscape;
            _maxRecentFiles = RootContext.IsLandscape ? _landscapeMaxRecentFiles : _portraitMaxRecentFiles;
        }
        #endregion

        #region private method
        /// <summary>
        /// Asks the owning FilePaneViewModel to lay out the manage panel; called after every expand
        /// or collapse.
        /// </summary>
        public void SetManageFilePanel()
        {
            _filePaneViewModel.SetManageFilePanel(true);
        }

        //Refactor:Due to a display issue when draginghighlight is lined,use CollapsedButton paramter
        public void ExpandFilePaneExecuteAction(DragHilightButton collapsedButton, Button expandButton)
        {
            // Toggles the expanded state first, so the focus choice and the host callback below
            // both see the new value.
            RootContext.IsExpand = !RootContext.IsExpand;
            //set focus
            if (RootContext.IsExpand)
                collapsedButton.Focus();
            else
                expandButton.Focus();

            // Tells the host the new state; the call comes after the focus move so the button
            // stays focused while the host resizes.
            RootContext.Callback.OnFilePaneMaximizeButton(RootContext.IsExpand);
            SetManageFilePanel();
        }

        /// <summary>
        /// Hands keyboard focus to the next tab stop outside the pane before the host hides it, so
        /// focus is not left on a hidden element.
        /// </summary>
        public void HideFilePaneExecuteAction()
        {
            //Move focus to Application
            RootContext.KeyboardInputSite.OnNoMoreTabStops(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
            RootContext.Callback.OnFilePaneHideButton();
        }

        /// <summary>
        /// Rebuilds both recent lists from the MRU data and updates IsShowRecentFiles;
        /// RemoveRecentExecuteAction calls it again after each removal.
        /// </summary>
        public void InitRecentZipFiles()
        {
            //if the system's FILE_NAME_RECENT_ARCHIVES_ENABLE is disabled,then do nothing.
            if (PickerRegeditOperation.IsDisableRecentArchives())
            {
                // When recent archives are disabled, both lists and IsShowRecentFiles stay as they
                // were.
                return;
            }

            bool isThereRecentEntry = false;
            Dictionary<string, object> recentZipFiles = new Dictionary<string, object>();
            object recentZipFilesMRUList;
            // If the MRU data cannot be read, the lists keep their old contents but
            // IsShowRecentFiles becomes false.
            if (PickerRegeditOperation.GetMRUListInfo(out recentZipFiles, out recentZipFilesMRUList))
            {
                // Any MRU value that is not a byte array becomes null here, and
                // CreateRecentFilesList then produces an empty list.
                byte[] recentZipFilesMRUBytes = recentZipFilesMRUList as byte[];
                // Both steps run in this order: CheckRecentFilesPinned filters what
                // CreateRecentFilesList has just loaded.
                CreateRecentFilesList(recentZipFiles, recentZipFilesMRUBytes);
                CheckRecentFilesPinned();

                if (RecentEntries != null && RecentEntries.Count != 0)
                {
                    isThereRecentEntry = true;
                }
            }
            IsShowRecentFiles = isThereRecentEntry;
        }

        /// <summary>
        /// Refills RecentEntries from AllRecentEntries, leaving out pinned files and stopping at
        /// _maxRecentFiles.
        /// </summary>
        private void CheckRecentFilesPinned()
        {
            if (RecentEntries == null)
            {
                RecentEntries = new WpfRecentEntries();
            }

            // Clears the list on every call, so when AllRecentEntries is empty the visible list
            // ends up empty.
            RecentEntries.Clear();

            int addItemCount = 0;
            if (AllRecentEntries != null && AllRecentEntries.Count != 0)
            {
                // Reads the pin list once per call, not once per recent entry.
                List<PinFileInfo> pinInfos = PinManager.GetPinnedInfos();

                foreach (var recentEntry in AllRecentEntries)
                {
                    foreach (var lstPinInfo in pinInfos)
                    {                       
                        // A pin matches a recent entry only when name, auth id, creator id and
                        // nickname are all equal and the pin's EntryId equals the entry Id or
                        // contains it as a substring.
                        if (lstPinInfo.Name == recentEntry.FullName &&
                            lstPinInfo.PickerAuthId == recentEntry.PickerAuthId &&
                            lstPinInfo.PickerCreatorId == recentEntry.PickerCreatorId &&
                            lstPinInfo.AuthNickName == recentEntry.AuthNickName &&
                            (lstPinInfo.EntryId == recentEntry.Id || lstPinInfo.EntryId.Contains(recentEntry.Id)))
                        {
                            // A matching pin for a member inside an archive does not mark the
                            // archive itself as pinned; the search goes on with the next pin.
                            if (!lstPinInfo.IsZipItem) // Not check child pinned items
                            {
                                recentEntry.IsPinned = true;
                                break;
                            }
                        }
                    }

                    // The Contains check stops the same entry from being added twice.
                    if (recentEntry.IsPinned == false && !RecentEntries.Contains(recentEntry))
                    {
                        // Counts every unpinned entry, but only the first _maxRecentFiles are
                        // added; with a limit of 3 and 5 unpinned entries, entries 1 to 3 are
                        // shown.
                        addItemCount++;
                        if (addItemCount <= _maxRecentFiles)
                        {
                            RecentEntries.Add(recentEntry);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns raw MRU data into AllRecentEntries in MRU order. Indexes that lack a path, lack a
        /// details record or fail to parse are reported to the host for removal; indexes whose
        /// creator has no picker are skipped without removal.
        /// </summary>
        private void CreateRecentFilesList(Dictionary<string, object> recentZipFilesInfo, byte[] mruList)
        {
            List<int> recentZipFilesItems = new List<int>();

            if (mruList != null)
            {
                // Takes the byte at each even offset as an item index; for example, bytes
                // {3,0,1,0,7,0} give the order 3, 1, 7.
                for (int i = 0; i < mruList.Length; i += 2)
                {
                    recentZipFilesItems.Add(mruList[i]);
                }
            }

            if (AllRecentEntries == null)
            {
                AllRecentEntries = new WpfRecentEntries();
            }

            // Cleared before refilling, so the list holds only the indexes read this time.
            AllRecentEntries.Clear();
            for (int i = 0; i < recentZipFilesItems.Count; i++)
            {
                object entryPath;
                // The path of each item is stored under its index as a decimal string key.
                if (recentZipFilesInfo.TryGetValue(recentZipFilesItems[i].ToString(), out entryPath))
                {
                    object entryContent;
                    string itemName, id, parseName, parsePath;
                    long orginalSizes, compressedSizes;
                    int spId;
                    string authId, authNickName;

                    // The item's details are stored under the same index with an "xd" prefix; the
                    // details must parse for the item to be kept.
                    if ((recentZipFilesInfo.TryGetValue("xd" + recentZipFilesItems[i].ToString(), out entryContent)
                        && CloudRecentFile.TryGetContainsFilesInfo((entryContent as string),
                                                                   out id,
                                                                   out orginalSizes, out compressedSizes,
                                                                   out parseName, out spId, out authId, out authNickName,
                                                                   out itemName, out parsePath))) 
                    {
                        //Process old data format
                        if (spId == 0)
                        {
                            if (((string)entryPath).StartsWith(@"\"))
                                spId = 32;
                            else
                                spId = 30;
                        }
                        // Looks up the picker creator for the creator id; if none is registered,
                        // the item is dropped from the list but stays in the MRU data.
                        var picker = PickerManager.Instance.GetPickerCreator(spId);
                  
                        if (picker == null)
                        {
                            continue;
                        }

                        // A missing item name falls back to the file name of the path and a
                        // missing parse name falls back to the path itself; the last argument
                        // joins parsePath and itemName, for example "A" and "b.zip" become
                        // "A\b.zip".
                        AllRecentEntries.Add(new WpfRecentEntry((string)entryPath,
                                                             !string.IsNullOrEmpty(itemName) ? itemName : System.IO.Path.GetFileName((string)entryPath),
                                                             id, orginalSizes, compressedSizes,
                                                             !string.IsNullOrEmpty(parseName)? parseName : (string)entryPath,
                                                             spId, authId, authNickName, parsePath + System.IO.Path.DirectorySeparatorChar + itemName));
                        continue;
                    }
                }
                // Reached only when the path, the details record or their parsing failed; the host
                // is asked to drop this path from its MRU.
                RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.REMOVE_MRU, (string)entryPath);
            }
        }

        /// <summary>
        /// Replaces RootPickerEntries with a fresh collection from WpfDataManager, passing
        /// refreshRoot through, then recomputes whether the add-cloud button is shown.
        /// </summary>
        private void InitCloudRoots(bool refreshRoot)
        {
            RootPickerEntries = WpfDataManager.Instance.GetRootPickerFolders(refreshRoot, operation:Operation.Init);
            ShowOrHideAddButton();
        }

        private void SetCloudListBoxCustomSort()
        {
            // The sort is attached to the default view of the current collection; if that view is
            // not a ListCollectionView, the roots stay in collection order.
            ListCollectionView collectionView = CollectionViewSource.GetDefaultView(RootPickerEntries) as ListCollectionView;
            if (collectionView != null)
            {
                collectionView.CustomSort = this._filePanePickerEntryComparer;
            }
        }
        /// <summary>
        /// Builds a new collection from the stored pin list, one entry per pin in stored order, and
        /// swaps it in whole so the binding is notified once.
        /// </summary>
        public void InitPinEntries()
        {
            WpfPinEntries pinEntries = new WpfPinEntries();

            List<PinFileInfo> pinInfos = PinManager.GetPinnedInfos();

            foreach (var pinFileInfo in pinInfos)
            {
                var pinEntry = new WpfPinEntry(pinFileInfo);
                pinEntries.Add(pinEntry);
            }
            PinEntries = pinEntries;
            IsShowQuickAccess = PinEntries.Count != 0;
        }

        /// <summary>
        /// Refills the shared recent-search lists of SearchManager from stored strings; the lists
        /// are cleared first, so a call always replaces their contents.
        /// </summary>
        public void InitRecentSearchInfos()
        {
            string[] searchTexts = PickerRegeditOperationForWPF.GetRecentSearchText();
            CloudSearch.SearchManager.RecentSearchTextList.Clear();
            foreach (string recentSearchText in searchTexts)
            {
                // Empty stored slots are skipped.
                if (String.IsNullOrEmpty(recentSearchText))
                    continue;
                // Strings that cannot be parsed come back as null and are left out.
                SearchText s = SearchText.CreateSearchTextFromFormatString(recentSearchText);
                if (s != null)
                    CloudSearch.SearchManager.RecentSearchTextList.Add(s);
            }

            string[] searchLocations = PickerRegeditOperationForWPF.GetRecentSearchLocation();
            CloudSearch.SearchManager.RecentSearchLocationList.Clear();
            foreach (string recentSearchLocation in searchLocations)
            {
                // Empty stored slots are skipped.
                if (String.IsNullOrEmpty(recentSearchLocation))
                    continue;
                // Unparsable location strings come back as null and are left out.
                SearchLocation s = SearchLocation.CreateSearchLocationFromFormatString(recentSearchLocation);
                if (s != null)
                    CloudSearch.SearchManager.RecentSearchLocationList.Add(s);
            }
        }

        /// <summary>
        /// The add-cloud button is shown when at least one external-cloud root is hidden from the
        /// pane, since there is then something to add back.
        /// </summary>
        private void ShowOrHideAddButton()
        {
            bool show = false;
            foreach (var cloud in RootPickerEntries)
            {
                if (!cloud.IsShowOnFilePane && cloud.PickerType == PickerType.ExternalCloud)
                {
                    show = true;
                    break;
                }
            }

            IsShowAddCloudButton = show;
        }

        public void EnterRecentListBoxExecuteAction()
        {
            // The target is the data item of the list item that has keyboard focus; nothing
            // happens if that is not a recent entry.
            WpfRecentEntry recentEntry = this.GetFocusItemData() as WpfRecentEntry;

            if (recentEntry == null)
            {
                return;
            }

            OpenRecentExecuteAction(recentEntry);
        }

        /// <summary>
        /// Moves focus down from the recent list. It scans for the focused container and focuses
        /// the next visible one; past the end it goes to the first quick-access item, then to the
        /// first root. Items with no generated container return null and are passed over.
        /// </summary>
        public void DownRecentListBoxExecuteAction()
        {
            int itemCont = this.RecentFilesList.Items.Count;
            int focusedPosition = -1;
            for (int i = 0; i < itemCont; i++)
            {
                ListBoxItem i2i = this.RecentFilesList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (focusedPosition == -1)
                {
                    if (i2i != null && i2i.IsFocused)
                    {
                        focusedPosition = i;
                    }
                }
                else if (i2i != null && i2i.IsVisible) // focus next item
                {
                    i2i.Focus();
                    return;
                }
            }

            // Focus moves down only to the first quick-access item; if that item is hidden, the
            // roots are tried next.
            if (this.QuickAccessList.Items.Count > 0)
            {
                var firstItem = this.QuickAccessList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                if (firstItem != null && firstItem.IsVisible)
                {
                    firstItem.Focus();
                    return;
                }
            }
            // If the first root is not visible either, focus stays where it was.
            ListBoxItem firstCloud = this.CloudRootList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (firstCloud != null && firstCloud.IsVisible)
            {
                firstCloud.Focus();
                return;
            }
        }

        /// <summary>
        /// Opening is handed to the host as an ADD_MRU action with the entry's MRU item name.
        /// </summary>
        public void OpenRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            // The flag blocks a nested call that arrives while the host callback is still running;
            // it is cleared right after, so later clicks open normally.
            if (_isRecentFilesEnter == false)//Prevent recent file open for more time
            {
                _isRecentFilesEnter = true;
                this.RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.ADD_MRU, recentEntry.MruItemName);
                _isRecentFilesEnter = false;
            }
        }

        /// <summary>
        /// Cancels an inline edit: restores the text box from the bound entry's current Name and
        /// leaves edit mode. Recent entries and root entries are handled in the same way.
        /// </summary>
        public void EscapeEditTextBoxExecuteAction(System.Windows.Controls.TextBox editNameTextBox)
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

            // Returns focus to the enclosing ListViewItem so keyboard navigation continues from
            // the edited row.
            var listViewItem = VisualTreeHelperUtils.FindAncestor<ListViewItem>(editNameTextBox);

            if (listViewItem != null)
            {
                listViewItem.Focus();
            }
        }

        #region Recent handlers
        /// <summary>
        /// Removes the item from the host's MRU, then re-reads the MRU so both recent lists and
        /// IsShowRecentFiles reflect the removal.
        /// </summary>
        public void RemoveRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            this.RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.REMOVE_MRU, recentEntry.MruItemName);
            this.InitRecentZipFiles();
        }

        public void PinToQuickAccessRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            // Creates a file pin from the recent entry's identity fields, with an empty string for
            // the parse-path argument.
            PinManager.PinFile(new PinFileInfo(recentEntry.FullName, recentEntry.PickerCreatorId,
                                    recentEntry.PickerAuthId, recentEntry.AuthNickName, recentEntry.Id, string.Empty, isFile: true));
        }

        public void CopyMoveToRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            // Entries stored in the old format must be converted first; if the conversion fails,
            // nothing is copied or moved.
            if (!recentEntry.TransformLegacyData(Owner))
            {
                return;
            }

            MoveCopyToExcutor(recentEntry);
            // Refreshes the host ribbon's cloud states after the copy/move dialog has finished.
            this.RootContext.Callback.OnPaneUpdateRibbonCloudStates();
        }

        public void RenameRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            TryToRenameRecentExecuteAction(recentEntry);
        }

        /// <summary>
        /// Starts an inline edit on the focused item: a recent entry is renamed, while a root entry
        /// gets its nickname edited.
        /// </summary>
        public void DoEditModeExecuteAction()
        {
            object entry = GetFocusItemData();
            var closestEntry = entry as WpfRecentEntry;
            if (closestEntry != null)
            {
                TryToRenameRecentExecuteAction(closestEntry);
                return;
            }

            var rootEntry = entry as WpfRootPickerEntry;
            if (rootEntry != null)
            {
                CloudEditNicknameExecuteAction(rootEntry);
                return;
            }
        }

        /// <summary>
        /// Enters edit mode unless the entry is the archive currently open in the host.
        /// IsRecentEntryExist runs first and may itself remove a missing entry and show a message.
        /// </summary>
        private void TryToRenameRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (IsRecentEntryExist(recentEntry) && CheckSelectedZipFileIsOpened(recentEntry))
            {
                FlatMessageWindows.DisplayWarningMessage(RootContext.Owner, Resources.WARNING_FILE_PANE_NOT_RENAME_OPENED_FILE);
                return;
            }
            recentEntry.IsEditingNameMode = true;
        }

        /// <summary>
        /// Compares the entry with the archive path the host has open. For external clouds that
        /// path has the form "authId;#entryId", so "abc;#123" gives auth id "abc" and id "123". The
        /// auth id must match exactly; the id is compared ignoring case.
        /// </summary>
        private bool CheckSelectedZipFileIsOpened(WpfRecentEntry selectedEntry)
        {
            string openedFileFullPath = RootContext.Callback.OnFileGetOriginalArchivePath();

            //OneDrive, PictureCloud&Shared files
            if (PickerManager.Instance.GetPickerType(selectedEntry.PickerCreatorId) == PickerType.ExternalCloud)
            {
                string openedPickerAuthId = string.Empty;
                string openedEntryId = null;
                int firstSemicolon = openedFileFullPath.IndexOf(";#");
                // With no ";#" separator the id stays null and an external-cloud entry never
                // counts as open.
                if (firstSemicolon != -1)
                {
                    openedPickerAuthId = openedFileFullPath.Substring(0, firstSemicolon);
                    openedEntryId = openedFileFullPath.Substring(firstSemicolon + 2);
                }

                if (openedEntryId != null &&
                    selectedEntry.PickerAuthId == openedPickerAuthId &&
                    selectedEntry.Id.Equals(openedEntryId, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            else if ((selectedEntry.Entry != null && //Local & Google Drive
                        string.Equals((selectedEntry.Entry as ILocalItem).PhysicalPath, openedFileFullPath, StringComparison.CurrentCultureIgnoreCase)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// After an edit box loses focus, focus goes back to the list item that holds the entry, in
        /// whichever list it belongs to.
        /// </summary>
        public void DoEditBoxLoseFocusExecuteAction(object entry)
        {
            WpfRecentEntry recentEntry = entry as WpfRecentEntry;
            if (recentEntry != null)
            {
                var list = this.RecentFilesList.ItemContainerGenerator.ContainerFromItem(recentEntry) as ListBoxItem;
                list.Focus();
                return;
            }

            WpfRootPickerEntry rootEntry = entry as WpfRootPickerEntry;
            if (rootEntry != null)
            {
                var listBoxItem = this.CloudRootList.ItemContainerGenerator.ContainerFromItem(rootEntry) as ListBoxItem;
                listBoxItem.Focus();
                return;
            }
        }

        public void DoRenameRecentExecuteAction(WpfRecentEntry recentEntry, TextBox element)
        {
            RenameRecent(recentEntry, element);
        }

        /// <summary>
        /// Renames a recent file from the edit box text. The extension is kept, so "report" on
        /// "old.zip" becomes "report.zip". Edit mode ends first, so every early return leaves the
        /// row in view mode.
        /// </summary>
        private void RenameRecent(WpfRecentEntry entry, TextBox element)
        {
            string newName = element.Text + entry.Extension;
            entry.IsEditingNameMode = false;

            if (!entry.TransformLegacyData(Owner)) { return; }

            // Authorization happens before any file access; on failure the text box keeps the
            // user's text.
            if (!IsRecentEntryAuthorized(entry))
            {
                return;
            }
            // Checks, in order: the file still exists, the name really changed, and the name is
            // valid; if any check fails the box reverts to the current name.
            if (IsRecentEntryExist(entry) && newName != entry.FullName && this.ValidateName(newName))
            {
                // Captured before renaming so the undo action can restore it.
                string oldName = (entry.Entry as ICloudEntry).Name;
                //DO rename task
                RenameRecentTask(entry, newName)
                    .IgnoreExceptions()
                    .ContinueWith((task) =>
                    {
                        // The continuation runs on the UI context; failures are ignored here and
                        // only a completed rename updates the MRU and registers undo.
                        if (task.Status == TaskStatus.RanToCompletion)
                        {
                            // The host gets "mruName|newFullName|oldId|newId" so it can rewrite
                            // its MRU record; it relies on OldId and Id having been updated by the
                            // rename.
                            string message = entry.MruItemName + "|" + entry.FullName + "|" + entry.OldId + "|" + entry.Id;
                            RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.RENAME, message);

                            // Finds the recent entry whose loaded entry has the renamed entry's
                            // id; undo is registered only if one is found.
                            WpfRecentEntry newEntry = GetRecentEntryFormICloudEntry(entry.Entry);
                            if (newEntry != null)
                            {
                                // These values are copied now so the undo action uses the state
                                // right after the rename, not values that later renames may
                                // change.
                                ICloudFile renamedEntry = newEntry.Entry;
                                string mruItemName = newEntry.MruItemName;
                                string oldId = newEntry.Id;

                                UndoContext undoContext = new UndoContext(Resources.ACTION_NAME_RENAME);
                                undoContext.AddUndoAction((replaceList) =>
                                {
                                    // The undo action re-authorizes; if authorization fails the
                                    // undo is canceled and nothing is renamed.
                                    return Task<CloudEntryReplaceList>.Factory.StartNewTCS((tcs) =>
                                    {
                                        if (!IsRecentEntryAuthorized(newEntry))
                                        {
                                            tcs.TrySetCanceled();
                                            return;
                                        }

                                        (renamedEntry as ICloudEntry).Rename(oldName)
                                            .ContinueWithTCSInContext(tcs, (result) =>
                                            {
                                                // The undo reports its own rename to the host in the
                                                // same "mru|name|oldId|newId" form.
                                                string msg = mruItemName + "|" + result.Name + "|" + oldId + "|" + result.Id;

                                                RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.RENAME, msg);
                                                UndoContext.TriggerOnChange(renamedEntry as ICloudEntry, result, newEntry.Picker.PickerAuthId, newEntry.Picker.PickerAuthId);
                                                // Records in replaceList that the old id now maps to
                                                // the restored entry, then completes with that list.
                                                replaceList.Replace(newEntry.Picker.PickerAuthId, (renamedEntry as ICloudEntry).Id, result);
                                                tcs.TrySetResult(replaceList);
                                            });
                                    });
                                });
                                UndoContext.AddUndo(undoContext);
                            }
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                // Runs as soon as the rename has started, not after it finishes.
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();
            }
            else
            {
                element.Text = entry.Name;
            }
        }

        /// <summary>
        /// Finds the recent entry for a cloud entry by id. WaitLoadEntry blocks until each
        /// candidate is loaded, and candidates whose load throws are skipped. Returns null for a
        /// null entry or when nothing matches.
        /// </summary>
        private WpfRecentEntry GetRecentEntryFormICloudEntry(ICloudEntry entry)
        {
            if (entry != null)
            {
                foreach (var recentEntry in RecentEntries)
                {
                    try
                    {
                        recentEntry.WaitLoadEntry();
                    }
                    catch
                    {
                        continue;
                    }
                    if (recentEntry.Entry != null && (recentEntry.Entry as ICloudEntry).Id == entry.Id)
                    {
                        return recentEntry;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Rejects reserved names and names with invalid file-name characters with one message, and
        /// names that are empty apart from the extension (such as ".zip") with another; returns
        /// true only when both checks pass.
        /// </summary>
        private bool ValidateName(string name)
        {
            if (FilesOpUtils.IsReservedName(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, new CloudInvaildFileNameException());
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
        /// Chains validation and rename into one task: the rename starts only after
        /// ValidateFileName completes, and it completes the shared source.
        /// </summary>
        private Task RenameRecentFileTask(WpfRecentEntry recentEntry, string newName)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                //Validate new file for reserved name(like:aux) and duplicate name
                this.ValidateFileName(newName, recentEntry)
                    .ContinueWithTCS(tcs, () =>
                    {
                        //do rename
                        recentEntry.Rename(newName)
                            .CompleteWithTCS(tcs);
                    });
            });
        }

        /// <summary>
        /// Loads the entry and lists its parent's children. It fails with
        /// CloudDuplicateFileNameException if a different child already has the name, compared
        /// ignoring case. A child with the same Id is the entry itself, so "a.zip" can be renamed
        /// to "A.ZIP".
        /// </summary>
        private Task ValidateFileName(string name, WpfRecentEntry recentEntry)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                ((ICloudEntry)recentEntry.Entry).Load()
                    .ContinueWithTCS(tcs, () =>
                    {
                        //check for duplicate without triggering query change
                        ((ICloudEntry)recentEntry.Entry).Parent.List()
                            .ContinueWithTCS(tcs, 
                            (entries) =>
                                {
                                    foreach (var childEntry in entries)
                                    {
                                        if (string.Equals(childEntry.Name, name, StringComparison.OrdinalIgnoreCase) &&
                                            childEntry.Id != recentEntry.Entry.Id)
                                        {
                                            tcs.SetException(new CloudDuplicateFileNameException());
                                            return;
                                        }
                                    }
                                    // No conflicting sibling was found, so validation succeeds.
                                    tcs.SetResult();
                                });
                    });
            });
        }

        /// <summary>
        /// Runs the rename through the base executor with RetryStrategy.Create(false).
        /// </summary>
        private Task RenameRecentTask(WpfRecentEntry entry, string newName)
        {
            return _executor.Invoke(() =>
            {
                return RenameRecentFileTask(entry, newName);
            }, RetryStrategy.Create(false));
        }

        /// <summary>
        /// Deletes a recent file after, in order: legacy conversion, authorization, an existence
        /// check and an open-archive check; then the user must confirm.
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
            if (!IsRecentEntryExist(recentEntry))
            {
                return;
            }
            // An archive that is currently open cannot be deleted.
            if (CheckSelectedZipFileIsOpened(recentEntry))
            {
                FlatMessageWindows.DisplayWarningMessage(RootContext.Owner, CloudStoragePickerPaneUI.Properties.Resources.WARNING_FILE_PANE_NOT_DELETE_OPENED_FILE);
                return;
            }

            if (FlatMessageWindows.DisplayConfirmationMessage(RootContext.Owner, Resources.DELETE_FILE_FOLDER_CONFIRM))
            {
                // Deletes first, then drops the MRU item and rebuilds the lists.
                Delete(recentEntry);
                RemoveRecentExecuteAction(recentEntry);                
            }
        }

        /// <summary>
        /// Without Shift the file goes to the recycle bin and is recorded in RemovedRecentItems
        /// under MakeKey(id, authId). With Shift it is deleted permanently and no record is added.
        /// </summary>
        private void Delete(WpfRecentEntry recentEntry)
        {
            try
            {
                // Refreshes the ribbon's cloud states before the delete starts.
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();
                if ((WF.Control.ModifierKeys & WF.Keys.Shift) == 0)
                {
                    BasePickerFile pickerEntry = recentEntry.Picker.CreatePickerFile(recentEntry.Entry, null, null);

                    // The executor task is not awaited; the catch below covers only exceptions
                    // thrown while these calls are being started.
                    this._executor.Invoke(() =>
                        {
                            return new IPickerEntry[] { pickerEntry }.MoveEntriesToRecycleBin(Owner, true);
                        }, RetryStrategy.Create(false, 0, 500));

                    // The record maps the entry key to its MRU item name.
                    WpfRecentEntry.RemovedRecentItems.Add(WpfRecentEntry.MakeKey(recentEntry.Id, recentEntry.PickerAuthId), recentEntry.MruItemName);
                }
                else
                {
                    this._executor.Invoke(() =>
                        {
                            return recentEntry.Delete(false, Owner);
                        }, RetryStrategy.Create(false, 0, 500));
                }
            }
            catch (Exception ex)
            {
                FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex);
            }
        }

        #endregion

        #region Recent Properties
        /// <summary>
        /// Shows the properties dialog for an existing recent file; the compression ratio is
        /// rounded to whole percent.
        /// </summary>
        public void PropertiesRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (!recentEntry.TransformLegacyData(Owner))
            {
                return;
            }

            if (IsRecentEntryExist(recentEntry))
            {
                // Ratio = (1 - zipped/unzipped) * 100, rounded: 250 of 1000 bytes gives "75". An
                // unzipped size of 0 gives "0", which avoids dividing by zero.
                string itemRatio = recentEntry.UnZipedSize > 0 ? (Math.Round((1 - ((double)recentEntry.ZipedSize / (double)recentEntry.UnZipedSize)) * 100, 0)).ToString() : "0";
                FilePropertiesMessageBox.FileProperties properties = new FilePropertiesMessageBox.FileProperties();
                properties.Name = recentEntry.FullName;
                properties.Type = recentEntry.TypeName;
                properties.Size = recentEntry.UnZipedSize;
                properties.CompressedSize = recentEntry.ZipedSize;
                properties.Ratio = itemRatio + "%";
                properties.Modified = (recentEntry.Entry as ICloudEntry).ModifiedDate;
                properties.Path = recentEntry.FilePath;
                properties.Create = (recentEntry.Entry as ICloudEntry).CreateDate;
                properties.IsFile = true;
                // IsCloud is false for every recent entry, whatever picker it comes from.
                properties.IsCloud = false;
                FilePropertiesMessageBox.ShowDialog(Owner, properties);
            }
        }
        #endregion

        #region Cloud handlers
        /// <summary>
        /// Opens a root. A press that ends a stylus expand is swallowed once. An authorized root
        /// opens from a preload when one is usable, otherwise normally; an unauthorized root starts
        /// a login instead.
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
                // When preloading has started, the preload for this folder is used if it is
                // registered and has not faulted; either way all other preloads are then canceled
                // and the bookkeeping is cleared.
                if (this._isPreLoadingDtStart)
                {
                    string folderId = ((IPickerFolder)rootPickerEntry.PickerEntry).Id;
                    // A null Task.Exception means the preload has not faulted; it may still be
                    // running, and the view takes over the running task.
                    if (this._preLoadingTCSDic.ContainsKey(folderId) &&
                        this._preLoadingTCSDic[folderId].Task.Exception == null)
                    {
                        RootViewModel.NavigateToPreLoadingFilePaneCloudView(rootPickerEntry.Picker,
                                                       this._preLoadingTaskDic[folderId],
                                                       this._preLoadingTCSDic[folderId],
                                                       this._preLoadingCtsDic[folderId]);
                    }
                    else
                    {
                        RootViewModel.NavigateToFilePaneCloudView(rootPickerEntry.Picker, (IPickerFolder)rootPickerEntry.PickerEntry);
                    }
                    CancelPreLoadingTasks(folderId);
                    // Stops both timers and clears the dictionaries, so later opens navigate
                    // normally until the timers are started again.
                    ResetPreLoadingTimer();
                }
                else
                {
                    // Preloading has not started yet, so both timers are stopped to keep a preload
                    // from starting while this view opens.
                    StopUnStartedPreLoading();
                    RootViewModel.NavigateToFilePaneCloudView(rootPickerEntry.Picker, (IPickerFolder)rootPickerEntry.PickerEntry);
                }
            }
            else
            {
                // The login runs in the background and its errors are ignored here.
                LoginCloudExcutor(rootPickerEntry).IgnoreExceptions();
            }
        }

        public void LogoutExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            if (rootPickerEntry.IsAuthorized)
            {
                // Only authorized roots are logged out; other roots are left as they are.
                rootPickerEntry.Logout();
            }
        }

        public void LoginExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            LoginCloudExcutor(rootPickerEntry).IgnoreExceptions();
        }

        /// <summary>
        /// Runs the login through the base executor with RetryStrategy.Create(true).
        /// </summary>
        private Task LoginCloudExcutor(WpfRootPickerEntry cloud)
        {
            return this._executor.Invoke(() =>
                    {
                        return LoginCloudTask(cloud);
                    }, RetryStrategy.Create(true));
        }

        /// <summary>
        /// Logs in on the UI context. An external-cloud root with the same PickerEntry.Id is shown
        /// on the pane, and that choice is stored per creator id. A shared-files root opens at once
        /// after login.
        /// </summary>
        private Task LoginCloudTask(WpfRootPickerEntry cloud)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                cloud.Login(Owner)
                    .ContinueWithTCSInContext(tcs, (wpfPickerEntry) =>
                        {
                            foreach (WpfRootPickerEntry pickerEntry in RootPickerEntries)
                            {
                                if (pickerEntry.PickerEntry.Id == wpfPickerEntry.PickerEntry.Id && wpfPickerEntry.PickerType == PickerType.ExternalCloud)
                                {
                                    pickerEntry.IsShowOnFilePane = true;
                                    DummyWpfRootPickerEntry.SetShowOnFilePane(wpfPickerEntry.PickerEntry.GetPickerCreatorId(), true);
                                    break;
                                }
                            }
                            //If it is sharedfile,then navigate to root sharedfile page
                            if (cloud is SharedFilesRootPickerEntry)
                            {
                                RootViewModel.NavigateToFilePaneCloudView(cloud.Picker, (IPickerFolder)cloud.PickerEntry);
                            }
                            // The task succeeds whether or not a matching root was found.
                            tcs.TrySetResult();
                        });
            });
        }
        /// <summary>
        /// Hides one root. The stored per-creator flag is cleared only when no other shown root has
        /// the same creator id; with two accounts of one creator, hiding one keeps the flag because
        /// the other is still shown.
        /// </summary>
        public void RemoveCloudExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            rootPickerEntry.IsShowOnFilePane = false;

            bool isCloudUnShow = true;
            foreach (WpfRootPickerEntry pickerEntry in this._rootPickerEntries)
            {
                if (pickerEntry.IsShowOnFilePane && pickerEntry.PickerEntry.GetPickerCreatorId() == rootPickerEntry.PickerEntry.GetPickerCreatorId())
                {
                    isCloudUnShow = false;
                    break;
                }
            }

            if (isCloudUnShow)
            {
                DummyWpfRootPickerEntry.SetShowOnFilePane(rootPickerEntry.PickerEntry.GetPickerCreatorId(), false);
            }

            // Updates the layout before the add button is recomputed so the scroll area reflects
            // the hidden row.
            this.ScrollAroundListBox.UpdateLayout();
            ShowOrHideAddButton();
        }
        public void CloudEditNicknameExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            // Roots that do not support renaming never enter edit mode.
            if (rootPickerEntry.SupportRename)
                rootPickerEntry.IsEditingNameMode = true;
        }

        /// <summary>
        /// Runs the nickname change through the executor; its errors are ignored here.
        /// </summary>
        public void DoCloudEditNicknameExecuteAction(WpfRootPickerEntry rootPickerEntry, TextBox textbox)
        {
            this._executor.Invoke(()=>
            {
                return EditCloudNickname(rootPickerEntry, textbox);
            }, RetryStrategy.Create(false))
                .IgnoreExceptions();
        }

        /// <summary>
        /// Leaves edit mode, trims the text and renames the root. On success it focuses the renamed
        /// root's row; on failure it restores the old name in the box.
        /// </summary>
        private Task EditCloudNickname(WpfRootPickerEntry rootPickerEntry, TextBox textbox)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                rootPickerEntry.IsEditingNameMode = false;
                string newNickName = textbox.Text.Trim();
                rootPickerEntry.Rename(newNickName)
                        .ContinueWithTCSTaskInContext(tcs, (task) =>
                        {
                            // The outcome is passed to the outer source before the UI is updated,
                            // so the executor sees failures as well.
                            task.TransferToTCS(tcs);
                            if (task.Status == TaskStatus.RanToCompletion)
                            {
                                WpfRootPickerEntry renamedPickerEntry = task.Result;
                                foreach (WpfRootPickerEntry pickerEntry in this._rootPickerEntries)
                                {
                                    if (pickerEntry.PickerEntry.Id == renamedPickerEntry.PickerEntry.Id)
                                    {
                                        // Updates the layout first so the row's container exists
                                        // before focus is set.
                                        this.CloudRootList.UpdateLayout();
                                        var focusItem = this.CloudRootList.ItemContainerGenerator.ContainerFromItem(pickerEntry) as ListBoxItem;
                                        focusItem.Focus();
                                        return;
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
        /// Opens the focused root; nothing happens when the focused item is not a root.
        /// </summary>
        public void EnterCloudListBoxExecuteAction()
        {
            WpfRootPickerEntry rootPickerEntry = this.GetFocusItemData() as WpfRootPickerEntry;

            if (rootPickerEntry == null)
            {
                return;
            }

            LoginAndOpenCloudExecuteAction(rootPickerEntry);
        }

        /// <summary>
        /// Moves focus up from the roots. It scans backwards for the focused container and focuses
        /// the previous visible one; before the first root it goes to the last quick-access item,
        /// then to the last recent file.
        /// </summary>
        public void UpCloudListBoxExecuteAction()
        {
            int itemCont = this.CloudRootList.Items.Count;
            int focusedPosition = -1;
            for (int i = itemCont - 1; i >= 0; i--)
            {
                ListBoxItem i2i = this.CloudRootList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (focusedPosition == -1)
                {
                    if (i2i != null && i2i.IsFocused)
                    {
                        focusedPosition = i;
                    }
                }
                else if (i2i != null && i2i.IsVisible) // focus next item
                {
                    i2i.Focus();
                    return;
                }
            }

            if (this.QuickAccessList.Items.Count > 0)
            {
                var lastItem = this.QuickAccessList.ItemContainerGenerator.ContainerFromIndex(QuickAccessList.Items.Count - 1) as ListBoxItem;
                if (lastItem != null && lastItem.IsVisible)
                {
                    lastItem.Focus();
                    return;
                }
            }

            if (this.RecentFilesList.Items.Count > 0)
            {
                var lastItem = this.RecentFilesList.ItemContainerGenerator.ContainerFromIndex(RecentFilesList.Items.Count - 1) as ListBoxItem;
                if (lastItem != null && lastItem.IsVisible)
                {
                    lastItem.Focus();
                    return;
                }
            }
        }

        /// <summary>
        /// Moves focus down within the roots; below the last visible root it scrolls to the end and
        /// focuses the add-cloud button.
        /// </summary>
        public void DownCloudListBoxExecuteAction()
        {
            int itemCont = this.CloudRootList.Items.Count;
            int focusedPosition = -1;
            int lastItemFocusedPosition = -1;
            for (int i = 0; i < itemCont; i++)
            {
                ListBoxItem i2i = this.CloudRootList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (focusedPosition == -1)
                {
                    if (i2i != null && i2i.IsFocused)
                    {
                        focusedPosition = i;
                    }
                }
                else if (i2i != null && i2i.IsVisible) // focus next item
                {
                    lastItemFocusedPosition = i;
                    i2i.Focus();
                    return;
                }
            }

            // Still -1 here, because a successful move returns early; reaching this line means
            // there was no visible root below the focused one.
            if (lastItemFocusedPosition == -1)
            {
                this.ScrollAroundListBox.ScrollToEnd();
                this.AddCloudButton.Focus();
            }
        }

        /// <summary>
        /// Switches the pane to the add-cloud page.
        /// </summary>
        public void AddCloudExecuteAction()
        {
            this.RootViewModel.NavigateToFilePaneAddView();
        }
        #endregion

        #region Pin handlers
        /// <summary>
        /// Moves focus up within quick access; above the first item it goes to the last recent
        /// file, if that file is visible.
        /// </summary>
        public void UpPinListBoxExecuteAction()
        {
            int itemCont = this.QuickAccessList.Items.Count;
            int focusedPosition = -1;
            for (int i = itemCont - 1; i >= 0; i--)
            {
                ListBoxItem i2i = this.QuickAccessList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (focusedPosition == -1)
                {
                    if (i2i != null && i2i.IsFocused)
                    {
                        focusedPosition = i;
                    }
                }
                else if (i2i != null && i2i.IsVisible) // focus next item
                {
                    i2i.Focus();
                    return;
                }
            }

            if (this.RecentFilesList.Items.Count > 0)
            {
                var lastItem = this.RecentFilesList.ItemContainerGenerator.ContainerFromIndex(RecentFilesList.Items.Count - 1) as ListBoxItem;
                if (lastItem != null && lastItem.IsVisible)
                {
                    lastItem.Focus();
                    return;
                }
            }
        }

        /// <summary>
        /// Moves focus down within quick access; below the last item it goes to the first root, if
        /// that root is visible.
        /// </summary>
        public void DownPinListBoxExecuteAction()
        {
            int itemCont = this.QuickAccessList.Items.Count;
            int focusedPosition = -1;
            for (int i = 0; i < itemCont; i++)
            {
                ListBoxItem i2i = this.QuickAccessList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (focusedPosition == -1)
                {
                    if (i2i != null && i2i.IsFocused)
                    {
                        focusedPosition = i;
                    }
                }
                else if (i2i != null && i2i.IsVisible) // focus next item
                {
                    i2i.Focus();
                    return;
                }
            }
            ListBoxItem firstCloud = this.CloudRootList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (firstCloud != null && firstCloud.IsVisible)
            {
                firstCloud.Focus();
                return;
            }
        }

        public void EnterPinListBoxExecuteAction()
        {
            // Opens the focused pin; nothing happens when the focused item is not a pin.
            WpfPinEntry pinEntry = this.GetFocusItemData() as WpfPinEntry;

            if (pinEntry == null)
            {
                return;
            }

            OpenPinExecuteAction(pinEntry);
        }

        /// <summary>
        /// Runs the open through the executor with RetryStrategy.Create(false); its errors are
        /// ignored here.
        /// </summary>
        public void OpenPinExecuteAction(WpfPinEntry pinEntry)
        {
            this._executor.Invoke(()=>
                    {
                        return OpenPinExecuteActionTask(pinEntry);
                    }, RetryStrategy.Create(false))
                .IgnoreExceptions();
        }

        /// <summary>
        /// Resolves the picker for the pin's auth id, creating an account when none exists, then
        /// opens the pin through PingTask.
        /// </summary>
        private Task OpenPinExecuteActionTask(WpfPinEntry pinEntry)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                // If legacy conversion fails, the task ends successfully without opening anything.
                if (!pinEntry.PinInfo.TransformLegacyData(Owner))
                {
                    tcs.TrySetResult();
                    return;
                }

                Picker picker = PickerManager.Instance.GetPicker(pinEntry.PinInfo.PickerAuthId);
                Task<Picker> newPickerTask;
                if (picker == null)//User never access this cloud,must create a new account.
                {
                    newPickerTask = PickerManager.Instance.CreateNewAccount(Owner, pinEntry.PinInfo.PickerCreatorId, pinEntry.PinInfo.PickerAuthId, pinEntry.PinInfo.AuthNickName);
                }
                //If picker's existence,then use this Picker.
                else
                {
                    // An existing picker is wrapped in a finished task so both branches continue
                    // the same way.
                    newPickerTask = Task<Picker>.Factory.CompletedTask(picker);
                }

                newPickerTask.ContinueWithTCS(tcs,
                    (pinEntryPicker) =>
                    {
                        PingTask(pinEntry, pinEntryPicker, tcs);
                    });
            });
        }

        /// <summary>
        /// Opens a pin with the given picker and completes tcs: archive members open through
        /// OpenZipMemberItem, folders are navigated to, and files open through
        /// OpenLocalOrCloudFile.
        /// </summary>
        private void PingTask(WpfPinEntry pinEntry, Picker picker, TaskCompletionSource<VoidTaskResult> tcs)
        {
            bool result = true;

            // Position of the last "||" in the parse path, or -1 if there is none; only the
            // archive-member branch uses it.
            int index = pinEntry.PinInfo.ParsePath.LastIndexOf("||");

            //zip child item
            if (pinEntry.PinInfo.IsZipItem)
            {
                WPFPinManager.OpenZipMemberItem(picker, pinEntry, index, RootContext)
                    .ContinueWithTCS(tcs, () =>
                    {
                        tcs.TrySetResult();
                    });

                return;
            }

            // Set for folder and file pins, but not for archive members, which return above.
            PinManager.CurrentSelectItem = pinEntry.PinInfo;

            if (!pinEntry.PinInfo.IsFile)//This is cloud folder pin item
            {
                try
                {
                    if (this._isPreLoadingDtStart)
                    {
                        // The lookup id is built the same way PreLoadingCloudView builds it, so a
                        // pinned folder that was preloaded can be found.
                        var folder = picker.ServiceInternal.GetFolderById(pinEntry.PinInfo.EntryId);
                        var id = (new FakePickerFolder(picker.ShortDesc, picker, folder, RootContext.IconImages)).Id;

                        if (this._preLoadingTCSDic.ContainsKey(id) &&
                            this._preLoadingTCSDic[id].Task.Exception == null)
                        {
                            RootViewModel.NavigateToPreLoadingFilePaneCloudView(picker,
                                                           this._preLoadingTaskDic[id],
                                                           this._preLoadingTCSDic[id],
                                                           this._preLoadingCtsDic[id]);
                        }
                        else
                        {
                            // A preload that is missing or faulted falls back to navigating by id;
                            // the pin's stored details are refreshed only when navigation
                            // succeeds.
                            result = RootViewModel.NavigateToFolderByFolderId(picker, pinEntry.PinInfo.EntryId);
                            if (result)
                            {
                                //Refresh pinned item info
                                PinManager.LoadAndUpdatePinEntriesInfo(picker, pinEntry.PinInfo.EntryId);
                            }
                        }
                        // All other preloads are canceled and the bookkeeping is cleared, as when
                        // a root is opened.
                        CancelPreLoadingTasks(id);
                        ResetPreLoadingTimer();
                    }
                    else
                    {
                        result = RootViewModel.NavigateToFolderByFolderId(picker, pinEntry.PinInfo.EntryId);
                        if (result)
                        {
                            //Refresh pinned item info
                            PinManager.LoadAndUpdatePinEntriesInfo(picker, pinEntry.PinInfo.EntryId);
                        }
                    }

                    // A failed navigation is reported as PinItemNotFoundException.
                    if (!result)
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
                    // Only network failures nested as the inner exception are passed through;
                    // every other failure, including folder lookup errors, becomes
                    // PinItemNotFoundException.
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
            else//This is a child item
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
            // Removes the pin through PinManager; this method does not rebuild PinEntries.
            PinManager.UnPinFile(pinEntry.PinInfo);
        }
        #endregion

        /// <summary>
        /// Asks for a destination and copies or moves a recent file there. A successful move also
        /// drops the file from the MRU and records it in RemovedRecentItems.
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

                Picker pickerBase = recentEntry.Picker;
                // CopyTo is the default; SelectFolderPicker may change it to MoveTo through the
                // ref argument.
                SavePickerAction saveAction = SavePickerAction.CopyTo;
                //if a fileEntry's sourceFolder is a copy target,and folder-picker open.occur white space problem
                var destFolder = SelectFolderPicker(pickerBase, ref saveAction);

                // A null destination means no folder was chosen, and nothing happens.
                if (destFolder != null)
                {
                    if (!ValidateDestFolder(destFolder, recentEntry))
                    {
                        return;
                    }

                    DownloadList downloadList = CreateDownLoadList(recentEntry);
                    string[] undoRenameFiles;
                    try
                    {
                        // The undo action is captured by the copy/move call. The MRU entry is
                        // removed only when the call succeeds and the action was a move, because a
                        // copy leaves the source in place.
                        if (PickerManager.Instance.MoveCopyFile(this.Owner, downloadList, destFolder
                            , saveAction == SavePickerAction.MoveTo, MoveCopyOptions.CaptureUndoAction, out undoRenameFiles) &&
                            saveAction == SavePickerAction.MoveTo)
                        {
                            WpfRecentEntry.RemovedRecentItems.Add(WpfRecentEntry.MakeKey(recentEntry.Id, recentEntry.PickerAuthId), recentEntry.MruItemName);
                            this.RemoveRecentExecuteAction(recentEntry);
                        }
                    }
                    catch (Exception ex)
                    {
                        FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex);
            }
        }

        #region Helper
        /// <summary>
        /// Loads the entry, ignoring load errors, and decides whether the file still exists: a
        /// missing entry or parent means it does not, and non-external-cloud files must also exist
        /// on disk. A missing file is reported and removed from the MRU before returning false.
        /// </summary>
        private bool IsRecentEntryExist(WpfRecentEntry recentEntry)
        {
            try
            {
                recentEntry.WaitLoadEntry();
            }
            catch { }

            bool isExist = true;
            // Check for wrong recent files in some conditions, for example: recent files was deleted.
            if (recentEntry.Entry == null || recentEntry.Entry.Parent == null)
            {
                isExist = false;
            }
            else if (PickerManager.Instance.GetPickerType(recentEntry.PickerCreatorId) != PickerType.ExternalCloud)
            {
                isExist = File.Exists((recentEntry.Entry as ILocalItem).PhysicalPath);
            }

            if (isExist == false)
            {
                FlatMessageWindows.DisplayInformationMessage(Owner, string.Format(Resources.ERROR_CLOUD_FILE_NOT_FOUND, recentEntry.Name));
                // This removal is a side effect every caller gets; the recent lists are rebuilt
                // before the caller continues.
                RemoveRecentExecuteAction(recentEntry);
            }

            return isExist;
        }
        /// <summary>
        /// Copying or moving into the file's own parent folder on the same account is refused with
        /// a message.
        /// </summary>
        private bool ValidateDestFolder(IPickerEntry destFolder, WpfRecentEntry recentEntry)
        {
            if (destFolder.Picker.PickerAuthId == recentEntry.PickerAuthId &&
                destFolder.Entry.Id == (recentEntry.Entry as ICloudEntry).Parent.Id)
            {
                FlatMessageWindows.DisplayInformationMessage(Owner, Resources.DRAG_FILE_SOURCE_DESTINATION_ARE_THE_SAME);
                return false;
            }
            return true;
        }

        private DownloadList CreateDownLoadList(WpfRecentEntry recentEntry)
        {
            // Wraps the single recent file in a download list, with an empty string as the third
            // item argument.
            return new DownloadList(new[] { new DownloadItem(recentEntry.Picker, recentEntry.Entry, string.Empty) });
        }

        /// <summary>
        /// Shows any error that reaches this override and returns true for every exception.
        /// </summary>
        protected override bool HandleException(Exception ex)
        {
            FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex);

            return true;
        }

        /// <summary>
        /// Returns the data item of the list item that contains the keyboard focus, or null when
        /// focus is not inside one.
        /// </summary>
        private object GetFocusItemData()
        {
            var focusedElement = System.Windows.Input.Keyboard.FocusedElement as DependencyObject;
            var item = VisualTreeHelperUtils.FindSelfOrAncestor<ListBoxItem>(focusedElement);
            if (item != null)
            {
                return item.DataContext;
            }
            return null;
        }
        /// <summary>
        /// Updates only the first root whose picker has the given creator id; roots without a
        /// picker are skipped.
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
        /// Reloads recents, roots, pins and recent searches. The sort is applied after
        /// InitCloudRoots because that call replaces the roots collection.
        /// </summary>
        public void RefreshCloudProvider(bool refreshRoot)
        {
            this.InitRecentZipFiles();
            this.InitCloudRoots(refreshRoot);
            this.InitPinEntries();
            this.SetCloudListBoxCustomSort();
            this.InitRecentSearchInfos();
        }

        /// <summary>
        /// Asks the entry to authorize, which may prompt with Owner as parent; on success the
        /// ribbon's cloud states are refreshed.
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

        #region PreLoading
        //Mouse is idle 5 seconds,start preloading any cloud's folders.
        public void InitPreLoadingDispatcherTimer()
        {
            // On Vista preloading is never set up, so the dictionaries stay null.
            if (UIFeature.IsVista)
                return;

            // Timers are created only once, so repeated calls do not add more Tick handlers.
            if (this._preLoadingDriveAndCloudDt == null)
            {
                this._preLoadingDriveAndCloudDt = new DispatcherTimer();
                this._preLoadingDriveAndCloudDt.Interval = TimeSpan.FromMilliseconds(_preLoadingTime);
                // Fires once five seconds after starting, preloads, and stops itself.
                this._preLoadingDriveAndCloudDt.Tick += (sender, e) =>
                {
                    this._isPreLoadingDtStart = true;
                    PreLoadingCloudView();

                    this._preLoadingDriveAndCloudDt.Stop();
                };
            }

            if (this._refreshPreLoadingDriveAndCloudDt == null)
            {
                this._refreshPreLoadingDriveAndCloudDt = new DispatcherTimer();
                this._refreshPreLoadingDriveAndCloudDt.Interval = TimeSpan.FromMinutes(_refreshProLoadingTime);
                // Fires every 30 minutes and keeps running: the dictionaries are cleared and the
                // roots and pins are preloaded again.
                this._refreshPreLoadingDriveAndCloudDt.Tick += (sender, e) =>
                {
                    //Refresh total preload tasks.
                    ResetPreLoadingTasks();

                    this._isPreLoadingDtStart = true;
                    PreLoadingCloudView();
                };
            }

            // The dictionaries are also created only once; the reset below needs them to exist.
            if (this._preLoadingTCSDic == null)
            {
                this._preLoadingTCSDic = new Dictionary<string, TaskCompletionSource<PreLoadingFolderParents>>();
            }

            if (this._preLoadingTaskDic == null)
            {
                this._preLoadingTaskDic = new Dictionary<string, Task<WpfCloudFolder>>();
            }

            if (this._preLoadingCtsDic == null)
            {
                this._preLoadingCtsDic = new Dictionary<string, CancellationTokenSource>();
            }

            //Refresh before start Timer.
            ResetPreLoadingTasks();
            // Clears any old bookkeeping before the timers start.
            StartPreLoadingTimer();
        }

        /// <summary>
        /// Starts only the timers that are stopped.
        /// </summary>
        private void StartPreLoadingTimer()
        {
            if (!this._preLoadingDriveAndCloudDt.IsEnabled)
            {
                this._preLoadingDriveAndCloudDt.Start();
            }

            if (!this._refreshPreLoadingDriveAndCloudDt.IsEnabled)
            {
                this._refreshPreLoadingDriveAndCloudDt.Start();
            }            
        }

        /// <summary>
        /// Stops any timer that is running; null checks allow calls before
        /// InitPreLoadingDispatcherTimer has run.
        /// </summary>
        private void StopUnStartedPreLoading()
        {
            if (this._preLoadingDriveAndCloudDt != null && this._preLoadingDriveAndCloudDt.IsEnabled)
            {
                this._preLoadingDriveAndCloudDt.Stop();
            }

            if (this._refreshPreLoadingDriveAndCloudDt != null && this._refreshPreLoadingDriveAndCloudDt.IsEnabled)
            {
                this._refreshPreLoadingDriveAndCloudDt.Stop();
            }
        }

        /// <summary>
        /// Does something only after a tick has started preloading; in that case it stops both
        /// timers and clears the bookkeeping. Restarting the timers is left to
        /// InitPreLoadingDispatcherTimer.
        /// </summary>
        public void ResetPreLoadingTimer()
        {
            if (this._isPreLoadingDtStart)
            {
                //ReStart PreLoading Timer.
                if (this._preLoadingDriveAndCloudDt.IsEnabled)
                {
                    this._preLoadingDriveAndCloudDt.Stop();
                }
                if (this._refreshPreLoadingDriveAndCloudDt.IsEnabled)
                {
                    this._refreshPreLoadingDriveAndCloudDt.Stop();
                }
                ResetPreLoadingTasks();
            }
        }

        /// <summary>
        /// Forgets every registered preload and lowers the started flag, so open actions stop
        /// consulting the dictionaries; the cancellation sources are dropped without being canceled
        /// here.
        /// </summary>
        private void ResetPreLoadingTasks()
        {
            this._preLoadingTCSDic.Clear();
            this._preLoadingTaskDic.Clear();
            this._preLoadingCtsDic.Clear();
            this._isPreLoadingDtStart = false;
        }

        /// <summary>
        /// Cancels every registered preload except the one for folderId, which keeps loading for
        /// the view being opened; any exception from cancellation is ignored.
        /// </summary>
        public void CancelPreLoadingTasks(string folderId)
        {
            try
            {
                if (this._isPreLoadingDtStart)
                {
                    foreach (var id in this._preLoadingCtsDic.Keys)
                    {
                        if (id != folderId)
                        {
                            var cts = this._preLoadingCtsDic[id];
                            // Sources that cannot cancel or are already canceled are skipped.
                            if (cts.Token.CanBeCanceled && !cts.Token.IsCancellationRequested)
                            {                                
                                cts.Cancel();
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Starts preloads for file-system, network, recycle, folder and cloud-service roots, and
        /// for external-cloud roots only when authorized; then for pinned folders.
        /// </summary>
        private void PreLoadingCloudView()
        {
            foreach (var entry in this.RootPickerEntries)
            {
                if (entry.PickerType == PickerType.FileSystem || entry.PickerType == PickerType.Network
                    || entry.PickerType == PickerType.Recycle || entry.PickerType == PickerType.Folder
                    || entry.PickerType == PickerType.CloudService || (entry.PickerType == PickerType.ExternalCloud && entry.IsAuthorized))
                {
                    ExecutePreLoadingCloudView(entry.PickerEntry as IPickerFolder);
                }
            }

            foreach (var pinEntry in this.PinEntries)
            {
                // Only folder pins are preloaded; file pins and archive members are not.
                if (!pinEntry.PinInfo.IsFile && !pinEntry.PinInfo.IsZipItem)
                {
                    Picker picker = PickerManager.Instance.GetPicker(pinEntry.PinInfo.PickerAuthId);
                    if (picker != null)
                    {
                        try
                        {
                            var folder = picker.ServiceInternal.GetFolderById(pinEntry.PinInfo.EntryId);
                            IPickerFolder pickerFolder = new FakePickerFolder(picker.ShortDesc, picker, folder, RootContext.IconImages);

                            // Pinned folders that already have a preload, such as a pin of a root
                            // folder preloaded above, are not loaded twice.
                            if (!_preLoadingTCSDic.ContainsKey(pickerFolder.Id))
                                ExecutePreLoadingCloudView(pickerFolder);
                        }
                        catch (Exception) { }
                    }
                }
            }
        }

        /// <summary>
        /// Registers a preload for one folder, then expands its whole tree in the background. The
        /// result ends in tcs as the folder together with its parents list.
        /// </summary>
        private void ExecutePreLoadingCloudView(IPickerFolder pickerFolder)
        {
            var tcs = new TaskCompletionSource<PreLoadingFolderParents>();
            var rootWpfFolder = new WpfCloudFolder(pickerFolder, CancellationToken.None);
            var newtask = Task<WpfCloudFolder>.Factory.CompletedTask(rootWpfFolder);
            var cts = new CancellationTokenSource();

            // The three entries are registered before the background work starts, so an open
            // action can find them at once.
            this._preLoadingTCSDic.Add(rootWpfFolder.ID, tcs);
            this._preLoadingTaskDic.Add(rootWpfFolder.ID, newtask);
            this._preLoadingCtsDic.Add(rootWpfFolder.ID, cts);

            Task.Factory.StartNew(() =>
            {
                tcs.Execute(() =>
                {
                    // The start task has already finished, so the expansion begins right away on
                    // the UI context with this preload's cancellation token.
                    newtask
                        .ContinueWithTCSInContext(tcs, (folder) =>
                    {
                        //Expand All Folder 
                        folder.ExpandAllLevelTreeView(cts.Token)
                            .ContinueWithTCSInContext(tcs, (parentsList) =>
                                {
                                    // Filled field by field without new, which compiles only
                                    // because PreLoadingFolderParents is a struct.
                                    PreLoadingFolderParents fp;
                                    fp.folder = folder;
                                    fp.parentsList = parentsList;
                                    tcs.TrySetResult(fp);
                                });
                    });
                });
            });
        }
        #endregion PreLoading
        #endregion
        #endregion
    }
}
