/*
 * Drives the root page of the file pane. It builds three bound collections: recent archives from
 * the MRU data returned by PickerRegeditOperation, cloud root entries from WpfDataManager, and
 * pinned folders from PinManager. It also exposes the visibility flags and labels the view binds
 * to, and handles user actions on each list. The constructor and RefreshCloudProvider run the same
 * sequence: recent files, cloud roots, pins, then the custom sort. Rename, delete, copy/move and
 * properties actions on recent entries first pass TransformLegacyData and an existence check, and
 * all but properties also an authorization check. Slow work runs through the inherited _executor,
 * and results come back on the UI context to update the lists or the host through
 * RootContext.Callback.
 */
using IFilePaneRootPageMessages = CloudStoragePicker.V230.WPFUI.IFilePaneRootPageMessages;
using WpfRecentEntry = CloudStoragePicker.V230.WPFUI.Model.WpfRecentEntry;
using WpfRecentEntries = CloudStoragePicker.V230.WPFUI.Model.WpfRecentEntries;
using WpfPinEntry = CloudStoragePicker.V215.WPFUI.Model.WpfPinEntry;
using WpfPinEntries = CloudStoragePicker.V215.WPFUI.Model.WpfPinEntries;
using FilePropertiesMessageBox = CloudStoragePicker.V230.WPFUI.Controls.FilePropertiesMessageBox;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.V225.WPFUI.Commands;
using CloudStoragePicker.V225.WPFUI.Controls;
using CloudStoragePicker.V225.WPFUI.Model;
using CloudStorageService;

namespace CloudStoragePicker.V225.WPFUI.ViewModel
{
    /// <summary>
    /// View model for the root page; it implements the page messages interface so the view can
    /// route keyboard, menu and edit events to the ExecuteAction methods below.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true , ApplyToMembers = true)]
    internal class FilePaneRootViewModel : FilePaneViewModelBase, IFilePaneRootPageMessages
    {
        #region Properties

        // Variable
        private int _landscapeMaxRecentFiles;
        /// <summary>
        /// Limits read once at startup; _maxRecentFiles holds whichever of the two matches the
        /// current orientation and caps how many recent entries CreateRecentFilesList adds.
        /// </summary>
        private int _portraitMaxRecentFiles;
        private int _maxRecentFiles;
        /// <summary>
        /// One comparer instance is reused each time a new root collection is sorted.
        /// </summary>
        private FilePanePickerEntryComparer _filePanePickerEntryComparer = new FilePanePickerEntryComparer();

        // WPF Control
        public ScrollViewer ScrollAroundListBox { get; set; }
        /// <summary>
        /// These control references are set by the view and are needed by the focus-moving
        /// handlers; calling those handlers before assignment would dereference null.
        /// </summary>
        public ListBox CloudRootList { get; set; }
        public RootPaneListView RecentFilesList { get; set; }
        public ListBox PinFoldersList { get; set; }
        public DragHilightButton CollapsedButton { get; set; }
        public Button ExpandButton { get; set; }
        public Button AddCloudButton { get; set; }

        // View Notify
        private bool _isShowRecentFiles;
        private bool _isShowAddCloudButton;
        private bool _isShowLogoutMenuItem;
        private bool _isShowUndoMenuItem;
        private bool _isShowEditNickName;
        private bool _isShowAddNewAccount;
        private string _undoHeader;
        private string _addCloudNames;
        private WpfRecentEntries _recentEntries;
        private WpfRootPickerEntries _rootPickerEntries;
        private WpfPinEntries _pinEntries;

        // Commands
        private FilePaneRootViewCommandModel _viewModelCommands;
        /// <summary>
        /// Guard flag that stops a second open request from starting while OpenRecentExecuteAction
        /// is still inside the host callback.
        /// </summary>
        private bool _isRecentFilesEnter;


