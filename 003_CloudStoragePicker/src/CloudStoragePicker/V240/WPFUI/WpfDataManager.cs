/*
 * Keeps one shared, lazily built model of the picker pane: the root picker folders, the tree view
 * entries built from them and the tab items. Callers go through Instance, which works only after
 * InitWpfDataManager has stored the root context. GetRootPickerFolders either rebuilds every root
 * or patches one picker's roots after login, logout, rename or a shared-files toggle, and applies
 * the same change to the tree entries. Rename and delete events from FilePaneNotifier are wired up
 * in the constructor and edit the tree in place, using a recursive ID and path search to find
 * nodes.
 */
using UIObject = CloudStoragePickerPaneUI.UIObject;
using UIObjects = CloudStoragePickerPaneUI.UIObjects;

namespace CloudStoragePicker.V240.WPFUI {
    using CloudStoragePicker.PickerEntry;
    using CloudStoragePicker.Properties;
    using CloudStoragePicker.V240.WPFUI.Model;
    using CloudStoragePickerPaneUI.Properties;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Threading;
    using System.Windows;


    class WpfDataManager {

        /// <summary>
        /// Set once by InitWpfDataManager; Instance throws until then.
        /// </summary>
        private static WpfDataManager _instance;

        private WpfFileRootContext _rootContext;

        /// <summary>
        /// Cached root list; it is rebuilt only when null or when a full refresh is asked for, and
        /// is otherwise edited in place.
        /// </summary>
        private WpfRootPickerEntries _rootFolders;
        private WpfTreeEntries _treeviewEntires;
        private WpfTabItems _tabItmes;


        /// <summary>
        /// Throws instead of creating the object, because a manager can't be built without the root
        /// context passed to InitWpfDataManager.
        /// </summary>
        public static WpfDataManager Instance {
            get {
                if (_instance == null) {
                    throw new Exception("WpfDataManager not inited");
                }
                return _instance;
            }
        }

        /// <summary>
        /// Only the first call takes effect; later calls keep the existing instance and ignore the
        /// context passed in.
        /// </summary>
        public static void InitWpfDataManager(WpfFileRootContext rootContext) {
            if (_instance == null) {
                _instance = new WpfDataManager(rootContext);
            }
        }

        private WpfDataManager(WpfFileRootContext rootContext) {
            _rootContext = rootContext;

            // Subscribing here means every file pane rename and delete event reaches this single
            // instance for as long as the process runs.
            FilePaneNotifier.Instance.OnRenamedHandler += FilePane_OnRenamedHandler;
            FilePaneNotifier.Instance.OnDeletedHandler += TreeView_OnDeletedHandler;
        }

        /// <summary>
        /// Rebuilds all roots when there is no cache yet, when refreshRoot is true or when the
        /// operation is Refresh. Otherwise it updates one picker only if pickers is non-empty or
        /// the operation is ShowSharedFiles, because &amp;&amp; binds tighter than ||. For example,
        /// GetRootPickerFolders(false, null, Operation.Login) with a cached list changes nothing
        /// and returns the cache.
        /// </summary>
        public WpfRootPickerEntries GetRootPickerFolders(bool refreshRoot, Picker[] pickers = null, Operation operation = Operation.None) {
            // prepare root folders
            if (_rootFolders == null || refreshRoot || operation == Operation.Refresh) {
                _rootFolders = WpfRootEntryFactory.CreateRootPickerFolders(_rootContext.PickerDisplayLocations, _rootContext.PickerCapability, _rootContext.IconImages);

                // if we can show frequent folders, just add the virtual picker folder to parser
                if (IsShowFrequentFolder()) {
                    VirtualFrequentPickerFolder folder = CreateFrequentPickerFolders();
                    _rootFolders.Add(new WpfRootPickerEntry(folder));
                    // Registering the virtual folder with the WPF parser as well as with the root
                    // list keeps the two in step; the shared-files branch below does the same.
                    PickerEntryParser.WpfParser.AddParser(folder);
                }

                // if we need this root to be drawn on pane, we will add this into parser and push back to root folder
                if (PickerRegeditOperationForWPF.IsShowSharedFiles()) {
                    VirtualSharedFilesFolder sharedFilesFolder = CreateSharedFilesPickerFolders();
                    _rootFolders.Add(new SharedFilesRootPickerEntry(sharedFilesFolder));
                    PickerEntryParser.WpfParser.AddParser(sharedFilesFolder);
                }

                // On the very first call this is reached from the TreeViewEntires getter itself;
                // that getter has already stored its new collection, so the nested access returns
                // it instead of recursing.
                RefreshTreeViewRoot(_rootFolders);
            } else {

                if (pickers != null && pickers.Length > 0 || operation == Operation.ShowSharedFiles) {

                    // The ShowSharedFiles case passes a null picker because it doesn't depend on
                    // any one picker, which also avoids reading pickers[0] when pickers is null.
                    RefreshSingleRootPickerFolder(operation == Operation.ShowSharedFiles ? null : pickers[0], operation);
                }
            }

            return _rootFolders;
        }

