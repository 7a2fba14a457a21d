/*
 * Backs the root page of a file pane with three bound lists: recent archives read from the
 * registry, root picker entries for cloud and local storage, and pinned folders. The constructor
 * and RefreshCloudProvider fill the lists in a fixed order, because the recent-list cap must exist
 * before the list is read and the custom sort needs the root collection that InitCloudRoots
 * creates. Keyboard handlers move focus across the recent, pin and cloud lists and the add button.
 * They find item containers through each ListBox's ItemContainerGenerator, so they rely on the
 * view having set the control properties. Actions on a recent entry first call
 * TransformLegacyData, then check authorization and existence. They report registry changes back
 * through RootContext.Callback.OnFilePaneRecentFilesAction, and a rename also registers an undo
 * step.
 */
namespace CloudStoragePicker.V215.WPFUI.ViewModel
{
    using CloudStoragePicker;
    using CloudStoragePicker.PickerEntry;
    using CloudStoragePicker.Properties;
    using CloudStoragePicker.V215.WPFUI.Commands;
    using CloudStoragePicker.V215.WPFUI.Controls;
    using CloudStoragePicker.V215.WPFUI.Controls.FilePropertiesMessageBox;
    using CloudStoragePicker.V215.WPFUI.Model;
    using CloudStorageService;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;

    [Obfuscation(Exclude=true, ApplyToMembers=true)]
    internal partial class FilePaneRootViewModel : FilePaneViewModelBase
    {
        /// <summary>
        /// Re-entry guard for OpenRecentExecuteAction: it is true only while the open callback
        /// runs, so a second open request made during that call is dropped.
        /// </summary>
        private bool _isRecentFilesEnter;
        /// <summary>
        /// Comparer that SetCloudListBoxCustomSort installs on the default view of
        /// RootPickerEntries.
        /// </summary>
        private FilePanePickerEntryComparer _filePanePickerEntryComparer = new FilePanePickerEntryComparer();
        /// <summary>
        /// Recent-file cap for landscape orientation, filled from the registry by GetWPFMaxMRU in
        /// InitFilePaneRootViewModel.
        /// </summary>
        private int _landscapeMaxRecentFiles;
        /// <summary>
        /// Recent-file cap for portrait orientation, filled by the same registry read as the
        /// landscape cap.
        /// </summary>
        private int _portraitMaxRecentFiles;
        /// <summary>
        /// Active cap, copied from one of the two orientation caps by AdjustTabletPCOrientation.
        /// CreateRecentFilesList skips supported entries past this count.
        /// </summary>
        private int _maxRecentFiles;
        /// <summary>
        /// True only when policy allows recent archives and at least one entry was loaded;
        /// InitRecentZipFiles sets it on every run.
        /// </summary>
        private bool _isShowRecentFiles;
        /// <summary>
        /// Computed by ShowOrHideAddButton: true when at least one cloud root is hidden from the
        /// pane.
        /// </summary>
        private bool _isShowAddCloudButton;
        private bool _isShowLogoutMenuItem;
        private bool _isShowUndoMenuItem;
        private bool _isShowEditNickName;
        private bool _isShowAddNewAccount;
        private string _undoHeader;
        /// <summary>
        /// Comma-separated names of every root hidden from the pane, built by GetAddCloudNames.
        /// </summary>
        private string _addCloudNames;

        #region Fields
        /// <summary>
        /// CreateRecentFilesList creates this only when it is null, and otherwise clears and
        /// refills the same instance. Bindings therefore keep one collection across reloads.
        /// </summary>
        private WpfRecentEntries _recentEntries;
        /// <summary>
        /// Replaced by a new collection on each InitCloudRoots call, which is why the custom sort
        /// has to be applied again afterwards.
        /// </summary>
        private WpfRootPickerEntries _rootPickerEntries;
        /// <summary>
        /// Rebuilt as a new collection by each InitPinEntries call.
        /// </summary>
        private WpfPinEntries _pinEntries;
        /// <summary>
        /// Created lazily by the ViewModelCommands getter with this view model as its owner.
        /// </summary>
        private FilePaneRootViewCommandModel _viewModelCommands;
        /// <summary>
        /// Per-user registry key holding the recent list. Its value names are numeric keys, "xd"
        /// plus the same key for metadata, and the MRUList order value.
        /// </summary>
        private const string WzMRUKey = "Software\\QuavoTor Computing\\QuavoTor\\mru\\archives";
        /// <summary>
        /// Byte-array value whose even-indexed bytes give the display order of the numeric keys.
        /// </summary>
        private const string WzMRUListKey = "MRUList";
        /// <summary>
        /// Machine-wide policy key checked before any recent files are read.
        /// </summary>
        private const string WzPoliciesKey = "Software\\QuavoTor Computing\\QuavoTor\\Policies";
        /// <summary>
        /// String value under the policy key; "1" turns the recent list off.
        /// </summary>
        private const string WzDisableRecentKey = "DisableRecentArchives";
        #endregion

        #region Constructors
        /// <summary>
        /// Order matters here: the first call sets _maxRecentFiles, which InitRecentZipFiles uses.
        /// SetCloudListBoxCustomSort runs last because it sorts the collection that InitCloudRoots
        /// just created.
        /// </summary>
        public FilePaneRootViewModel(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor) : base(filePaneViewModel, adjustPaneCursor)
        {
            this.InitFilePaneRootViewModel();
            this.InitRecentZipFiles();
            this.InitCloudRoots(false);
            this.InitPinEntries();
            this.SetCloudListBoxCustomSort();
        }
        #endregion

        #region Binding Properties
        /// <summary>
        /// Raises a change notification only when a different collection instance is assigned, not
        /// when the contents change.
        /// </summary>
        [Obfuscation(Exclude=true)]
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

        [Obfuscation(Exclude=true)]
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

        [Obfuscation(Exclude=true)]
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
        /// UI elements supplied by the view. The focus-navigation, remove and nickname handlers use
        /// them directly, so they must be set before those handlers run.
        /// </summary>
        public ScrollViewer ScrollAroundListBox { get; set; }
        public ListBox CloudRootList { get; set; }
        public RootPaneListView RecentFilesList { get; set; }
        public ListBox PinFoldersList { get; set; }
        public DragHilightButton CollapsedButton { get; set; }
        public Button ExpandButton { get; set; }
        public Button AddCloudButton { get; set; }

        /// <summary>
        /// Drives visibility of the recent files section. InitRecentZipFiles first sets it true,
        /// may turn it off from policy, then sets it to the load result.
        /// </summary>
        [Obfuscation(Exclude=true)]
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
        
        /// <summary>
        /// Bound visibility of the add-cloud button; ShowOrHideAddButton recomputes it whenever the
        /// set of shown roots changes.
        /// </summary>
        [Obfuscation(Exclude=true)]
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

        [Obfuscation(Exclude=true)]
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

        [Obfuscation(Exclude=true)]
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

        [Obfuscation(Exclude=true)]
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

        /// <summary>
        /// Text listing hidden roots, recomputed together with IsShowAddCloudButton.
        /// </summary>
        [Obfuscation(Exclude=true)]
        public string AddCloudNames
        {
            get { return _addCloudNames; }
            set
            {
                if (_addCloudNames != value)
                {
                    _addCloudNames = value;
                    Notify("AddCloudNames");
                }
            }
        }

