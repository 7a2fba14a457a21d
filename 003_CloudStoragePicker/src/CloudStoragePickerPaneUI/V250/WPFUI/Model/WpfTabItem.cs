/*
 * The model for one file-pane tab: a short Header, a longer ReadableHeader, a pinned flag and the
 * folder it shows. A new blank tab starts on the root files label, unpinned and loaded. A tab
 * restored from TabData starts pinned, not loaded and set to navigate to the root. Both
 * constructors subscribe to the shared FilePaneNotifier rename event, so UnInit must be called to
 * detach the tab; otherwise the notifier keeps it alive and it keeps responding to renames.
 * WpfTabItems is a plain observable collection of these tabs.
 */
namespace CloudStoragePickerPaneUI.V250.WPFUI.Model
{
    using CloudStoragePicker;
    using CloudStoragePicker.Properties;
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Reflection;

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTabItem : ObservableObject
    {
        public WpfTabItem()
        {
            _header = Resources.ROOT_NODE_FILES;
            IsNavigateToFilePaneRoot = false;
            IsLoaded = true;
            _isPinned = false;

            FilePaneNotifier.Instance.OnRenamedHandler += WpfTabItem_OnRenamed;
        }

        /// <summary>
        /// Takes the header, readable path and folder id from the stored data. TabItemFolder stays
        /// null until UpdateTabItem is called.
        /// </summary>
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

        private string _header;

        public string Header
        {
            get
            {
                return this._header;
            }
            set
            {
                if (value != this._header)
                {
                    this._header = value;
                    this.Notify("Header");

                    // ReadableHeader falls back to Header when no readable text is set, so its
                    // binding also has to be told to refresh in that case.
                    if (string.IsNullOrEmpty(_readAbleHeader))
                    {
                        this.Notify("ReadableHeader");
                    }
                }
            }
        }

        private string _readAbleHeader;
        public string ReadableHeader
        {
            get
            {
                // Both null and empty count as unset, and FormatReadableHeader uses an empty
                // string to reset to the Header fallback.
                if (!string.IsNullOrEmpty(_readAbleHeader))
                {
                    return this._readAbleHeader;
                }
                return Header;
            }

            private set
            {
                if (value != this._readAbleHeader)
                {
                    this._readAbleHeader = value;
                    this.Notify("ReadableHeader");
                }
            }
        }

        private bool _isPinned;

        public bool IsPinned
        {
            get
            {
                return this._isPinned;
            }
            set
            {
                if (value != this._isPinned)
                {
                    this._isPinned = value;
                    this.Notify("IsPinned");
                }
            }
        }

        public void FormatReadableHeader(IPickerEntry entry)
        {
            if (entry == null || entry.Entry == null)
            {
                ReadableHeader = string.Empty;
                return;
            }

            string PickerName = string.Empty;
            try
            {
                string path = entry.GenerateReadblePath();

                // Entries that are not local files show their readable path unchanged.
                if (entry.Picker.Type != PickerType.LocalFile)
                {
                    ReadableHeader = path;
                    return;
                }
                else
                {
                    PickerName = PickerManager.Instance.GetPickerDisplayInfo(entry.Picker.PickerCreatorId, entry.Picker.PickerAuthId, entry.Picker.AuthNickName);

                    // Keeps the path from the first directory separator onward and puts the picker
                    // display name in front. For example, "X\Docs\a" becomes "\Docs\a", which is
                    // then prefixed with the name. A path with no separator makes IndexOf return
                    // -1, so Substring throws, and the catch then clears the header.
                    path = path.Substring(path.IndexOf(Path.DirectorySeparatorChar));
                    ReadableHeader = PickerName + path;
                }

            }
            catch (Exception e)
            {
                var ep = e.InnerException;
                ReadableHeader = string.Empty;
            }

        }

        public bool IsNavigateToFilePaneRoot { get; set; }

        public bool IsLoaded { get; set; }

        public TabData StoredTabData { get; private set; }

        public WpfCloudEntry TabItemFolder { get; private set; }

        /// <summary>
        /// A null folder is ignored. Header is set before FormatReadableHeader, so if formatting
        /// clears the readable text, the Header fallback is already current.
        /// </summary>
        public void UpdateTabItem(WpfCloudEntry tabItemFolder)
        {
            if (tabItemFolder != null)
            {
                TabItemFolder = tabItemFolder;
                Header = tabItemFolder.Name;
                FormatReadableHeader(tabItemFolder.Entry);
            }
        }

        private void WpfTabItem_OnRenamed(WpfRenamedEventArgs wpfRenamedEventArgs)
        {
            string oldEntryId = wpfRenamedEventArgs.OldEntryId;
            WpfCloudEntry newEntry = wpfRenamedEventArgs.NewEntry;
            // Loaded tabs match by current folder id or the same entry object; unloaded tabs match
            // the folder they were last given, else the stored folder id.
            if ((IsLoaded && (oldEntryId == TabItemFolder?.ID || TabItemFolder == newEntry))
                || (!IsLoaded && oldEntryId == (TabItemFolder?.ID ?? StoredTabData?.folderId)))
            {
                // Replaces TabItemFolder with the new entry, so later renames match against the
                // new entry's ID.
                UpdateTabItem(newEntry);
            }
        }

        /// <summary>
        /// Must be paired with construction, because each constructor adds the handler exactly
        /// once.
        /// </summary>
        public void UnInit()
        {
            FilePaneNotifier.Instance.OnRenamedHandler -= WpfTabItem_OnRenamed;
        }
    }

    public class WpfTabItems : ObservableCollection<WpfTabItem>
    {
    }
}
