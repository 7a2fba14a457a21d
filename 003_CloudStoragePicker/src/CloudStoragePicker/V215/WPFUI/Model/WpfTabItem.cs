/*
 * View model for one file-pane tab, holding a header, a readable path, a pinned flag and the
 * folder the tab shows. A new tab starts with a resource header, loaded and unpinned. A tab
 * restored from stored TabData starts pinned and not yet loaded, set to navigate to the file-pane
 * root. UpdateTabItem sets folder, header and readable path together. Both constructors subscribe
 * to the singleton FilePaneNotifier rename event so a renamed folder updates the tab, and UnInit
 * removes that subscription.
 */
using System;
using System.IO;
using System.Reflection;
using CloudStoragePicker.Properties;
using CloudStorageService;

namespace CloudStoragePicker.V215.WPFUI.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTabItem : ModelBase
    {
        #region Private Fields
        private string _header;
        private string _readAbleHeader;
        private bool _isPinned;

        #endregion

        #region Constructors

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

        #endregion

        #region Properties

        public string Header
        {
            get { return _header; }
            set
            {
                if (value != _header)
                {
                    _header = value;
                    Notify("Header");
                    // ReadableHeader falls back to Header while no readable path is set, so its
                    // binding must be refreshed too.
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
                if (!string.IsNullOrEmpty(_readAbleHeader))
                    return _readAbleHeader;
                else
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
            get { return _isPinned; }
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
        /// A null entry clears the readable path, so ReadableHeader shows Header again. For
        /// EnterpriseStorage the path up to its first separator is replaced with the picker's
        /// display name, e.g. X\A\B becomes the display name followed by \A\B. A path with no
        /// separator makes Substring throw, and like any failure here that clears the readable
        /// path.
        /// </summary>
        public void FormatReadableHeader(IPickerEntry entry)
        {
            if (entry == null)
            {
                ReadableHeader = String.Empty;
                return;
            }
            try
            {
                string entryPath = entry.GenerateReadblePath();
                if (entry.Picker.Type != PickerType.EnterpriseStorage)
                {
                    ReadableHeader = entryPath;
                }
                else
                {
                    string displayName = PickerManager.Instance.GetPickerDisplayInfo(entry.Picker.PickerCreatorId, entry.Picker.PickerAuthId, entry.Picker.AuthNickName);
                    entryPath = entryPath.Substring(entryPath.IndexOf(Path.DirectorySeparatorChar));
                    ReadableHeader = displayName + entryPath;
                }
            }
            catch //all
            {
                ReadableHeader = string.Empty;
            }
        }

        public bool IsNavigateToFilePaneRoot { get; set; }

        public bool IsLoaded { get; set; }

        public TabData StoredTabData { get; private set; }

        public WpfCloudEntry TabItemFolder { get; private set; }

        /// <summary>
        /// A null folder is ignored and leaves the tab unchanged.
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
            var newEntry = wpfRenamedEventArgs.NewEntry;
            // A loaded tab matches on the old id or on the same entry object; an unloaded one
            // matches on the folder it was last given, else on the saved folder id.
            if ((IsLoaded && ((oldEntryId == TabItemFolder?.ID) || TabItemFolder == newEntry))
                || (!IsLoaded && oldEntryId == (TabItemFolder?.ID ?? StoredTabData?.folderId)))
            {
                // Goes through UpdateTabItem, so folder, header and readable path all follow the
                // new entry.
                UpdateTabItem(newEntry);
            }
        }

        /// <summary>
        /// Call when the tab is discarded; otherwise the singleton's event keeps a reference to
        /// this tab and keeps updating it.
        /// </summary>
        public void UnInit()
        {
            FilePaneNotifier.Instance.OnRenamedHandler -= WpfTabItem_OnRenamed;
        }
        #endregion

    }
}