        [Obfuscation(Exclude=true)]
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

        [Obfuscation(Exclude=true)]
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
        /// The lazily created command object routes UI commands back to this instance.
        /// </summary>
        [Obfuscation(Exclude=true)]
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

        #region Init
        /// <summary>
        /// Resets the re-entry flag, loads both orientation caps from the registry, picks the
        /// active cap, and makes sure RootPickerEntries is non-null before InitCloudRoots replaces
        /// it.
        /// </summary>
        private void InitFilePaneRootViewModel()
        {
            _isRecentFilesEnter = false;

            // get the MRUs max numbers
            PickerRegeditOperation.GetWPFMaxMRU(ref _landscapeMaxRecentFiles, ref _portraitMaxRecentFiles, HostApp.GlobalKey);

            // init the recent files count by the app orientation
            this.AdjustTabletPCOrientation(RootContext.IsLandscape);

            if (this.RootPickerEntries == null)
            {
                this.RootPickerEntries = new WpfRootPickerEntries();
            }
        }

        /// <summary>
        /// Only stores the orientation and picks the cap. The recent list is not rebuilt here, so a
        /// new cap takes effect on the next InitRecentZipFiles.
        /// </summary>
        public void AdjustTabletPCOrientation(bool landscape)
        {
            // set landscape mode
            RootContext.IsLandscape = landscape;

            this._maxRecentFiles = RootContext.IsLandscape ? this._landscapeMaxRecentFiles : this._portraitMaxRecentFiles;
        }

        /// <summary>
        /// Flips the expand state, moves focus, then tells the host the new state.
        /// </summary>
        public void ExpandFilePaneExecuteAction(DragHilightButton collapsedButton, Button expandButton)
        {
            RootContext.IsExpand = !RootContext.IsExpand;

            // warning: don't change the order
            // expand button will lost focus when its hidden.
            // Set the focus element first to avoid to set focus on restored
            // button and hide the button which is focused.
            if (RootContext.IsExpand)
            {
                collapsedButton.Focus();
            }
            else
            {
                expandButton.Focus();
            }
            // Runs after focus has moved, so the host acts on an already toggled IsExpand.
            RootContext.Callback.OnFilePaneMaximizeButton(RootContext.IsExpand);
        }

        /// <summary>
        /// Checks the machine policy first and returns early, leaving IsShowRecentFiles false, when
        /// it disables recent archives. Otherwise it copies every per-user MRU value into a
        /// dictionary and builds RecentEntries from it. The section is shown only if at least one
        /// entry survives. A missing key or a missing MRUList value also leaves it hidden.
        /// </summary>
        public void InitRecentZipFiles()
        {
            this.IsShowRecentFiles = true;
            #region first check the policy in the registry, if recent archives are disabled, jump out.
            // check the registry DisableRecentArchives key            
            using (RegistryKey hkPolicies = Registry.LocalMachine.OpenSubKey(WzPoliciesKey, false))
            {
                if (hkPolicies != null)
                {
                    // The value is read with "as string", so only a string value equal to "1"
                    // turns the list off. A value of another type reads as null and leaves it on.
                    string recentDisableData = hkPolicies.GetValue(WzDisableRecentKey) as string;
                    this.IsShowRecentFiles = !(recentDisableData == "1");
                }
            }
            #endregion
            if (!this.IsShowRecentFiles)
            {
                return;
            }

            bool succeedInInit = false;
            // Value names are unique within a registry key, so Add cannot hit a duplicate key
            // here.
            var recentListDict = new Dictionary<string, object>();
            using (RegistryKey hkQuavoTorMRU = Registry.CurrentUser.OpenSubKey(WzMRUKey, false))
            {
                if (hkQuavoTorMRU != null)
                {
                    object mruListObj;
                    #region get recent files info from registry
                    // Every value is copied, including MRUList and the "xd" metadata entries, so
                    // the builder can look up each part by name.
                    foreach (var value in hkQuavoTorMRU.GetValueNames())
                    {
                        recentListDict.Add(value, hkQuavoTorMRU.GetValue(value));
                    }
                    // Without an MRUList value, RecentEntries stays as it was and the section ends
                    // up hidden.
                    if (recentListDict.TryGetValue(WzMRUListKey, out mruListObj))
                    {
                        byte[] mruListByteArray = mruListObj as byte[];
                        this.CreateRecentFilesList(recentListDict, mruListByteArray);
                        // Success means at least one entry passed parsing, the creator check and
                        // the cap.
                        if (this.RecentEntries != null && this.RecentEntries.Count > 0)
                        {
                            succeedInInit = true;
                        }
                    }

                    #endregion
                }
            }

            this.IsShowRecentFiles = succeedInInit;
        }


