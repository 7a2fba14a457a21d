/*
 * Models one tab of the picker: its short header, a readable full path shown instead when known,
 * and its pin state, all raising change notifications for binding. A tab is either new, starting
 * on the Files root and already loaded, or restored and pinned from stored TabData, to be loaded
 * later. UpdateTabItem points a tab at a folder and rebuilds both headers. Rename notifications
 * reach a tab through the FilePaneNotifier singleton, which each constructor subscribes to and
 * UnInit unsubscribes from.
 */
using CloudStoragePicker.V230.WPFUI.Model;
using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;

namespace CloudStoragePicker.V230.WPFUI.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTabItem : ModelBase
    {
        string _header;
        string _readAbleHeader;
        bool _isPinned;

        public WpfTabItem()
        {
            _header = CloudStoragePicker.Properties.Resources.ROOT_NODE_FILES;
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
                    // ReadableHeader falls back to Header while no readable path is set, so its
                    // bindings must be told too.
                    if (string.IsNullOrEmpty(_readAbleHeader))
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
                return !string.IsNullOrEmpty(_readAbleHeader) ? _readAbleHeader : Header;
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
        /// Clears the readable header for a missing entry. For OneBox entries, the path's first
        /// segment is replaced by the account display name, so Root\Docs\A becomes the account name
        /// followed by \Docs\A. A OneBox path with no separator makes IndexOf return -1 and
        /// Substring throw, and the catch then clears the header.
        /// </summary>
        public void FormatReadableHeader(IPickerEntry entry)
        {
            if(entry == null || entry.Entry == null)
            {
                ReadableHeader = string.Empty;
                return;
            }

            try
            {
                string path = entry.GenerateReadblePath();

                if (entry.Picker.Type != PickerType.OneBox)
                {
                    ReadableHeader = path;
                }
                else
                {
                    string accountName = PickerManager.Instance.GetPickerDisplayInfo(entry.Picker.PickerCreatorId, entry.Picker.PickerAuthId, entry.Picker.AuthNickName);
                    path = path.Substring(path.IndexOf(Path.DirectorySeparatorChar));
                    ReadableHeader = accountName + path;
                }          
            } 
            catch (Exception ex)
            {
                // If formatting the readable header fails, just clear it
                var inner = ex.InnerException;
                ReadableHeader =  string.Empty;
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
        /// A null folder leaves the tab untouched; otherwise the folder, Header and ReadableHeader
        /// are updated together.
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

        /// <summary>
        /// A loaded tab matches on its current folder's id or on the new entry itself. A tab that
        /// is not loaded matches on the folder it was last given, else on the stored folder id.
        /// </summary>
        private void WpfTabItem_OnRenamed(WpfRenamedEventArgs wpfRenamedEventArgs)
        {
            var oldEntryId = wpfRenamedEventArgs.OldEntryId;
            var newEntry = wpfRenamedEventArgs.NewEntry;
            // A match re-targets the tab at the renamed entry through UpdateTabItem; IsLoaded is
            // left as it was.
            if ((IsLoaded && (oldEntryId == TabItemFolder?.ID || TabItemFolder == newEntry)) || 
                (!IsLoaded && oldEntryId == (TabItemFolder?.ID ?? StoredTabData?.folderId)))
            {
                UpdateTabItem(newEntry);
            }
        }

        /// <summary>
        /// Must be called when the tab is discarded, since the singleton's handler list otherwise
        /// keeps the tab reachable and still updating on renames.
        /// </summary>
        public void UnInit()
        {
            FilePaneNotifier.Instance.OnRenamedHandler -= WpfTabItem_OnRenamed;
        }
    }
}
