/*
 * Holds one tab's state: its short header, a longer readable path, its pin state and the folder it
 * shows. A fresh tab gets the default header, counts as loaded and is unpinned. A tab restored
 * from stored TabData is pinned, not yet loaded, and navigates to the file-pane root. Each
 * instance subscribes to FilePaneNotifier's rename event and updates itself through UpdateTabItem
 * when its folder is renamed. UnInit must run when the tab is discarded, because the notifier
 * holds the handler, and with it the tab, until then.
 */
namespace CloudStoragePicker.V240.WPFUI.Model
{
    using CloudStoragePicker.Properties;
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Reflection;

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTabItem : ObservableObject
    {
        private string _header;
        private string _readAbleHeader;
        private bool _isPinned;

        public WpfTabItem()
        {
            _header = Resources.ROOT_NODE_FILES;
            this.IsNavigateToFilePaneRoot = false;
            IsLoaded = true;
            _isPinned = false;
            FilePaneNotifier.Instance.OnRenamedHandler += new FilePaneNotifier.RenamedEventHander(WpfTabItem_OnRenamed);
        }

        public WpfTabItem(TabData storedTabData)
        {
            _header = storedTabData.tabName;
            _readAbleHeader = storedTabData.tabFullPath;
            StoredTabData = storedTabData;

            IsNavigateToFilePaneRoot = true;
            IsLoaded = false;
            _isPinned = true;
            FilePaneNotifier.Instance.OnRenamedHandler += new FilePaneNotifier.RenamedEventHander(WpfTabItem_OnRenamed);
        }

        public string Header {
            get {
                return _header;
            }
            set {
                // While no readable header is set, ReadableHeader returns Header, so its change is
                // announced too.
                if (value != _header) {
                    _header = value;
                    this.Notify("Header");
                    if (string.IsNullOrEmpty(_readAbleHeader)) {
                        Notify("ReadableHeader");
                    }
                }
            }
        }

        public string ReadableHeader {
            get {
                if (!string.IsNullOrEmpty(_readAbleHeader)) {
                    return _readAbleHeader;
                } else {
                    return Header;
                }
            }
            private set {
                if (value != _readAbleHeader) {
                    _readAbleHeader = value;
                    this.Notify("ReadableHeader");
                }
            }
        }

        public bool IsPinned {
            get {
                return _isPinned;
            }
            set {
                if (value != _isPinned) {
                    _isPinned = value;
                    this.Notify("IsPinned");
                }
            }
        }

        /// <summary>
        /// A null entry, or one with no underlying item, clears the readable header. For
        /// MultiSearch entries the first path segment is replaced by the account display text, so
        /// "X\Docs\A" becomes authInfo plus "\Docs\A". A path with no separator makes IndexOf
        /// return -1, Substring then throws, and the catch clears the header.
        /// </summary>
        public void FormatReadableHeader(IPickerEntry entry) {
            if (entry == null || entry.Entry == null) {
                ReadableHeader = string.Empty;
                return;
            }

            try {
                string readAbleHeader = entry.GenerateReadblePath();

                if (entry.Picker.Type != PickerType.MultiSearch) {
                    ReadableHeader = readAbleHeader;
                } else { 
                    string authInfo = PickerManager.Instance.GetPickerDisplayInfo(entry.Picker.PickerCreatorId, entry.Picker.PickerAuthId, entry.Picker.AuthNickName);
                    readAbleHeader = readAbleHeader.Substring(readAbleHeader.IndexOf(Path.DirectorySeparatorChar));
                    ReadableHeader = authInfo + readAbleHeader;
                }
            } catch (Exception) {
                ReadableHeader = string.Empty;
            }
        }

        public bool IsNavigateToFilePaneRoot {
            set; 
            get; 
        }

        public bool IsLoaded {
            set;
            get;
        }

        public TabData StoredTabData {
            private set;
            get;
        }

        public WpfCloudEntry TabItemFolder
        {
            private set;
            get;
		}

		public void UpdateTabItem(WpfCloudEntry tabItemFolder)
        {
            // A null folder is ignored. A valid one sets the folder, header and readable path
            // together, and IsLoaded is left unchanged.
            if (tabItemFolder != null)
            {
                this.TabItemFolder = tabItemFolder;
                this.Header = tabItemFolder.Name;
                this.FormatReadableHeader(tabItemFolder.Entry);
            }
        }

        private void WpfTabItem_OnRenamed(WpfRenamedEventArgs wpfRenamedEventArgs)
        {
            var oldEntryId = wpfRenamedEventArgs.OldEntryId;
            var newEntry = wpfRenamedEventArgs.NewEntry;

            // A loaded tab matches on its folder's ID or its instance. An unloaded tab matches on
            // the folder it was last given, else on the stored folder id.
            if (((IsLoaded && (oldEntryId == TabItemFolder?.ID || TabItemFolder == newEntry))) 
                || (!IsLoaded && (oldEntryId == (TabItemFolder?.ID ?? StoredTabData?.folderId))))
            {
                UpdateTabItem(newEntry);
            }
        }

        public void UnInit()
        {
            // Removing a newly built delegate works because delegates compare equal by target and
            // method, so this detaches the handler added in the constructor.
            FilePaneNotifier.Instance.OnRenamedHandler -= new FilePaneNotifier.RenamedEventHander(WpfTabItem_OnRenamed);
        }
    }

    public class WpfTabItems : ObservableCollection<WpfTabItem>
    {
    }
}