        [System.Reflection.Obfuscation(Exclude = true)]
        public WpfRecentEntries RecentEntries
        {
            get => _recentEntries;
            // Only changes of the collection reference raise a notification; adding or removing
            // items inside the same collection relies on the collection's own change events. The
            // other properties below follow the same compare-then-notify pattern.
            private set
            {
                if (_recentEntries != value)
                {
                    _recentEntries = value;
                    Notify("RecentEntries");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public WpfRootPickerEntries RootPickerEntries
        {
            get => _rootPickerEntries;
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
            get => _pinEntries;
            private set
            {
                if (_pinEntries != value)
                {
                    _pinEntries = value;
                    Notify("PinEntries");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowRecentFiles
        {
            get => _isShowRecentFiles;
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
        public bool IsShowAddCloudButton
        {
            get => _isShowAddCloudButton;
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
            get => _isShowLogoutMenuItem;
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
        public bool IsShowEditNickName
        {
            get => _isShowEditNickName;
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
            get => _isShowAddNewAccount;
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
        public string AddCloudNames
        {
            get => _addCloudNames;
            set
            {
                if (_addCloudNames != value)
                {
                    _addCloudNames = value;
                    Notify("AddCloudNames");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowUndoMenuItem
        {
            get => _isShowUndoMenuItem;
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
            get => _undoHeader;
            set
            {
                if (_undoHeader != value)
                {
                    _undoHeader = value;
                    Notify("UndoHeader");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public FilePaneRootViewCommandModel ViewModelCommands
        {
            // Created lazily on first access and cached, so every binding shares one command model
            // bound to this instance.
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

        #region Constructor Function
        public FilePaneRootViewModel(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor) : base(filePaneViewModel, adjustPaneCursor)
        {
            // Order matters: InitFilePaneRootViewModel loads the recent-file limits that
            // InitRecentZipFiles uses, and SetCloudListBoxCustomSort must run after InitCloudRoots
            // has assigned the collection whose default view gets sorted.
            InitFilePaneRootViewModel();
            InitRecentZipFiles();
            InitCloudRoots(false);
            InitPinEntries();
            SetCloudListBoxCustomSort();
        }

        private void InitFilePaneRootViewModel()
        {
            _isRecentFilesEnter = false;
            // Reads both limits before AdjustTabletPCOrientation picks one, so _maxRecentFiles is
            // valid before the first recent list is built.
            PickerRegeditOperationForWPF.GetWPFMaxMRU(out _landscapeMaxRecentFiles, out _portraitMaxRecentFiles, HostApp.GlobalKey);
            AdjustTabletPCOrientation(RootContext.IsLandscape);
            // Ensures bindings see an empty collection at first; InitCloudRoots replaces it
            // shortly after.
            if (RootPickerEntries == null)
            {
                RootPickerEntries = new WpfRootPickerEntries();
            }
        }

        /// <summary>
        /// Only stores the orientation and picks the limit; the recent list is not rebuilt here, so
        /// the new cap applies at the next InitRecentZipFiles. Example: with limits 10 landscape
        /// and 6 portrait, passing false sets the cap to 6.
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

        public void ExpandFilePaneExecuteAction(DragHilightButton collapsedButton, Button expandButton)
        {
            // Toggles the state, then focuses the button that reverses it: the collapse button
            // after expanding, the expand button after collapsing. The host is told the new state
            // before the manage panel is set.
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

        public void HideFilePaneExecuteAction()
        {
            RootContext.Callback.OnFilePaneHideButton();
        }

        #endregion

        #region Recent Zip Function

        /// <summary>
        /// Rebuilds the recent list from the MRU data and shows the section only when at least one
        /// entry survives. When recent archives are disabled it returns at once, leaving the list
        /// and IsShowRecentFiles as they were.
        /// </summary>
        public void InitRecentZipFiles()
        {
            if (PickerRegeditOperation.IsDisableRecentArchives())
            {
                return;
            }

            bool show = false;
            Dictionary<string, object> recentZipFilesInfo = new Dictionary<string, object>();
            object keysList;
            if (PickerRegeditOperation.GetMRUListInfo(out recentZipFilesInfo, out keysList))
            {
                // If the key list is not a byte array, mruList is null, no keys are read, and the
                // list ends up cleared and hidden.
                byte[] mruList = keysList as byte[];
                CreateRecentFilesList(recentZipFilesInfo, mruList);
                if (RecentEntries != null && RecentEntries.Count != 0)
                {
                    show = true;
                }
            }
            IsShowRecentFiles = show;
        }

        /// <summary>
        /// Builds RecentEntries in MRU order. Each key has a plain value (the file) and an
        /// "xd"-prefixed value with the details; entries whose picker creator is unknown, or that
        /// are past the cap, are skipped. Entries lacking details are reported to the host for
        /// removal.
        /// </summary>
        private void CreateRecentFilesList(Dictionary<string, object> recentZipFilesInfo, byte[] mruList)
        {
            List<int> keys = new List<int>();
            if (mruList != null)
            {
                // Only bytes at even indexes become keys. Example: bytes {3, 0, 1, 0} yield keys 3
                // and 1, looked up as "3"/"xd3" and then "1"/"xd1".
                for (var i = 0; i < mruList.Length; i += 2)
                {
                    keys.Add(mruList[i]);
                }
            }

            if (RecentEntries == null)
            {
                RecentEntries = new WpfRecentEntries();
            }
            // The existing collection is cleared and refilled rather than replaced, so the
            // RecentEntries notification does not fire on a rebuild.
            RecentEntries.Clear();

            int showCount = 0;
            for (var i = 0; i < keys.Count; i++)
            {
                object file, xdfile;
                if (recentZipFilesInfo.TryGetValue(keys[i].ToString(), out file))
                {
                    string originalPath;
                    string id;
                    string displayName;
                    long createTicks;
                    long modifyTicks;
                    int pickerId;
                    string authorizeKey;
                    string cloudDisplayName;
                    if (recentZipFilesInfo.TryGetValue("xd" + keys[i], out xdfile) && CloudRecentFile.TryGetContainsFilesInfo(xdfile as string, out id, out createTicks, out modifyTicks, out displayName, out pickerId, out authorizeKey, out cloudDisplayName, out originalPath))
                    {
                        // A zero picker id is replaced based on the file path: 32 when it starts
                        // with a backslash, otherwise 30.
                        if (pickerId == 0)
                        {
                            if ((file as string).StartsWith(@"\"))
                            {
                                pickerId = 32;
                            }
                            else
                            {
                                pickerId = 30;
                            }
                        }
                        if (PickerManager.Instance.GetPickerCreator(pickerId) == null)
                        {
                            continue;
                        }
                        // showCount counts only entries with a known picker, so skipped pickers do
                        // not use up the cap. Example: with a cap of 5 and 7 usable entries, the
                        // last 2 are skipped here but are not sent for removal.
                        showCount++;
                        if (showCount > _maxRecentFiles)
                        {
                            continue;
                        }
                        // Falls back to the file name of the stored path when the detail path is
                        // empty, and to the full stored path when the display name is empty.
                        WpfRecentEntry recentEntry = new WpfRecentEntry((string)file, originalPath.Length > 0 ? originalPath : Path.GetFileName((string)file),
                                                                        id, createTicks, modifyTicks, displayName.Length > 0 ? displayName : (string)file, pickerId, authorizeKey, cloudDisplayName);

                        RecentEntries.Add(recentEntry);
                        continue;
                    }
                }

                // Reached when either lookup or the detail parse fails; the host is asked to drop
                // that MRU item.
                RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.Remove, (string)file);
            }
        }

        public void EnterRecentListBoxExecuteAction()
        {
            WpfRecentEntry recentEntry = GetFocusItemData() as WpfRecentEntry;
            if (recentEntry != null)
            {
                OpenRecentExecuteAction(recentEntry);
            }
        }

        /// <summary>
        /// Finds the focused container, then focuses the next visible one after it. If none is
        /// found, focus moves to the first pin item, and otherwise to the first cloud item.
        /// Containers that are not generated come back as null and are skipped.
        /// </summary>
        public void DownRecentListBoxExecuteAction()
        {
            // Down Arrow to Recent List
            var count = RecentFilesList.Items.Count;
            int selected = -1;
            for (int i = 0; i < count; i++)
            {
                ListBoxItem item = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (selected == -1)
                {
                    if (item != null && item.IsFocused)
                    {
                        selected = i;
                    }
                }
                else if (item != null && item.IsVisible)
                {
                    item.Focus();
                    return;
                }
            }

            // Down Arrow to Pin List
            if (PinFoldersList.Items.Count > 0)
            {
                ListBoxItem item = PinFoldersList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                if (item != null && item.IsVisible)
                {
                    item.Focus();
                    return;
                }
            }

            // Down Arrow to Cloud List
            ListBoxItem item1 = CloudRootList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (item1 != null && item1.IsVisible)
            {
                item1.Focus();
            }
        }

        public void OpenRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            // The host callback may run for a while; while the flag is set, a repeated Enter or
            // click is ignored instead of opening the file twice.
            if (!_isRecentFilesEnter)
            {
                _isRecentFilesEnter = true;
                RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.Open, recentEntry.MruItemName);
                _isRecentFilesEnter = false;
            }
        }

        /// <summary>
        /// Cancels editing for whichever entry type is the text box's data context by restoring the
        /// stored name, then returns focus to the enclosing list item, if there is one.
        /// </summary>
        public void EscapeEditTextBoxExecuteAction(TextBox editNameTextBox)
        {
            WpfRecentEntry entry = editNameTextBox.DataContext as WpfRecentEntry;
            if (entry != null)
            {
                editNameTextBox.Text = entry.Name;
                entry.IsEditingNameMode = false;
            }

            WpfRootPickerEntry rootEntry = editNameTextBox.DataContext as WpfRootPickerEntry;
            if (rootEntry != null)
            {
                editNameTextBox.Text = rootEntry.Name;
                rootEntry.IsEditingNameMode = false;
            }

            var listViewItem = VisualTreeHelperUtils.FindAncestor<ListViewItem>(editNameTextBox);
            if (listViewItem != null)
            {
                // Focus back
                listViewItem.Focus();
            }
        }

        /// <summary>
        /// Removal goes to the host first, then the whole list is rebuilt from the updated MRU
        /// data; many flows below end here, including IsRecentEntryExist when a file is gone.
        /// </summary>
        public void RemoveRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.Remove, recentEntry.MruItemName);
            // Remove recent and recreate recent files
            InitRecentZipFiles();
        }

        public void CopyMoveToRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            // The ribbon refresh runs whenever the legacy transform succeeds, even if
            // MoveCopyToExcutor returns early.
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
        /// Routes the edit request by the focused item: a recent entry starts a rename, and a cloud
        /// root starts a nickname edit. Anything else is ignored.
        /// </summary>
        public void DoEditModeExecuteAction()
        {
            var selectedItemData = GetFocusItemData();

            var recentEntry = selectedItemData as WpfRecentEntry;
            if (recentEntry != null)
            {
                TryToRenameRecentExecuteAction(recentEntry);
                return;
            }

            var rootEntry = selectedItemData as WpfRootPickerEntry;
            if (rootEntry != null)
            {
                CloudEditNicknameExecuteAction(rootEntry);
                return;
            }
        }

        private void TryToRenameRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            // Only an entry that still exists and is the archive currently open blocks editing,
            // with a warning; otherwise edit mode is switched on.
            if (IsRecentEntryExist(recentEntry))
            {
                if (CheckSelectedZipFileIsOpened(recentEntry))
                {
                    FlatMessageWindows.DisplayWarningMessage(RootContext.Owner, Properties.Resources.WARNING_FILE_PANE_NOT_RENAME_OPENED_FILE);
                    return;
                }
            }

            recentEntry.IsEditingNameMode = true;
        }

        /// <summary>
        /// Decides whether the selected recent entry is the archive the host has open. For cloud
        /// pickers the host path is expected as "authKey;#id", split at the first ";#". For
        /// example, "K1;#AbC" gives auth key "K1" and id "AbC". The auth key must match exactly and
        /// the id ignoring case. Other pickers compare physical paths ignoring case.
        /// </summary>
        private bool CheckSelectedZipFileIsOpened(WpfRecentEntry selectedEntry)
        {
            var currentZipPath = RootContext.Callback.OnFileGetOriginalArchivePath();

            // relocate to exdend this logic to picker to check as it's Cloud type special that need check between primary file and original file, the file name can be different.
            if (PickerManager.Instance.GetPickerType(selectedEntry.PickerCreatorId) == PickerType.Cloud)
            {
                var recentEntryAuthKey = String.Empty;
                string recentEntryId = null;
                var separatePosition = currentZipPath.IndexOf(";#");
                if (separatePosition != -1)
                {
                    recentEntryAuthKey = currentZipPath.Substring(0, separatePosition);
                    recentEntryId = currentZipPath.Substring(separatePosition + 2);
                }

                // A host path without ";#" leaves the id null, so a cloud entry is never reported
                // as open in that case.
                if (recentEntryId != null)
                {
                    if (selectedEntry.PickerAuthId == recentEntryAuthKey && selectedEntry.Id.Equals(recentEntryId, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            else if (selectedEntry.Entry != null && String.Equals((selectedEntry.Entry as ILocalItem).PhysicalPath, currentZipPath, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns focus from the edit box to the list item of the edited entry, looking it up in
        /// the list that holds that entry type.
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
        /// Commits an inline rename. The extension is re-added, so typing "report" for "a.zip"
        /// yields "report.zip". Edit mode ends first. The rename runs only if the entry passes the
        /// legacy transform, authorization and existence checks, the name actually changes, and
        /// ValidateName accepts it. Otherwise only the text is restored, in the final else.
        /// </summary>
        private void RenameRecent(WpfRecentEntry entry, TextBox element)
        {
            string newName = element.Text + entry.Extension;
            entry.IsEditingNameMode = false;

            if (!entry.TransformLegacyData(Owner))
            {
                return;
            }

            if (!IsRecentEntryAuthorized(entry))
            {
                return;
            }

            if (IsRecentEntryExist(entry) && newName != entry.FullName && ValidateName(newName))
            {
                String oldName = entry.Entry.Name;
                // Exceptions are swallowed by IgnoreExceptions; the continuation runs on the UI
                // context and acts only on a successful rename.
                RenameRecentTask(entry, newName).IgnoreExceptions().ContinueWith(task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        // The host receives the rename as a pipe-joined label: MRU item name, full
                        // name, old id and id.
                        String oldLabel = entry.MruItemName + "|" + entry.FullName + "|" + entry.OldId + "|" + entry.Id;
                        RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.Rename, oldLabel);
                        //Refresh MRU with CloudEntryReplaceList.
                        WpfRecentEntry newEntry = GetRecentEntryFormICloudEntry(entry.Entry);
                        if (newEntry != null)
                        {
                            var renamedEntry = newEntry.Entry;
                            var mruItemName = newEntry.MruItemName;
                            var oldId = newEntry.Id;
                            UndoContext undoContext = new UndoContext(Properties.Resources.ACTION_NAME_RENAME);
                            // The undo action re-checks authorization, cancelling if it fails, and
                            // then renames back to oldName. It reports the new label to the host,
                            // raises the change notification and records the id swap in the
                            // replace list before completing.
                            undoContext.AddUndoAction(replaceList =>
                            {
                                return
                                    TaskFactoryExtension.StartNewTCS(Task<CloudEntryReplaceList>.Factory, tcs =>
                                    {
                                        if (!IsRecentEntryAuthorized(newEntry))
                                        {
                                            tcs.TrySetCanceled();
                                            return;
                                        }

                                        renamedEntry.Rename(oldName)
                                            .ContinueWithTCSInContext(tcs, result =>
                                            {
                                                var newLabel = mruItemName + "|" + result.Name + "|" + oldId + "|" + result.Id;
                                                RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.Rename, newLabel);
                                                UndoContext.TriggerOnChange(renamedEntry, result, newEntry.Picker.PickerAuthId, newEntry.Picker.PickerAuthId, false);
                                                replaceList.Replace(newEntry.Picker.PickerAuthId, renamedEntry.Id, result);
                                                // Complete task
                                                tcs.TrySetResult(replaceList);
                                            });
                                    });
                            }, default(IPickerEntryInfo));

                            UndoContext.AddUndo(undoContext, false);
                        }
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
                // Runs as soon as the rename is started, not when it completes.
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();
            }
            else
            {
                element.Text = entry.Name;
            }
        }

        /// <summary>
        /// Returns the first recent entry whose loaded cloud entry has the same Id. Items that fail
        /// to load are skipped, and a null argument or no match gives null.
        /// </summary>
        private WpfRecentEntry GetRecentEntryFormICloudEntry(ICloudEntry entry)
        {
            if (entry != null)
            {
                foreach (var item in RecentEntries)
                {
                    try
                    {
                        item.WaitLoadEntry();
                    }
                    catch
                    {
                        continue;
                    }
                    if (item.Entry != null && item.Entry.Id == entry.Id)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Rejects reserved names and invalid file-name characters with an exception message, then
        /// names whose base is empty. Example: an empty text box plus ".zip" gives ".zip", whose
        /// name without extension is empty, so the empty-name error is shown.
        /// </summary>
        private bool ValidateName(String name)
        {
            if (FilesOpUtils.IsReservedName(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, new CloudInvaildFileNameException(), false);
                return false;
            }

            if (Path.GetFileNameWithoutExtension(name) == String.Empty)
            {
                FlatMessageWindows.DisplayErrorMessage(RootContext.Owner, Properties.Resources.ERROR_EMPTY_NAME);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validation must finish before the rename starts; a failure in either step faults the
        /// returned task through the shared completion source.
        /// </summary>
        private Task RenameRecentFileTask(WpfRecentEntry recentEntry, String newName)
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory, tcs =>
            {
                ValidateFileName(newName, recentEntry).
               ContinueWithTCS(tcs,
               () =>
               {
                   // Name valid
                   recentEntry.Rename(newName).CompleteWithTCS(tcs);
               });
            });
        }

        /// <summary>
        /// Loads the entry, lists its parent folder and fails with CloudDuplicateFileNameException
        /// if another item has the same name ignoring case. The entry itself is excluded by Id, so
        /// changing only the letter case, such as "a.zip" to "A.zip", passes.
        /// </summary>
        private Task ValidateFileName(String name, WpfRecentEntry recentEntry)
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory, tcs =>
            {
                recentEntry.Entry.Load().
                ContinueWithTCS(tcs, () =>
                {
                    recentEntry.Entry.Parent.List().ContinueWithTCS(tcs, (entries) =>
                    {
                        foreach (var entry in entries)
                        {
                            if ((String.Compare(entry.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                                && (entry.Id != recentEntry.Entry.Id))
                            {
                                tcs.SetException(new CloudDuplicateFileNameException());
                                return;
                            }
                        }

                        // Name not duplicated
                        tcs.SetResult();
                    });
                });
            });
        }

        private Task RenameRecentTask(WpfRecentEntry entry, String newName)
        {
            // Runs the validate-and-rename sequence through the shared executor with
            // RetryStrategy.Create(false, 3, 500).
            return _executor.Invoke(() =>
            {
                return RenameRecentFileTask(entry, newName);
            }, RetryStrategy.Create(false, 3, 500));
        }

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

            // The existence check may already remove a missing entry from the list; an entry open
            // in the host is refused with a warning before any confirmation is shown.
            if (IsRecentEntryExist(recentEntry))
            {
                if (CheckSelectedZipFileIsOpened(recentEntry))
                {
                    FlatMessageWindows.DisplayWarningMessage(RootContext.Owner, CloudStoragePickerPaneUI.Properties.Resources.WARNING_FILE_PANE_NOT_DELETE_OPENED_FILE);
                    return;
                }
            }

            if (FlatMessageWindows.DisplayConfirmationMessage(RootContext.Owner, Properties.Resources.DELETE_FILE_FOLDER_CONFIRM))
            {
                // After deletion the entry is dropped from the MRU and the list is rebuilt.
                Delete(recentEntry);
                RemoveRecentExecuteAction(recentEntry);
            }
        }

        private void Delete(WpfRecentEntry recentEntry)
        {
            try
            {
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();
                // Without Shift the file is moved to the recycle bin and recorded in
                // RemovedRecentItems under its id and auth key. With Shift held, the entry's own
                // Delete is used and nothing is recorded.
                if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == 0)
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
            catch (System.Exception ex)
            {
                FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false);
            }
        }

        /// <summary>
        /// Shows a properties dialog only for an entry that still exists. Values come from the
        /// recent entry and its loaded cloud entry.
        /// </summary>
        public void PropertiesRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (!recentEntry.TransformLegacyData(Owner))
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
                // Ratio is the space saved as a rounded percentage. Example: compressed 250 and
                // uncompressed 1000 give 1 - 0.25 = 0.75, shown as "75%". An uncompressed size of
                // 0 gives "0%".
                properties.Ratio = (recentEntry.UnZipedSize > 0 ? System.Math.Round((1 - (double)recentEntry.ZipedSize / (double)recentEntry.UnZipedSize) * 100).ToString() : "0") + "%";
                properties.Modified = recentEntry.Entry.ModifiedDate;
                properties.Path = recentEntry.FilePath;
                properties.Create = recentEntry.Entry.CreateDate;
                properties.IsFile = true;
                properties.IsCloud = false;
                FilePropertiesMessageBox.ShowDialog(Owner, properties);
            }
        }

        #endregion 

        #region Cloud Function

        /// <summary>
        /// Replaces the whole root collection, then recomputes the add-button visibility and the
        /// hidden-cloud label from it.
        /// </summary>
        private void InitCloudRoots(bool refreshRoot)
        {
            RootPickerEntries = WpfDataManager.Instance.GetRootPickerFolders(refreshRoot);
            // Move cloud to "More Cloud Storage" directly if not bind to the picker instance 
            ShowOrHideAddButton();
            GetAddCloudNames();
        }

        private void SetCloudListBoxCustomSort()
        {
            // The default view belongs to the collection instance, so a newly assigned
            // RootPickerEntries has an unsorted view until this runs again.
            var rootview = (ListCollectionView)CollectionViewSource.GetDefaultView(RootPickerEntries);
            if (rootview != null)
            {
                rootview.CustomSort = _filePanePickerEntryComparer;
            }
        }

        /// <summary>
        /// The add button is shown if at least one cloud-type root is hidden from the pane.
        /// </summary>
        private void ShowOrHideAddButton()
        {
            bool show = false;
            foreach (WpfRootPickerEntry rootPickerEntry in RootPickerEntries)
            {
                if (!rootPickerEntry.IsShowOnFilePane && rootPickerEntry.PickerType == PickerType.Cloud)
                {
                    show = true;
                    break;
                }
            }
            IsShowAddCloudButton = show;
        }

        /// <summary>
        /// Joins the names of all hidden roots, of any picker type, with ", " and trims the
        /// trailing separator. Example: hidden "A" and "B" build "A, B, ", which becomes "A, B".
        /// </summary>
        private void GetAddCloudNames()
        {
            string names = string.Empty;
            foreach (WpfRootPickerEntry rootPickerEntry in RootPickerEntries)
            {
                if (!rootPickerEntry.IsShowOnFilePane)
                {
                    names = names + rootPickerEntry.Name + ", ";
                }
            }
            AddCloudNames = names.TrimEnd(',', ' ');
        }

        public void LoginAndOpenCloudExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            // A pending stylus expand swallows exactly one activation and clears the flag, so the
            // next click or Enter opens normally.
            if (StylusExandMode)
            {
                StylusExandMode = false;
                return;
            }
            if (rootPickerEntry.IsAuthorized)
            {
                RootViewModel.NavigateToFilePaneCloudView(rootPickerEntry.Picker, rootPickerEntry.PickerEntry as IPickerFolder);
            }
            else
            {
                // Unauthorized roots start a login instead of navigating; failures are ignored
                // after the executor's retries.
                LoginCloudExcutor(rootPickerEntry).IgnoreExceptions();

            }
        }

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

        private Task LoginCloudExcutor(WpfRootPickerEntry cloud)
        {
            return _executor.Invoke(() =>
            {
                return LoginCloudTask(cloud);
            }, RetryStrategy.Create(true, 3, 500));
        }

        /// <summary>
        /// After a successful login, on the UI context, the first matching cloud root is marked
        /// visible and the visibility is stored by picker creator id. A shared-files root then
        /// opens right away.
        /// </summary>
        private Task LoginCloudTask(WpfRootPickerEntry cloud)
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory, tcs =>
            {
                cloud.Login(Owner).ContinueWithTCSInContext(tcs, wpfPickerEntry =>
                {
                    foreach (var rootPickerEntry in RootPickerEntries)
                    {
                        if (rootPickerEntry.PickerEntry.Id == wpfPickerEntry.PickerEntry.Id
                            && wpfPickerEntry.PickerType == PickerType.Cloud)
                        {
                            rootPickerEntry.IsShowOnFilePane = true;
                            DummyWpfRootPickerEntry.SetShowOnFilePane(wpfPickerEntry.PickerEntry.GetPickerCreatorId(), true);
                            break;
                        }
                    }

                    // Only for shared files view.
                    if (cloud is SharedFilesRootPickerEntry)
                    {
                        RootViewModel.NavigateToFilePaneCloudView(cloud.Picker, cloud.PickerEntry as IPickerFolder);
                    }
                    tcs.TrySetResult();
                });
            });
        }

        /// <summary>
        /// Hides the root, then clears the stored visibility for its picker creator only when no
        /// other shown root has the same creator id. For example, with two accounts of one creator,
        /// hiding one keeps the stored flag set.
        /// </summary>
        public void RemoveCloudExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            rootPickerEntry.IsShowOnFilePane = false;
            var found = true;
            foreach (var root in this._rootPickerEntries)
            {
                if (root.IsShowOnFilePane && root.PickerEntry.GetPickerCreatorId() == rootPickerEntry.PickerEntry.GetPickerCreatorId())
                {
                    found = false;
                    break;
                }
            }
            if (found)
            {
                DummyWpfRootPickerEntry.SetShowOnFilePane(rootPickerEntry.PickerEntry.GetPickerCreatorId(), false);
            }
            // Force to update the scroll bar height.
            ScrollAroundListBox.UpdateLayout();
            ShowOrHideAddButton();
            GetAddCloudNames();
        }

        public void CloudEditNicknameExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            // Roots that do not support rename never enter edit mode.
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
        /// Leaves edit mode and renames to the trimmed text. The outcome is passed to the returned
        /// task first; then, on success, the list is re-laid out so the matching item's container
        /// exists before it is focused. On failure the text box shows the stored name again.
        /// </summary>
        private Task EditCloudNickname(WpfRootPickerEntry rootPickerEntry, TextBox textbox)
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory, tcs =>
            {
                rootPickerEntry.IsEditingNameMode = false;
                var currentName = textbox.Text.Trim();

                rootPickerEntry.Rename(currentName).ContinueWithTCSTaskInContext(tcs, task =>
                {
                    task.TransferToTCS(tcs);
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        var zippickerEntry = task.Result;

                        // Refresh after edit name
                        foreach (WpfRootPickerEntry item in this._rootPickerEntries)
                        {
                            if (item.PickerEntry.Id == zippickerEntry.PickerEntry.Id)
                            {
                                this.CloudRootList.UpdateLayout();
                                (this.CloudRootList.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem).Focus();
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

        public void EnterCloudListBoxExecuteAction()
        {
            WpfRootPickerEntry rootPickerEntry = GetFocusItemData() as WpfRootPickerEntry;
            if (rootPickerEntry != null)
            {
                LoginAndOpenCloudExecuteAction(rootPickerEntry);
            }
        }

        /// <summary>
        /// Moves focus to the nearest visible cloud item above the focused one. From the top of the
        /// list it goes to the last pin item, or else to the last recent item.
        /// </summary>
        public void UpCloudListBoxExecuteAction()
        {
            // Up Arrow to Cloud List
            var count = CloudRootList.Items.Count;
            int selected = -1;
            for (int i = count - 1; i >= 0; i--)
            {
                ListBoxItem item = CloudRootList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (selected == -1)
                {
                    if (item != null && item.IsFocused)
                    {
                        selected = i;
                    }
                }
                else if (item != null && item.IsVisible)
                {
                    item.Focus();
                    return;
                }
            }

            // Up Arrow to Pin List
            if (PinFoldersList.Items.Count > 0)
            {
                ListBoxItem item = PinFoldersList.ItemContainerGenerator.ContainerFromIndex(PinFoldersList.Items.Count - 1) as ListBoxItem;
                if (item != null && item.IsVisible)
                {
                    item.Focus();
                    return;
                }
            }

            // Up Arrow to Recent List
            if (RecentFilesList.Items.Count > 0)
            {
                ListBoxItem item = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(RecentFilesList.Items.Count - 1) as ListBoxItem;
                if (item != null && item.IsVisible)
                {
                    item.Focus();
                    return;
                }
            }
        }

        /// <summary>
        /// Moves focus to the next visible cloud item. When there is none, including when no cloud
        /// item is focused, the scroll viewer goes to the end and the add-cloud button gets focus.
        /// </summary>
        public void DownCloudListBoxExecuteAction()
        {
            // Down Arrow to Cloud List
            var count = CloudRootList.Items.Count;
            int selected = -1;
            int last = -1;
            for (int i = 0; i < count; i++)
            {
                ListBoxItem item = CloudRootList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (selected == -1)
                {
                    if (item != null && item.IsFocused)
                    {
                        selected = i;
                    }
                }
                else if (item != null && item.IsVisible)
                {
                    last = i;
                    item.Focus();
                    break;
                }
            }
            if (last == -1)
            {
                ScrollAroundListBox.ScrollToEnd();
                AddCloudButton.Focus();
            }
        }

        public void AddCloudExecuteAction()
        {
            RootViewModel.NavigateToFilePaneAddView();
        }

        #endregion

        #region PIN Functions
        /// <summary>
        /// Builds a new collection from the pinned infos and assigns it in one step, so the view
        /// gets a single PinEntries notification.
        /// </summary>
        public void InitPinEntries()
        {
            WpfPinEntries entries = new WpfPinEntries();
            foreach (PinFileInfo pinFileInfo in PinManager.GetPinnedInfos())
            {
                WpfPinEntry pinEntry = new WpfPinEntry(pinFileInfo);
                entries.Add(pinEntry);
            }
            PinEntries = entries;
        }

        /// <summary>
        /// Moves to the previous visible pin item; from the first pin, focus goes to the last
        /// recent item when it is visible.
        /// </summary>
        public void UpPinListBoxExecuteAction()
        {
            // Up Arrow to Pin List
            var count = PinFoldersList.Items.Count;
            int selected = -1;
            for (int i = count - 1; i >= 0; i--)
            {
                ListBoxItem item = PinFoldersList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (selected == -1)
                {
                    if (item != null && item.IsFocused)
                    {
                        selected = i;
                    }
                }
                else if (item != null && item.IsVisible)
                {
                    item.Focus();
                    return;
                }
            }

            // Up Arrow to Recent List
            if (RecentFilesList.Items.Count > 0)
            {
                ListBoxItem item = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(RecentFilesList.Items.Count - 1) as ListBoxItem;
                if (item != null && item.IsVisible)
                {
                    item.Focus();
                }
            }
        }

        /// <summary>
        /// Moves to the next visible pin item; past the last pin, focus goes to the first cloud
        /// item when it is visible.
        /// </summary>
        public void DownPinListBoxExecuteAction()
        {
            // Down Arrow to Pin List
            var count = PinFoldersList.Items.Count;
            int selected = -1;
            for (int i = 0; i < count; i++)
            {
                ListBoxItem item = PinFoldersList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (selected == -1)
                {
                    if (item != null && item.IsFocused)
                    {
                        selected = i;
                    }
                }
                else if (item != null && item.IsVisible)
                {
                    item.Focus();
                    return;
                }
            }

            // Down Arrow to Cloud List
            ListBoxItem item1 = CloudRootList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (item1 != null && item1.IsVisible)
            {
                item1.Focus();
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
        /// Opens a pinned folder. If no picker is registered for the pin's auth id, an account is
        /// created first, pumping messages while it waits. A cancelled creation ends quietly, and
        /// other failures are shown. A folder id the picker cannot find is reported as
        /// PinItemNotFoundException.
        /// </summary>
        public void OpenPinExecuteAction(WpfPinEntry pinEntry)
        {
            if (!pinEntry.PinInfo.TransformLegacyData(Owner))
            {
                return;
            }

            var picker = PickerManager.Instance.GetPicker(pinEntry.PinInfo.PickerAuthId);
            if (picker == null)
            {
                try
                {
                    var task = PickerManager.Instance.CreateNewAccount(Owner, pinEntry.PinInfo.PickerCreatorId, pinEntry.PinInfo.PickerAuthId, pinEntry.PinInfo.AuthNickName);
                    task.WaitWithMsgPump();
                    picker = task.Result;
                }
                catch (System.Exception ex)
                {
                    if (!(ex.InnerException is TaskCanceledException))
                    {
                        FlatMessageWindows.DipsplayExceptionMessage(Owner, ex, false);
                    }
                    return;
                }
            }

            if (!RootViewModel.NavigateToFolderByFolderId(picker, pinEntry.PinInfo.EntryId, null))
            {
                FlatMessageWindows.DipsplayExceptionMessage(Owner, new PinItemNotFoundException(), false);
            }
        }

        /// <summary>
        /// Only the pin store is updated here; PinEntries is rebuilt the next time InitPinEntries
        /// runs.
        /// </summary>
        public void UnpinExecuteAction(WpfPinEntry pinEntry)
        {
            PinManager.UnPinFile(pinEntry.PinInfo);
        }

        /// <summary>
        /// Copies or moves a recent file to a folder the user picks. saveAction starts as Copy and
        /// is passed by reference, so the picker dialog decides between copy and move. Only a
        /// successful move removes the entry from the recents, since the file is no longer at its
        /// old place.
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

                Picker picker = recentEntry.Picker;
                SavePickerAction saveAction = SavePickerAction.Copy;
                var destFolder = SelectFolderPicker(picker, ref saveAction, null);
                if (destFolder != null)
                {
                    if (!ValidateDestFolder(destFolder, recentEntry))
                    {
                        return;
                    }

                    var downloadItems = CreateDownLoadList(recentEntry);

                    try
                    {
                        string[] duplicateNames;
                        if ((PickerManager.Instance.MoveCopyFile(this.Owner, downloadItems, destFolder, saveAction == SavePickerAction.Move, MoveCopyOptions.ConfirmFileDuplicationOverwrite, out duplicateNames, false) == true)
                            && (saveAction == SavePickerAction.Move))
                        {
                            // Update pick entry
                            WpfRecentEntry.RemovedRecentItems.Add(WpfRecentEntry.MakeKey(recentEntry.Id, recentEntry.PickerAuthId), recentEntry.MruItemName);
                            RemoveRecentExecuteAction(recentEntry);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false);
                    }
                }
            }
            catch (System.Exception ex)
            {
                FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false);
            }
        }

        /// <summary>
        /// Loads the entry, ignoring load errors, and treats a missing entry or parent as gone.
        /// Non-cloud entries must also exist on disk. A missing file is reported and removed from
        /// the recents, so a false result also means the list has been rebuilt.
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
            else
            {
                if (PickerManager.Instance.GetPickerType(recentEntry.PickerCreatorId) != PickerType.Cloud)
                {
                    exist = File.Exists((recentEntry.Entry as ILocalItem).PhysicalPath);
                }
            }
            if (!exist)
            {
                FlatMessageWindows.DisplayInformationMessage(Owner, String.Format(Properties.Resources.ERROR_CLOUD_FILE_NOT_FOUND, recentEntry.Name));
                RemoveRecentExecuteAction(recentEntry);
            }
            return exist;
        }

        /// <summary>
        /// Rejects a destination that is the entry's own parent folder in the same account, since
        /// the file would land where it already is.
        /// </summary>
        private bool ValidateDestFolder(IPickerEntry destFolder, WpfRecentEntry recentEntry)
        {
            if (destFolder.Picker.PickerAuthId == recentEntry.PickerAuthId && destFolder.Entry.Id == recentEntry.Entry.Parent.Id)
            {
                FlatMessageWindows.DisplayInformationMessage(Owner, Properties.Resources.DRAG_FILE_SOURCE_DESTINATION_ARE_THE_SAME);
                return false;
            }
            return true;
        }

        private DownloadList CreateDownLoadList(WpfRecentEntry recentEntry)
        {
            return new DownloadList(new DownloadItem[1] { new DownloadItem(recentEntry.Picker, recentEntry.Entry, String.Empty, false) });
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// Every exception reaching this handler is shown to the user, and true is returned.
        /// </summary>
        protected override bool HandleException(Exception ex)
        {
            FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false);
            return true;
        }

        /// <summary>
        /// Maps keyboard focus to the data item of the nearest list item at or above the focused
        /// element; returns null when focus is not inside a list item.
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

        #region CAMS Call
        /// <summary>
        /// Update Cloud State
        /// </summary>
        public void UpdateCloudState(int spid, bool isAuth)
        {
            // Updates only the first root whose picker creator id equals spid; later roots with
            // the same creator are left unchanged.
            foreach (WpfRootPickerEntry item in RootPickerEntries)
            {
                if (item.Picker != null && item.Picker.PickerCreatorId == spid)
                {
                    item.UpdateCloudState(isAuth);
                    break;
                }
            }
        }

        #endregion

        #region CAMS 
        public void RefreshCloudProvider(bool refreshRoot)
        {
            // Same order as the constructor, so the sort is applied to the collection
            // InitCloudRoots has just assigned.
            InitRecentZipFiles();
            InitCloudRoots(refreshRoot);
            InitPinEntries();
            SetCloudListBoxCustomSort();
        }
        #endregion

        #region Validate login
        private bool IsRecentEntryAuthorized(WpfRecentEntry recentEntry)
        {
            // A successful authorization also refreshes the ribbon's cloud states; a failed one
            // changes nothing.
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
