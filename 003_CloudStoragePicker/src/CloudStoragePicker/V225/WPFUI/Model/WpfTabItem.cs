/*
 * Model for one file-pane tab: its title, a longer readable path title, a pinned flag and the
 * folder it shows. The parameterless constructor makes a fresh tab that is loaded, unpinned and
 * titled with the default root name. The TabData constructor restores a stored tab that is pinned,
 * not yet loaded and set to navigate to the file-pane root. Both subscribe to the singleton
 * FilePaneNotifier rename event, so a renamed folder updates the matching tab. UnInit must be
 * called to detach the handler, or the notifier keeps the tab alive and updating.
 */
using System;
using CloudStoragePicker.PickerEntry;

namespace CloudStoragePicker.V225.WPFUI.Model
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTabItem : ModelBase
    {
        private string _header;
        private string _readAbleHeader;
        private bool _isPinned;

        public WpfTabItem()
        {
            _header = Properties.Resources.ROOT_NODE_FILES;
            IsNavigateToFilePaneRoot = false;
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

        public string Header
        {
            get
            {
                return _header;
            }
            set
            {
                // ReadableHeader falls back to Header when it has no value of its own, so in that
                // case its notification is raised too.
                if (value != _header)
                {
                    _header = value;
                    Notify("Header");

                    if (String.IsNullOrEmpty(_readAbleHeader))
                    {
                        Notify("ReadableHeader");
                    }
                }
            }
        }

        public string ReadableHeader
        {
            get
            {
                if (!String.IsNullOrEmpty(_readAbleHeader))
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
        /// Any exception, or a null entry, sets the readable header to empty, so ReadableHeader
        /// then shows Header again.
        /// </summary>
        public void FormatReadableHeader(IPickerEntry entry)
        {
            if (entry != null)
            {
                try
                {
                    string readablePath = entry.GenerateReadblePath();
                    if (entry.Picker.Type == PickerType.CloudPicker) //Cloud root folders latest implementation
                    {
                        string readableRootName = PickerManager.Instance.GetPickerDisplayInfo(entry.Picker.PickerCreatorId, entry.Picker.PickerAuthId, entry.Picker.AuthNickName);
                        // The first path segment is swapped for the account display name. For
                        // example "Root\a\b" becomes the display name plus "\a\b". A path with no
                        // separator makes IndexOf return -1, and Substring then throws into the
                        // catch.
                        readablePath = readablePath.Substring(readablePath.IndexOf(System.IO.Path.DirectorySeparatorChar));
                        ReadableHeader = readableRootName + readablePath;
                    }
                    else
                    {
                        ReadableHeader = readablePath;
                    }
                }
                catch
                {
                    ReadableHeader = String.Empty;
                }
                
            }
            else
            {
                ReadableHeader = String.Empty;               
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
        /// A null folder is ignored. Otherwise the header follows the folder's name and the
        /// readable header follows its path.
        /// </summary>
        public void UpdateTabItem(WpfCloudEntry tabItemFolder)
        {
            if (tabItemFolder!=null)
            {
                TabItemFolder = tabItemFolder;
                this.Header = this.TabItemFolder.Name;
                FormatReadableHeader(TabItemFolder.Entry);
            }
        }

        void WpfTabItem_OnRenamed(WpfRenamedEventArgs wpfRenamedEventArgs)
        {
            string oldItemId = wpfRenamedEventArgs.OldEntryId;
            WpfCloudEntry newEntry = wpfRenamedEventArgs.NewEntry;
            // A loaded tab matches on its current folder. An unloaded tab matches on the folder it
            // was last given, else on the folder id in its stored data.
            if ((IsLoaded && ((oldItemId == TabItemFolder?.ID) || (TabItemFolder == newEntry))) || (!IsLoaded && (oldItemId == (TabItemFolder?.ID ?? StoredTabData?.folderId))))
            {
                UpdateTabItem(newEntry);
            }
        }

        public void UnInit()
        {
            // Removing works with a new delegate instance because delegates compare equal when
            // they share target and method.
            FilePaneNotifier.Instance.OnRenamedHandler -= new FilePaneNotifier.RenamedEventHander(WpfTabItem_OnRenamed);
        }
    }

    public class WpfTabItems : System.Collections.ObjectModel.ObservableCollection<WpfTabItem>
    {
    }
}