        /// <summary>
        /// Reads every second byte of mruList starting at index 0 as a key. For example, bytes
        /// {3,0,1,0} give keys 3 and 1, in that display order. For each key k, the value named "k"
        /// holds the path and "xdk" holds the metadata. Valid entries are added in order up to
        /// _maxRecentFiles. Entries with a missing value or unparsable metadata are reported to the
        /// host for removal.
        /// </summary>
        private void CreateRecentFilesList(Dictionary<string, object> recentZipFilesInfo, byte[] mruList)
        {
            List<int> keySeq = new List<int>();
            // A null byte array leaves keySeq empty, so the list is only cleared.
            if (mruList != null)
            {
                for (int i = 0; i < mruList.Length; i = i + 2)
                {
                    keySeq.Add(mruList[i]);
                }
            }
            if (this.RecentEntries == null)
            {
                this.RecentEntries = new WpfRecentEntries();
            }

            // The list is cleared even when no keys are found, so stale entries never remain.
            this.RecentEntries.Clear();
            int count = 0;
            for (int i = 0; i < keySeq.Count; i++)
            {
                object mruItemInfo;
                if (recentZipFilesInfo.TryGetValue(keySeq[i].ToString(), out mruItemInfo))
                {
                    object mruItemAuthInfo;
                    if (recentZipFilesInfo.TryGetValue("xd" + keySeq[i].ToString(), out mruItemAuthInfo))
                    {
                        string pickerAuthId;
                        string fileContains;
                        string fileId;
                        string fileName;
                        long unZippedSize;
                        long zippedSize;
                        int pickerCreatorId;
                        string authNickName;

                        if (this.TryGetContainsFilesInfo(mruItemAuthInfo as string, out fileContains, out unZippedSize, out zippedSize, out fileId, out pickerCreatorId, out pickerAuthId, out authNickName, out fileName))
                        {

                            // A creator id of 0 is replaced based on the path: 32 when the path
                            // starts with a backslash, 30 otherwise.
                            if (pickerCreatorId == 0)
                            {
                                if ((mruItemInfo as string).StartsWith(@"\"))
                                {
                                    pickerCreatorId = 32;  
                                }
                                else
                                {
                                    pickerCreatorId = 30;
                                }
                            }

                            // if  "MyComputer" returns null, the we know MyComputer is not supported.
                            if (PickerManager.Instance.GetPickerCreator(pickerCreatorId) == null)
                            {
                                // Entries whose creator is unavailable are skipped silently and
                                // are not reported for removal, unlike malformed ones.
                                continue;
                            }
                            // Only supported entries are counted, so the cap limits what is shown.
                            // For example, with a cap of 5 and 7 valid entries, the 6th and 7th
                            // are skipped but kept in the registry, because continue bypasses the
                            // removal call.
                            count++;
                            if (count > this._maxRecentFiles)
                            {
                                continue;
                            }

                            // An empty stored file name falls back to the file-name part of the
                            // path, and an empty stored id falls back to the full path.
                            WpfRecentEntry recentFileInfo = new WpfRecentEntry(mruItemInfo as string,
                                (fileName.Length > 0 ? fileName : Path.GetFileName((mruItemInfo as string))),
                                fileContains,
                                unZippedSize,
                                zippedSize,
                                (fileId.Length>0?fileId: (mruItemInfo as string)),
                                pickerCreatorId,
                                pickerAuthId,
                                authNickName);
                            this.RecentEntries.Add(recentFileInfo);
                            // Skips the removal call below, which is reserved for entries that
                            // could not be built.
                            continue;
                        }
                    }
                }
                // Reached when the path value, the "xd" metadata value or its parsing is missing
                // or fails; the host is asked to drop that MRU item.
                RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.Remove,(mruItemInfo as string));
            }
        }

        /// <summary>
        /// Parses one metadata string in one of two layouts. If it contains the marker string, it
        /// is split on the marker into 8 fields: creator id, auth id, nickname, contained files,
        /// legacy type, sizes, file name, file id. Otherwise it is split on '|' into 6 fields:
        /// creator id, contained files, legacy type, sizes, file name, file id. For example,
        /// "0|a.txt:b.txt|1|100:400|x.zip|" yields creator 0, files "a.txt, b.txt", zipped 100,
        /// unzipped 400, name "x.zip" and an empty id.
        /// </summary>
        private bool TryGetContainsFilesInfo(string fileInfo, out string containsFiles, out long unZipedSize, out long zipedSize, out string fileID, out int pickerCreatorId, out string pickerAuthId, out string authNickName, out string fileName)
        {
            // All outputs get defaults first, so the caller's Length checks never see null even
            // after a false return.
            containsFiles = string.Empty;
            unZipedSize = 0L;
            zipedSize = 0L;
            fileID = string.Empty;
            fileName = string.Empty;
            pickerCreatorId = 0;
            pickerAuthId = string.Empty;
            authNickName = string.Empty;

            // The caller passes the metadata with "as string", so a non-string registry value
            // arrives here as null and is rejected.
            if (fileInfo == null)
            {
                return false;
            }

            if (fileInfo.Contains("{35ec3dcb-22e0-4fad-b941-06e0f37873fe}"))
            {
                string[] seperatedInfo = fileInfo.Split(new string[] { "{35ec3dcb-22e0-4fad-b941-06e0f37873fe}" }, StringSplitOptions.None);

                if (seperatedInfo.Length == 8)
                {
                    if (!int.TryParse(seperatedInfo[0], out pickerCreatorId))
                    {
                        return false;
                    }
                    pickerAuthId = seperatedInfo[1];
                    authNickName = seperatedInfo[2];
                    containsFiles = seperatedInfo[3].Replace(":", ", ");
                    int legacyPickerType;
                    // The legacy type is parsed only to validate the field; the number is
                    // discarded.
                    if (!int.TryParse(seperatedInfo[4], out legacyPickerType))
                    {
                        return false;
                    }
                    fileName = seperatedInfo[6];
                    fileID = seperatedInfo[7];
                    // The sizes field is "zipped:unzipped"; any other colon count makes the whole
                    // parse fail.
                    string[] fileSize = seperatedInfo[5].Split(':');
                    if (fileSize.Length == 2)
                    {
                        // Returns true only if both sizes parse as long. The other outputs may
                        // already be filled even when this returns false.
                        return long.TryParse(fileSize[0], out zipedSize) && long.TryParse(fileSize[1], out unZipedSize);
                    }
                }
            }
            else
            {
                string[] seperatedInfo = fileInfo.Split('|');

                if (seperatedInfo.Length == 6)
                {
                    if (!int.TryParse(seperatedInfo[0], out pickerCreatorId))
                    {
                        return false;
                    }
                    containsFiles = seperatedInfo[1].Replace(":", ", ");
                    int legacyPickerType;
                    if (!int.TryParse(seperatedInfo[2], out legacyPickerType))
                    {
                        return false;
                    }
                    fileName = seperatedInfo[4];
                    fileID = seperatedInfo[5];
                    string[] fileSize = seperatedInfo[3].Split(':');
                    if (fileSize.Length == 2)
                    {
                        return long.TryParse(fileSize[0], out zipedSize) && long.TryParse(fileSize[1], out unZipedSize);
                    }
                }
            }

            // Reached when the field count is wrong or the sizes field does not split into exactly
            // two parts.
            return false;
        }

        /// <summary>
        /// Replaces the root collection from the data manager; refreshRoot is passed through
        /// unchanged. It then recomputes the add button and the hidden-name text, both of which
        /// read the new collection.
        /// </summary>
        private void InitCloudRoots(bool refreshRoot)
        {
            this.RootPickerEntries = WpfDataManager.Instance.GetRootPickerFolders(refreshRoot);
            this.ShowOrHideAddButton();
            this.GetAddCloudNames();
        }

        /// <summary>
        /// WPF keeps one default view per collection instance, so this must run again after each
        /// new RootPickerEntries assignment to keep the sort.
        /// </summary>
        private void SetCloudListBoxCustomSort()
        {
            ListCollectionView view = (ListCollectionView)CollectionViewSource.GetDefaultView(this.RootPickerEntries);
            if (view != null)
            {
                view.CustomSort = this._filePanePickerEntryComparer;
            }
        }

        /// <summary>
        /// Builds a fresh collection from the pin manager and assigns it, which raises a PinEntries
        /// change.
        /// </summary>
        public void InitPinEntries()
        {
            WpfPinEntries wpfPinEntries = new WpfPinEntries();
            foreach (var pinInfo in PinManager.GetPinnedInfos())
            {
                WpfPinEntry pinEntry = new WpfPinEntry(pinInfo);
                wpfPinEntries.Add(pinEntry);
            }
            this.PinEntries = wpfPinEntries;
        }

        /// <summary>
        /// Only cloud roots count here: the button shows when at least one cloud-type root is not
        /// shown on the pane, and the loop stops at the first one.
        /// </summary>
        private void ShowOrHideAddButton()
        {
            bool showAddCloudButton = false;
            // check root cloud circle to decide the add cloud circle show or hide.
            foreach (WpfRootPickerEntry wpfRootPickerEntry in this.RootPickerEntries)
            {
                if (!wpfRootPickerEntry.IsShowOnFilePane && wpfRootPickerEntry.PickerType == PickerType.Cloud)
                {
                    showAddCloudButton = true;
                    break;
                }
            }

            this.IsShowAddCloudButton = showAddCloudButton;
        }

        /// <summary>
        /// Unlike ShowOrHideAddButton, every hidden root counts here, whatever its picker type.
        /// </summary>
        private void GetAddCloudNames()
        {
            string addCloudNames = string.Empty;
            // get the names of cloud that should be add to file pane
            foreach (WpfRootPickerEntry wpfRootPickerEntry in this.RootPickerEntries)
            {
                if (!wpfRootPickerEntry.IsShowOnFilePane)
                {
                    addCloudNames = addCloudNames + wpfRootPickerEntry.Name + ", ";
                    
                }
            }

            // Removes the trailing separator; for example, "A, B, " becomes "A, B".
            this.AddCloudNames = addCloudNames.TrimEnd(',', ' ');
        }

        #endregion

        #region RecentList
        /// <summary>
        /// Opens the recent entry whose container holds keyboard focus; it does nothing if focus is
        /// elsewhere.
        /// </summary>
        public void EnterRecentListBoxExecuteAction()
        {
            WpfRecentEntry recentEntry = this.GetFocusItemData() as WpfRecentEntry;
            if (recentEntry != null)
            {
                this.OpenRecentExecuteAction(recentEntry);
            }
        }

        /// <summary>
        /// Finds the focused recent item, then focuses the next visible one after it. If there is
        /// none, or nothing in the list is focused, focus moves to the first pin item, and failing
        /// that to the first cloud root.
        /// </summary>
        public void DownRecentListBoxExecuteAction()
        {
            int count = RecentFilesList.Items.Count;
            int current = -1;
            ListBoxItem nextItem;
            for (int i = 0; i < count; i++)
            {
                nextItem = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (current == -1)
                {
                    if (nextItem != null && nextItem.IsFocused)
                    {
                        current = i;
                    }
                }
                else
                {
                    if (nextItem != null && nextItem.IsVisible)
                    {
                        nextItem.Focus();
                        return;
                    }
                }
            }

            // jump to pin list
            if (this.PinFoldersList.Items.Count > 0)
            {
                nextItem = this.PinFoldersList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                if (nextItem != null && nextItem.IsVisible)
                {
                    nextItem.Focus();
                    return;
                }
            }

            // if cant found any, jump to first item of cloud list
            nextItem = CloudRootList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (nextItem != null && nextItem.IsVisible)
            {
                nextItem.Focus();
            }
        }

        /// <summary>
        /// The flag is set around the synchronous host callback, so a nested open request made
        /// while the callback runs is ignored.
        /// </summary>
        public void OpenRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if(!this._isRecentFilesEnter)
            {
                _isRecentFilesEnter = true;
                // The host receives the stored MRU path, not a display name.
                RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.Open, recentEntry.MruItemName);
                _isRecentFilesEnter = false;
            }
        }
        
