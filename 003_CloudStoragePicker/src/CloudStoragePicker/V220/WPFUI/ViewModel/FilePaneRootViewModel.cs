/*
 * Backs the root page of the file pane, which shows three lists: recent archives read from the
 * registry, cloud and storage roots from WpfDataManager, and pinned folders from PinManager. The
 * constructor loads settings, the recent list, the roots and the pins in that order, and
 * RefreshCloudProvider repeats the last three. The command model and the view call the public
 * *ExecuteAction methods, which report back to the host through RootContext.Callback. Actions on a
 * recent entry first convert legacy data, then authorize it, then confirm the file still exists,
 * and only then act, mostly through _executor with a retry strategy. Arrow-key handlers move focus
 * across RecentFilesList, PinFoldersList, CloudRootList and AddCloudButton, which the view must
 * assign before those keys are handled.
 */
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.V220.WPFUI.Controls;
using CloudStoragePicker.V220.WPFUI.Controls.FilePropertiesMessageBox;
using CloudStoragePicker.V220.WPFUI.Model;
using CloudStorageService;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using CloudStoragePicker.V220.WPFUI.Commands;
using CloudStoragePicker.V220.WPFUI;
using System.Linq;
using CloudStoragePicker.Properties;
using System.Runtime.CompilerServices;
using System.Data;
using WpfPinEntry = CloudStoragePicker.V215.WPFUI.Model.WpfPinEntry;
using WpfPinEntries = CloudStoragePicker.V215.WPFUI.Model.WpfPinEntries;
using WpfRecentEntry = CloudStoragePicker.V215.WPFUI.Model.WpfRecentEntry;
using WpfRecentEntries = CloudStoragePicker.V215.WPFUI.Model.WpfRecentEntries;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{    
    [Obfuscation(Exclude=true, ApplyToMembers=true)]
    internal partial class FilePaneRootViewModel : FilePaneViewModelBase
    {
        /// <summary>
        /// Registry path under HKEY_CURRENT_USER whose values make up the recent archive list that
        /// InitRecentZipFiles reads.
        /// </summary>
        const string WzMRUKey = @"Software\QuavoTor Computing\QuavoTor\mru\archives";
        /// <summary>
        /// Binary value whose even-indexed bytes give the order of the recent entries; each such
        /// byte is used as a numeric value name under the same key.
        /// </summary>
        const string WzMRUListKey = "MRUList";
        /// <summary>
        /// Machine-wide key under HKEY_LOCAL_MACHINE that is checked for a policy hiding the recent
        /// archive list.
        /// </summary>
        const string WzPoliciesKey = @"Software\QuavoTor Computing\QuavoTor\Policies";
        /// <summary>
        /// When this value under the policy key is the string "1", the recent list is hidden and
        /// not loaded at all.
        /// </summary>
        const string WzDisableRecentKey = "DisableRecentArchives";

        /// <summary>
        /// Recent-entry limits per orientation, filled by PickerRegeditOperation.GetWPFMaxMRU; both
        /// stay 0 if that call does not set them.
        /// </summary>
        private int _landscapeMaxRecentFiles;
        private int _portraitMaxRecentFiles;
        /// <summary>
        /// Limit for the current orientation, picked by AdjustTabletPCOrientation;
        /// CreateRecentFilesList adds no entries beyond it.
        /// </summary>
        private int _maxRecentFiles;
        /// <summary>
        /// Backing fields for bound flags and texts; every setter below raises Notify only when the
        /// new value differs from the stored one.
        /// </summary>
        private bool _isShowRecentFiles;
        private bool _isShowAddCloudButton;
        private bool _isShowLogoutMenuItem;
        private bool _isShowUndoMenuItem;
        private bool _isShowEditNickName;
        private bool _isShowAddNewAccount;
        private string _undoHeader;
        /// <summary>
        /// Comma-separated names of root entries hidden from the pane, rebuilt by GetAddCloudNames.
        /// </summary>
        private string _addCloudNames;
        /// <summary>
        /// Collections bound by the view; the Init methods replace or refill them.
        /// </summary>
        private WpfRecentEntries _recentEntries;
        private WpfRootPickerEntries _rootPickerEntries;
        private WpfPinEntries _pinEntries;
        /// <summary>
        /// Installed as CustomSort on the default view of RootPickerEntries by
        /// SetCloudListBoxCustomSort.
        /// </summary>
        private FilePanePickerEntryComparer _filePanePickerEntryComparer = new FilePanePickerEntryComparer();
        /// <summary>
        /// Created on first access to ViewModelCommands and reused afterwards.
        /// </summary>
        private FilePaneRootViewCommandModel _viewModelCommands;
        /// <summary>
        /// Re-entry guard for OpenRecentExecuteAction; while the host's open callback runs, a
        /// second open request is ignored.
        /// </summary>
        private bool _isRecentFilesEnter;

        public FilePaneRootViewModel(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
            : base(filePaneViewModel, adjustPaneCursor)
        {
            // Must run first: it reads the orientation limits and sets _maxRecentFiles, which
            // CreateRecentFilesList checks while InitRecentZipFiles runs next.
            InitFilePaneRootViewModel();

            InitRecentZipFiles();

            // Passing false asks WpfDataManager for the roots without a refresh;
            // RefreshCloudProvider passes its own flag instead.
            InitCloudRoots(false);

            InitPinEntries();

            // Needs the collection that InitCloudRoots assigned, because the sort is attached to
            // that collection's default view.
            SetCloudListBoxCustomSort();
        }

        /// <summary>
        /// View elements assigned after construction; the keyboard, edit and remove handlers
        /// dereference them without null checks, so they must be set before those commands can
        /// fire.
        /// </summary>
        public ScrollViewer ScrollAroundListBox { get; set; }

        public ListBox CloudRootList { get; set; }

        public RootPaneListView RecentFilesList { get; set; }

        public ListBox PinFoldersList { get; set; }

        public DragHilightButton CollapsedButton { get; set; }

        public Button ExpandButton { get; set; }

        public Button AddCloudButton { get; set; }

        /// <summary>
        /// The setter only notifies when a different collection is assigned; CreateRecentFilesList
        /// clears and refills the existing instance, so that rebuild does not raise this
        /// notification.
        /// </summary>
        [Obfuscation(Exclude = true)]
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
        /// Replaced wholesale each time InitCloudRoots runs; each new instance raises
        /// RootPickerEntries and needs the custom sort applied again.
        /// </summary>
        [Obfuscation(Exclude = true)]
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

        /// <summary>
        /// InitPinEntries always builds a new collection, so every call raises this notification
        /// once.
        /// </summary>
        [Obfuscation(Exclude = true)]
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
        /// InitRecentZipFiles first sets this to true and then overwrites it; it ends true only
        /// when the policy allows it and at least one recent entry was loaded.
        /// </summary>
        [Obfuscation(Exclude = true)]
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
        /// Set by ShowOrHideAddButton whenever the roots change or one is removed from the pane.
        /// </summary>
        [Obfuscation(Exclude = true)]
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

        /// <summary>
        /// Bound visibility flag for the logout menu item; it follows the same change-only
        /// notification pattern.
        /// </summary>
        [Obfuscation(Exclude = true)]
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

        /// <summary>
        /// Bound visibility flag for the nickname-edit menu item.
        /// </summary>
        [Obfuscation(Exclude = true)]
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

        /// <summary>
        /// Bound visibility flag for the add-account menu item.
        /// </summary>
        [Obfuscation(Exclude = true)]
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
        /// Text listing hidden roots; for example, with A shown and B and C hidden,
        /// GetAddCloudNames stores "B, C".
        /// </summary>
        [Obfuscation(Exclude = true)]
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

        /// <summary>
        /// Bound visibility flag for the undo menu item; UndoHeader supplies its text.
        /// </summary>
        [Obfuscation(Exclude = true)]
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

        [Obfuscation(Exclude = true)]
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
        /// The first access creates the command model bound to this instance, and later accesses
        /// return the same object.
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

        private void InitFilePaneRootViewModel()
        {
            _isRecentFilesEnter = false;
            // Fills both limits through ref from the registry under the host application's global
            // key; if either stays 0, no recent entries are shown for that orientation because the
            // first one already exceeds the limit.
            PickerRegeditOperation.GetWPFMaxMRU(
                ref _landscapeMaxRecentFiles,
                ref _portraitMaxRecentFiles, 
                HostApp.GlobalKey);

            // Re-applies the current orientation only to copy the matching limit into
            // _maxRecentFiles.
            AdjustTabletPCOrientation(RootContext.IsLandscape);

            // Creates an empty collection only when none exists; the constructor's InitCloudRoots
            // replaces it right after.
            if (RootPickerEntries == null)
                RootPickerEntries = new WpfRootPickerEntries();
        }

        /// <summary>
        /// Stores the orientation in the shared RootContext and selects the matching limit; the
        /// recent list is not rebuilt here, so a new limit takes effect on the next
        /// InitRecentZipFiles.
        /// </summary>
        public void AdjustTabletPCOrientation(bool landscape)
        {
            RootContext.IsLandscape = landscape;
            _maxRecentFiles = RootContext.IsLandscape ? _landscapeMaxRecentFiles : _portraitMaxRecentFiles;                        
        }

        /// <summary>
        /// Toggles the shared expand state, moves focus to collapsedButton when expanded or to
        /// expandButton when collapsed, then tells the host the new state.
        /// </summary>
        public void ExpandFilePaneExecuteAction(DragHilightButton collapsedButton, Button expandButton)
        {
            RootContext.IsExpand = !RootContext.IsExpand;
            
            if (RootContext.IsExpand) collapsedButton.Focus();
            else expandButton.Focus();
            RootContext.Callback.OnFilePaneMaximizeButton(RootContext.IsExpand);
        }

        /// <summary>
        /// Applies the policy, reads every value under the recent key into a dictionary, builds
        /// RecentEntries in MRUList order, and shows the list only when it ends up non-empty.
        /// </summary>
        public void InitRecentZipFiles()
        {
            // Defaults to shown, so a missing policy key or value, or any value other than the
            // string "1", including a non-string value, leaves the list enabled.
            IsShowRecentFiles = true;
            using (RegistryKey policy = Registry.LocalMachine.OpenSubKey(
                    FilePaneRootViewModel.WzPoliciesKey, false))
            {
                if (policy != null)
                    IsShowRecentFiles = (policy.GetValue(FilePaneRootViewModel.WzDisableRecentKey) as string) != "1";
            }

            // When the policy hides the list, RecentEntries keeps whatever it held before; only
            // the flag changes.
            if (!IsShowRecentFiles)
                return;

            var setRecentFiles = false;
            // Holds every value name and its data so that CreateRecentFilesList can find both the
            // path value and its "xd" info value by name.
            var recentZipFilesInfo = new Dictionary<string, object>();
            using (RegistryKey archives = Registry.CurrentUser.OpenSubKey(
                FilePaneRootViewModel.WzMRUKey,false))
            {
                if (archives != null)
                {                    
                    foreach (string name in archives.GetValueNames())
                        recentZipFilesInfo.Add(name, archives.GetValue(name));
                    
                    object mruList;
                    // Without an MRUList value, setRecentFiles stays false and the list is hidden,
                    // but RecentEntries is not cleared.
                    if (recentZipFilesInfo.TryGetValue(FilePaneRootViewModel.WzMRUListKey, out mruList))
                    {
                        // The cast yields null when the value is not binary, and
                        // CreateRecentFilesList then clears the entries and adds none.
                        byte[] mruKeys = mruList as byte[];
                        CreateRecentFilesList(recentZipFilesInfo, mruKeys);
                        if (RecentEntries != null && RecentEntries.Count != 0)                        
                            setRecentFiles = true;
                    }
                }
            }
            // Shown only if the key, the MRUList value and at least one usable entry were all
            // present.
            IsShowRecentFiles = setRecentFiles;
        }

        /// <summary>
        /// Turns the MRU order into entries; for example, MRUList bytes {3,0,1,0} give keys 3 and
        /// 1, and for each key the value "3" holds the path and "xd3" holds the info string.
        /// </summary>
        private void CreateRecentFilesList(Dictionary<string, object> recentZipFilesInfo, byte[] mruList)
        {
            List<int> mruListKeys = new List<int>();
            if (mruList != null)
            {
                // Only even-indexed bytes are taken; bytes {5,0,2,0} yield keys 5 and 2, and the
                // odd bytes are ignored.
                for (int i = 0; i < mruList.Length; i += 2)
                {
                    mruListKeys.Add(mruList[i]);
                }
            }

            if (RecentEntries == null)
                RecentEntries = new WpfRecentEntries();
            // Cleared before the rebuild because this runs again after every removal and refresh,
            // and old entries would otherwise stay.
            RecentEntries.Clear();

            // Counts entries that parsed and whose creator is installed, including those past the
            // limit.
            int j = 0;
            for (int i = 0; i < mruListKeys.Count; i++)
            {
                object mruItem;
                if (recentZipFilesInfo.TryGetValue(mruListKeys[i].ToString(), out mruItem))
                {
                    object mruItemInfo;
                    string containsFiles;
                    int pickerCreatorId;
                    string pickerAuthId;
                    string fileID;
                    string authNickName;
                    string fileName;
                    long unZipedSize, zipedSize;

                    // An entry is kept only when both its path value and a parseable info string
                    // exist; otherwise control falls through to the removal callback at the bottom
                    // of the loop.
                    if (recentZipFilesInfo.TryGetValue("xd" + mruListKeys[i].ToString(), out mruItemInfo)
                        && TryGetContainsFilesInfo(mruItemInfo as string, out containsFiles, out unZipedSize,
                        out zipedSize, out fileID, out pickerCreatorId, out pickerAuthId, out authNickName, out fileName))
                    {
                        // A creator id of 0 is replaced by one chosen from the path: paths
                        // starting with a backslash get one id and all others get the other.
                        if (pickerCreatorId == 0)
                        {
                            if (((string)mruItem).StartsWith(@"\"))
                                pickerCreatorId = 32; //unc
                            else
                                pickerCreatorId = 30; //local
                        }

                        //remove the not installed cloud files from recent list.
                        if (PickerManager.Instance.GetPickerCreator(pickerCreatorId) == null)
                            continue;

                        // Entries skipped for an uninstalled creator never reach this point, so
                        // they neither count toward the limit nor get removed from the MRU.
                        j++;
                        // Entries past the limit are skipped but not removed; with a limit of 2
                        // and three valid entries, the first two are added and the third stays
                        // only in the registry.
                        if (j > _maxRecentFiles)
                        {                                                        
                            continue;
                        }
                        // The display name falls back to the file name of the path when the stored
                        // name is empty, and the id falls back to the full path when the stored id
                        // is empty.
                        WpfRecentEntry entry = new WpfRecentEntry((string)mruItem,
                            fileName.Length > 0 ? fileName : Path.GetFileName((string)mruItem),
                            containsFiles, unZipedSize, zipedSize, fileID.Length > 0 ? fileID : (string)mruItem,
                            pickerCreatorId, pickerAuthId, authNickName);
                        RecentEntries.Add(entry);
                        // Skips the removal callback below, which is meant for entries that could
                        // not be read.
                        continue;
                    }
                }
                // Reached when the path value is missing, the info value is missing, or the info
                // string does not parse; the host is asked to remove that item from the MRU.
                RootContext.Callback.OnFilePaneRecentFilesAction(
                    MenuItemOperation.Remove, (string)mruItem);
            }
        }

        /// <summary>
        /// Parses one of two info formats. The marker format has eight fields: creator id, auth id,
        /// nickname, contained files, access, sizes, file name and id. The pipe format has six
        /// fields with no auth id or nickname, which then stay empty.
        /// </summary>
        private bool TryGetContainsFilesInfo(string fileInfo, out string containsFiles, out long unZipedSize,
            out long zipedSize, out string fileID, out int pickerCreatorId, out string pickerAuthId,
            out string authNickName, out string fileName)
        {
            // Every out value is preset so that callers see empty strings and zeros even when
            // parsing stops early.
            containsFiles = String.Empty;
            unZipedSize = 0;
            zipedSize = 0;
            fileID = String.Empty;
            fileName = String.Empty;
            pickerCreatorId = 0;
            pickerAuthId = String.Empty;
            authNickName = String.Empty;

			if (fileInfo == null)
				return false;

			// The newer format is recognized by this fixed marker text, which also separates its
			// fields.
			if (fileInfo.Contains("{35ec3dcb-22e0-4fad-b941-06e0f37873fe}"))
			{
				string[] headers = fileInfo.Split(
						new string[] {"{35ec3dcb-22e0-4fad-b941-06e0f37873fe}"},
                        StringSplitOptions.None);
				// Any field count other than 8 falls through to the final return false.
				if (headers.Length == 8)
				{
					// A non-numeric creator id rejects the whole record.
					if (!int.TryParse(headers[0], out pickerCreatorId))
						return false;
					pickerAuthId = headers[1];
					authNickName = headers[2];
					// The contained-file list is stored colon-separated; "a.txt:b.txt" becomes
					// "a.txt, b.txt" for display.
					containsFiles = headers[3].Replace(":", ", ");
					int access;
					// The access field must parse as an integer, or the record is rejected.
					if (!int.TryParse(headers[4], out access))
						return false;
					fileName = headers[6];
					fileID = headers[7];

					// The size field is "compressed:uncompressed"; "1200:5000" gives zipedSize
					// 1200 and unZipedSize 5000, and any other number of colon parts returns
					// false.
					String[] type = headers[5].Split(':');
					if (type.Length == 2)
					{
						// Name and id are already set when this returns false;
						// CreateRecentFilesList ignores all out values in that case.
						return long.TryParse(type[0], out zipedSize) && long.TryParse(type[1], out unZipedSize);
					}
				}
			}
			else
			{
				// Older pipe format; "7|a.txt|0|100:400|x.zip|abc" splits into six fields, and a
				// pipe inside any field changes the count and rejects the record.
				String[] headers = fileInfo.Split('|');
				if (headers.Length == 6)
				{
					if (!int.TryParse(headers[0], out pickerCreatorId))
						return false;
					containsFiles = headers[1].Replace(":", ", ");
					int access;
					if (!int.TryParse(headers[2], out access))
						return false;
					fileName = headers[4];
					fileID = headers[5];

					String[] type = headers[3].Split(':');
					if (type.Length == 2)
					{
						return long.TryParse(type[0], out zipedSize) && long.TryParse(type[1], out unZipedSize);
					}
				}				
			}
            // Reached when the field count or the size pair does not match either format.
            return false;
        }

        /// <summary>
        /// Gets the root list from WpfDataManager and recomputes the add-button flag and the
        /// hidden-name text from it; if a different collection comes back, the sort set on the old
        /// one's view does not carry over, so callers reapply it afterwards.
        /// </summary>
        private void InitCloudRoots(bool refreshRoot)
        {            
            RootPickerEntries = WpfDataManager.Instance.GetRootPickerFolders(refreshRoot);

            ShowOrHideAddButton();
            GetAddCloudNames();
        }

        private void SetCloudListBoxCustomSort()
        {
            // GetDefaultView returns null for a null source, which the check below covers; the
            // cast assumes a list-based collection, for which WPF creates a ListCollectionView.
            ListCollectionView collection = (ListCollectionView)CollectionViewSource.GetDefaultView(this.RootPickerEntries);
            if (collection != null)
            {
                collection.CustomSort = _filePanePickerEntryComparer;
            }
        }

        /// <summary>
        /// Wraps each pinned info in a new collection and assigns it once, so the view sees a
        /// single replacement instead of per-item changes.
        /// </summary>
        public void InitPinEntries()
        {
            WpfPinEntries pinEntries = new WpfPinEntries();
            foreach (PinFileInfo pinInfo in PinManager.GetPinnedInfos())
            {
                WpfPinEntry pinEntry = new WpfPinEntry(pinInfo);
                pinEntries.Add(pinEntry);
            }

            PinEntries = pinEntries;
        }

        /// <summary>
        /// The button shows when at least one cloud-type root is hidden from the pane; hidden roots
        /// of other types do not count.
        /// </summary>
        private void ShowOrHideAddButton()
        {
            bool isShowButton = false;
            foreach (WpfRootPickerEntry entry in RootPickerEntries)
            {
                if (!entry.IsShowOnFilePane && entry.PickerType == PickerType.PT_CLOUD)
                {
                    isShowButton = true;
                    break;
                }
            }
            IsShowAddCloudButton = isShowButton;
        }

        /// <summary>
        /// Unlike ShowOrHideAddButton, every hidden root is listed here, whatever its type.
        /// </summary>
        private void GetAddCloudNames()
        {
            string addCloudNames = string.Empty;
            foreach (WpfRootPickerEntry entry in RootPickerEntries)
            {
                if (!entry.IsShowOnFilePane)
                {
                    addCloudNames = addCloudNames + entry.Name + ", ";
                }
            }
            // Removes the trailing ", "; with nothing hidden the result is an empty string.
            AddCloudNames = addCloudNames.TrimEnd(new char[] { ',', ' ' });
        }

        /// <summary>
        /// Handles Enter in the recent list by opening the entry behind the keyboard-focused item;
        /// focus on anything else does nothing.
        /// </summary>
        public void EnterRecentListBoxExecuteAction()
        {
            WpfRecentEntry entry = GetFocusItemData() as WpfRecentEntry;
            if (entry != null)
            {
                OpenRecentExecuteAction(entry);
            }
        }

        /// <summary>
        /// Moves focus down from the recent list to the next visible item after the focused one; at
        /// the end it goes to the first pin, or to the first root when the pins have no visible
        /// first item.
        /// </summary>
        public void DownRecentListBoxExecuteAction()
        {
            int count = RecentFilesList.Items.Count;
            int currentIndx = -1;
            for (int i = 0; i < count; i++)
            {
                // ContainerFromIndex returns null for items with no generated container, so those
                // items are skipped.
                ListBoxItem item = RecentFilesList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (currentIndx == -1)
                {
                    if (item != null && item.IsFocused)
                    {
                        currentIndx = i;
                    }
                }
                else
                {
                    if (item != null && item.IsVisible)
                    {
                        item.Focus();
                        return;
                    }
                }
            }

            // Reached when no visible item follows the focused one, and also when no item had
            // focus at all.
            if (PinFoldersList.Items.Count > 0)
            {
                ListBoxItem pinItem = PinFoldersList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                if (pinItem != null && pinItem.IsVisible)
                {
                    pinItem.Focus();
                    return;
                }
            }

            ListBoxItem item0 = CloudRootList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (item0 != null && item0.IsVisible)
            {
                item0.Focus();
            }
        }

        /// <summary>
        /// Asks the host to open the entry's MRU item; the flag is cleared again only after the
        /// callback returns.
        /// </summary>
        public void OpenRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (!_isRecentFilesEnter)
            {
                _isRecentFilesEnter = true;
                RootContext.Callback.OnFilePaneRecentFilesAction(
                        MenuItemOperation.Open, recentEntry.MruItemName);
                _isRecentFilesEnter = false;
            }
        }

        /// <summary>
        /// Cancels an edit by restoring the entry's name into the box and leaving edit mode, for
        /// either a recent or a root entry, then returns focus to the enclosing list item.
        /// </summary>
        public void EscapeEditTextBoxExecuteAction(TextBox editNameTextBox)
        {
            WpfRecentEntry recentEntry = editNameTextBox.DataContext as WpfRecentEntry;
            if (recentEntry != null)
            {
                editNameTextBox.Text = recentEntry.Name;
                recentEntry.IsEditingNameMode = false;
            }

            WpfRootPickerEntry cloudEntry = editNameTextBox.DataContext as WpfRootPickerEntry;
            if (cloudEntry != null)
            {
                editNameTextBox.Text = cloudEntry.Name;
                cloudEntry.IsEditingNameMode = false;
            }

            // Focus goes back to the row so that keyboard navigation continues from the edited
            // item.
            ListViewItem listBoxItem = VisualTreeHelperUtils.FindAncestor<ListViewItem>(editNameTextBox);
            if (listBoxItem != null)
                listBoxItem.Focus();
        }

        /// <summary>
        /// The host removes the item and the whole list is then reloaded from the registry, so the
        /// entry disappears only if the host's removal is reflected there.
        /// </summary>
        public void RemoveRecentExecuteAction(WpfRecentEntry recentEntry)
        {            
            RootContext.Callback.OnFilePaneRecentFilesAction(
                MenuItemOperation.Remove, recentEntry.MruItemName);

            InitRecentZipFiles();
        }

        /// <summary>
        /// Converts legacy data first; the copy or move runs only when that conversion succeeds,
        /// and the ribbon's cloud states are refreshed afterwards.
        /// </summary>
        public void CopyMoveToRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (!recentEntry.TransformLegacyData(Owner))
                return;
            
            MoveCopyToExcutor(recentEntry);
            RootContext.Callback.OnPaneUpdateRibbonCloudStates();
        }

        /// <summary>
        /// Enters rename mode unless the archive is the one currently open in the host.
        /// </summary>
        public void RenameRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            TryToRenameRecentExecuteAction(recentEntry);
        }

        /// <summary>
        /// Chooses the edit by the type of the focused item's data: recent entries are renamed,
        /// roots get a nickname edit, and anything else is ignored.
        /// </summary>
        public void DoEditModeExecuteAction()
        {
            object focusData = GetFocusItemData();

            WpfRecentEntry recentEntry = focusData as WpfRecentEntry;
            if (recentEntry != null)
            {
                TryToRenameRecentExecuteAction(recentEntry);
                return;
            }

            WpfRootPickerEntry cloudEntry = focusData as WpfRootPickerEntry;
            if (cloudEntry != null)
            {
                CloudEditNicknameExecuteAction(cloudEntry);
                return;
            }
        }

        /// <summary>
        /// A rename of the archive that the host has open is refused with a warning, and edit mode
        /// is not entered.
        /// </summary>
        private void TryToRenameRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (CheckSelectedZipFileIsOpened(recentEntry))
            {
                FlatMessageWindows.DisplayWarningMessage(RootContext.Owner,
                    Properties.Resources.WARNING_FILE_PANE_NOT_RENAME_OPENED_FILE);
                return;
            }
            recentEntry.IsEditingNameMode = true;
        }

        /// <summary>
        /// Compares the entry with the host's open archive path; for cloud entries that path is
        /// "authId;#fileId", so "acc1;#abc" gives auth "acc1" and id "abc", and both must match,
        /// with the id compared case-insensitively.
        /// </summary>
        private bool CheckSelectedZipFileIsOpened(WpfRecentEntry selectedEntry)
        {
            string toCopyPath = RootContext.Callback.OnFileGetOriginalArchivePath();
            if (PickerManager.Instance.GetPickerType(selectedEntry.PickerCreatorId) == PickerType.PT_CLOUD)
            {
                string pickerAuthId = string.Empty;
                string fileId = null;
                int sepIndex = toCopyPath.IndexOf(";#");
                // Without the separator, fileId stays null and a cloud entry never counts as open.
                if (-1 != sepIndex)
                {
                    pickerAuthId = toCopyPath.Substring(0, sepIndex);
                    fileId = toCopyPath.Substring(sepIndex + 2);
                }

                if (fileId != null &&
                    selectedEntry.PickerAuthId == pickerAuthId &&
                    selectedEntry.Id.Equals(fileId, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            else
            {
                // Local entries are matched by physical path, ignoring case.
                if (selectedEntry.Entry != null &&
                    string.Equals(((ILocalItem)selectedEntry.Entry).PhysicalPath, toCopyPath, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// After an edit box loses focus, focus returns to the row that holds the edited recent or
        /// root entry.
        /// </summary>
        public void DoEditBoxLoseFocusExecuteAction(object entry)
        {
            WpfRecentEntry recentEntry = entry as WpfRecentEntry;
            if (recentEntry != null)
            {
                ListBoxItem listBoxItem = RecentFilesList.ItemContainerGenerator.ContainerFromItem(recentEntry)
                                            as ListBoxItem;
                listBoxItem.Focus();
                return;
            }

            WpfRootPickerEntry cloudEntry = entry as WpfRootPickerEntry;
            if (cloudEntry != null)
            {
                ListBoxItem listBoxItem = CloudRootList.ItemContainerGenerator.ContainerFromItem(cloudEntry)
                                            as ListBoxItem;
                listBoxItem.Focus();
                return;
            }
        }

        public void DoRenameRecentExecuteAction(WpfRecentEntry recentEntry, TextBox element)
        {
            RenameRecent(recentEntry, element);
        }

        /// <summary>
        /// The extension is kept; typing "report" for an entry with extension ".zip" gives
        /// "report.zip".
        /// </summary>
        private void RenameRecent(WpfRecentEntry entry, TextBox element)
        {
            string name = element.Text + entry.Extension;
            // Edit mode ends before the checks, so every early exit below still leaves edit mode.
            entry.IsEditingNameMode = false;
            if (!entry.TransformLegacyData(Owner))
            {
                return;
            }

            // Exits from the legacy or authorization checks return without restoring the text box.
            if (!IsRecentEntryAuthorized(entry))
            {                
                return;
            }

            // IsRecentEntryExist also shows a message and removes the entry when the file is gone,
            // and the text box is then reset below.
            if (IsRecentEntryExist(entry))
            {
                // An unchanged name or an invalid one skips the rename, and the box is reset to
                // the current name.
                if (name != entry.FullName
                    && ValidateName(name))
                {
                    // The name before the rename is captured so that the undo action can rename
                    // back to it.
                    string oldName = entry.Entry.Name;
                    // IgnoreExceptions keeps a failed rename, such as a duplicate name, from
                    // surfacing here; the continuation runs on the UI context and acts only on
                    // success.
                    this.RenameRecentTask(entry, name).
                        IgnoreExceptions().ContinueWith(task =>
                        {
                            if (task.Status == TaskStatus.RanToCompletion)
                            {
                                // Context for the host, for example "mru|report.zip|oldId|newId",
                                // so that it can update the MRU item's name and id.
                                string context = entry.MruItemName + "|" +
                                    entry.FullName + "|" + entry.OldId + "|" + entry.Id;
                                RootContext.Callback.OnFilePaneRecentFilesAction(
                                    MenuItemOperation.Rename, context);

                                // The entry is looked up again by cloud id after the host update;
                                // if none is found, no undo is recorded.
                                WpfRecentEntry newEntry = GetRecentEntryFormICloudEntry(entry.Entry);
                                if (newEntry != null)
                                {
                                    ICloudFile renamedEntry = newEntry.Entry;
                                    string mruItemName = newEntry.MruItemName;
                                    string oldId = newEntry.Id;

                                    // The undo renames back to oldName, sends the host the reverse
                                    // context, raises the change event and records the new item in
                                    // replaceList.
                                    UndoContext context2 = new UndoContext(
                                        Properties.Resources.ACTION_NAME_RENAME);
                                    context2.AddUndoAction((CloudEntryReplaceList replaceList) =>
                                    {
                                        return TaskFactoryExtension.StartNewTCS<CloudEntryReplaceList>(
                                            Task<CloudEntryReplaceList>.Factory,
                                            tcs =>
                                            {
                                                // An undo whose account can no longer be authorized
                                                // is cancelled instead of run.
                                                if (!IsRecentEntryAuthorized(newEntry))
                                                {
                                                    tcs.TrySetCanceled();
                                                    return;
                                                }

                                                renamedEntry.Rename(oldName)
                                                .ContinueWithTCSInContext(tcs, result =>
                                                {
                                                    string context3 = mruItemName + "|" + result.Name + "|"
                                                    + oldId + "|" + result.Id;
                                                    RootContext.Callback.OnFilePaneRecentFilesAction(
                                                        MenuItemOperation.Rename, context3);

                                                    // trigger onChangeEvent
                                                    UndoContext.TriggerOnChange(
                                                        renamedEntry, result, newEntry.Picker.PickerAuthId,
                                                        newEntry.Picker.PickerAuthId, false);

                                                    // Records that the item with the pre-undo id is now
                                                    // result, so later undo steps can find it.
                                                    replaceList.Replace(newEntry.Picker.PickerAuthId,
                                                    renamedEntry.Id, result);

                                                    tcs.TrySetResult(replaceList);
                                                });
                                            });
                                    });
                             
                                    UndoContext.AddUndo(context2);
                                }
                            }
                        }, TaskScheduler.FromCurrentSynchronizationContext());
                    // Runs as soon as the rename has started, not after it completes.
                    RootContext.Callback.OnPaneUpdateRibbonCloudStates();
                    return;
                }
            }
            // Reached when the entry no longer exists, the name is unchanged or it failed
            // validation; the box shows the current name again.
            element.Text = entry.Name;
        }

        /// <summary>
        /// Waits for each recent entry to load and returns the first one whose cloud id matches;
        /// entries whose load throws are skipped.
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
                    if (recentEntry.Entry != null && recentEntry.Entry.Id == entry.Id)
                        return recentEntry;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Reserved names and names with invalid file-name characters get an invalid-name message;
        /// a name with an empty base part, such as ".zip", gets an empty-name error.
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
                FlatMessageWindows.DisplayErrorMessage(
                    RootContext.Owner, Properties.Resources.ERROR_EMPTY_NAME);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Chains sibling-name validation and the actual rename into one task; the rename starts
        /// only from validation's continuation.
        /// </summary>
        private Task RenameRecentFileTask(WpfRecentEntry recentEntry, string newName)
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory, tcs => {
                ValidateFileName(newName, recentEntry)
                    .ContinueWithTCS(tcs, () =>
                    {
                        recentEntry.Rename(newName)
                            .CompleteWithTCS(tcs);
                    });
            });
        }

        /// <summary>
        /// Loads the entry, lists its parent folder and fails with CloudDuplicateFileNameException
        /// when another item has the same name ignoring case; the entry's own id is excluded, so
        /// "Report.zip" to "report.zip" passes.
        /// </summary>
        private Task ValidateFileName(string name, WpfRecentEntry recentEntry)
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory, tcs => {
                recentEntry.Entry.Load()
                    .ContinueWithTCS(tcs, () =>
                    {
                        recentEntry.Entry.Parent.List()
                            .ContinueWithTCS(tcs, entries =>
                            {
                                foreach (var e in entries)
                                {
                                    if (string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase)
                                        && e.Id != recentEntry.Entry.Id)
                                    {
                                        tcs.SetException(new CloudDuplicateFileNameException());
                                        return;
                                    }
                                }

                                tcs.SetResult();
                            });
                    });;
            });
        }

        /// <summary>
        /// Runs the validate-and-rename task through the shared _executor with the retry strategy
        /// given here.
        /// </summary>
        private Task RenameRecentTask(WpfRecentEntry entry, string newName)
        {
            return _executor.Invoke(() => { return RenameRecentFileTask(entry, newName); },
                RetryStrategy.Create(false, 3, 500));
        }

        /// <summary>
        /// The entry must convert, authorize and exist, and the user must confirm; the file is then
        /// deleted and the item dropped from the recent list.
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

            if (IsRecentEntryExist(recentEntry) &&
                FlatMessageWindows.DisplayConfirmationMessage(RootContext.Owner,
                Properties.Resources.DELETE_FILE_FOLDER_CONFIRM))
            {
                Delete(recentEntry);
                RemoveRecentExecuteAction(recentEntry);
            }
        }

        /// <summary>
        /// Without Shift, the file goes to the recycle bin and its key is recorded in
        /// RemovedRecentItems; with Shift, the entry's own Delete is called instead; exceptions
        /// thrown here are shown as messages.
        /// </summary>
        private void Delete(WpfRecentEntry recentEntry)
        {
            try
            {
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();
                // Reads the current modifier state through Windows Forms, so the check reflects
                // the keys held when the command runs.
                if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == 0)
                {
                    BasePickerFile pickerEntry = recentEntry.Picker.CreatePickerFile(recentEntry.Entry, null, null);                    
                    _executor.Invoke(() => { return PickerEntryExtension.MoveEntriesToRecycleBin(new IPickerEntry[] { pickerEntry }, Owner, true); },
                        RetryStrategy.Create(false, 0, 500));

                    // Maps the id and auth key to the MRU name.
                    WpfRecentEntry.RemovedRecentItems.Add(
                        WpfRecentEntry.MakeKey(recentEntry.Id, recentEntry.PickerAuthId), recentEntry.MruItemName);
                }
                else
                {

                    _executor.Invoke(() => { return recentEntry.Delete(false, Owner); },                        
                        RetryStrategy.Create(false, 0, 500));                    
                }
            }
            catch (Exception ex)
            {
                FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false);
            }
        }

        /// <summary>
        /// Opens a properties dialog filled from the entry once it exists, after legacy conversion.
        /// </summary>
        public void PropertiesRecentExecuteAction(WpfRecentEntry recentEntry)
        {
            if (!recentEntry.TransformLegacyData(Owner))
            {
                return;
            }

            if (IsRecentEntryExist(recentEntry))
            {
                FileProperties fileProps = new FileProperties();
                fileProps.Name = recentEntry.FullName;
                fileProps.Type = recentEntry.TypeName;
                fileProps.Size = recentEntry.UnZipedSize;
                fileProps.CompressedSize = recentEntry.ZipedSize;

                // Saving percentage rounded to a whole number: unzipped 1000 and zipped 250 give
                // round(100 × 0.75) = "75%", and an unzipped size of 0 gives "0%" to avoid
                // dividing by zero.
                fileProps.Ratio =
                (recentEntry.UnZipedSize > 0 ? (Math.Round((double)100 * (1 - (double)recentEntry.ZipedSize /
                    recentEntry.UnZipedSize), 0)).ToString() : "0") + "%";

                fileProps.Modified = recentEntry.Entry.ModifiedDate;
                fileProps.Path = recentEntry.FilePath;
                fileProps.Create = recentEntry.Entry.CreateDate;
                fileProps.IsFile = true;
                fileProps.IsCloud = false;

                FilePropertiesMessageBox.ShowDialog(Owner, fileProps);
            }
        }

        /// <summary>
        /// A pending stylus-expand flag consumes this call and is cleared; otherwise an authorized
        /// root opens its cloud view and an unauthorized one starts a login.
        /// </summary>
        public void LoginAndOpenCloudExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            if ((StylusExandMode))
            {
                StylusExandMode = false;
                return;
            }

            if (rootPickerEntry.IsAuthorized)
            {
                RootViewModel.NavigateToFilePaneCloudView(rootPickerEntry.Picker, (IPickerFolder)rootPickerEntry.PickerEntry);
            }
            else
            {
                LoginCloudExcutor(rootPickerEntry).IgnoreExceptions();
            }
        }

        /// <summary>
        /// Logout is attempted only for authorized roots; others are left unchanged.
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
        /// Runs the login through _executor with the retry strategy given here; callers discard its
        /// exceptions through IgnoreExceptions.
        /// </summary>
        private Task LoginCloudExcutor(WpfRootPickerEntry cloud)
        {
            return _executor.Invoke(() => { return LoginCloudTask(cloud); },
                RetryStrategy.Create(true, 3, 500));
        }

        /// <summary>
        /// After login succeeds, on the UI context, the matching cloud root is marked as shown and
        /// that setting is stored per creator id; a shared-files root then opens its view directly.
        /// </summary>
        private Task LoginCloudTask(WpfRootPickerEntry cloud)
        {
            return TaskFactoryExtension.StartNewTCS(System.Threading.Tasks.Task.Factory, tcs =>
            {
                cloud.Login(Owner)
                    .ContinueWithTCSInContext(tcs, (WpfRootPickerEntry wpfPickerEntry) =>
                    {
                        foreach (WpfRootPickerEntry entry in RootPickerEntries)
                        {
                            // Matches on the picker entry id, and only when the logged-in entry is
                            // cloud-type; the first match ends the search.
                            if (entry.PickerEntry.Id == wpfPickerEntry.PickerEntry.Id 
                                && wpfPickerEntry.PickerType == PickerType.PT_CLOUD)
                            {
                                entry.IsShowOnFilePane = true;
                                DummyWpfRootPickerEntry.SetShowOnFilePane(wpfPickerEntry.PickerEntry.GetPickerCreatorId(), true);
                                break;
                            }
                        }

                        if (cloud is SharedFilesRootPickerEntry)
                            RootViewModel.NavigateToFilePaneCloudView(cloud.Picker, (IPickerFolder)cloud.PickerEntry);

                        tcs.TrySetResult();
                    });
            });
        }

        /// <summary>
        /// Hides the root and clears the creator-wide shown flag only when no other shown root has
        /// the same creator id; with two accounts of one creator, hiding one keeps the flag.
        /// </summary>
        public void RemoveCloudExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            rootPickerEntry.IsShowOnFilePane = false;
            bool isSpRemove = true;
            foreach (WpfRootPickerEntry entry in _rootPickerEntries)
            {
                if (entry.IsShowOnFilePane &&
                    entry.PickerEntry.GetPickerCreatorId()
                    == rootPickerEntry.PickerEntry.GetPickerCreatorId())
                {
                    isSpRemove = false;
                    break;
                }
            }

            if (isSpRemove)
            {
                DummyWpfRootPickerEntry.SetShowOnFilePane(rootPickerEntry.PickerEntry.GetPickerCreatorId(), false);
            }


            // The layout is refreshed right away so the scroll area reflects the removed row
            // before the add button flag and the names are rebuilt.
            ScrollAroundListBox.UpdateLayout();
            
            // Recomputed after the layout update so that the button and the name text include the
            // newly hidden root.
            ShowOrHideAddButton();
            GetAddCloudNames();
        }

        /// <summary>
        /// Nickname editing starts only for roots that support rename; others ignore the request.
        /// </summary>
        public void CloudEditNicknameExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            if (rootPickerEntry.SupportRename)
            {
                rootPickerEntry.IsEditingNameMode = true;
            }
        }

        /// <summary>
        /// Runs the nickname rename through _executor with the retry strategy given here, and
        /// discards its exceptions.
        /// </summary>
        public void DoCloudEditNicknameExecuteAction(WpfRootPickerEntry rootPickerEntry, TextBox textbox)
        {
            _executor.Invoke(() => {
                return EditCloudNickname(rootPickerEntry, textbox);
            }, RetryStrategy.Create(false, 3, 500)).IgnoreExceptions();
        }

        /// <summary>
        /// Leaves edit mode, renames the root to the trimmed text and passes the outcome to the
        /// returned task; on success it focuses the renamed row, and on failure it restores the old
        /// name in the box.
        /// </summary>
        private Task EditCloudNickname(WpfRootPickerEntry rootPickerEntry, TextBox textbox)
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory, tcs =>
            {
                rootPickerEntry.IsEditingNameMode = false;
                string fileName = textbox.Text.Trim();
                rootPickerEntry.Rename(fileName)
                    .ContinueWithTCSTaskInContext(tcs,
                    (task) =>
                    {
                        task.TransferToTCS(tcs);
                        if (task.Status == TaskStatus.RanToCompletion)
                        {
                            WpfRootPickerEntry newEntry = task.Result;
                            foreach (WpfRootPickerEntry entry in _rootPickerEntries)
                            {
                                if (entry.PickerEntry.Id == newEntry.PickerEntry.Id)
                                {
                                    // Forces a layout pass so that the item's container exists
                                    // before ContainerFromItem is asked for it.
                                    CloudRootList.UpdateLayout();
                                    ListBoxItem listBoxItem = CloudRootList.ItemContainerGenerator.ContainerFromItem(entry)
                                            as ListBoxItem;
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
            });
        }

        /// <summary>
        /// Handles Enter in the root list by logging in to or opening the root behind the focused
        /// item.
        /// </summary>
        public void EnterCloudListBoxExecuteAction()
        {
            WpfRootPickerEntry entry = GetFocusItemData() as WpfRootPickerEntry;
            if (entry != null)
            {
                LoginAndOpenCloudExecuteAction(entry);
            }
        }

        /// <summary>
        /// Moves focus up from the root list to the previous visible item; from the top it goes to
        /// the last pin, or to the last recent entry when no visible pin is found.
        /// </summary>
        public void UpCloudListBoxExecuteAction()
        {
            int count = CloudRootList.Items.Count;
            int currentIndx = -1;
            for (int i = count - 1; i >= 0; i--)
            {
                ListBoxItem item = CloudRootList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (currentIndx == -1)
                {
                    if (item != null && item.IsFocused)
                    {
                        currentIndx = i;
                    }
                }
                else
                {
                    if (item != null && item.IsVisible)
                    {
                        item.Focus();
                        return;
                    }
                }
            }

            if (PinFoldersList.Items.Count > 0)
            {
                ListBoxItem pinItem = PinFoldersList.ItemContainerGenerator.ContainerFromIndex(PinFoldersList.Items.Count - 1) as ListBoxItem;
                if (pinItem != null && pinItem.IsVisible)
                {
                    pinItem.Focus();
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
        /// Moves focus down through the roots; past the last visible root, or when none had focus,
        /// it scrolls to the end and focuses AddCloudButton.
        /// </summary>
        public void DownCloudListBoxExecuteAction()
        {
            int count = CloudRootList.Items.Count;
            int currentIndx = -1;
            int lstIndx = -1;
            for (int i = 0; i < count; i++)
            {
                ListBoxItem item = CloudRootList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (currentIndx == -1)
                {
                    if (item != null && item.IsFocused)
                    {
                        currentIndx = i;
                    }
                }
                else
                {
                    if (item != null && item.IsVisible)
                    {
                        lstIndx = i;
                        item.Focus();
                        return;
                    }
                }
            }
            // lstIndx is still -1 whenever the loop finishes without focusing another root.
            if (lstIndx == -1)
            {
                ScrollAroundListBox.ScrollToEnd();
                AddCloudButton.Focus();
            }
        }

        /// <summary>
        /// Switches the pane to the add-root view.
        /// </summary>
        public void AddCloudExecuteAction()
        {
            RootViewModel.NavigateToFilePaneAddView();
        }

        /// <summary>
        /// Moves focus up through the pins; from the first pin it goes to the last recent entry if
        /// that entry's container is visible.
        /// </summary>
        public void UpPinListBoxExecuteAction()
        {
            int count = PinFoldersList.Items.Count;
            int currentIndx = -1;
            for (int i = count - 1; i >= 0; i--)
            {
                ListBoxItem item = PinFoldersList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (currentIndx == -1)
                {
                    if (item != null && item.IsFocused)
                    {
                        currentIndx = i;
                    }
                }
                else
                {
                    if (item != null && item.IsVisible)
                    {
                        item.Focus();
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
        /// Moves focus down through the pins; from the last pin it goes to the first root if that
        /// root's container is visible.
        /// </summary>
        public void DownPinListBoxExecuteAction()
        {
            int count = PinFoldersList.Items.Count;
            int currentIndx = -1;
            for (int i = 0; i < count; i++)
            {
                ListBoxItem item = PinFoldersList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (currentIndx == -1)
                {
                    if (item != null && item.IsFocused)
                    {
                        currentIndx = i;
                    }
                }
                else
                {
                    if (item != null && item.IsVisible)
                    {
                        item.Focus();
                        return;
                    }
                }
            }

            ListBoxItem item0 = CloudRootList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (item0 != null && item0.IsVisible)
            {
                item0.Focus();
            }
        }

        /// <summary>
        /// Handles Enter in the pin list by opening the pin behind the focused item.
        /// </summary>
        public void EnterPinListBoxExecuteAction()
        {
            WpfPinEntry entry = GetFocusItemData() as WpfPinEntry;
            if (entry != null)
            {
                OpenPinExecuteAction(entry);
            }
        }

        /// <summary>
        /// Opens a pinned folder in the account named by its auth id, creating that account when no
        /// signed-in picker exists, then navigates to the folder by id.
        /// </summary>
        public void OpenPinExecuteAction(WpfPinEntry pinEntry)
        {
            if (!pinEntry.PinInfo.TransformLegacyData(Owner))
            {
                return;
            }

            Picker signInPicker = PickerManager.Instance.GetPicker(pinEntry.PinInfo.PickerAuthId);
            if (signInPicker == null)
            {
                try
                {
                    Task<Picker> findPicker = PickerManager.Instance.CreateNewAccount(Owner,
                        pinEntry.PinInfo.PickerCreatorId, pinEntry.PinInfo.PickerAuthId, pinEntry.PinInfo.AuthNickName);
                    // Blocks here until account creation ends, so Result is read only after the
                    // task has finished.
                    findPicker.WaitWithMsgPump();
                    signInPicker = findPicker.Result;                    
                }
                catch (Exception ex)
                {
                    // A cancelled account creation returns quietly; any other failure is shown as
                    // a message.
                    if (ex.InnerException is TaskCanceledException)
                        return;
                    
                    FlatMessageWindows.DipsplayExceptionMessage(Owner, ex, false);
                    return;
                }
            }

            // A false result means the folder could not be reached, and a pin-not-found message is
            // shown.
            if (!RootViewModel.NavigateToFolderByFolderId(signInPicker, pinEntry.PinInfo.EntryId, null))
            {                
                FlatMessageWindows.DipsplayExceptionMessage(Owner, new PinItemNotFoundException(), false);
            }
        }

        /// <summary>
        /// Removes the pin through PinManager; this method does not rebuild PinEntries.
        /// </summary>
        public void UnpinExecuteAction(WpfPinEntry pinEntry)
        {
            PinManager.UnPinFile(pinEntry.PinInfo);
        }

        /// <summary>
        /// The entry must be authorized and exist; the user then picks a destination and the
        /// copy-or-move choice, which starts as copy and is updated by ref. A null destination does
        /// nothing, and a move that succeeds also drops the entry from the recent list.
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

                SavePickerAction savePickerAction = SavePickerAction.PA_COPY_FILES;

                IPickerEntry destPickerEntry = SelectFolderPicker(srcPicker, ref savePickerAction);                                                    

                if (destPickerEntry != null)
                {
                    // Copying into the folder that already holds the file is refused before any
                    // transfer starts.
                    if (!ValidateDestFolder(destPickerEntry, recentEntry))
                    {
                        return;
                    }

                    DownloadList dlToMove = CreateDownLoadList(recentEntry);

                    try
                    {
                        string [] otherZip;
                        // The last argument of MoveCopyFile selects move only when the user chose
                        // move; NO_OVERWRITE_PROMPT is passed as its copy option.
                        bool ret = PickerManager.Instance.MoveCopyFile(Owner, dlToMove, destPickerEntry,
                            savePickerAction == SavePickerAction.PA_MOVE_FILES, MoveCopyOptions.NO_OVERWRITE_PROMPT, out otherZip, false);
                        if (ret && savePickerAction == SavePickerAction.PA_MOVE_FILES)
                        {
                            WpfRecentEntry.RemovedRecentItems.Add(WpfRecentEntry.MakeKey(recentEntry.Id, recentEntry.PickerAuthId),
                                recentEntry.MruItemName);                                                        
                            RemoveRecentExecuteAction(recentEntry);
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
        /// Load exceptions are swallowed, so a failed load shows up as a null Entry; the entry also
        /// needs a Parent, and non-cloud entries must exist on disk.
        /// </summary>
        private bool IsRecentEntryExist(WpfRecentEntry recentEntry)
        {
            try
            {
                recentEntry.WaitLoadEntry();
            }
            catch { }

            bool ret = true;
            if (recentEntry.Entry == null || recentEntry.Entry.Parent == null)
            {
                ret = false;
            }
            else
            {
                if (PickerManager.Instance.GetPickerType(recentEntry.PickerCreatorId) != PickerType.PT_CLOUD)
                {
                    ret = File.Exists(((ILocalItem)recentEntry.Entry).PhysicalPath);
                }
            }

            // Callers rely on this side effect: a missing entry is reported and removed from the
            // recent list before false returns.
            if (!ret)
            {
                FlatMessageWindows.DisplayInformationMessage(Owner, 
                    String.Format(CloudStoragePicker.Properties.Resources.ERROR_CLOUD_FILE_NOT_FOUND, recentEntry.Name));
                RemoveRecentExecuteAction(recentEntry);
            }
            return ret;
        }

        /// <summary>
        /// Same account and a destination equal to the file's current parent means source and
        /// destination are the same folder.
        /// </summary>
        private bool ValidateDestFolder(IPickerEntry destFolder, WpfRecentEntry recentEntry)
        {            
            if (destFolder.Picker.PickerAuthId == recentEntry.PickerAuthId &&
                destFolder.Entry.Id == recentEntry.Entry.Parent.Id)
            {
                FlatMessageWindows.DisplayInformationMessage(Owner, 
                    CloudStoragePicker.Properties.Resources.DRAG_FILE_SOURCE_DESTINATION_ARE_THE_SAME);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a single-item download list for the entry, using an empty string for the
        /// DownloadItem text argument.
        /// </summary>
        private DownloadList CreateDownLoadList(WpfRecentEntry recentEntry)
        {
            return new DownloadList(new DownloadItem[] 
            {
                new DownloadItem(recentEntry.Picker, recentEntry.Entry, String.Empty, false)
            });
        }

        /// <summary>
        /// Shows any exception passed in and returns true, reporting it as handled.
        /// </summary>
        public override bool HandleException(Exception ex)
        {
            FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false);
            return true;
        }
        
        /// <summary>
        /// Starts from the keyboard-focused element, walks up to the nearest ListBoxItem including
        /// itself, and returns its data; it returns null when focus is outside any list item.
        /// </summary>
        private object GetFocusItemData()
        {
            ListBoxItem listBoxItem = VisualTreeHelperUtils.FindSelfOrAncestor<ListBoxItem>(
            Keyboard.FocusedElement as DependencyObject);
            if (listBoxItem != null)
            {
                return listBoxItem.DataContext;
            }
            return null;
        }

        /// <summary>
        /// Updates only the first root whose picker has this creator id, even if several roots
        /// share it.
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
        /// Repeats the constructor's loading order; the orientation limits are not read again, so
        /// _maxRecentFiles keeps its current value.
        /// </summary>
        public void RefreshCloudProvider(bool refreshRoot)
        {
            InitRecentZipFiles();
            InitCloudRoots(refreshRoot);
            InitPinEntries();
            SetCloudListBoxCustomSort();
        }

        /// <summary>
        /// After a successful authorization, the ribbon's cloud states are refreshed before true is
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

    }
}
