using System;
using System.Collections.Generic;
using System.Linq;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.V225.WPFUI.Model;

namespace CloudStoragePicker.V225.WPFUI
{
    /// <summary>
    /// What V225's file pane pages share: the places of the root page (with the shared-files
    /// folder when shown; this version's host hands out no frequent folders), the tree the cloud
    /// pages show, and the pane's tabs. Started once by the pane's entry (PaneHost).
    /// </summary>
    class WpfDataManager
    {
        private static WpfDataManager _instance;
        private readonly WpfFileRootContext _rootContext;
        private WpfRootPickerEntries _rootFolders;
        private WpfTreeEntries _treeViewEntries;

        private WpfDataManager(WpfFileRootContext rootContext)
        {
            _rootContext = rootContext;
        }

        public static WpfDataManager Instance
        {
            get
            {
                if (_instance == null)
                    throw new InvalidOperationException("WpfDataManager not inited");
                return _instance;
            }
        }

        /// <summary>
        /// Only the first context counts.
        /// </summary>
        public static void InitWpfDataManager(WpfFileRootContext rootContext)
        {
            if (_instance == null)
                _instance = new WpfDataManager(rootContext);
        }

        public WpfTabItems TabItems { get; } = new WpfTabItems();

        /// <summary>
        /// The places, built again when asked (the tree's top rows follow).
        /// </summary>
        public WpfRootPickerEntries GetRootPickerFolders(bool refreshRoot)
        {
            if (_rootFolders != null && !refreshRoot)
                return _rootFolders;
            _rootFolders = WpfRootEntryFactory.CreateRootPickerFolders(_rootContext.PickerDisplayLocations, _rootContext.PickerCapability, _rootContext.IconImages);
            if (PickerRegeditOperationForWPF.IsShowSharedFiles())
            {
                var shared = new VirtualSharedFilesFolder(CloudStoragePickerPaneUI.Properties.Resources.ROOT_NODE_SHAREDFILES,
                    PickerManager.Instance.GetLocalPicker(PickerType.SystemPickerProvider64), CloudStoragePickerPaneUI.Properties.Resources.SharedFiles, "z",
                    _rootContext.IconImages, folder => folder.HasZenlaRoAccount || _rootContext.Callback.ShowSharedFilesDialog());
                _rootFolders.Add(new SharedFilesRootPickerEntry(shared));
                PickerEntryParser.WpfParser.AddParser(shared);
            }
            TreeViewEntires.ReplaceWith(_rootFolders, true);
            return _rootFolders;
        }

        public WpfRootPickerEntry GetFrequentFoldersEntry()
        {
            return GetRootPickerFolders(false).FirstOrDefault(entry => entry.PickerEntry is VirtualFrequentPickerFolder);
        }

        public WpfRootPickerEntry GetSharedFilesEntry()
        {
            return GetRootPickerFolders(false).FirstOrDefault(entry => entry.PickerEntry is VirtualSharedFilesFolder);
        }

        public WpfTreeEntries TreeViewEntires
        {
            get
            {
                if (_treeViewEntries == null)
                {
                    _treeViewEntries = new WpfTreeEntries();
                    _treeViewEntries.FillWith(GetRootPickerFolders(false));
                }
                return _treeViewEntries;
            }
        }

        /// <summary>
        /// The tree row of the entry (by id, depth first; rows not listed yet are not searched).
        /// </summary>
        public WpfTreeEntry FindEntry(UIObject entry)
        {
            return Find(TreeViewEntires, entry.ID);
        }

        private static WpfTreeEntry Find(IEnumerable<WpfTreeEntry> rows, string id)
        {
            foreach (var row in rows)
            {
                var found = row.InnerUIObject.ID == id ? row : row.InnerUIObject is WpfLoadingFolder ? null : Find(row.Entries, id);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The entry's row takes the entry again (its children as listed now).
        /// </summary>
        public void UpdateEntry(WpfCloudEntry entry)
        {
            var row = FindEntry(entry);
            if (row != null)
                row.Init(entry);
        }

        public bool CheckIfInTreeData(WpfCloudEntry entry)
        {
            return FindEntry(entry) != null;
        }

        /// <summary>
        /// The tree's top row the row stands under (itself when it is one).
        /// </summary>
        public WpfTreeEntry GetBackUpEntry(WpfTreeEntry row)
        {
            return TreeViewEntires.FirstOrDefault(top => top == row || Find(top.Entries, row.InnerUIObject.ID) != null);
        }
    }
}