        /// <summary>
        /// Cancels an inline rename on either a recent or a root entry by restoring the text from
        /// Name and leaving edit mode. Focus then returns to the enclosing ListViewItem, if any.
        /// </summary>
        public void EscapeEditTextBoxExecuteAction(TextBox editNameTextBox)
        {
            WpfRecentEntry recentEntry = editNameTextBox.DataContext as WpfRecentEntry;
            if (recentEntry != null)
            {
                editNameTextBox.Text = recentEntry.Name;
                recentEntry.IsEditingNameMode = false;
            }

            WpfRootPickerEntry rootPickerEntry = editNameTextBox.DataContext as WpfRootPickerEntry;
            if (rootPickerEntry != null)
            {
                editNameTextBox.Text = rootPickerEntry.Name;
                rootPickerEntry.IsEditingNameMode = false;
            }
            ListViewItem itemContainer = VisualTreeHelperUtils.FindAncestor<ListViewItem>(editNameTextBox);
            if (itemContainer != null)
            {
                itemContainer.Focus();
            }
        }

        /// <summary>
        /// The host removes the registry item first; the list is then rebuilt entirely from the
        /// registry instead of being edited in place.
        /// </summary>
        public void RemoveRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            // remove the entry from registry
            RootContext.Callback.OnFilePaneRecentFilesAction(MenuItemOperation.Remove, recentEntry.MruItemName);