        /// <summary>
        /// Operations not listed here, such as None, leave the roots unchanged.
        /// </summary>
        private void RefreshSingleRootPickerFolder(Picker picker, Operation operation) {
            switch (operation) {
                case Operation.Login:
                    LoginRefreshSingleRootPickerFolder(picker);
                    break;
                case Operation.Logout:
                    LogOutRefreshSingleRootPickerFolder(picker);
                    break;
                case Operation.Rename:
                    EditNicknameRefreshSingleRootPickerFolder(picker);
                    break;
                case Operation.ShowSharedFiles:
                    DisplaySharedFoldersRefreshSingleRootPickerFolder();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Placeholder entries for this picker's creator ID are removed from both the tree and the
        /// root list before the real cloud roots are added, so the pane never shows both at once.
        /// </summary>
        private void LoginRefreshSingleRootPickerFolder(Picker picker) {
            // 0. clear dummy entries
            List<WpfTreeEntry> removeTreeEntries = new List<WpfTreeEntry>();
            // Matches are gathered first and removed in a second loop, so neither collection is
            // changed while it is being enumerated.
            foreach (WpfTreeEntry entry in TreeViewEntires) {
                if (entry.InnerUIObject is DummyWpfRootPickerEntry &&
                    (entry.InnerUIObject as DummyWpfRootPickerEntry).PickerEntry.GetPickerCreatorId() == picker.PickerCreatorId) {
                    removeTreeEntries.Add(entry);
                }
            }
            foreach (WpfTreeEntry entry in removeTreeEntries) {
                TreeViewEntires.Remove(entry);
            }

            List<WpfRootPickerEntry> removeRootEntires = new List<WpfRootPickerEntry>();
            foreach (WpfRootPickerEntry childFolder in _rootFolders) {
                if (childFolder is DummyWpfRootPickerEntry &&
                    childFolder.PickerEntry.GetPickerCreatorId() == picker.PickerCreatorId) {
                    removeRootEntires.Add(childFolder);
                }
            }
            foreach (WpfRootPickerEntry entry in removeRootEntires) {
                _rootFolders.Remove(entry);
            }

            // 1. update tree
            WpfRootPickerEntries newFolders = WpfRootEntryFactory.CreateCloudRootFolders(picker, _rootContext.PickerDisplayLocations, _rootContext.PickerCapability, _rootContext.IconImages, Operation.Login);
            if (newFolders != null && newFolders.Count > 0) {
                foreach (WpfRootPickerEntry entry in newFolders) {
                    _rootFolders.Add(entry);
                }

                TreeViewEntires.AddWith(newFolders);
            }

            // This runs even when the factory returned nothing, so entries already present for the
            // same creator still get their display info refreshed.
            LogInRefreshNickName(_rootFolders, picker);
        }

        /// <summary>
        /// Finds the signed-in root by the ID ShortDesc + "|" + PickerAuthId; for a ShortDesc of
        /// "X" and an auth ID of "7" that is "X|7". Only the first match is removed from each
        /// collection, and each loop stops right after the Remove call.
        /// </summary>
        private void LogOutRefreshSingleRootPickerFolder(Picker picker) {
            foreach (WpfTreeEntry entry in TreeViewEntires) {
                if (entry.InnerUIObject.ID == picker.ShortDesc + "|" + picker.PickerAuthId) {
                    TreeViewEntires.Remove(entry);
                    break;
                }
            }

            foreach (WpfRootPickerEntry childFolder in _rootFolders) {
                if (childFolder.ID == picker.ShortDesc + "|" + picker.PickerAuthId) {
                    _rootFolders.Remove(childFolder);
                    break;
                }
            }

            // The factory gets Logout here, so the entries it returns for the signed-out state
            // take the removed root's place.
            WpfRootPickerEntries newFolders = WpfRootEntryFactory.CreateCloudRootFolders(picker, _rootContext.PickerDisplayLocations, _rootContext.PickerCapability, _rootContext.IconImages, Operation.Logout);
            if (newFolders != null && newFolders.Count > 0) {
                foreach (WpfRootPickerEntry entry in newFolders) {
                    _rootFolders.Add(entry);
                }

                TreeViewEntires.AddWith(newFolders);
            }

            LogInRefreshNickName(_rootFolders, picker);
        }

        /// <summary>
        /// Only the Name of the first root whose ID matches is changed; the tree node is not
        /// rebuilt here.
        /// </summary>
        private void EditNicknameRefreshSingleRootPickerFolder(Picker picker) {
            foreach (WpfRootPickerEntry entry in _rootFolders) {
                if (entry.ID == picker.ShortDesc + "|" + picker.PickerAuthId) {
                    entry.Name = picker.AuthNickName;
                    break;
                }
            }
        }

        /// <summary>
        /// Removes the current shared-files root from the tree, the root list and the parser, then
        /// adds it back only if the setting still says to show it, so one method handles both
        /// turning it off and turning it on.
        /// </summary>
        private void DisplaySharedFoldersRefreshSingleRootPickerFolder() {
            foreach (WpfTreeEntry entry in TreeViewEntires) {
                if (entry.InnerUIObject is SharedFilesRootPickerEntry) {
                    TreeViewEntires.Remove(entry);
                    break;
                }
            }

            WpfRootPickerEntry sharedFolder = null;
            foreach (WpfRootPickerEntry childFolder in _rootFolders) {
                if (childFolder is SharedFilesRootPickerEntry) {
                    sharedFolder = childFolder;
                    break;
                }
            }
            _rootFolders.Remove(sharedFolder);

            // remove the shared files picker folder from parser
            if (sharedFolder != null) {
                // The parser entry is found through the root entry's cluster, so this must run
                // before sharedFolder goes out of scope.
                PickerEntryParser.WpfParser.RemoveParser((sharedFolder as SharedFilesRootPickerEntry).GetParserRootFolderCluster());
            }

            // add the shared files picker folder if needed, repeat part of GetRootPickerFolders
            if (PickerRegeditOperationForWPF.IsShowSharedFiles()) {
                VirtualSharedFilesFolder sharedFilesFolder = CreateSharedFilesPickerFolders();
                _rootFolders.Add(new SharedFilesRootPickerEntry(sharedFilesFolder));
                PickerEntryParser.WpfParser.AddParser(sharedFilesFolder);
                // Unlike login and logout, this replaces the whole tree root from _rootFolders
                // instead of appending a single node.
                RefreshTreeViewRoot(_rootFolders);
            }
        }

        /// <summary>
        /// Loops over the _rootFolders field and not the rootFolders parameter. Every root with
        /// this creator ID that wraps a CloudRootPickerFolder gets fresh display info and has its
        /// cloud state updated with false.
        /// </summary>
        private void LogInRefreshNickName(WpfRootPickerEntries rootFolders, Picker picker) {
            foreach (WpfRootPickerEntry entry in _rootFolders) {
                if (entry.PickerEntry.GetPickerCreatorId() == picker.PickerCreatorId) {
                    CloudRootPickerFolder cloudRootFolder = entry.PickerEntry as CloudRootPickerFolder;
                    if (cloudRootFolder != null) {
                        cloudRootFolder.RefreshDisplayInfo();
                        entry.UpdateCloudState(false);
                    }
                }
            }
        }

        private VirtualFrequentPickerFolder CreateFrequentPickerFolders() {
            Picker frequentPickerLocal = PickerManager.Instance.GetLocalPicker(PickerType.Frequent);
            // GetFrequentFolderFromQuavoTor is passed as a delegate, so the folder list is fetched
            // whenever the virtual folder calls it, not when the folder is built here.
            VirtualFrequentPickerFolder virtualFolder =
                new VirtualFrequentPickerFolder(
                    CloudStoragePicker.Properties.Resources.ROOT_NODE_FREQUENTFOLDERS,
                    frequentPickerLocal,
                    CloudStoragePicker.Properties.Resources.FrequentFoldersIco,
                    "1",
                    _rootContext.IconImages,
                    GetFrequentFolderFromQuavoTor);
            return virtualFolder;
        }


        /// <summary>
        /// First throws InvalidOperationException when no root wraps a VirtualFrequentPickerFolder,
        /// which is the case when frequent folders are not shown.
        /// </summary>
        public WpfRootPickerEntry GetFrequentFoldersEntry() {
            return GetRootPickerFolders(false).First(folder => {
                return folder.PickerEntry is VirtualFrequentPickerFolder;
            });
        }

        /// <summary>
        /// Dispatcher.Invoke runs the loop on the UI thread and blocks the caller until it ends, so
        /// the root-context callback is always called from that thread.
        /// </summary>
        private List<FrequentFolder> GetFrequentFolderFromQuavoTor() {
            return Application.Current.Dispatcher.Invoke(GetFrequentFolderFromQuavoTorInDispatcher);
        }

        /// <summary>
        /// Asks the callback for index 0, 1, 2 and so on until it returns false. If it succeeds for
        /// 0 and 1 and fails for 2, the result holds two folders. The folder from the failed call
        /// is not added.
        /// </summary>
        private List<FrequentFolder> GetFrequentFolderFromQuavoTorInDispatcher() {
            List<FrequentFolder> result = new List<FrequentFolder>();
            int index = 0;
            while (true) {
                FrequentFolder folder = new FrequentFolder();
                if (!_rootContext.Callback.OnFilePaneGetFrequentFolder(index, out folder)) {
                    break;
                }
                index++;
                result.Add(folder);
            }
            return result;
        }

        private bool IsShowFrequentFolder() {
            return PickerRegeditOperationForWPF.IsShowFrequentFolder();
        }

        private VirtualSharedFilesFolder CreateSharedFilesPickerFolders() {
            Picker localPicker = PickerManager.Instance.GetLocalPicker(PickerType.Frequent);

            // ShowSharedFilesDlg is handed over as a delegate, so the dialog check runs only when
            // the virtual folder calls it.
            VirtualSharedFilesFolder virtualFolder =
                new VirtualSharedFilesFolder(
                    CloudStoragePickerPaneUI.Properties.Resources.ROOT_NODE_SHAREDFILES,
                    localPicker,
                    CloudStoragePickerPaneUI.Properties.Resources.SharedFiles,
                    "z",
                    _rootContext.IconImages,
                    ShowSharedFilesDlg);
            return virtualFolder;
        }

        /// <summary>
        /// Like GetFrequentFoldersEntry, this throws through First when the shared-files root is
        /// not shown.
        /// </summary>
        public WpfRootPickerEntry GetSharedFilesEntry() {
            return GetRootPickerFolders(false).First(folder => folder.PickerEntry is VirtualSharedFilesFolder);
        }

        /// <summary>
        /// If the folder already reports HasZenlaRoAccount, no dialog is shown and true is
        /// returned; otherwise the result of the dialog callback decides.
        /// </summary>
        private bool ShowSharedFilesDlg(VirtualSharedFilesFolder sharedFilesFolder) {
            if (!sharedFilesFolder.HasZenlaRoAccount) {
                if (!_rootContext.Callback.ShowSharedFilesDialog()) {
                    return false;
                }
            }
            return true;
        }

        public WpfTreeEntries TreeViewEntires {
            get {
                // The field is assigned before FillWith, so a GetRootPickerFolders call inside
                // FillWith that reaches this getter again gets the same collection.
                if (_treeviewEntires == null) {
                    _treeviewEntires = new WpfTreeEntries();
                    _treeviewEntires.FillWith(GetRootPickerFolders(false));
                }
                return _treeviewEntires;
            }
        }

        /// <summary>
        /// An entry with no node in the tree, for example one inside a folder that was never
        /// expanded, is ignored.
        /// </summary>
        public void UpdateEntry(WpfCloudEntry entry) {
            WpfTreeEntry wpfTreeEntry = FindEntry(entry);
            if (wpfTreeEntry != null) {
                wpfTreeEntry.Init(entry);
            }
        }

        /// <summary>
        /// The true flag is passed straight to ReplaceWith, which swaps in the whole top level of
        /// the tree.
        /// </summary>
        public void RefreshTreeViewRoot(WpfRootPickerEntries root) {
            TreeViewEntires.ReplaceWith(root, true);
        }

        public bool CheckIfInTreeData(WpfCloudEntry entry) {
            return FindEntry(entry) != null;
        }

        /// <summary>
        /// Searches each top-level node depth-first and returns the first match. The loop itself
        /// adds nothing to path; the recursive overload adds the nodes.
        /// </summary>
        private WpfTreeEntry FindEntry(UIObject entry, IList<WpfTreeEntry> path) {
            foreach (WpfTreeEntry node in TreeViewEntires) {
                WpfTreeEntry foundNode = FindEntry(node, entry, path);
                if (foundNode != null) {
                    return foundNode;
                }
            }
            return null;
        }

        /// <summary>
        /// IDs must match. Two cloud entries count as equal only if the target's picker is
        /// Temporary or their FullPath values match, ignoring case; other UI objects match on ID
        /// alone. When path is given, the match is added first and then each ancestor on the way
        /// back up, so a hit at root &gt; A &gt; B yields [B, A, root].
        /// </summary>
        private WpfTreeEntry FindEntry(WpfTreeEntry node, UIObject entry, IList<WpfTreeEntry> path) {
            if (node.InnerUIObject.ID == entry.ID) {
                WpfCloudEntry innerCloudEntry = node.InnerUIObject as WpfCloudEntry;
                WpfCloudEntry entryCloudEntry = entry as WpfCloudEntry;
                if (innerCloudEntry == null || // not a cloud entry
                    entryCloudEntry == null || // should not be

                    // cloud entry, but not distict, for instance, Dropbox 1 & Dropbox
                    entryCloudEntry.Picker.Type == PickerType.Temporary || 
                    string.Equals(innerCloudEntry.FullPath, entryCloudEntry.FullPath, StringComparison.OrdinalIgnoreCase)) {
                    if (path != null) {
                        path.Add(node);
                    }
                    return node;
                }
            }

            WpfTreeEntry result = null;

            // A loading placeholder's own ID can still match above, but its children are never
            // searched.
            if (node.InnerUIObject is WpfLoadingFolder) {
                return result;
            }

            foreach (WpfTreeEntry childNode in node.Entries) {
                result = FindEntry(childNode, entry, path);
                if (result != null) {
                    if (path != null) {
                        path.Add(node);
                    }
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns an empty list when nothing matches; otherwise the nodes run from the found entry
        /// up to its top-level ancestor.
        /// </summary>
        public IList<WpfTreeEntry> FindPath(UIObject entry) {
            IList<WpfTreeEntry> path = new List<WpfTreeEntry>();
            // Any UI object is searched as it is; non-cloud objects match by ID alone.
            FindEntry(entry, path);
            return path;
        }

        public WpfTreeEntry FindEntry(UIObject entry) {
            return FindEntry(entry, null);
        }
        
        private void FilePane_OnRenamedHandler(WpfRenamedEventArgs wpfRenamedEventArgs) {
            var parentEntry = wpfRenamedEventArgs.ParentEntry;
            var oldEntryId = wpfRenamedEventArgs.OldEntryId;
            var newEntry = wpfRenamedEventArgs.NewEntry;
            
            // Only the parent is looked up first; if it isn't in the tree, none of its children
            // are either, so nothing needs updating.
            WpfTreeEntry wpfTreeEntry = Instance.FindEntry(parentEntry);
            if (wpfTreeEntry == null) {
                //  The folder has not been expanded in this pane
                return;
            }

            // The parent's node is re-initialised only when exactly one child still has the old
            // ID; no match or several matches leave it unchanged.
            var renamedEntryWpfTreeEntries = wpfTreeEntry.Entries.Where(entry => entry.InnerUIObject.ID == oldEntryId).ToList();
            if (renamedEntryWpfTreeEntries != null && renamedEntryWpfTreeEntries.Count == 1) {
                Instance.UpdateEntry(parentEntry);
            }

            // notify UI that the tree view has been changed
            var entryWpfSubTreeEntry = Instance.FindEntry(newEntry);
            NotifyCollectionChangedEventArgs collectionChangedEventArgs =
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, entryWpfSubTreeEntry);
            wpfTreeEntry.Entries.TriggerOnCollectionChanged(collectionChangedEventArgs);

            collectionChangedEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, entryWpfSubTreeEntry);
            wpfTreeEntry.Entries.TriggerOnCollectionChanged(collectionChangedEventArgs);
        }

        /// <summary>
        /// Matches the parent's current children against the deleted entries by ID, removes the
        /// matches and assigns a new child list to the parent before updating its tree node.
        /// </summary>
        private void TreeView_OnDeletedHandler(WpfDeletedEventArgs wpfDeletedEventArgs) {
            var parentEntry = wpfDeletedEventArgs.ParentEntry;
            List<WpfCloudEntry> deletedEntries = wpfDeletedEventArgs.DeletedEntries.ToList();

            // update tree
            int deleteCount = 0;

            // Each match removes one item from deletedEntries, so deleteCount can never exceed
            // these array lengths. An entry whose ID matches no child is simply left out.
            UIObject[] deletedWpfTreeEntries = new UIObject[deletedEntries.Count];
            WpfCloudEntry[] deletedUIObjects = new WpfCloudEntry[deletedEntries.Count];

            var oldTreeEntries = parentEntry.Entries.ToList();

            foreach (var oldEntry in oldTreeEntries) {
                foreach (var entry in deletedEntries) {
                    if (oldEntry.ID == entry.ID) {
                        deletedUIObjects[deleteCount] = entry;
                        deletedWpfTreeEntries[deleteCount++] = oldEntry;
                        // Dropping the matched entry means it can't match a second child with the
                        // same ID; the break right after it ends the inner foreach before it moves
                        // on over the changed list.
                        deletedEntries.Remove(entry);
                        break;
                    }
                }
            }

            for (int i = 0; i < deleteCount; ++i) {
                //  The child entry's parent may not be the same as the parentEntry, remove it from current pane tree data manually
                if (((IPickerEntry)deletedUIObjects[i].Entry.Parent).Id != parentEntry.ID) {
                    WpfCloudFolder parentFolder = new WpfCloudFolder(deletedUIObjects[i].Entry.Parent, new CancellationToken());
                    WpfTreeEntry wpfParentFolder = Instance.FindEntry(parentFolder);
                    if (wpfParentFolder != null) {
                        (wpfParentFolder.InnerUIObject as WpfCloudFolder).Entries.Remove(deletedUIObjects[i]);
                    }
                }

                oldTreeEntries.Remove(deletedWpfTreeEntries[i]);
            }

            // Replacing the list, instead of removing items from it, lets UpdateEntry
            // re-initialise the parent's node from the new children.
            parentEntry.Entries = new UIObjects(oldTreeEntries);
            Instance.UpdateEntry(parentEntry);
        }
        

        /// <summary>
        /// Created empty on first access; this class never fills it.
        /// </summary>
        public WpfTabItems TabItems {
            get {
                if (_tabItmes == null) {
                    _tabItmes = new WpfTabItems();
                }
                return _tabItmes;
            }
        }
    }
}
