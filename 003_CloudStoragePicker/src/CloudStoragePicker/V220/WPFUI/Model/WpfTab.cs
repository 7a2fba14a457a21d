/*
 * Models a file-pane tab for binding to a tab strip: its short header, a longer readable path, its
 * pinned state and the folder it shows. A fresh tab is built loaded and unpinned with the default
 * files header. A restored tab is built from stored TabData, pinned and not yet loaded, with its
 * folder id kept in StoredTabData. Each tab subscribes to the shared FilePaneNotifier rename event
 * on construction and follows renames of its folder through UpdateTabItem. UnInit removes that
 * subscription; until it is called, the singleton keeps the tab reachable.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.IO;
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.Properties;

namespace CloudStoragePicker.V220.WPFUI.Model
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTabItem : ModelBase
    {
        public WpfTabItem()
        {
            _header = Resources.ROOT_NODE_FILES;
            IsNavigateToFilePaneRoot = false;
            IsLoaded = true;
            _isPinned = false;
            FilePaneNotifier.Instance.OnRenamedHandler += WpfTabItem_OnRenamed;
        }

        public WpfTabItem(TabData storedTabData)
        {
            _header = storedTabData.tabName;
            _readAbleHeader = storedTabData.tabFullPath;
            StoredTabData = storedTabData;
            IsNavigateToFilePaneRoot = true;
            IsLoaded = false;
            _isPinned = true;
            FilePaneNotifier.Instance.OnRenamedHandler += WpfTabItem_OnRenamed;
        }

        string _header;
        public string Header
        {
            get
            {
                return _header;
            }
            set
            {
                if (value != _header)
                {
                    _header = value;
                    Notify("Header");

                    // ReadableHeader falls back to Header when no path is set, so in that case a
                    // header change is also a readable-header change.
                    if (string.IsNullOrEmpty(_readAbleHeader))
                    {
                        Notify("ReadableHeader");
                    }
                }
            }
        }

        /// <summary>
        /// Return path for tab item,.
        /// ex. /Cloud/tab_item
        /// </summary>
        string _readAbleHeader;
        public string ReadableHeader
        {
            get
            {
                if (!string.IsNullOrEmpty(_readAbleHeader))
                {
                    return _readAbleHeader;
                }

                return Header;
            }
            private set
            {
                if (value != _readAbleHeader)
                {
                    _readAbleHeader = value;
                    Notify("ReadableHeader");
                }
            }
        }

        bool _isPinned;
        public bool IsPinned
        {
            get
            {
                return _isPinned;
            }
            set
            {
                if (value != _isPinned)
                {
                    _isPinned = value;
                    Notify("IsPinned");
                }
            }
        }

        /// <summary>
        /// Builds the readable path for an entry. For cloud roots, the text before the first
        /// directory separator is replaced by the account nickname: a path "Root\Docs" on Windows
        /// with nickname "Work" gives "Work\Docs". A null entry or any exception, such as a cloud
        /// path with no separator, clears the path so ReadableHeader falls back to Header.
        /// </summary>
        public void FormatReadableHeader(IPickerEntry entry)
        {
            if (entry == null)
            {
                this.ReadableHeader = string.Empty;
                return;
            }
            try
            {
                var path = PickerEntryExtension.GenerateReadblePath(entry);
                // set nick name for cloud component
                if (entry.Picker.Type == PickerType.CloudRoot)
                {
                    var nickName = PickerManager.Instance.GetPickerDisplayInfo(
                        entry.Picker.PickerCreatorId,
                        entry.Picker.PickerAuthId,
                        entry.Picker.AuthNickName);
                    path = path.Substring(path.IndexOf(Path.DirectorySeparatorChar));
                    this.ReadableHeader = nickName + path;
                }
                else
                    this.ReadableHeader = path;
            }
            catch
            {
                this.ReadableHeader = string.Empty;
            }
        }

        public bool IsNavigateToFilePaneRoot
        {
            get;
            set;
        }

        public bool IsLoaded
        {
            get;
            set;
        }

        public TabData StoredTabData
        {
            get;
            private set;
        }

        public WpfCloudEntry TabItemFolder
        {
            get;
            private set;
        }

        /// <summary>
        /// A null folder is ignored. TabItemFolder is set first so the rename handler matches later
        /// renames against the new folder's id; IsLoaded is not changed here.
        /// </summary>
        public void UpdateTabItem(WpfCloudEntry tabItemFolder)
        {
            if (tabItemFolder != null)
            {
                this.TabItemFolder = tabItemFolder;
                this.Header = tabItemFolder.Name;
                this.FormatReadableHeader(tabItemFolder.Entry);
            }
        }

        private void WpfTabItem_OnRenamed(WpfRenamedEventArgs wpfRenamedEventArgs)
        {
            var targetFolderID = wpfRenamedEventArgs.OldEntryId;
            var wpfEntry = wpfRenamedEventArgs.NewEntry;

            // Loaded tabs match on the current folder's id or on the entry reference. Unloaded
            // tabs match on the folder they were last given, else on the stored folder id.
            if (( IsLoaded && (targetFolderID == TabItemFolder?.ID || TabItemFolder == wpfEntry))
                || (!IsLoaded && targetFolderID == (TabItemFolder?.ID ?? StoredTabData?.folderId)))
            {
                // Rebinds the tab to the renamed entry, refreshing its header and readable path.
                UpdateTabItem(wpfEntry);
            }
        }

        public void UnInit()
        {
            FilePaneNotifier.Instance.OnRenamedHandler -= WpfTabItem_OnRenamed;
        }
    }

    /// <summary>
    /// Bindable list of tabs with no added behavior.
    /// </summary>
    public class WpfTabItems : ObservableCollection<WpfTabItem>
    {
    }
}
