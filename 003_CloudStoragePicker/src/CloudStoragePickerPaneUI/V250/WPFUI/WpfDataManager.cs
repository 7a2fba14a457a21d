/*
 * Keeps one shared model for a WPF picker pane: the list of root folders, the tree view entries
 * built from them, and the tab items. InitWpfDataManager must run before Instance is read. The
 * constructor hooks rename and delete notifications from FilePaneNotifier so the tree follows file
 * changes. Root folders are built in GetRootPickerFolders, cached in _rootFolders and pushed into
 * the tree view, while login, logout, nickname and shared-folder changes patch that cached list
 * and the tree in place. Lookups walk the tree depth first to find a node, or the chain of nodes
 * leading to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using System.Windows.Threading;
using System.Linq;
using CloudStoragePicker;
using System.Windows;
using CloudStoragePicker.PickerEntry;
using CloudStoragePickerPaneUI.Properties;
using static CloudStoragePicker.PickerEntryParser;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// The constructor is private, so InitWpfDataManager is the only place the single instance is
    /// created.
    /// </summary>
    internal class WpfDataManager
    {
        private static WpfDataManager _instance;
        /// <summary>
        /// Supplies the display locations, capability, icon images and host callback used by every
        /// builder below; set once in the constructor.
        /// </summary>
        private WpfFileRootContext _rootContext;
        /// <summary>
        /// Cached root list, null until the first GetRootPickerFolders call builds it; later calls
        /// either rebuild it or patch single entries.
        /// </summary>
        private WpfRootPickerEntries _rootFolders;
        /// <summary>
        /// Built lazily by TreeViewEntires from the root list, then kept in step with _rootFolders
        /// by the refresh methods.
        /// </summary>
        private WpfTreeEntries _treeviewEntires;
        private WpfTabItems _tabItmes;

        #region Property ShellFileRootManager

        /// <summary>
        /// Throws rather than creating the instance, because creation needs a WpfFileRootContext
        /// that only InitWpfDataManager receives.
        /// </summary>
        public static WpfDataManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    throw new Exception("WpfDataManager not inited");
                }
                return _instance;
            }
        }

        /// <summary>
        /// Calls after the first are ignored, so the first context passed is kept and the event
        /// handlers are attached once.
        /// </summary>
        public static void InitWpfDataManager(WpfFileRootContext rootContext)
        {
            if (_instance == null)
            {
                _instance = new WpfDataManager(rootContext);
            }
        }
        private WpfDataManager(WpfFileRootContext rootContext)
        {
            _rootContext = rootContext;
            // Subscribed for the life of the singleton; the handlers update tree nodes when
            // entries are renamed or deleted.
            FilePaneNotifier.Instance.OnRenamedHandler += FilePane_OnRenamedHandler;
            FilePaneNotifier.Instance.OnDeletedHandler += TreeView_OnDeletedHandler;
        }

        #endregion
        #region method GetPickerFolders ,for treeview root folders, add , subfolders


        /// <summary>
        /// Rebuilds the whole cached list when there is none yet, when refreshRoot is true or when
        /// operation is Refresh. Otherwise, given at least one picker or the SharedFolders
        /// operation, only the affected roots are patched. With neither, the cached list is
        /// returned as is.
        /// </summary>
        public WpfRootPickerEntries GetRootPickerFolders(bool refreshRoot, CloudStoragePicker.Picker[] pickers = null, CloudStoragePicker.Operation operation = CloudStoragePicker.Operation.Null)
        {
            if (_rootFolders == null || refreshRoot == true || operation == Operation.Refresh)
            {
                // A full rebuild replaces the whole list, so roots patched earlier by login or
                // logout are recreated by the factory here.
                _rootFolders = WpfRootEntryFactory.CreateRootPickerFolders(_rootContext.PickerDisplayLocations, _rootContext.PickerCapability, _rootContext.IconImages);

                if (IsShowFrequentFolder())
                {
                    var frequentFolders = CreateFrequentPickerFolders();
                    // Virtual roots are appended after the factory-built roots, frequent folders
                    // first and shared files after, and each is registered with WpfParser as it is
                    // added.
                    _rootFolders.Add(new WpfRootPickerEntry(frequentFolders));

                    WpfParser.AddParser(frequentFolders);
                }

                if (PickerRegeditOperationForWPF.IsShowSharedFiles())
                {
                    var sharedFilesFolder = CreateSharedFilesPickerFolders();
                    _rootFolders.Add(new SharedFilesRootPickerEntry(sharedFilesFolder));

                    WpfParser.AddParser(sharedFilesFolder);
                }

                // If the tree view has not been built yet, reading TreeViewEntires calls back into
                // this method with refreshRoot false; since _rootFolders is already set, that
                // nested call just returns the new list.
                RefreshTreeViewRoot(_rootFolders);
            }
            else if (pickers != null && pickers.Length > 0 || operation == Operation.SharedFolders)
            {
                // Only the first picker is used. For SharedFolders null is passed and pickers is
                // never indexed, so that operation also runs with pickers null.
                RefreshSingleRootPickerFolder(operation == Operation.SharedFolders ? null : pickers[0], operation);
            }
            return _rootFolders;
        }

        /// <summary>
        /// Refresh and any unlisted operation do nothing here; a Refresh request is already handled
        /// by the full rebuild in GetRootPickerFolders.
        /// </summary>
        private void RefreshSingleRootPickerFolder(CloudStoragePicker.Picker picker, Operation operation)
        {
            switch (operation)
            {
                case Operation.Login:
                    LoginRefreshSingleRootPickerFolder(picker);
                    break;
                case Operation.LogOut:
                    LogOutRefreshSingleRootPickerFolder(picker);
                    break;
                case Operation.EditNickName:
                    EditNicknameRefreshSingleRootPickerFolder(picker);
                    break;
                case Operation.SharedFolders:
                    DisplaySharedFoldersRefreshSingleRootPickerFolder();
                    break;
                case Operation.Refresh:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Replaces the picker creator's DummyWpfRootPickerEntry placeholders, in both the tree
        /// view and the root list, with the roots the factory builds for the Login operation.
        /// </summary>
        private void LoginRefreshSingleRootPickerFolder(CloudStoragePicker.Picker picker)
        {
            // Matches are gathered first and removed in a second loop, because removing from a
            // collection while a foreach enumerates it throws.
            List<WpfTreeEntry> lst = new List<WpfTreeEntry>();
            foreach (var item in TreeViewEntires)
            {
                if (item.InnerUIObject is DummyWpfRootPickerEntry &&
                    ((item.InnerUIObject as DummyWpfRootPickerEntry).PickerEntry).GetPickerCreatorId() == picker.PickerCreatorId)
                {
                    lst.Add(item);
                }
            }
            foreach (var item in lst)
            {
                TreeViewEntires.Remove(item);
            }

            var rootfolders = new List<WpfRootPickerEntry>();
            foreach (var item in _rootFolders)
            {
                if (item is DummyWpfRootPickerEntry && (item.PickerEntry).GetPickerCreatorId() == picker.PickerCreatorId)
                {
                    rootfolders.Add(item);
                }
            }
            foreach (var item in rootfolders)
            {
                _rootFolders.Remove(item);
            }

            // New roots are appended to both _rootFolders and the tree view, so they appear after
            // the existing roots rather than where the placeholders stood.
            var temp = WpfRootEntryFactory.CreateCloudRootFolders(picker, _rootContext.PickerDisplayLocations, _rootContext.PickerCapability, _rootContext.IconImages, Operation.Login);

            if (temp != null && temp.Count > 0)
            {
                foreach (var root in temp)
                {
                    _rootFolders.Add(root);
                }
                TreeViewEntires.AddWith(temp);
            }

            LogInRefreshNickName(_rootFolders, picker);
        }

        /// <summary>
        /// Removes the first root whose ID is ShortDesc, a pipe and PickerAuthId; for ShortDesc "X"
        /// and auth id "7" that ID is "X|7".
        /// </summary>
        private void LogOutRefreshSingleRootPickerFolder(CloudStoragePicker.Picker picker)
        {
            foreach (var item in TreeViewEntires)
            {
                if (item.InnerUIObject.ID == picker.ShortDesc + "|" + picker.PickerAuthId)
                {
                    // The loop breaks right after Remove, so the collection is not enumerated
                    // again after it changes.
                    TreeViewEntires.Remove(item);
                    break;
                }
            }
            foreach (var item in _rootFolders)
            {
                if (item.ID == picker.ShortDesc + "|" + picker.PickerAuthId)
                {
                    _rootFolders.Remove(item);
                    break;
                }
            }

            // Whatever the factory returns for the LogOut operation is appended in place of the
            // removed root.
            var temp = WpfRootEntryFactory.CreateCloudRootFolders(picker, _rootContext.PickerDisplayLocations, _rootContext.PickerCapability, _rootContext.IconImages, Operation.LogOut);

            if (temp != null && temp.Count > 0)
            {
                foreach (var root in temp)
                {
                    _rootFolders.Add(root);
                }
                TreeViewEntires.AddWith(temp);
            }

            LogInRefreshNickName(_rootFolders, picker);
        }

        /// <summary>
        /// Renames only the first root whose ID is ShortDesc plus "|" plus PickerAuthId; the tree
        /// view collection is not touched, and nothing happens when no root matches.
        /// </summary>
        private void EditNicknameRefreshSingleRootPickerFolder(CloudStoragePicker.Picker picker)
        {
            foreach (var item in _rootFolders)
            {
                if (item.ID == picker.ShortDesc + "|" + picker.PickerAuthId)
                {
                    item.Name = picker.AuthNickName;
                    return;
                }
            }
        }

        /// <summary>
        /// Drops the shared-files root from the tree view, the root list and WpfParser, then builds
        /// a new one only if the shared-files setting is on; when it is off the root stays absent.
        /// </summary>
        private void DisplaySharedFoldersRefreshSingleRootPickerFolder()
        {
            foreach (var item in TreeViewEntires)
            {
                if (item.InnerUIObject is SharedFilesRootPickerEntry)
                {
                    // The shared-files node is taken out of the tree view here; when a new one is
                    // built below, the tree view roots are refreshed from _rootFolders.
                    TreeViewEntires.Remove(item);
                    break;
                }
            }
            WpfRootPickerEntry root = null;
            foreach (var rootEntry in _rootFolders)
            {
                if (rootEntry is SharedFilesRootPickerEntry)
                {
                    root = rootEntry;
                    break;
                }
            }
            // root stays null when no shared-files root exists, and the parser is unregistered
            // only for a found root.
            _rootFolders.Remove(root);
            if (root != null)
            {
                WpfParser.RemoveParser((root as SharedFilesRootPickerEntry).GetParserRootFolderCluster());
            }
            if (PickerRegeditOperationForWPF.IsShowSharedFiles())
            {
                var sharedFilesFolder = CreateSharedFilesPickerFolders();
                _rootFolders.Add(new SharedFilesRootPickerEntry(sharedFilesFolder));
                WpfParser.AddParser(sharedFilesFolder);
                RefreshTreeViewRoot(_rootFolders);
            }
        }

        /// <summary>
        /// Walks the cached _rootFolders list; for each root of the picker's creator whose entry is
        /// a CloudRootPickerFolder, it reloads the display info and calls UpdateCloudState(false).
        /// Other root kinds from the same creator fail the cast and are skipped.
        /// </summary>
        private void LogInRefreshNickName(WpfRootPickerEntries rootFolders, CloudStoragePicker.Picker picker)
        {
            foreach (var item in _rootFolders)
            {
                if (item.PickerEntry.GetPickerCreatorId() == picker.PickerCreatorId)
                {
                    var cloudRoot = item.PickerEntry as CloudStoragePicker.PickerEntry.CloudRootPickerFolder;

                    if (cloudRoot != null)
                    {
                        cloudRoot.RefreshDisplayInfo();
                        item.UpdateCloudState(false);
                    }
                }
            }
        }

        #endregion metho GetPickerFolders


        #region method Quota

        /// <summary>
        /// refresh the quota of treeview nodes
        /// </summary>
        public void RefreshQuota()
        {
            // Only roots reporting HasQuota are refreshed.
            foreach (var item in _rootFolders)
            {
                if (item.HasQuota)
                {
                    item.RefreshQuota();
                }
            }
        }

        #endregion


        #region create frequent folders

        /// <summary>
        /// The fetch method is passed to the folder as a delegate, so the folder gets its contents
        /// through the host callback.
        /// </summary>
        private VirtualFrequentPickerFolder CreateFrequentPickerFolders()
        {
            var localPicker = PickerManager.Instance.GetLocalPicker(PickerType.WPF);
            var frequentFolders = new VirtualFrequentPickerFolder(CloudStoragePicker.Properties.Resources.ROOT_NODE_FREQUENTFOLDERS, localPicker, CloudStoragePicker.Properties.Resources.FrequentFoldersIco, "1",
                                                                  _rootContext.IconImages, GetFrequentFolderFromQuavoTor);
            return frequentFolders;
        }

        /// <summary>
        /// Calls GetRootPickerFolders(false), which builds the roots on first use; First throws
        /// InvalidOperationException when no frequent folders root exists, as when the setting
        /// hides it.
        /// </summary>
        public WpfRootPickerEntry GetFrequentFoldersEntry()
        {
            var item = GetRootPickerFolders(false).First(folder => folder.PickerEntry is VirtualFrequentPickerFolder);
            return item;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Invoke QuavoTor get Frequent Folder Information
        /// </summary>
        /// <returns>Return the list of frequent folders</returns>
        private List<FrequentFolder> GetFrequentFolderFromQuavoTor()
        {
            // Dispatcher.Invoke runs the fetch on the UI thread and blocks the caller until it
            // returns, so the host callback is called from that thread.
            return Application.Current.Dispatcher.Invoke<List<FrequentFolder>>(GetFrequentFolderFromQuavoTorInDispatcher);
        }

        /// <summary>
        /// Asks the host for folders by index from 0 upward until the callback returns false. If it
        /// returns true for 0, 1 and 2 and false for 3, the list holds three folders in index
        /// order; false at index 0 gives an empty list.
        /// </summary>
        private List<FrequentFolder> GetFrequentFolderFromQuavoTorInDispatcher()
        {
            List<FrequentFolder> frequentFolderList = new List<FrequentFolder>();
            int Index = 0;

            while (true)
            {
                FrequentFolder FrequentFolderList;
                if (_rootContext.Callback.OnFilePaneGetFrequentFolder(Index, out FrequentFolderList))
                {
                    Index++;
                    frequentFolderList.Add(FrequentFolderList);
                }
                else
                {
                    break;
                }
            }

            return frequentFolderList;
        }

        #endregion Methods

        #region IsShow frequent folder
        /// <summary>
        /// Check whether the frequent folder is shown
        /// </summary>
        /// <returns></returns>
        private bool IsShowFrequentFolder()
        {
            return PickerRegeditOperationForWPF.IsShowFrequentFolder();
        }
        #endregion

        #region create shared files folder

        /// <summary>
        /// Built like the frequent folders root, but the delegate handed to the folder is
        /// ShowSharedFilesDlg.
        /// </summary>
        private VirtualSharedFilesFolder CreateSharedFilesPickerFolders()
        {
            var localPicker = PickerManager.Instance.GetLocalPicker(PickerType.WPF);
            var sharedFilesFolder = new VirtualSharedFilesFolder(Properties.Resources.ROOT_NODE_SHAREDFILES, localPicker,
                                                                  Properties.Resources.SharedFiles, "z", _rootContext.IconImages, ShowSharedFilesDlg);
            return sharedFilesFolder;
        }

        /// <summary>
        /// Like GetFrequentFoldersEntry, this throws InvalidOperationException from First when no
        /// shared-files root exists.
        /// </summary>
        public WpfRootPickerEntry GetSharedFilesEntry()
        {
            var item = GetRootPickerFolders(false).First(folder => folder.PickerEntry is VirtualSharedFilesFolder);
            return item;
        }

        private bool ShowSharedFilesDlg(VirtualSharedFilesFolder sharedFilesFolder)
        {
            // The dialog is shown only when no zenlaro account exists; returning false means the
            // user cancelled it.
            if (!sharedFilesFolder.HasZenlaRoAccount)
            {
                // Only a false from the host stops here; a true falls through to the same result
                // as having an account.
                if (!_rootContext.Callback.ShowSharedFilesDialog()) // show dialog
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region TreeView

        /// <summary>
        /// The first read builds the tree from the current roots via GetRootPickerFolders(false);
        /// later reads return the same object, which the refresh methods change in place.
        /// </summary>
        public WpfTreeEntries TreeViewEntires
        {
            get
            {
                if (_treeviewEntires == null)
                {
                    _treeviewEntires = new WpfTreeEntries();
                    _treeviewEntires.FillWith(GetRootPickerFolders(false));
                }
                return _treeviewEntires;
            }
        }

        /// <summary>
        /// Does nothing when the entry has no node in the tree; otherwise the existing node is
        /// re-initialised from entry, not replaced.
        /// </summary>
        public void UpdateEntry(WpfCloudEntry entry)
        {
            var foundEntry = FindEntry(entry);
            if (foundEntry != null)
            {
                foundEntry.Init(entry);
            }
        }

        public void RefreshTreeViewRoot(WpfRootPickerEntries root)
        {
            // Replaces the tree's top-level entries with root; called after a full rebuild and
            // after the shared-files root is recreated.
            TreeViewEntires.ReplaceWith(root, true);
        }

        public bool CheckIfInTreeData(WpfCloudEntry entry)
        {
            return FindEntry(entry) != null;
        }

        /// <summary>
        /// Tries each top-level tree entry in order and returns the first match, so when several
        /// nodes match, the one under the earliest root wins.
        /// </summary>
        private WpfTreeEntry FindEntry(UIObject entry, IList<WpfTreeEntry> path)
        {
            foreach (var item in TreeViewEntires)
            {
                var result = Instance.FindEntry(item, entry, path);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first search. A node matches when its ID equals entry's ID and either side is not
        /// a WpfCloudEntry, the sought entry's picker is WPFDropBox, or both full paths are equal
        /// ignoring case. The path gets the match first and each ancestor as the recursion unwinds:
        /// for root R, folder A, file F, searching F yields [F, A, R].
        /// </summary>
        private WpfTreeEntry FindEntry(WpfTreeEntry node, UIObject entry, IList<WpfTreeEntry> path)
        {
            if (node.InnerUIObject.ID == entry.ID)
            {
                var nodeEntry = node.InnerUIObject as WpfCloudEntry;
                var seekEntry = entry as WpfCloudEntry;
                if (nodeEntry == null || seekEntry == null || seekEntry.Picker.Type == PickerType.WPFDropBox || String.Equals(nodeEntry.FullPath, seekEntry.FullPath, StringComparison.OrdinalIgnoreCase))
                {
                    if (path != null)
                    {
                        path.Add(node);
                    }
                    return node;
                }
            }
            WpfTreeEntry result = null;
            // Children under a loading placeholder are never searched, though the placeholder
            // itself can still match by ID above.
            if (node.InnerUIObject is WpfLoadingFolder)
            {
                return result;
            }
            // Nodes go into path only on a successful branch, so branches that fail leave nothing
            // behind.
            foreach (var item in node.Entries)
            {
                result = Instance.FindEntry(item, entry, path);
                if (result != null)
                {
                    if (path != null)
                    {
                        path.Add(node);
                    }
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// The returned list runs from the found node up to its top-level root and is empty when
        /// nothing matches.
        /// </summary>
        public IList<WpfTreeEntry> FindPath(UIObject entry)
        {
            List<WpfTreeEntry> path = new List<WpfTreeEntry>();
            // A non-cloud entry is matched by its ID alone.
            FindEntry(entry, path);
            return path;
        }

        public WpfTreeEntry FindEntry(UIObject entry)
        {
            return FindEntry(entry, null);
        }


        /// <summary>
        /// Handles a rename reported for a child of ParentEntry; nothing happens when the parent
        /// has no tree node.
        /// </summary>
        private void FilePane_OnRenamedHandler(WpfRenamedEventArgs wpfRenamedEventArgs)
        {
            WpfCloudEntry parentEntry = wpfRenamedEventArgs.ParentEntry;
            string oldEntryId = wpfRenamedEventArgs.OldEntryId;
            WpfCloudEntry newEntry = wpfRenamedEventArgs.NewEntry;

            //Get the tree view entry associated with the given entry
            WpfTreeEntry rootTreeEntry = Instance.FindEntry(parentEntry);

            if (rootTreeEntry == null) //Return if entry was not found
            {
                return;
            }

            //Find the old entry based on the old ID
            var oldEntries = rootTreeEntry.Entries.Where(delegate (WpfTreeEntry entry) { return entry.InnerUIObject.ID == oldEntryId; }).ToList();

            // The parent node is re-initialised from ParentEntry only when exactly one child still
            // carries the old ID; zero or several matches skip that step.
            if (oldEntries != null && oldEntries.Count == 1)
            {
                Instance.UpdateEntry(parentEntry);
            }

            //Find the new entry
            WpfTreeEntry newEntryTree = Instance.FindEntry(newEntry);

            //Trigger an update/change for the collection of child tree view entries under the parent

            NotifyCollectionChangedEventArgs updateParentListOfChildrenArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, newEntryTree);
            // Raising Remove then Add for the renamed node lets views bound to the children
            // collection see it leave and return without the list being rebuilt.
            rootTreeEntry.Entries.TriggerOnCollectionChanged(updateParentListOfChildrenArgs);

            updateParentListOfChildrenArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newEntryTree);
            rootTreeEntry.Entries.TriggerOnCollectionChanged(updateParentListOfChildrenArgs);
        }

        /// <summary>
        /// Removes deleted entries from the parent's children, matched by ID. For children [a, b,
        /// c] and deleted [b, x], only b matches, x is ignored, and the parent ends with [a, c].
        /// </summary>
        private void TreeView_OnDeletedHandler(WpfDeletedEventArgs wpfDeletedEventArgs)
        {
            WpfCloudEntry eCloudEntry = wpfDeletedEventArgs.ParentEntry;
            List<WpfCloudEntry> removedJTokens = wpfDeletedEventArgs.DeletedEntries.ToList();

            int treeEntryRemovedCount = 0;
            // Both arrays are sized by the deleted count, and a matched entry is taken out of
            // removedJTokens, so no deleted entry matches two children and the count never exceeds
            // the array length.
            var treeEntriesRemoved = new UIObject[removedJTokens.Count];
            var entriesRemoved = new WpfCloudEntry[removedJTokens.Count];

            var listOfChild = eCloudEntry.Entries.ToList();
            foreach (var child in listOfChild)
            {
                foreach (var jTokenChild in removedJTokens)
                {
                    if (child.ID == jTokenChild.ID)
                    {
                        entriesRemoved[treeEntryRemovedCount] = jTokenChild;
                        treeEntriesRemoved[treeEntryRemovedCount++] = child;
                        // Removing inside the inner foreach is followed at once by break, so that
                        // enumeration does not continue over the changed list.
                        removedJTokens.Remove(jTokenChild);
                        break;
                    }//IF
                }//FOR
            }//FOR

            //Remove the corresponding nodes
            for (int nIndex = 0; nIndex < treeEntryRemovedCount; nIndex++)
            {
                // When the deleted entry's own parent is not eCloudEntry, a folder wrapper is
                // built for that parent, and its tree node, if found, also drops the entry.
                if (entriesRemoved[nIndex].Entry.Parent.Id != eCloudEntry.ID)// not same level
                {
                    var parentEntrytemp = new WpfCloudFolder(entriesRemoved[nIndex].Entry.Parent);
                    var appearEntry = FindEntry(parentEntrytemp);
                    if (appearEntry != null)
                    {
                        (appearEntry.InnerUIObject as WpfCloudFolder).Entries.Remove(entriesRemoved[nIndex]);
                    }
                }
                listOfChild.Remove(treeEntriesRemoved[nIndex]);
            }//FOR

            // Entries is replaced by a new collection of the remaining children, and UpdateEntry
            // then re-initialises the parent's tree node from it.
            eCloudEntry.Entries = new UIObjects(listOfChild);
            Instance.UpdateEntry(eCloudEntry);
        }
        # endregion

        #region method TreeViewModel

        /// <summary>
        /// Created empty on first read and kept for the life of the singleton.
        /// </summary>
        public WpfTabItems TabItems
        {

            get
            {
                if (_tabItmes == null)
                {
                    _tabItmes = new WpfTabItems();
                }
                return _tabItmes;
            }
        }

        #endregion


    }
}
