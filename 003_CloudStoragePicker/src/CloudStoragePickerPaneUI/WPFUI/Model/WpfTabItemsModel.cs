/*
 * Models the tabs of the file pane. A WpfTabItem is either the permanent root tab or a pinned tab
 * rebuilt from stored TabData. Both kinds subscribe to the FilePaneNotifier rename event, and a
 * matching rename calls UpdateTabItem, which sets the folder, Header and ReadableHeader. The
 * singleton's event keeps each tab reachable until UnInit unsubscribes it. WpfTabItems is a plain
 * observable collection of these tabs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;

using IPickerEntry = CloudStoragePicker.IPickerEntry;
using TabData = CloudStoragePicker.TabData;


namespace CloudStoragePickerPaneUI.WPFUI.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTabItem : ObservableObject
    {
        private string _header;
        private string _readAbleHeader;
        private bool _isPinned;
        /// <summary>
        /// Create the first permanent tab item named root tab
        /// </summary>
        public WpfTabItem()
        {
            _header = CloudStoragePicker.Properties.Resources.ROOT_NODE_FILES;
            IsNavigateToFilePaneRoot = false;
            IsLoaded = true;
            _isPinned = false;

            FilePaneNotifier.Instance.OnRenamedHandler += WpfTabItem_OnRenamed;
        }

        /// <summary>
        /// Starts unloaded, so renames are matched against the stored folderId until a folder is
        /// assigned through UpdateTabItem.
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

        public string Header
        {
            get => _header;
            set
            {
                if (value != _header)
                {
                    _header = value;
                    Notify(nameof(Header));
                    // ReadableHeader falls back to Header while _readAbleHeader is empty, so only
                    // then does a header change also change ReadableHeader.
                    if (string.IsNullOrEmpty(_readAbleHeader))
                    {
                        Notify(nameof(ReadableHeader));
                    }
                }
            }
        }

        public string ReadableHeader
        {
            get => string.IsNullOrEmpty(_readAbleHeader) ? Header : _readAbleHeader;
            private set
            {
                if (value != _readAbleHeader)
                {
                    _readAbleHeader = value;
                    Notify(nameof(ReadableHeader));
                }
            }
        }

        public bool IsPinned
        {
            get => _isPinned;
            set
            {
                if (value != _isPinned)
                {
                    _isPinned = value;
                    Notify(nameof(IsPinned));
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
            try
            {
                var loadEntryName = CloudStoragePicker.PickerEntryExtension.GenerateReadblePath(entry);

                // For select-path pickers, the first path segment is replaced by the picker's
                // display name. For example, "X\A\B" is cut at index 1 to "\A\B", giving the
                // nickname plus "\A\B". A path with no separator makes IndexOf return -1,
                // Substring throws, and the catch clears the header.
                if (entry.Picker.Type == CloudStoragePicker.PickerType.SelectPathPicker)
                {
                    var fileQueueNickName = CloudStoragePicker.PickerManager.Instance.GetPickerDisplayInfo(
                        entry.Picker.PickerCreatorId, entry.Picker.PickerAuthId, entry.Picker.AuthNickName);

                    loadEntryName = loadEntryName.Substring(loadEntryName.IndexOf(Path.DirectorySeparatorChar));

                    ReadableHeader = fileQueueNickName + loadEntryName;
                }
                else
                {
                    ReadableHeader = loadEntryName;
                }
            }
            catch (Exception e)
            {
                var tmp = e.InnerException;
                // An empty value makes ReadableHeader show Header again rather than a stale path.
                ReadableHeader = string.Empty;
            }
        }


        public bool IsNavigateToFilePaneRoot { get; set; }
        public bool IsLoaded { get; set; }
        public TabData StoredTabData { get; private set; }
        public WpfCloudEntry TabItemFolder { get; private set; }

        /// <summary>
        /// A null folder is ignored and leaves the tab unchanged; IsLoaded is not touched here.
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
            var oldEntryId = wpfRenamedEventArgs.OldEntryId;
            var wpfEntry = wpfRenamedEventArgs.NewEntry;
            // Loaded tabs match by the old ID or by being the same object already; unloaded tabs
            // compare the folder they were last given, else the stored folder ID.
            if ((IsLoaded && (oldEntryId == TabItemFolder?.ID || ReferenceEquals(TabItemFolder, wpfEntry)))
                 || (!IsLoaded && oldEntryId == (TabItemFolder?.ID ?? StoredTabData?.folderId)))
            {
                // The renamed entry becomes TabItemFolder, so later renames of that folder match
                // by its current ID.
                UpdateTabItem(wpfEntry);
            }
        }

        /// <summary>
        /// Call this when a tab is discarded; otherwise the notifier's handler list keeps the tab
        /// alive and still reacting to renames.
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