            // reload the MRU from the registry.
            InitRecentZipFiles();
        }

        /// <summary>
        /// Runs only when the legacy data converts; afterwards the host refreshes cloud states,
        /// whether or not the copy or move went ahead.
        /// </summary>
        public void CopyMoveToRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (recentEntry.TransformLegacyData(this.Owner))
            {
                this.MoveCopyToExcutor(recentEntry);
                //after download the file, we need update cloud list to refresh the cloud info.
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();
            }
        }

        public void RenameRecentExecuteAction(WpfRecentEntry recentEntry)
        {      
            TryToRenameRecentExecuteAction(recentEntry);
        }

        /// <summary>
        /// Starts editing based on what is focused: a recent entry gets a rename (unless it is
        /// open), and a root entry gets a nickname edit.
        /// </summary>
        public void DoEditModeExecuteAction()
        {
            object itemData = GetFocusItemData();
            WpfRecentEntry recentEntry = itemData as WpfRecentEntry;
            if (recentEntry != null)
            {
                TryToRenameRecentExecuteAction(recentEntry);
                return;
            }

            WpfRootPickerEntry rootEntry = itemData as WpfRootPickerEntry;
            if (rootEntry != null)
            {
                this.CloudEditNicknameExecuteAction(rootEntry);
                return;
            }
        }

        /// <summary>
        /// Renaming the archive the host currently has open is refused with a warning; otherwise
        /// the entry switches to edit mode.
        /// </summary>
        private void TryToRenameRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (this.CheckSelectedZipFileIsOpened(recentEntry))
            {
                FlatMessageWindows.DisplayWarningMessage(RootContext.Owner, Properties.Resources.WARNING_FILE_PANE_NOT_RENAME_OPENED_FILE);
            }
            else
            {
                recentEntry.IsEditingNameMode = true;
            }
        }

        /// <summary>
        /// Compares the entry against the archive the host has open. For a cloud entry, the host
        /// path is split at ";#" into auth id and file id; for example, "abc;#123" gives "abc" and
        /// "123". Both must match, with the id compared without regard to case. For other entries,
        /// the local physical path is compared without regard to case.
        /// </summary>
        private bool CheckSelectedZipFileIsOpened(WpfRecentEntry selectedEntry)
        {
            string originalArchivePath = RootContext.Callback.OnFileGetOriginalArchivePath();
            if (PickerManager.Instance.GetPickerType(selectedEntry.PickerCreatorId) == PickerType.Cloud)
            {
                string pickerAuthId = string.Empty;
                string fileId = null;
                int indexOf = originalArchivePath.IndexOf(";#");
                // Without the separator, fileId stays null and a cloud entry is never treated as
                // open.
                if (indexOf != -1)
                {
                    pickerAuthId = originalArchivePath.Substring(0, indexOf);
                    fileId = originalArchivePath.Substring(indexOf 
                        + 2);

                }
                if (fileId != null && selectedEntry.PickerAuthId == pickerAuthId 
                    && selectedEntry.Id.Equals(fileId,StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            else
            {
                if (selectedEntry.Entry != null 
                    && string.Equals((selectedEntry.Entry as ILocalItem).PhysicalPath, originalArchivePath, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// When the edit box loses focus, focus goes to the list item that shows the edited entry,
        /// in the recent list or the cloud list.
        /// </summary>
        public void DoEditBoxLoseFocusExecuteAction(object entry)
        {
            WpfRecentEntry recentEntry = entry as WpfRecentEntry;
            if (recentEntry != null)
            {
                ListBoxItem parentListBox = RecentFilesList.ItemContainerGenerator.ContainerFromItem(recentEntry) as ListBoxItem;
                parentListBox.Focus();
                return;
            }

            WpfRootPickerEntry rootEntry = entry as WpfRootPickerEntry;
            if (rootEntry != null)
            {
                ListBoxItem parentListBox = this.CloudRootList.ItemContainerGenerator.ContainerFromItem(rootEntry) as ListBoxItem;
                parentListBox.Focus();
                return;
            }

        }

        public void DoRenameRecentExecuteAction(WpfRecentEntry recentEntry, TextBox element)
        {
            RenameRecent(recentEntry, element);
        }

        /// <summary>
        /// Builds the new name from the edited text plus the entry's extension; for example,
        /// "report" with ".zip" gives "report.zip". Edit mode is left first, so the box closes even
        /// if the rename is later abandoned. The rename proceeds only when the file still exists,
        /// the name changed, and the name is valid. Otherwise the box shows the old name again.
        /// </summary>
        private void RenameRecent(WpfRecentEntry entry, TextBox element)
        {
            string newName = element.Text + entry.Extension;
            entry.IsEditingNameMode = false;

            if (!entry.TransformLegacyData(Owner))
            {
                return;
            }
            if (!this.IsRecentEntryAuthorized(entry))
            {
                return;
            }

            if (this.IsRecentEntryExist(entry) && newName != entry.FullName && ValidateName(newName))
            {
                string oldName = entry.Entry.Name;
                // The continuation runs on the UI synchronization context and acts only on
                // successful completion. It reports the rename to the host as
                // "mru|fullName|oldId|id" and registers an undo step.
                this.RenameRecentTask(entry, newName).IgnoreExceptions()
                    .ContinueWith(task =>
                    {
                        if (task.Status == TaskStatus.RanToCompletion)
                        {
                            string info = entry.MruItemName + "|" + entry.FullName + "|" + entry.OldId + "|" + entry.Id;
                            RootContext.Callback.OnFilePaneRecentFilesAction(
                                MenuItemOperation.Rename, info);
                            // Looks up the refreshed recent entry by cloud id so the undo step
                            // captures its entry, MRU name and current id.
                            WpfRecentEntry wpfFile = this.GetRecentEntryFormICloudEntry(entry.Entry);
                            if (wpfFile != null)
                            {
                                ICloudFile renamedEntry = wpfFile.Entry;
                                string mruItemName = wpfFile.MruItemName;
                                string oldId = wpfFile.Id;
                                var undo = new UndoContext(Properties.Resources.ACTION_NAME_RENAME);

                                // The undo re-checks authorization, renames back to the captured
                                // oldName, reports the reverse rename to the host, raises the
                                // change event, and records the id replacement before completing.
                                undo.AddUndoAction((replaceList) =>
                                    TaskFactoryExtension.StartNewTCS(Task<CloudEntryReplaceList>.Factory,
                                        (tcs) =>
                                        {
                                            if (!this.IsRecentEntryAuthorized(wpfFile))
                                            {
                                                tcs.TrySetCanceled();
                                                return;
                                            }
                                            renamedEntry.Rename(oldName)
                                                .ContinueWithTCSInContext(tcs, (result) =>
                                                {
                                                    string info2 =
                                                        mruItemName + "|" + result.Name + "|" + oldId + "|" + result.Id;
                                                    RootContext.Callback.OnFilePaneRecentFilesAction(
                                                        MenuItemOperation.Rename, info2);
                                                    //raise the event
                                                    UndoContext.TriggerOnChange(renamedEntry, result,
                                                        wpfFile.Picker.PickerAuthId, wpfFile.Picker.PickerAuthId, false);
                                                    replaceList.Replace(wpfFile.Picker.PickerAuthId,
                                                        renamedEntry.Id, result);
                                                    tcs.TrySetResult(replaceList);
                                                });
                                        }));

                                UndoContext.AddUndo(undo, false);
                            }
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                // Runs right after the rename task starts, not after it finishes.
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();
            }
            else
            {
                //restore the original name
                element.Text = entry.Name;
            }
        }

        /// <summary>
        /// Returns the first recent entry whose loaded cloud entry has the same id, or null.
        /// Entries that throw while loading are skipped.
        /// </summary>
        private WpfRecentEntry GetRecentEntryFormICloudEntry(ICloudEntry entry)
        {
            if (entry != null)
            {
                foreach (WpfRecentEntry item in this.RecentEntries)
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
        /// Rejects reserved names and invalid file-name characters with an exception message, and
        /// names whose part before the extension is empty with an error message. For example,
        /// ".zip" fails the second check.
        /// </summary>
        private bool ValidateName(string name)
        {
            if (FilesOpUtils.IsReservedName(name)
                || name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, new CloudInvaildFileNameException(), false);
                return false;
            }

            //validate name
            if (Path.GetFileNameWithoutExtension(name) == string.Empty)
            {
                FlatMessageWindows.DisplayErrorMessage(RootContext.Owner, Properties.Resources.ERROR_EMPTY_NAME);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validation runs first, and the rename starts only after it succeeds; a failure in either
        /// step reaches the returned task through the completion source.
        /// </summary>
        private Task RenameRecentFileTask(WpfRecentEntry recentEntry, string newName)
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory,
                (tcs) =>
                {
                    this.ValidateFileName(newName, recentEntry).ContinueWithTCS(tcs, () =>
                    {
                        recentEntry.Rename(newName).CompleteWithTCS(tcs);
                    });
                });
        }

        /// <summary>
        /// Loads the entry, lists its parent, and fails with a duplicate-name exception if a
        /// sibling with another id already has the name, ignoring case. Otherwise the task
        /// completes successfully.
        /// </summary>
        private Task ValidateFileName(string name, WpfRecentEntry recentEntry)
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory, (tcs) =>
                {
                    recentEntry.Entry.Load().ContinueWithTCS(tcs, () =>
                    {
                        recentEntry.Entry.Parent.List(CancellationToken.None).ContinueWithTCS(tcs, (entries) =>
                            {
                                foreach (var tmpEntry in entries)
                                {
                                    if (string.Equals(tmpEntry.Name, name,StringComparison.OrdinalIgnoreCase)
                                        && tmpEntry.Id != recentEntry.Entry.Id)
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
        /// Runs the validate-and-rename task through the shared executor with retry settings built
        /// from (false, 3, 500).
        /// </summary>
        private Task RenameRecentTask(WpfRecentEntry entry, string newName)
        {
            return this._executor(
                () =>
                {
                    return RenameRecentFileTask(entry, newName);
                },
                RetryStrategy.Create(false, 3, 500));
        }

        /// <summary>
        /// Deletes the file only after legacy conversion, authorization, an existence check and
        /// user confirmation, then removes it from the MRU and reloads the list.
        /// </summary>
        public void DeleteRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (!recentEntry.TransformLegacyData(Owner))
            {
                return;
            }
            if (!this.IsRecentEntryAuthorized(recentEntry))
            {
                return;
            }
            if (this.IsRecentEntryExist(recentEntry))
            {
                bool confirmDelete = FlatMessageWindows.DisplayConfirmationMessage(
                    RootContext.Owner, Properties.Resources.DELETE_FILE_FOLDER_CONFIRM);
                if (confirmDelete)
                {
                    this.Delete(recentEntry);
                    // remove the recent entry from registry
                    this.RemoveRecentExecuteAction(recentEntry);
                }
            }
        }

        /// <summary>
        /// Reads the Shift key at call time. Without Shift, a picker file is built and moved to the
        /// recycle bin, and the item is recorded in RemovedRecentItems. With Shift, the entry's own
        /// Delete is called instead. Any exception is shown as a message.
        /// </summary>
        private void Delete(WpfRecentEntry recentEntry)
        {
            try
            {
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();
                if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == 0)
                {
                    // To simplify the pickerfile cretion, we always re-create the picker file instead 
                    // of retriveing it from the registery. 
                    BasePickerFile pickerEntry = recentEntry.Picker.CreatePickerFile(
                        recentEntry.Entry, null, null);

                    _executor(
                        () =>
                        {
                            return PickerEntryExtension.MoveEntriesToRecycleBin(new IPickerEntry[] { pickerEntry }, Owner, true);
                        },
                        RetryStrategy.Create(false, 0, 500));

                    // The key is built from the entry id and auth id, and maps to the MRU path.
                    WpfRecentEntry.RemovedRecentItems.Add(
                        WpfRecentEntry.MakeKey(recentEntry.Id, recentEntry.PickerAuthId), recentEntry.MruItemName);
                }
                else
                {
                    _executor(
                        () =>
                        {
                            return recentEntry.Delete(false, this.Owner);
                        },
                        RetryStrategy.Create(false, 0, 500));
                }
            }
            catch (Exception e)
            {
                FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, e, false);
            }
        }

        /// <summary>
        /// Shows a properties dialog for an existing entry. Ratio is the space saved, rounded to a
        /// whole percent: zipped 250 and unzipped 1000 give 1 − 0.25 = 0.75, which shows as "75%".
        /// An unzipped size of 0 shows "0%".
        /// </summary>
        public void PropertiesRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (!recentEntry.TransformLegacyData(Owner))
            {
                return;
            }
            if (this.IsRecentEntryExist(recentEntry))
            {
                FileProperties properties = new FileProperties();
                properties.Name = recentEntry.FullName;
                properties.Type = recentEntry.TypeName;
                properties.Size = recentEntry.UnZipedSize;
                properties.CompressedSize = recentEntry.ZipedSize;
                properties.Ratio =
                    (recentEntry.UnZipedSize > 0 ?
                    Math.Round(
                    (1 - (((double)recentEntry.ZipedSize) / ((double)recentEntry.UnZipedSize)))
                    * 100, 0).ToString()
                    : "0") + "%";
                properties.Modified = recentEntry.Entry.ModifiedDate;
                properties.Path = recentEntry.FilePath;
                properties.Create = recentEntry.Entry.CreateDate;
                properties.IsFile = true;
                properties.IsCloud = false;

                FilePropertiesMessageBox.ShowDialog(this.Owner, properties);
            }
        }

        #endregion

        #region Root List

        /// <summary>
        /// A pending stylus expand flag consumes this click and is cleared. Otherwise an authorized
        /// root is opened directly, and an unauthorized one goes through login first.
        /// </summary>
        public void LoginAndOpenCloudExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            //check the pinbutton click.
           if(this.StylusExandMode)
           {
               this.StylusExandMode = false;
               return;
           }

            // if not login, login first.
           if (rootPickerEntry.IsAuthorized)
           {
               // enter spid folder.
               this.RootViewModel.NavigateToFilePaneCloudView(rootPickerEntry.Picker,(IPickerFolder)rootPickerEntry.PickerEntry);
           }
           else
           {
               // login then to open the specific folder.
               this.LoginCloudExcutor(rootPickerEntry).IgnoreExceptions();
           }           
        }

        /// <summary>
        /// Logs out only roots that are currently authorized.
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
            this.LoginCloudExcutor(rootPickerEntry).IgnoreExceptions();
        }

        /// <summary>
        /// Runs the login task through the shared executor with retry settings built from (true, 3,
        /// 500).
        /// </summary>
        private Task LoginCloudExcutor(WpfRootPickerEntry cloud)
        {
            return this._executor(
                () =>
                {
                    return LoginCloudTask(cloud);
                },
                RetryStrategy.Create(true, 3, 500));
        }

        /// <summary>
        /// After login, the continuation marks the matching cloud root as shown and sets the
        /// per-creator flag. A shared-files root is also navigated to. The task always completes
        /// successfully once the login result arrives.
        /// </summary>
        private Task LoginCloudTask(WpfRootPickerEntry cloud)
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory,
                (tcs) =>
                {
                    cloud.Login(Owner)
                        .ContinueWithTCSInContext(tcs, (wpfPickerEntry) =>
                        {
                            foreach (WpfRootPickerEntry root in this.RootPickerEntries)
                            {
                                if (root.PickerEntry.Id == wpfPickerEntry.PickerEntry.Id
                                    && wpfPickerEntry.PickerType == PickerType.Cloud)
                                {
                                    root.IsShowOnFilePane = true;
                                    DummyWpfRootPickerEntry.SetShowOnFilePane(wpfPickerEntry.PickerEntry.GetPickerCreatorId(), true);
                                    break;
                                }
                            }
                            if (cloud is SharedFilesRootPickerEntry)
                            {
                                RootViewModel.NavigateToFilePaneCloudView(cloud.Picker, (IPickerFolder)cloud.PickerEntry);
                            }
                            tcs.TrySetResult();
                        });
                });
        }

        /// <summary>
        /// Hides the root, then clears the per-creator flag only if no other shown root has the
        /// same creator id. The add button and hidden-name text are refreshed afterwards.
        /// </summary>
        public void RemoveCloudExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            rootPickerEntry.IsShowOnFilePane = false;
            bool removeSPID = true;
            foreach (WpfRootPickerEntry root in this._rootPickerEntries)
            {
                if (root.IsShowOnFilePane
                    && root.PickerEntry.GetPickerCreatorId() == rootPickerEntry.PickerEntry.GetPickerCreatorId())
                {
                    removeSPID = false;
                    break;
                }
            }
            if (removeSPID)
            {
                DummyWpfRootPickerEntry.SetShowOnFilePane(rootPickerEntry.PickerEntry.GetPickerCreatorId(), false);
            }

            // Updates layout before the add button and name list are recomputed.
            ScrollAroundListBox.UpdateLayout();
            this.ShowOrHideAddButton();
            this.GetAddCloudNames();
        }

        /// <summary>
        /// Enters nickname editing only for roots that support renaming.
        /// </summary>
        public void CloudEditNicknameExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            if (rootPickerEntry.SupportRename)
            {
                rootPickerEntry.IsEditingNameMode = true;
            }
        }

        /// <summary>
        /// Runs the nickname edit through the executor with retry settings built from (false, 3,
        /// 500); the task's exceptions are ignored.
        /// </summary>
        public void DoCloudEditNicknameExecuteAction(WpfRootPickerEntry rootPickerEntry, TextBox textbox)
        {
            this._executor(
                () =>
                {
                    return EditCloudNickname(rootPickerEntry, textbox);
                },
                RetryStrategy.Create(false, 3, 500))
                .IgnoreExceptions();
        }

        /// <summary>
        /// Leaves edit mode and renames to the trimmed text. On success, it runs UpdateLayout so
        /// the item container exists, then focuses the matching root by entry id. On failure, it
        /// restores the old nickname in the text box.
        /// </summary>
        private Task EditCloudNickname(WpfRootPickerEntry rootPickerEntry, TextBox textbox)
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory, (tcs) =>
                {
                    rootPickerEntry.IsEditingNameMode = false;
                    string newName = textbox.Text.Trim();
                    rootPickerEntry.Rename(newName).ContinueWithTCSTaskInContext(tcs,
                        (task) =>
                        {
                            // The rename's outcome is passed to the outer completion source before
                            // the UI follow-up runs.
                            task.TransferToTCS(tcs);
                            if (task.Status == TaskStatus.RanToCompletion)
                            {
                                WpfRootPickerEntry entry = task.Result;
                                foreach (WpfRootPickerEntry root in this._rootPickerEntries)
                                {
                                    if (root.PickerEntry.Id == entry.PickerEntry.Id)
                                    {
                                        this.CloudRootList.UpdateLayout();
                                        (this.CloudRootList.ItemContainerGenerator.ContainerFromItem(root) as ListBoxItem).Focus();
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                //restore the original nickname
                                textbox.Text = rootPickerEntry.Name;
                            }
                        });
                });
        }

        /// <summary>
        /// Opens, or logs into, the cloud root whose container holds focus.
        /// </summary>
        public void EnterCloudListBoxExecuteAction()
        {
            WpfRootPickerEntry rootPickerEntry = this.GetFocusItemData() as WpfRootPickerEntry;
            if (rootPickerEntry != null)
            {
                this.LoginAndOpenCloudExecuteAction(rootPickerEntry);
            }
        }

        /// <summary>
        /// Scans upward from the focused cloud item to the previous visible one. If none is found,
        /// focus moves to the last pin item, and failing that to the last recent item.
        /// </summary>
        public void UpCloudListBoxExecuteAction()
        {
            int count = CloudRootList.Items.Count;
            int current = -1;
            ListBoxItem nextItem;
            for (int i = count - 1; i >= 0; i--)
            {
                nextItem = CloudRootList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (current == -1)
                {
                    if (nextItem != null && nextItem.IsFocused)
                    {
                        current = i;
                    }
                }
                else
                {
                    if (nextItem != null && nextItem.IsVisible)
                    {
                        nextItem.Focus();
                        return;
                    }
                }
            }

            // jump to pin list
            if (this.PinFoldersList.Items.Count > 0)
            {
                nextItem = this.PinFoldersList.ItemContainerGenerator.ContainerFromIndex(this.PinFoldersList.Items.Count - 1) as ListBoxItem;
                if (nextItem != null && nextItem.IsVisible)
                {
                    nextItem.Focus();
                    return;
                }
            }

            if (RecentFilesList.Items.Count > 0)
            {
                nextItem = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(RecentFilesList.Items.Count - 1) as ListBoxItem;
                if (nextItem != null && nextItem.IsVisible)
                {
                    nextItem.Focus();
                }
            }
        }

        /// <summary>
        /// Moves to the next visible cloud item after the focused one. When there is none, it
        /// scrolls the surrounding viewer to the end and focuses the add-cloud button.
        /// </summary>
        public void DownCloudListBoxExecuteAction()
        {
            int count = CloudRootList.Items.Count;
            int current = -1;
            int cloudCircleButtonIndex = -1;
            ListBoxItem nextItem;
            for (int i = 0; i < count; i++)
            {
                nextItem = CloudRootList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (current == -1)
                {
                    if (nextItem != null && nextItem.IsFocused)
                    {
                        current = i;
                    }
                }
                else
                {
                    if (nextItem != null && nextItem.IsVisible)
                    {
                        cloudCircleButtonIndex = i;
                        nextItem.Focus();
                        return;
                    }
                }
            }

            if (cloudCircleButtonIndex == -1)
            {
                this.ScrollAroundListBox.ScrollToEnd();
                this.AddCloudButton.Focus();
            }
        }

        /// <summary>
        /// Moves the pane to its add view.
        /// </summary>
        public void AddCloudExecuteAction()
        {
            RootViewModel.NavigateToFilePaneAddView();
        }
        #endregion

        #region Pin
        /// <summary>
        /// Moves to the previous visible pin item; past the top, focus goes to the last recent item
        /// if that is visible.
        /// </summary>
        public void UpPinListBoxExecuteAction()
        {
            int count = PinFoldersList.Items.Count;
            int current = -1;
            ListBoxItem nextItem;
            for (int i = count - 1; i >= 0; i--)
            {
                nextItem = PinFoldersList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (current == -1)
                {
                    if (nextItem != null && nextItem.IsFocused)
                    {
                        current = i;
                    }
                }
                else
                {
                    if (nextItem != null && nextItem.IsVisible)
                    {
                        nextItem.Focus();
                        return;
                    }
                }
            }

            // if cant found any, jump to the last item of RecentFilesList

            if (RecentFilesList.Items.Count > 0)
            {
                nextItem = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(RecentFilesList.Items.Count - 1) as ListBoxItem;
                if (nextItem != null && nextItem.IsVisible)
                {
                    nextItem.Focus();
                }
            }
        }

        /// <summary>
        /// Moves to the next visible pin item; past the bottom, focus goes to the first cloud root
        /// if that is visible.
        /// </summary>
        public void DownPinListBoxExecuteAction()
        {
            int count = PinFoldersList.Items.Count;
            int current = -1;
            ListBoxItem nextItem;
            for (int i = 0; i < count; i++)
            {
                nextItem = PinFoldersList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (current == -1)
                {
                    if (nextItem != null && nextItem.IsFocused)
                    {
                        current = i;
                    }
                }
                else
                {
                    if (nextItem != null && nextItem.IsVisible)
                    {
                        nextItem.Focus();
                        return;
                    }
                }
            }

            // let it jump to CloudRootList

            nextItem = CloudRootList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (nextItem != null && nextItem.IsVisible)
            {
                nextItem.Focus();
            }
        }

        /// <summary>
        /// Opens the pin entry whose container holds focus.
        /// </summary>
        public void EnterPinListBoxExecuteAction()
        {
            WpfPinEntry pinEntry = this.GetFocusItemData() as WpfPinEntry;
            if (pinEntry != null)
            {
                this.OpenPinExecuteAction(pinEntry);
            }
        }

        /// <summary>
        /// Resolves the pin's picker by auth id. If none exists, an account is created from the
        /// pin's creator id, auth id and nickname, waiting with a message pump. A cancellation
        /// arrives as an inner exception and ends the call silently; other errors are shown.
        /// Navigation failure shows a not-found message.
        /// </summary>
        public void OpenPinExecuteAction(WpfPinEntry pinEntry)
        {
            if (!pinEntry.PinInfo.TransformLegacyData(this.Owner))
            {
                return;
            }

            Picker picker = PickerManager.Instance.GetPicker(pinEntry.PinInfo.PickerAuthId);
            if (picker == null)
            {
                try
                {
                    Task<Picker> createTask = PickerManager.Instance.CreateNewAccount(
                        Owner, pinEntry.PinInfo.PickerCreatorId,
                        pinEntry.PinInfo.PickerAuthId, pinEntry.PinInfo.AuthNickName);
                    createTask.WaitWithMsgPump();
                    picker = createTask.Result;
                }
                catch (Exception ex)
                {
                    if (ex.InnerException is TaskCanceledException)
                    {
                        return;
                    }
                    FlatMessageWindows.DipsplayExceptionMessage(this.Owner, ex, false);
                    return;
                }
            }

            if (!this.RootViewModel.NavigateToFolderByFolderId(picker, pinEntry.PinInfo.EntryId, null))
            {
                FlatMessageWindows.DipsplayExceptionMessage(this.Owner, new PinItemNotFoundException(), false);
            }
        }

        /// <summary>
        /// Unpins through the pin manager; this method does not change PinEntries.
        /// </summary>
        public void UnpinExecuteAction(WpfPinEntry pinEntry)
        {
            PinManager.UnPinFile(pinEntry.PinInfo);
        }
        #endregion

        #region Helper
        /// <summary>
        /// Stops quietly if the entry is unauthorized or missing. Otherwise it asks for a
        /// destination with SaveAs as the starting action and rejects the source folder as
        /// destination. A completed move records the item as removed and drops it from the MRU.
        /// Errors are shown as messages.
        /// </summary>
        private void MoveCopyToExcutor(WpfRecentEntry recentEntry)
        {
            try
            {
                if (!this.IsRecentEntryAuthorized(recentEntry))
                {
                    return;
                }

                if (!this.IsRecentEntryExist(recentEntry))
                {
                    return;
                }

                Picker pathPicker = recentEntry.Picker;
                SavePickerAction saveAction = SavePickerAction.SaveAs;
                // saveAction is passed by ref, so the picker may change it to Move, which then
                // decides between copy and move.
                IPickerEntry destFolder = this.SelectFolderPicker(pathPicker, ref saveAction);
                if (destFolder != null)
                {
                    if (!this.ValidateDestFolder(destFolder, recentEntry))
                    {
                        return;
                    }
                    DownloadList downloadList = this.CreateDownLoadList(recentEntry);

                    try
                    {
                        string[] dummy;
                        if (PickerManager.Instance.MoveCopyFile(this.Owner, downloadList,
                            destFolder, saveAction == SavePickerAction.Move, MoveCopyOptions.DragNDrop,
                            out dummy, false)
                            && saveAction == SavePickerAction.Move)
                        {
                            WpfRecentEntry.RemovedRecentItems.Add(
                                WpfRecentEntry.MakeKey(recentEntry.Id, recentEntry.PickerAuthId),
                                recentEntry.MruItemName);
                            this.RemoveRecentExecuteAction(recentEntry);
                        }
                    }
                    catch (Exception e)
                    {
                        FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, e, false);
                    }
                }
            }
            catch (Exception e)
            {
                FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, e, false);
            }
        }

        /// <summary>
        /// Has a side effect: a missing file triggers an information message and removes the entry
        /// from the MRU. Load failures are swallowed, so the null checks then treat the entry as
        /// missing. Non-cloud entries must also exist on disk at their physical path.
        /// </summary>
        private bool IsRecentEntryExist(WpfRecentEntry recentEntry)
        {
            try
            {
                recentEntry.WaitLoadEntry();
            }
            catch
            {
                ;
            }

            bool isExist = true;
            if (recentEntry.Entry == null || recentEntry.Entry.Parent == null)
            {
                isExist = false;
            }
            else
            {
                if (PickerManager.Instance.GetPickerType(recentEntry.PickerCreatorId) != PickerType.Cloud)
                {
                    isExist = File.Exists((recentEntry.Entry as ILocalItem).PhysicalPath);
                }
            }

            if (!isExist)
            {
                FlatMessageWindows.DisplayInformationMessage(this.Owner,
                    string.Format(Properties.Resources.ERROR_CLOUD_FILE_NOT_FOUND, recentEntry.Name));
                this.RemoveRecentExecuteAction(recentEntry);
            }

            return isExist;
        }

        /// <summary>
        /// Refuses a destination whose picker auth id and folder id match the entry's current
        /// parent, and shows an information message when it does.
        /// </summary>
        private bool ValidateDestFolder(IPickerEntry destFolder, WpfRecentEntry recentEntry)
        {
            if (destFolder.Picker.PickerAuthId == recentEntry.PickerAuthId
                && destFolder.Entry.Id == recentEntry.Entry.Parent.Id)
            {
                FlatMessageWindows.DisplayInformationMessage(
                    this.Owner, Properties.Resources.DRAG_FILE_SOURCE_DESTINATION_ARE_THE_SAME);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wraps the single entry in a download list with an empty string and false for the item's
        /// remaining arguments.
        /// </summary>
        private DownloadList CreateDownLoadList(WpfRecentEntry recentEntry)
        {
            return new DownloadList(
               new DownloadItem(
               recentEntry.Picker, recentEntry.Entry, string.Empty, false));
        }

        /// <summary>
        /// Shows any exception passed in as a message and returns true.
        /// </summary>
        public override bool HandleException(Exception ex)
        {
            FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false);
            return true;
        }

        /// <summary>
        /// Walks up from the keyboard-focused element to the nearest ListBoxItem and returns its
        /// DataContext, or null when focus is not inside a list item.
        /// </summary>
        private object GetFocusItemData()
        {
            ListBoxItem focusedElmt = VisualTreeHelperUtils.FindSelfOrAncestor
                                <ListBoxItem>(Keyboard.FocusedElement as DependencyObject);
            if (focusedElmt != null)
            {
                return focusedElmt.DataContext;
            }

            return null;
        }

        /// <summary>
        /// Updates only the first root whose picker has the given creator id.
        /// </summary>
        public void UpdateCloudState(int spid, bool isAuth)
        {
            foreach (WpfRootPickerEntry rootCloud in this.RootPickerEntries)
            {
                if (rootCloud.Picker != null && rootCloud.Picker.PickerCreatorId == spid)
                {
                    rootCloud.UpdateCloudState(isAuth);
                    return;
                }
            }
        }

        /// <summary>
        /// Rebuilds all three lists in the same order as the constructor and reapplies the sort to
        /// the new root collection.
        /// </summary>
        public void RefreshCloudProvider(bool refreshRoot)
        {
            this.InitRecentZipFiles();
            this.InitCloudRoots(refreshRoot);
            this.InitPinEntries();
            this.SetCloudListBoxCustomSort();
            
        }

        /// <summary>
        /// If the entry's picker authorizes, the host refreshes its cloud states before true is
        /// returned.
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
