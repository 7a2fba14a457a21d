/*
 * Builds the data behind a file pane's root page and handles its commands: a list of recent
 * archive files rebuilt from registry MRU data, the root picker entries from WpfDataManager, and
 * the pinned folders from PinManager, each published through a property that raises a change
 * notification. The constructor runs the init steps in a fixed order, and RefreshCloudProvider
 * repeats them. Keyboard handlers move focus between the recent list, the pinned list, the cloud
 * root list and the add-cloud button through the ListBox references the view assigns. Actions on a
 * recent entry first convert legacy data, authorize its picker and confirm the entry still exists.
 * They then run cloud work through the inherited _executor with a retry strategy and report MRU
 * changes to the host through RootContext.Callback, and a successful rename also registers an undo
 * action that renames the file back.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.IO;
using System.Threading.Tasks;
using CloudStoragePicker.PickerEntry;

using FilePropertiesMessageBox = CloudStoragePicker.V230.WPFUI.Controls.FilePropertiesMessageBox;
using WpfPinEntry = CloudStoragePicker.V215.WPFUI.Model.WpfPinEntry;
using WpfPinEntries = CloudStoragePicker.V215.WPFUI.Model.WpfPinEntries;
using CloudStoragePicker.Properties;
using CloudStoragePicker.V230.WPFUI.Commands;
using CloudStoragePicker.V230.WPFUI.Controls;
using CloudStoragePicker.V230.WPFUI.Model;
using CloudStorageService;

namespace CloudStoragePicker.V230.WPFUI.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class FilePaneRootViewModel : FilePaneViewModelBase, IFilePaneRootPageMessages
    {
        #region variable
        /// <summary>
        /// The landscape and portrait limits are read from the registry in
        /// InitFilePaneRootViewModel, and _maxRecentFiles holds whichever one matches the current
        /// orientation, as chosen by AdjustTabletPCOrientation.
        /// </summary>
        private int _landscapeMaxRecentFiles;
        private int _portraitMaxRecentFiles;
        /// <summary>
        /// Caps how many recent entries CreateRecentFilesList adds; entries past this count are
        /// skipped but kept in the MRU data.
        /// </summary>
        private int _maxRecentFiles;
        private bool _isShowRecentFiles;
        private bool _isShowAddCloudButton;
        private bool _isShowLogoutMenuItem;
        private bool _isShowUndoMenuItem;
        private bool _isShowEditNickName;
        private bool _isShowAddNewAccount;
        private string _undoHeader;
        private WpfRecentEntries _recentEntries;
        private WpfRootPickerEntries _rootPickerEntries;
        private WpfPinEntries _pinEntries;
        private FilePaneRootViewCommandModel _viewModelCommands;
        /// <summary>
        /// Re-entrancy guard for OpenRecentExecuteAction: it stays true while the host callback
        /// that opens a recent file is running.
        /// </summary>
        private bool _isRecentFilesEnter;
        /// <summary>
        /// Attached as CustomSort to the default collection view of RootPickerEntries by
        /// SetCloudListBoxCustomSort.
        /// </summary>
        private FilePanePickerEntryComparer _filePanePickerEntryComparer = new FilePanePickerEntryComparer();
        #endregion

        #region constructor & props

        /// <summary>
        /// The order matters: the MRU limits must be read before InitRecentZipFiles uses
        /// _maxRecentFiles, and the custom sort must be attached after InitCloudRoots, because it
        /// binds to whichever collection instance RootPickerEntries holds at that moment.
        /// </summary>
        public FilePaneRootViewModel(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
            : base(filePaneViewModel, adjustPaneCursor)
        {
            InitFilePaneRootViewModel();
            InitRecentZipFiles();
            InitCloudRoots(false);
            InitPinEntries();

            SetCloudListBoxCustomSort();
        }

        #region UI binding

        /// <summary>
        /// The view assigns these control references. The keyboard and rename handlers dereference
        /// them directly, so they must be set before any of those handlers run.
        /// </summary>
        public ScrollViewer ScrollAroundListBox
        { get; set; }

        public ListBox CloudRootList
        { get; set; }

        public RootPaneListView RecentFilesList
        { get; set; }

        public ListBox PinFoldersList
        { get; set; }

        public DragHilightButton CollapsedButton
        { get; set; }

        public Button ExpandButton
        { get; set; }

        public Button AddCloudButton
        { get; set; }

        #endregion

        /// <summary>
        /// Replacing the instance raises a notification. CreateRecentFilesList refills the existing
        /// instance with Clear and Add, so those changes do not pass through this setter.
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
        /// InitCloudRoots replaces this collection on every call. The custom sort lives on the view
        /// of one specific instance, so it has to be attached again after each replacement, as
        /// RefreshCloudProvider does.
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
        /// InitPinEntries builds a complete new collection and swaps it in here, so bindings see
        /// one replacement instead of many item additions.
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
        /// Set by InitRecentZipFiles only. It becomes true when the MRU info was read and at least
        /// one recent entry survived filtering.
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

        /// <summary>
        /// Computed by ShowOrHideAddButton after the root entries load and after a cloud is
        /// removed.
        /// </summary>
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

        //"Logout"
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

        //"Edit nick name"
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

        //"Add new account..."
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

        //"Undo"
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

        /// <summary>
        /// Created lazily on the first read and cached afterwards. The command model receives this
        /// view model, so its commands call back into the Execute methods defined here.
        /// </summary>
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
        #endregion

        #region init

        /// <summary>
        /// Resets the open guard and reads both MRU limits using HostApp.GlobalKey. It then applies
        /// the current orientation so that _maxRecentFiles is valid before the recent list is
        /// built. An empty RootPickerEntries is created only if none exists yet; InitCloudRoots
        /// replaces it right after.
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
        /// Writes the orientation back to RootContext and selects the matching limit; for example,
        /// with limits 8 and 5, landscape true gives _maxRecentFiles = 8. The recent list is not
        /// rebuilt here, so the new limit takes effect on the next InitRecentZipFiles.
        /// </summary>
        public void AdjustTabletPCOrientation(bool landscape)
        {
            //Even though RootContext.IsLandscape is not changed,
            //still should be called when file pane is active
            RootContext.IsLandscape = landscape;
            _maxRecentFiles = RootContext.IsLandscape
                ? _landscapeMaxRecentFiles
                : _portraitMaxRecentFiles;
        }

        public void SetManageFilePanel()
        {
            _filePaneViewModel.SetManageFilePanel(true);
        }

        /// <summary>
        /// Toggles the expanded state and then focuses the button that reverses it: the collapse
        /// button after expanding, the expand button after collapsing. The host is told the new
        /// state before the manage panel is set.
        /// </summary>
        public void ExpandFilePaneExecuteAction(DragHilightButton collapsedButton, Button expandButton)
        {
            RootContext.IsExpand = !RootContext.IsExpand;
            if (RootContext.IsExpand) collapsedButton.Focus();
            else expandButton.Focus();
            RootContext.Callback.OnFilePaneMaximizeButton(RootContext.IsExpand);
            SetManageFilePanel();
        }

        public void HideFilePaneExecuteAction()
        {
            RootContext.Callback.OnFilePaneHideButton();
        }

        #endregion

        #region recent files
        /// <summary>
        /// When recent archives are disabled, the method returns before touching anything, so
        /// IsShowRecentFiles and RecentEntries keep their previous values.
        /// </summary>
        public void InitRecentZipFiles()
        {
            if (PickerRegeditOperation.IsDisableRecentArchives()) return;

            bool isShowRecentFiles = false;

            Dictionary<string, Object> mruList;
            Object wpfMruList;
            if (PickerRegeditOperation.GetMRUListInfo(out mruList, out wpfMruList))
            {
                // The "as" cast yields null when the stored value is not a byte array.
                // CreateRecentFilesList then finds no indexes and leaves the list empty.
                var wpfCloudsMruList = wpfMruList as byte[];
                CreateRecentFilesList(mruList, wpfCloudsMruList);
                if (RecentEntries != null && RecentEntries.Count != 0) isShowRecentFiles = true;
            }

            // Assigned on every path past the disabled check, so a failed MRU read hides the
            // recent section.
            IsShowRecentFiles = isShowRecentFiles;

        }

        /// <summary>
        /// Rebuilds RecentEntries in MRU order. The byte array supplies the order, and the
        /// dictionary maps each index, as a decimal string, to a path and, under the key "xd" plus
        /// the index, to a packed info string that CloudRecentFile parses.
        /// </summary>
        private void CreateRecentFilesList(Dictionary<string, Object> recentZipFilesInfo, byte[] mruList)
        {
            List<int> mruFileNameIndexes = new List<int>();
            if (mruList != null)
            {
                // Only bytes at even positions are taken as indexes; each following odd byte is
                // skipped. For example, {3, 0, 1, 0} gives indexes 3 then 1.
                for (int i = 0; i < mruList.Length; i += 2)
                {
                    mruFileNameIndexes.Add(mruList[i]);
                }
            }

            if (null == RecentEntries)
            {
                RecentEntries = new WpfRecentEntries();
            }

            RecentEntries.Clear();

            int hiddenEntryCount = 0;
            for (int i = 0; i < mruFileNameIndexes.Count; ++i)
            {
                Object path;
                Object name;

                if (recentZipFilesInfo.TryGetValue(mruFileNameIndexes[i].ToString(), out path))
                {
                    if (recentZipFilesInfo.TryGetValue("xd" + mruFileNameIndexes[i].ToString(), out name))
                    {
                        string pcName;
                        string fileId;
                        string fileName;
                        long fileSize;
                        long fileCompressedSize;
                        Int32 pickerCreatorId;
                        string pickerAuthId;
                        string nickName;
                        if (CloudRecentFile.TryGetContainsFilesInfo(name as string, out fileId, out fileSize, out fileCompressedSize, out fileName, out pickerCreatorId, out pickerAuthId, out nickName, out pcName))
                        {
                            // A creator id of 0 is replaced by one of two fixed ids, chosen by
                            // whether the path starts with a backslash.
                            if (pickerCreatorId == 0)
                            {
                                pickerCreatorId = ((path as string).StartsWith(@"\")
                                  ? 32
                                  : 30);
                            }

                            // An entry whose picker creator is not registered with PickerManager
                            // is skipped before counting. It is neither shown nor removed from the
                            // MRU.
                            if (PickerManager.Instance.GetPickerCreator(pickerCreatorId) == null)
                            {
                                //Provider is not installed, we don't show that recent.
                                continue;
                            }

                            // The counter includes every entry with an installed provider, shown
                            // ones too. With a limit of 5, the first five such entries are added
                            // and every later one is skipped, while staying in the MRU.
                            ++hiddenEntryCount;
                            if (hiddenEntryCount > _maxRecentFiles)
                            {
                                continue;
                            }

                            // An empty pcName falls back to the file name of the path, and an
                            // empty fileName falls back to the full path.
                            var recentEntry = new WpfRecentEntry(path as string,
                                pcName.Length > 0
                                    ? pcName
                                    : Path.GetFileName(path as string), fileId, fileSize, fileCompressedSize,
                                fileName.Length > 0
                                    ? fileName
                                    : path as string,
                                pickerCreatorId, pickerAuthId, nickName);

                            RecentEntries.Add(recentEntry);
                            continue;
                        }
                    }
                }
                // Reached only when the path key, the "xd" key or the info parse fails for an
                // index. The host is then asked to drop that MRU item, using whatever the path
                // lookup produced.
                RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.Remove, path as string);
            }


        }

        #endregion

        #region CloudRoots

        /// <summary>
        /// refreshRoot is passed straight to WpfDataManager. The add button's visibility is
        /// recomputed because the new collection may hide different clouds.
        /// </summary>
        private void InitCloudRoots(bool refreshRoot)
        {
            RootPickerEntries = WpfDataManager.Instance.GetRootPickerFolders(refreshRoot);
            ShowOrHideAddButton();
        }

        /// <summary>
        /// GetDefaultView returns the view shared by every binding to this collection, so sorting
        /// it orders the cloud ListBox without reordering the collection itself. If the view is not
        /// a ListCollectionView, no sort is applied.
        /// </summary>
        private void SetCloudListBoxCustomSort()
        {
            var dataView = CollectionViewSource.GetDefaultView(RootPickerEntries) as ListCollectionView;
            if (dataView != null)
            {
                dataView.CustomSort = _filePanePickerEntryComparer;
            }
        }

        #endregion

        #region pinned entries

        /// <summary>
        /// Wraps each pinned info from PinManager in a WpfPinEntry, keeping PinManager's order.
        /// </summary>
        public void InitPinEntries()
        {
            var entries =
                new WpfPinEntries();

            var pinnedItems = PinManager.GetPinnedInfos();

            foreach (var pinnedItem in pinnedItems)
            {
                var wpfPinnedItem = new WpfPinEntry(pinnedItem);
                entries.Add(wpfPinnedItem);
            }
            PinEntries = entries;
        }

        #endregion

        #region init cloud provider

        /// <summary>
        /// The add button is shown when at least one cloud-type root entry is hidden from the pane,
        /// meaning something is available to add back. Non-cloud entries never count.
        /// </summary>
        private void ShowOrHideAddButton()
        {
            bool visible = false;

            foreach (WpfRootPickerEntry entry in RootPickerEntries)
            {
                if (!entry.IsShowOnFilePane && entry.PickerType == PickerType.Cloud)
                {
                    visible = true;
                    break;
                }
            }
            IsShowAddCloudButton = visible;
        }

        #endregion

        #region keyboard operations
        /// <summary>
        /// GetFocusItemData returns the DataContext of the ListBoxItem that holds keyboard focus,
        /// so Enter only opens when that item is a recent entry.
        /// </summary>
        public void EnterRecentListBoxExecuteAction()
        {
            var wpfRecentEntry = GetFocusItemData() as WpfRecentEntry;
            if (wpfRecentEntry != null)
            {
                OpenRecentExecuteAction(wpfRecentEntry);
            }
        }

        /// <summary>
        /// The first pass finds the focused container, and each later index is tried until a
        /// visible container is found. Null containers are skipped. If nothing follows, focus goes
        /// to the first pinned item and then to the first cloud root item.
        /// </summary>
        public void DownRecentListBoxExecuteAction()
        {
            int count = RecentFilesList.Items.Count;
            int selectedIndex = -1;
            for (int i = 0; i < count; ++i)
            {
                var item = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (selectedIndex == -1)
                {
                    if (item != null && item.IsFocused)
                    {
                        selectedIndex = i;
                    }
                    continue;
                }
                if (item != null && item.IsVisible)
                {
                    item.Focus();
                    return;
                }
            }

            if (PinFoldersList.Items.Count > 0)
            {
                var pinItem = PinFoldersList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                if (pinItem != null && pinItem.IsVisible)
                {
                    pinItem.Focus();
                    return;
                }
            }

            //find RootListBox item
            var rootItem = CloudRootList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (rootItem != null && rootItem.IsVisible)
            {
                rootItem.Focus();
            }
        }

        /// <summary>
        /// While the host callback runs, the flag makes any nested call to this method do nothing.
        /// </summary>
        public void OpenRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (!_isRecentFilesEnter)
            {
                _isRecentFilesEnter = true;

                RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.Open, recentEntry.MruItemName);
                _isRecentFilesEnter = false;
            }
        }

        /// <summary>
        /// Restores the text box from the entry's current Name and leaves edit mode, for either a
        /// recent entry or a root entry. Focus then returns to the enclosing ListViewItem, if there
        /// is one.
        /// </summary>
        public void EscapeEditTextBoxExecuteAction(TextBox editNameTextBox)
        {
            var wpfRecentEntry = editNameTextBox.DataContext as WpfRecentEntry;
            if (null != wpfRecentEntry)
            {
                editNameTextBox.Text = wpfRecentEntry.Name;
                wpfRecentEntry.IsEditingNameMode = false;
            }

            var wpfRootPickerEntry = editNameTextBox.DataContext as WpfRootPickerEntry;
            if (null != wpfRootPickerEntry)
            {
                editNameTextBox.Text = wpfRootPickerEntry.Name;
                wpfRootPickerEntry.IsEditingNameMode = false;
            }

            var item = VisualTreeHelperUtils.FindAncestor<ListViewItem>(editNameTextBox);
            if (item != null)
            {
                item.Focus();
            }

        }

        #endregion

        #region outer operations
        /// <summary>
        /// Removes the item from the host's MRU and then rebuilds the entire recent list from the
        /// registry, so RecentEntries gets fresh entry objects.
        /// </summary>
        public void RemoveRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.Remove, recentEntry.MruItemName);
            InitRecentZipFiles();
        }

        /// <summary>
        /// Nothing happens unless the legacy data conversion succeeds. The ribbon's cloud states
        /// are refreshed after the copy or move attempt.
        /// </summary>
        public void CopyMoveToRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (recentEntry.TransformLegacyData(Owner))
            {
                MoveCopyToExcutor(recentEntry);
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();
            }
        }

        #region rename
        public void RenameRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            TryToRenameRecentExecuteAction(recentEntry);
        }
        /// <summary>
        /// Chooses by the type of the focused item: a recent entry starts a rename, a root entry
        /// starts a nickname edit, and anything else is ignored.
        /// </summary>
        public void DoEditModeExecuteAction()
        {
            object currentDataItem = GetFocusItemData();

            var recentEntry = currentDataItem as WpfRecentEntry;
            if (recentEntry != null)
            {
                TryToRenameRecentExecuteAction(recentEntry);
                return;
            }

            var cloudPickerEntry = currentDataItem as WpfRootPickerEntry;
            if (cloudPickerEntry != null)
            {
                CloudEditNicknameExecuteAction(cloudPickerEntry);
                return;
            }
        }
        /// <summary>
        /// Renaming the archive currently open in the host is refused with a warning. Otherwise the
        /// entry switches to edit mode, and the text box commit later reaches
        /// DoRenameRecentExecuteAction.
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
        /// Compares the entry with the host's original archive path. For cloud pickers that path is
        /// split at the first ";#" into an auth id and a file id; for example, "abc;#F1" gives
        /// "abc" and "F1". Without the separator the file id stays null and the result is false.
        /// </summary>
        private bool CheckSelectedZipFileIsOpened(WpfRecentEntry selectedEntry)
        {
            var origArchivePath = RootContext.Callback.OnFileGetOriginalArchivePath();

            if (PickerManager.Instance.GetPickerType(selectedEntry.PickerCreatorId) == PickerType.Cloud)
            {
                string authId = string.Empty;
                string fileEntryId = null;

                var entries = origArchivePath.IndexOf(";#");
                if (entries != -1)
                {
                    authId = origArchivePath.Substring(0, entries);
                    fileEntryId = origArchivePath.Substring(entries + 2);
                }
                // Both parts must match: the auth id exactly and the file id ignoring case.
                if (fileEntryId != null && selectedEntry.PickerAuthId == authId && selectedEntry.Id.Equals(fileEntryId, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            else
            {
                // For non-cloud pickers the entry's physical path is compared with the archive
                // path, ignoring case.
                if (selectedEntry.Entry != null && String.Equals((selectedEntry.Entry as ILocalItem).PhysicalPath, origArchivePath, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Returns focus to the container of the edited item in the list that owns it, recent or
        /// cloud root.
        /// </summary>
        public void DoEditBoxLoseFocusExecuteAction(Object entry)
        {
            var recentEntry = entry as WpfRecentEntry;
            if (recentEntry != null)
            {
                (RecentFilesList.ItemContainerGenerator.ContainerFromItem(recentEntry) as ListBoxItem).Focus();
                return;
            }

            var pickerEntry = entry as WpfRootPickerEntry;
            if (pickerEntry != null)
            {
                (CloudRootList.ItemContainerGenerator.ContainerFromItem(pickerEntry) as ListBoxItem).Focus();
                return;
            }

        }

        public void DoRenameRecentExecuteAction(WpfRecentEntry recentEntry, TextBox element)
        {
            RenameRecent(recentEntry, element);
        }

        /// <summary>
        /// The stored extension is appended, so the text box edits only the base name. Edit mode
        /// ends before any check. If the legacy conversion or authorization fails, the typed text
        /// stays. If the existence, changed-name or validity check fails, the text reverts to Name.
        /// </summary>
        private void RenameRecent(WpfRecentEntry entry, TextBox element)
        {
            string newName = element.Text + entry.Extension;
            entry.IsEditingNameMode = false;

            if (!entry.TransformLegacyData(Owner))
            {
                return;
            }

            if (IsRecentEntryAuthorized(entry) == false)
            {
                return;
            }

            if (IsRecentEntryExist(entry) && newName != entry.FullName && ValidateName(newName))
            {
                string oldName = entry.Entry.Name;

                // The rename runs through the executor with retries, and its exceptions are
                // ignored. The continuation is scheduled on the synchronization context captured
                // here, so this method has to be called on the UI thread.
                RenameRecentTask(entry, newName).IgnoreExceptions().ContinueWith(task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        // The host receives MruItemName|FullName|OldId|Id. These are read after
                        // the rename completed, so FullName and Id hold the new values.
                        string oldString = entry.MruItemName + "|" + entry.FullName + "|" + entry.OldId + "|" +
                                          entry.Id;
                        RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.Rename, oldString);

                        // The matching recent entry is found by Id. Its file, MRU name and id are
                        // copied into locals so that the undo closure uses the values from this
                        // moment.
                        var renamedEntry = this.GetRecentEntryFormICloudEntry(entry.Entry);
                        if (renamedEntry != null)
                        {
                            ICloudFile cloudFile = renamedEntry.Entry;
                            String mruItemName = renamedEntry.MruItemName;
                            String oldId = renamedEntry.Id;
                            var undoContext = new UndoContext(Resources.ACTION_NAME_RENAME);
                            // The undo action re-authorizes and cancels if that is refused. It
                            // renames the file back to oldName, captured before the rename, and
                            // reports the same pipe-separated format to the host. It then records
                            // the replacement keyed by auth id and the file's id.
                            undoContext.AddUndoAction(replaceList =>
                            {
                                return Task<CloudEntryReplaceList>.Factory.StartNewTCS<CloudEntryReplaceList>(task3 =>
                                {
                                    if (IsRecentEntryAuthorized(renamedEntry) == false)
                                    {
                                        task3.TrySetCanceled();
                                        return;
                                    }

                                    string newString;
                                    cloudFile.Rename(oldName).ContinueWithTCSInContext(task3, result =>
                                    {
                                        newString = mruItemName + "|" + result.Name + "|" + oldId + "|" +
                                                    result.Id;
                                        RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.Rename,
                                            newString);

                                        UndoContext.TriggerOnChange(cloudFile, result, renamedEntry.Picker.PickerAuthId, renamedEntry.Picker.PickerAuthId);
                                        replaceList.Replace(renamedEntry.Picker.PickerAuthId, cloudFile.Id, result);
                                        task3.TrySetResult(replaceList);
                                    });
                                });
                            });
                            UndoContext.AddUndo(undoContext);
                        }
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());

                // Runs right after the rename is started, without waiting for it to finish.
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();

            }
            else
            {
                element.Text = entry.Name;
            }


        }

        /// <summary>
        /// Each entry is loaded with a blocking wait, and entries whose load throws are skipped.
        /// The first entry whose Entry has the same Id is returned, and null is returned when there
        /// is no match or the argument is null.
        /// </summary>
        private WpfRecentEntry GetRecentEntryFormICloudEntry(ICloudEntry entry)
        {
            if (entry != null)
            {
                foreach (WpfRecentEntry wpfRecentEntry in RecentEntries)
                {
                    try
                    {
                        wpfRecentEntry.WaitLoadEntry();
                    }
                    catch
                    {
                        continue;
                    }
                    if (wpfRecentEntry.Entry != null && wpfRecentEntry.Entry.Id == entry.Id)
                    {
                        return wpfRecentEntry;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reserved names and names with invalid file-name characters are rejected with an
        /// exception message. A name with an empty base part, such as ".zip", is rejected with an
        /// empty-name error.
        /// </summary>
        private bool ValidateName(string name)
        {
            if (FilesOpUtils.IsReservedName(name) ||
                name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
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
        /// The duplicate-name check runs first, and the rename only starts if it succeeds; a
        /// validation failure completes the returned task with that failure.
        /// </summary>
        private Task RenameRecentFileTask(WpfRecentEntry recentEntry, string newName)
        {
            return Task.Factory.StartNewTCS(task =>
            {
                ValidateFileName(newName, recentEntry).ContinueWithTCS(task, () =>
                 {
                     recentEntry.Rename(newName).CompleteWithTCS(task);
                 });
            });
        }

        /// <summary>
        /// Loads the entry, lists its parent folder, and fails with CloudDuplicateFileNameException
        /// if a sibling with a different Id has the same name ignoring case. The entry itself is
        /// excluded, so renaming "Report.zip" to "report.zip" passes.
        /// </summary>
        private Task ValidateFileName(string name, WpfRecentEntry recentEntry)
        {
            return Task.Factory.StartNewTCS(task =>
            {
                recentEntry.Entry.Load().ContinueWithTCS(task, () =>
                {
                    recentEntry.Entry.Parent.List().ContinueWithTCS(task, entries =>
                    {
                        //allow user to change the case of file name.
                        foreach (var entry in entries)
                        {
                            if (String.Equals(entry.Name, name, StringComparison.OrdinalIgnoreCase) && entry.Id != recentEntry.Entry.Id)
                            {
                                task.SetException(new CloudDuplicateFileNameException());
                                return;
                            }
                        }
                        task.SetResult();
                    });
                });
            });
        }
        #endregion

        /// <summary>
        /// Runs the rename through the inherited _executor with RetryStrategy.Create(false, 3), and
        /// RenameRecent attaches its continuation to the returned task.
        /// </summary>
        private Task RenameRecentTask(WpfRecentEntry entry, string newName)
        {
            return _executor.Invoke(() => RenameRecentFileTask(entry, newName), RetryStrategy.Create(false, 3));
        }
        #region delete
        /// <summary>
        /// The checks run in this order: legacy conversion, authorization, existence, then the
        /// open-archive check. Only after confirmation is the file deleted and its MRU item
        /// removed, which also rebuilds the list.
        /// </summary>
        public void DeleteRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (!recentEntry.TransformLegacyData(Owner))
            {
                return;
            }

            if (IsRecentEntryAuthorized(recentEntry) == false)
            {
                return;
            }

            if (IsRecentEntryExist(recentEntry) == false)
            {
                return;
            }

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

        /// <summary>
        /// Reads the live Shift state through WinForms. Without Shift, the file goes to the recycle
        /// bin and its key is recorded in RemovedRecentItems. With Shift, the entry's own Delete is
        /// used. Exceptions are shown to the user.
        /// </summary>
        private void Delete(WpfRecentEntry recentEntry)
        {
            try
            {
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();
                if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == 0)
                {
                    var pickerEntry = recentEntry.Picker.CreatePickerFile(recentEntry.Entry, null);
                    _executor.Invoke(() => PickerEntryExtension.MoveEntriesToRecycleBin(new[] { pickerEntry }, Owner, true), RetryStrategy.Create(false, 0));
                    WpfRecentEntry.RemovedRecentItems.Add(WpfRecentEntry.MakeKey(recentEntry.Id, recentEntry.PickerAuthId), recentEntry.MruItemName);
                }
                else
                {
                    _executor.Invoke(() => recentEntry.Delete(false, Owner), RetryStrategy.Create(false, 0));
                }
            }
            catch (Exception ex)
            {
                FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false);
            }
        }

        #endregion

        #region properties
        /// <summary>
        /// Shows properties only for an entry that still exists. The compression ratio is rounded
        /// to whole percent; for example, zipped 250 and unzipped 1000 gives (1 - 0.25) * 100 =
        /// "75%". An unzipped size of 0 gives "0%", so no division takes place.
        /// </summary>
        public void PropertiesRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (!recentEntry.TransformLegacyData(Owner))
            {
                return;
            }

            if (IsRecentEntryExist(recentEntry))
            {
                var filePorperties = new FilePropertiesMessageBox.FileProperties
                {
                    Name = recentEntry.FullName,
                    Type = recentEntry.TypeName,
                    Size = recentEntry.UnZipedSize,
                    CompressedSize = recentEntry.ZipedSize,
                    Ratio =
                        (recentEntry.UnZipedSize > 0
                             ? Math.Round((1 -
                                           ((double)recentEntry.ZipedSize / recentEntry.UnZipedSize)) * 100,
                                          0).ToString()
                             : "0") + "%",
                    Modified = recentEntry.Entry.ModifiedDate,
                    Path = recentEntry.FilePath,
                    Create = recentEntry.Entry.CreateDate,
                    IsFile = true,
                    IsCloud = false
                };

                FilePropertiesMessageBox.ShowDialog(Owner, filePorperties);
            }
        }
        #endregion
        #endregion

        #region cloudPickerEntry operations

        /// <summary>
        /// A set StylusExandMode flag consumes this call: it is cleared and nothing else happens.
        /// An authorized entry navigates to its cloud folder; otherwise a login is started and its
        /// exceptions are ignored.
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
                this.RootViewModel.NavigateToFilePaneCloudView(rootPickerEntry.Picker, (IPickerFolder)rootPickerEntry.PickerEntry);
            }
            else
            {
                LoginCloudExcutor(rootPickerEntry).IgnoreExceptions();
            }
        }

        /// <summary>
        /// Logout is only requested for entries that are currently authorized.
        /// </summary>
        public void LogoutExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            if (rootPickerEntry.IsAuthorized)
            {
                rootPickerEntry.Logout();
            }
        }

        public void LoginExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            LoginCloudExcutor(rootPickerEntry).IgnoreExceptions();
        }

        /// <summary>
        /// Uses RetryStrategy.Create(true, 3), which differs from the rename and nickname paths
        /// that pass false.
        /// </summary>
        private Task LoginCloudExcutor(WpfRootPickerEntry cloud)
        {
            return _executor.Invoke(() => LoginCloudTask(cloud), RetryStrategy.Create(true, 3));
        }

        /// <summary>
        /// After login, on the captured context, the root entry with the same picker entry Id is
        /// marked as shown, along with a flag stored per creator id; this applies only when the
        /// logged-in entry is of cloud type. A SharedFilesRootPickerEntry then navigates straight
        /// to its folder. The task succeeds even when no entry matched.
        /// </summary>
        private Task LoginCloudTask(WpfRootPickerEntry cloud)
        {
            return Task.Factory.StartNewTCS(task =>
            {
                cloud.Login(Owner).ContinueWithTCSInContext(task, wpfPickerEntry =>
                {
                    foreach (var cloudPickerEntry in RootPickerEntries)
                    {
                        if (cloudPickerEntry.PickerEntry.Id == wpfPickerEntry.PickerEntry.Id && wpfPickerEntry.PickerType == PickerType.Cloud)
                        {
                            cloudPickerEntry.IsShowOnFilePane = true;
                            DummyWpfRootPickerEntry.SetShowOnFilePane(wpfPickerEntry.PickerEntry.GetPickerCreatorId(), true);
                            break;
                        }
                    }

                    if (cloud is SharedFilesRootPickerEntry)
                    {
                        this.RootViewModel.NavigateToFilePaneCloudView(cloud.Picker, (IPickerFolder)cloud.PickerEntry);
                    }

                    task.TrySetResult();

                });
            });
        }

        /// <summary>
        /// Hides the entry and clears the per-creator flag only when no other shown entry shares
        /// its creator id. For example, with two accounts of one provider, removing one keeps the
        /// flag. The layout is then updated and the add button recomputed.
        /// </summary>
        public void RemoveCloudExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            rootPickerEntry.IsShowOnFilePane = false;

            bool reset = true;
            foreach (var cloudPickerEntry in _rootPickerEntries)
            {
                if (cloudPickerEntry.IsShowOnFilePane && cloudPickerEntry.PickerEntry.GetPickerCreatorId() == rootPickerEntry.PickerEntry.GetPickerCreatorId())
                {
                    reset = false;
                    break;
                }
            }
            if (reset)
            {
                DummyWpfRootPickerEntry.SetShowOnFilePane(rootPickerEntry.PickerEntry.GetPickerCreatorId(), false);
            }
            ScrollAroundListBox.UpdateLayout();
            ShowOrHideAddButton();
        }

        /// <summary>
        /// Edit mode starts only for entries that report SupportRename; otherwise the request is
        /// ignored.
        /// </summary>
        public void CloudEditNicknameExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            if (rootPickerEntry.SupportRename)
            {
                rootPickerEntry.IsEditingNameMode = true;
            }
        }

        /// <summary>
        /// The nickname rename runs through the executor with retries, and its exceptions are
        /// ignored.
        /// </summary>
        public void DoCloudEditNicknameExecuteAction(WpfRootPickerEntry rootPickerEntry, TextBox textbox)
        {
            _executor.Invoke(() => EditCloudNickname(rootPickerEntry, textbox), RetryStrategy.Create(false, 3)).IgnoreExceptions();
        }

        /// <summary>
        /// Edit mode ends and the trimmed text is used as the nickname.
        /// </summary>
        private Task EditCloudNickname(WpfRootPickerEntry rootPickerEntry, TextBox textbox)
        {
            return Task.Factory.StartNewTCS(task =>
            {
                rootPickerEntry.IsEditingNameMode = false;
                string nickName = textbox.Text.Trim();

                rootPickerEntry.Rename(nickName).ContinueWithTCSTaskInContext(task, task2 =>
                {
                    // The rename's outcome is transferred to the outer task first, so the executor
                    // sees the real result. On success the matching entry's container is focused
                    // after UpdateLayout, which gives the list a chance to generate it. On failure
                    // the text reverts to Name.
                    task2.TransferToTCS(task);
                    if (task2.Status == TaskStatus.RanToCompletion)
                    {
                        var newRootEntry = task2.Result;
                        foreach (var entry in _rootPickerEntries)
                        {
                            if (entry.PickerEntry.Id == newRootEntry.PickerEntry.Id)
                            {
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

        #region keyboard operations
        public void EnterCloudListBoxExecuteAction()
        {
            var cloud = GetFocusItemData() as WpfRootPickerEntry;
            if (cloud != null)
            {
                LoginAndOpenCloudExecuteAction(cloud);
            }
        }

        /// <summary>
        /// Scans backwards for the focused container and then the nearest visible one before it.
        /// From the top of the list, focus falls back to the last pinned item, then the last recent
        /// item.
        /// </summary>
        public void UpCloudListBoxExecuteAction()
        {

            int count = CloudRootList.Items.Count;
            int selectedIndex = -1;
            for (int i = count - 1; i >= 0; --i)
            {
                var item = CloudRootList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (selectedIndex == -1)
                {
                    if (item != null && item.IsFocused)
                    {
                        selectedIndex = i;
                    }
                    continue;
                }
                if (item != null && item.IsVisible)
                {
                    item.Focus();
                    return;
                }
            }

            if (PinFoldersList.Items.Count > 0)
            {
                var pinItem = PinFoldersList.ItemContainerGenerator.ContainerFromIndex(PinFoldersList.Items.Count - 1) as ListBoxItem;
                if (pinItem != null && pinItem.IsVisible)
                {
                    pinItem.Focus();
                    return;
                }
            }

            if (RecentFilesList.Items.Count > 0)
            {
                var recentItem = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(RecentFilesList.Items.Count - 1) as ListBoxItem;
                if (recentItem != null && recentItem.IsVisible)
                {
                    recentItem.Focus();
                }
            }
        }

        /// <summary>
        /// visIndex only changes right before a return, so reaching the check means no visible item
        /// follows the focused one. In that case the surrounding scroller goes to the end and the
        /// add button takes focus.
        /// </summary>
        public void DownCloudListBoxExecuteAction()
        {
            int count = CloudRootList.Items.Count;
            int selectedIndex = -1;
            int visIndex = -1;
            for (int i = 0; i < count; ++i)
            {
                var item = CloudRootList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (selectedIndex == -1)
                {
                    if (item != null && item.IsFocused)
                    {
                        selectedIndex = i;
                    }
                    continue;
                }
                if (item != null && item.IsVisible)
                {
                    visIndex = i;
                    item.Focus();
                    return;
                }
            }
            if (visIndex == -1)
            {
                this.ScrollAroundListBox.ScrollToEnd();
                this.AddCloudButton.Focus();
            }
        }

        public void AddCloudExecuteAction()
        {
            this.RootViewModel.NavigateToFilePaneAddView();
        }
        #endregion

        #endregion

        #region pinEntry operations
        #region keyboard Operation


        /// <summary>
        /// Moves focus to the previous visible pinned item. From the first one, it falls back to
        /// the last recent item.
        /// </summary>
        public void UpPinListBoxExecuteAction()
        {
            int count = PinFoldersList.Items.Count;
            int selectedIndex = -1;
            for (int i = count - 1; i >= 0; --i)
            {
                var item = PinFoldersList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (selectedIndex == -1)
                {
                    if (item != null && item.IsFocused)
                    {
                        selectedIndex = i;
                    }
                    continue;
                }

                if (item != null && item.IsVisible)
                {
                    item.Focus();
                    return;
                }
            }

            if (RecentFilesList.Items.Count > 0)
            {
                var recentItem = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(RecentFilesList.Items.Count - 1) as ListBoxItem;
                if (recentItem != null && recentItem.IsVisible)
                {
                    recentItem.Focus();
                }
            }
        }


        /// <summary>
        /// Moves focus to the next visible pinned item. From the last one, it falls back to the
        /// first cloud root item.
        /// </summary>
        public void DownPinListBoxExecuteAction()
        {
            int count = PinFoldersList.Items.Count;
            int selectedIndex = -1;
            for (int i = 0; i < count; ++i)
            {
                var item = PinFoldersList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (selectedIndex == -1)
                {
                    if (item != null && item.IsFocused)
                    {
                        selectedIndex = i;
                    }
                    continue;
                }
                if (item != null && item.IsVisible)
                {
                    {
                        item.Focus();
                        return;
                    }
                }
            }

            //find RootListBox item
            var rootItem = CloudRootList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (rootItem != null && rootItem.IsVisible)
            {
                rootItem.Focus();
            }

        }

        public void EnterPinListBoxExecuteAction()
        {
            var pinnedEntry = GetFocusItemData() as WpfPinEntry;
            if (pinnedEntry != null)
            {
                OpenPinExecuteAction(pinnedEntry);
            }
        }


        /// <summary>
        /// When no picker exists for the pin's auth id, an account is created and waited on while
        /// pumping messages. A TaskCanceledException inside the failure returns quietly, and any
        /// other error is shown. Navigation that returns false reports PinItemNotFoundException.
        /// </summary>
        public void OpenPinExecuteAction(WpfPinEntry pinEntry)
        {
            if (!pinEntry.PinInfo.TransformLegacyData(Owner))
            {
                return;
            }

            Picker picker = PickerManager.Instance.GetPicker(pinEntry.PinInfo.PickerAuthId);

            if (picker == null)
            {
                try
                {
                    var task = PickerManager.Instance.CreateNewAccount(Owner, pinEntry.PinInfo.PickerCreatorId, pinEntry.PinInfo.PickerAuthId,
                        pinEntry.PinInfo.AuthNickName);
                    task.WaitWithMsgPump();
                    picker = task.Result;
                }
                catch (Exception ex)
                {
                    if (ex.InnerException is TaskCanceledException)
                    {
                        return;
                    }

                    FlatMessageWindows.DipsplayExceptionMessage(Owner, ex, false);
                    return;
                }

            }

            var navigated = RootViewModel.NavigateToFolderByFolderId(picker, pinEntry.PinInfo.EntryId, null);
            if (!navigated)
            {
                FlatMessageWindows.DipsplayExceptionMessage(Owner, new PinItemNotFoundException(), false);
            }
        }

        #endregion
        /// <summary>
        /// Only PinManager is updated here; PinEntries changes the next time InitPinEntries runs.
        /// </summary>
        public void UnpinExecuteAction(WpfPinEntry pinEntry)
        {
            PinManager.UnPinFile(pinEntry.PinInfo);
        }


        #endregion

        #region copyOrMove

        /// <summary>
        /// Copy is passed as the default action, and SelectFolderPicker can change it through ref.
        /// The same-folder case is rejected, and a single-item download list is sent with the
        /// replace-on-duplicate policy. After a successful move the key is recorded and the item
        /// dropped from the MRU. The outer catch covers failures in the checks and the folder
        /// selection.
        /// </summary>
        private void MoveCopyToExcutor(WpfRecentEntry recentEntry)
        {
            try
            {
                if (IsRecentEntryAuthorized(recentEntry) == false)
                {
                    return;
                }

                if (IsRecentEntryExist(recentEntry) == false)
                {
                    return;
                }

                Picker picker = recentEntry.Picker;

                SavePickerAction saveAction = SavePickerAction.Copy;
                IPickerEntry folder = SelectFolderPicker(picker, ref saveAction, null);

                if (folder != null)
                {
                    if (ValidateDestFolder(folder, recentEntry) == false)
                    {
                        return;
                    }

                    DownloadList list = CreateDownLoadList(recentEntry);
                    try
                    {
                        string[] superceedFiles;

                        bool ret = PickerManager.Instance.MoveCopyFile(Owner, list, folder, saveAction == SavePickerAction.Move,
                            MoveCopyOptions.DuplicatedNameReplacePolicy, out superceedFiles, false);

                        if (ret)
                        {
                            if (saveAction == SavePickerAction.Move)
                            {
                                WpfRecentEntry.RemovedRecentItems.Add(WpfRecentEntry.MakeKey(recentEntry.Id, recentEntry.PickerAuthId), recentEntry.MruItemName);
                                RemoveRecentExecuteAction(recentEntry);
                            }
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
        /// Load errors are swallowed, and the entry counts as missing when Entry or its Parent is
        /// null. Non-cloud entries must also exist on disk. A missing entry is reported and removed
        /// from the MRU, and callers rely on that side effect.
        /// </summary>
        private bool IsRecentEntryExist(WpfRecentEntry recentEntry)
        {
            try
            {
                recentEntry.WaitLoadEntry();
            }
            catch
            {
            }

            bool exist = true;
            if (recentEntry.Entry == null || recentEntry.Entry.Parent == null)
            {
                exist = false;
            }
            else if (PickerManager.Instance.GetPickerType(recentEntry.PickerCreatorId) != PickerType.Cloud)
            {
                exist = System.IO.File.Exists((recentEntry.Entry as ILocalItem).PhysicalPath);
            }

            if (!exist)
            {
                FlatMessageWindows.DisplayInformationMessage(Owner,
                                                 String.Format(CloudStoragePicker.Properties.Resources.ERROR_CLOUD_FILE_NOT_FOUND,
                                                               recentEntry.Name));
                RemoveRecentExecuteAction(recentEntry);
            }

            return exist;
        }

        /// <summary>
        /// Rejects a destination that is the entry's own parent folder under the same auth id.
        /// </summary>
        private bool ValidateDestFolder(IPickerEntry destFolder, WpfRecentEntry recentEntry)
        {
            if (destFolder.Picker.PickerAuthId == recentEntry.PickerAuthId &&
                destFolder.Entry.Id == recentEntry.Entry.Parent.Id)
            {
                FlatMessageWindows.DisplayInformationMessage(Owner,
                                                 Resources.DRAG_FILE_SOURCE_DESTINATION_ARE_THE_SAME);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Wraps the one entry, with an empty string and false as the remaining DownloadItem
        /// arguments.
        /// </summary>
        private DownloadList CreateDownLoadList(WpfRecentEntry recentEntry)
        {
            DownloadList downloadList = new DownloadList(new DownloadItem[]{new DownloadItem(recentEntry.Picker,
                            recentEntry.Entry, string.Empty, false)});

            return downloadList;
        }

        #endregion

        #region common access function

        /// <summary>
        /// Shows the exception to the user and returns true for every exception.
        /// </summary>
        protected override bool HandleException(Exception ex)
        {
            FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false);
            return true;
        }

        private Object GetFocusItemData()
        {
            DependencyObject focusedItem = Keyboard.FocusedElement as DependencyObject;
            var focusedListBoxItem = VisualTreeHelperUtils.FindSelfOrAncestor<ListBoxItem>(focusedItem);
            if (focusedListBoxItem != null)
            {
                return focusedListBoxItem.DataContext;
            }
            return null;
        }

        /// <summary>
        /// Only the first root entry whose picker has the given creator id is updated. Entries
        /// without a picker are skipped.
        /// </summary>
        public void UpdateCloudState(int spid, bool isAuth)
        {
            foreach (var entry in RootPickerEntries)
            {
                if (entry.Picker != null && entry.Picker.PickerCreatorId == spid)
                {
                    entry.UpdateCloudState(isAuth);
                    break;
                }
            }
        }

        /// <summary>
        /// Repeats the constructor's load order. The sort is attached again because InitCloudRoots
        /// replaces the collection the previous sort was attached to.
        /// </summary>
        public void RefreshCloudProvider(bool refreshRoot)
        {
            this.InitRecentZipFiles();
            this.InitCloudRoots(refreshRoot);
            this.InitPinEntries();
            this.SetCloudListBoxCustomSort();
        }

        /// <summary>
        /// Authorization may show UI owned by Owner. On success the ribbon's cloud states are
        /// refreshed before returning true.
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
    }
}
