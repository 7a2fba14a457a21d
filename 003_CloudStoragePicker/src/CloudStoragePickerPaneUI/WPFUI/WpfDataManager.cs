/*
 * Keeps one shared copy of the picker pane's root folder list, the tree view entries built from
 * it, and the tab items, and keeps the list and the tree in step as accounts sign in or out,
 * nicknames change or the shared-files switch flips. InitWpfDataManager must run before Instance
 * is read, and the constructor subscribes to the file pane's rename and delete notifications so
 * the tree follows changes made there. GetRootPickerFolders either rebuilds the whole root list
 * and replaces the tree roots, or patches single roots, editing _rootFolders and TreeViewEntires
 * in matching steps. Lookups walk the tree depth-first through FindEntry, which can also collect
 * the chain of nodes from a match up to its top-level root.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using CloudStoragePicker;

namespace CloudStoragePickerPaneUI.WPFUI
{

    /// <summary>
    /// Single process-wide instance; all the state below lives in that one object and is shared by
    /// every caller of Instance.
    /// </summary>
    class WpfDataManager
    {
        /// <summary>
        /// Set once by InitWpfDataManager and never replaced afterwards.
        /// </summary>
        private static WpfDataManager _instance;

        /// <summary>
        /// Context from initialisation; supplies display locations, picker capability, icon images
        /// and the callback used for frequent folders and the shared files dialog.
        /// </summary>
        private Model.WpfFileRootContext _rootContext;

        /// <summary>
        /// Cached root list, null until the first GetRootPickerFolders call, then either rebuilt
        /// wholesale or patched in place.
        /// </summary>
        private Model.WpfRootPickerEntries _rootFolders;

        /// <summary>
        /// Built lazily by TreeViewEntires from the root list; after that, changes are applied to
        /// it directly rather than by rebuilding it.
        /// </summary>
        private Model.WpfTreeEntries _treeviewEntires;

        private Model.WpfTabItems _tabItmes;

        /// <summary>
        /// Throws until InitWpfDataManager has run, so every public path into this class depends on
        /// that call coming first.
        /// </summary>
        public static WpfDataManager Instance
        {
            get 
            {
                if (_instance == null)
                {
                    throw new System.Exception("WpfDataManager not inited");
                }
                return _instance; 
            }
        }

        /// <summary>
        /// Only the first call creates the instance; later calls keep the first context, and the
        /// event handlers are not subscribed a second time.
        /// </summary>
        public static void InitWpfDataManager(Model.WpfFileRootContext rootContext)
        {
            if (_instance == null)
            {
                _instance = new WpfDataManager(rootContext);
            }
        }

        private WpfDataManager(Model.WpfFileRootContext rootContext)
        {
            _rootContext = rootContext;

            // Because the constructor runs only once, each handler is attached exactly once for
            // the life of the process.
            CloudStoragePickerPaneUI.FilePaneNotifier.Instance.OnRenamedHandler += FilePane_OnRenamedHandler;
            CloudStoragePickerPaneUI.FilePaneNotifier.Instance.OnDeletedHandler += TreeView_OnDeletedHandler;
        }
        #region
        /// <summary>
        /// A full rebuild happens when nothing is cached, refreshRoot is true, or the operation is
        /// CreateFolder or Rename. Otherwise a non-empty pickers array or LogoutAll patches one
        /// root, using pickers[0] only; anything else just returns the cache. Example: with a
        /// cached list, GetRootPickerFolders(false, new[] { p }, Operation.SignIn) runs the sign-in
        /// patch for p alone.
        /// </summary>
        public Model.WpfRootPickerEntries GetRootPickerFolders(bool refreshRoot, CloudStoragePicker.Picker[] pickers = null, CloudStoragePicker.Operation operation = CloudStoragePicker.Operation.Unknown)
        {
            if (_rootFolders == null || refreshRoot || operation == CloudStoragePicker.Operation.CreateFolder || operation == CloudStoragePicker.Operation.Rename)
            {
                // The factory builds the base roots; the virtual folders are then appended in a
                // fixed order: frequent, shared-with-me, shared files.
                _rootFolders = Model.WpfRootEntryFactory.CreateRootPickerFolders(_rootContext.PickerDisplayLocations, _rootContext.PickerCapability, _rootContext.IconImages);

                if (IsShowFrequentFolder())
                {
                    CloudStoragePicker.PickerEntry.VirtualFrequentPickerFolder frequentFolder = CreateFrequentPickerFolders();
                    _rootFolders.Add(new Model.WpfRootPickerEntry(frequentFolder));
                    // Each virtual folder is registered with WpfParser as well as added to the
                    // list, and DisplaySharedFoldersRefreshSingleRootPickerFolder later
                    // unregisters the shared files one.
                    CloudStoragePicker.PickerEntryParser.WpfParser.AddParser(frequentFolder);
                }
                if (IsShowShared2MeRootFolder())
                {
                    CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder shared2MeFolder = CreateShared2MeRootPickerFolders();
                    _rootFolders.Add(new Model.WpfRootPickerEntry(shared2MeFolder));
                    CloudStoragePicker.PickerEntryParser.WpfParser.AddParser(shared2MeFolder);
                }
                if (CloudStoragePicker.PickerRegeditOperationForWPF.IsShowSharedFiles())
                {
                    CloudStoragePicker.PickerEntry.VirtualSharedFilesFolder sharedFolder = CreateSharedFilesPickerFolders();
                    _rootFolders.Add(new Model.SharedFilesRootPickerEntry(sharedFolder));
                    CloudStoragePicker.PickerEntryParser.WpfParser.AddParser(sharedFolder);
                }

                // If the tree was never built, the TreeViewEntires getter calls
                // GetRootPickerFolders(false), which finds _rootFolders already set and returns it
                // without rebuilding again.
                RefreshTreeViewRoot(_rootFolders);
            }
            else if (pickers != null && pickers.Length > 0 || operation == CloudStoragePicker.Operation.LogoutAll)
            {
                // && binds tighter than ||, so LogoutAll reaches here even with no pickers and
                // passes a null picker, which its handler never reads.
                RefreshSingleRootPickerFolder(operation == CloudStoragePicker.Operation.LogoutAll ? null : pickers[0], operation);
            }
            return _rootFolders;
        }

        /// <summary>
        /// Operations not listed here, such as Unknown, change nothing.
        /// </summary>
        private void RefreshSingleRootPickerFolder(CloudStoragePicker.Picker picker, CloudStoragePicker.Operation operation)
        {
            switch (operation)
            {
                case CloudStoragePicker.Operation.SignIn:
                    LoginRefreshSingleRootPickerFolder(picker);
                    break;
                case CloudStoragePicker.Operation.SignOut:
                    LogOutRefreshSingleRootPickerFolder(picker);
                    break;
                case CloudStoragePicker.Operation.EditNickname:
                    EditNicknameRefreshSingleRootPickerFolder(picker);
                    break;
                case CloudStoragePicker.Operation.LogoutAll:
                    DisplaySharedFoldersRefreshSingleRootPickerFolder();
                    break;
            }
        }

        /// <summary>
        /// Drops the picker's dummy placeholder roots from both the tree and the list, adds fresh
        /// cloud roots from the factory, refreshes their display info, then refreshes or creates
        /// the shared-with-me root.
        /// </summary>
        private void LoginRefreshSingleRootPickerFolder(CloudStoragePicker.Picker picker)
        {
            // Matches are collected first and removed afterwards, because removing while the
            // foreach enumerates the same collection would break the enumeration.
            System.Collections.Generic.List<Model.WpfTreeEntry> removeList = new System.Collections.Generic.List<Model.WpfTreeEntry>();
            foreach (var item in TreeViewEntires)
            {
                var tmp = item.InnerUIObject as Model.DummyWpfRootPickerEntry;
                if (tmp != null)
                {
                    if (tmp.PickerEntry.GetPickerCreatorId() == picker.PickerCreatorId)
                    {
                        removeList.Add(item);
                    }
                }
            }
            foreach (Model.WpfTreeEntry ignored in removeList)
            {
                TreeViewEntires.Remove(ignored);
            }

            // The same placeholder match is repeated on the root list, since the tree and the list
            // are separate collections.
            System.Collections.Generic.List<Model.WpfRootPickerEntry> removeList2 = new System.Collections.Generic.List<Model.WpfRootPickerEntry>();
            foreach (var item in _rootFolders)
            {
                var tmp = item as Model.DummyWpfRootPickerEntry;
                if (tmp != null)
                {
                    if (tmp.PickerEntry.GetPickerCreatorId() == picker.PickerCreatorId)
                    {
                        removeList2.Add(item);
                    }
                }
            }
            foreach (Model.WpfRootPickerEntry removeItem in removeList2)
            {
                _rootFolders.Remove(removeItem);
            }

            var cloudFolders = Model.WpfRootEntryFactory.CreateCloudRootFolders(picker, _rootContext.PickerDisplayLocations, _rootContext.PickerCapability, _rootContext.IconImages, CloudStoragePicker.Operation.SignIn);

            if (cloudFolders != null && cloudFolders.Count > 0)
            {
                foreach (var item in cloudFolders)
                    _rootFolders.Add(item);
                // The root list gets each new folder one at a time, while the tree takes the whole
                // batch through AddWith.
                TreeViewEntires.AddWith(cloudFolders);
            }

            LogInRefreshNickName(_rootFolders, picker);
            if (IsShowShared2MeRootFolder())
            {
                // SingleOrDefault throws if two roots share the shared-with-me id, so the list
                // must hold at most one.
                Model.WpfRootPickerEntry sharedFolderEntry2 = _rootFolders.SingleOrDefault(x => x.ID == CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder.FolderId);
                if (sharedFolderEntry2 != null)
                {
                    CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder shared2Folder = sharedFolderEntry2.PickerEntry as CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder;
                    // Only pickers whose creator id appears in SharedToMeSupportedPickers refresh
                    // the existing shared-with-me folder.
                    if (System.Array.Exists(CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder.SharedToMeSupportedPickers, id => (int)id == picker.PickerCreatorId))
                    {
                        shared2Folder.RefreshCloudServicePicker();
                        shared2Folder.RefreshCloudServiceIcon();
                        shared2Folder.RefreshCloudServiceShared2MeFolder();
                    }
                }
                else
                {
                    // Reached when this sign-in makes the shared-with-me root visible but it is
                    // not yet in the list, so it is created, shown and registered with the parser.
                    CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder shared2MeFolder = CreateShared2MeRootPickerFolders();
                    Model.WpfRootPickerEntry sharedRootFolders = new Model.WpfRootPickerEntry(shared2MeFolder);
                    _rootFolders.Add(sharedRootFolders);
                    TreeViewEntires.Add(new Model.WpfTreeEntry(sharedRootFolders));
                    CloudStoragePicker.PickerEntryParser.WpfParser.AddParser(shared2MeFolder);
                }
            }
        }

        /// <summary>
        /// Root ids here are ShortDesc + "|" + PickerAuthId; for example ShortDesc "X" with auth id
        /// "7" gives "X|7". Only the first match is removed, and the loop breaks straight after
        /// Remove so the changed collection is not enumerated further.
        /// </summary>
        private void LogOutRefreshSingleRootPickerFolder(CloudStoragePicker.Picker picker)
        {
            foreach (Model.WpfTreeEntry item in TreeViewEntires)
            {
                if (item.InnerUIObject.ID == picker.ShortDesc + "|" + picker.PickerAuthId)
                {
                    TreeViewEntires.Remove(item);
                    break;
                }
            }

            foreach (Model.WpfRootPickerEntry item in _rootFolders)
            {
                if (item.ID == picker.ShortDesc + "|" + picker.PickerAuthId)
                {
                    _rootFolders.Remove(item);
                    break;
                }
            }

            // With SignOut the factory may hand back replacement roots for the picker, which are
            // added to both collections.
            var cloudFolders = Model.WpfRootEntryFactory.CreateCloudRootFolders(picker, _rootContext.PickerDisplayLocations, _rootContext.PickerCapability, _rootContext.IconImages, CloudStoragePicker.Operation.SignOut);

            if (cloudFolders != null && cloudFolders.Count > 0)
            {
                foreach (Model.WpfRootPickerEntry item in cloudFolders)
                    _rootFolders.Add(item);
                TreeViewEntires.AddWith(cloudFolders);
            }

            // Refreshes display info for any remaining roots of the same creator id after the
            // account is removed.
            LogInRefreshNickName(_rootFolders, picker);
            Model.WpfRootPickerEntry sharedFolderEntry2 = _rootFolders.SingleOrDefault(x => x.ID == CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder.FolderId);
            if (sharedFolderEntry2 != null)
            {
                CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder shared2Folder = sharedFolderEntry2.PickerEntry as CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder;
                if (System.Array.Exists(CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder.SharedToMeSupportedPickers, id => (int)id == picker.PickerCreatorId))
                {
                    shared2Folder.RefreshCloudServicePicker();
                    shared2Folder.RefreshCloudServiceShared2MeFolder();
                }

                if (!IsShowShared2MeRootFolder())//本次退出的账号若是最后一个, 则的Shared with me文件夹必须隐藏
                {
                    // The hidden shared-with-me root is removed from both the list and the tree so
                    // the two stay aligned.
                    _rootFolders.Remove(sharedFolderEntry2);
                    Model.WpfTreeEntry sharedFolderTreeEntry = TreeViewEntires.SingleOrDefault(x => x.InnerUIObject.ID == CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder.FolderId);
                    if (sharedFolderTreeEntry != null)
                    {
                        TreeViewEntires.Remove(sharedFolderTreeEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same ShortDesc|PickerAuthId id as sign-out and renames only the first matching
        /// root.
        /// </summary>
        private void EditNicknameRefreshSingleRootPickerFolder(CloudStoragePicker.Picker picker)
        {
            foreach (Model.WpfRootPickerEntry item in _rootFolders)
            {
                if (item.ID == picker.ShortDesc + "|" + picker.PickerAuthId)
                {
                    item.Name = picker.AuthNickName;
                    break;
                }
            }
        }

        /// <summary>
        /// SharedFile是一个开关, 只要开关变化需要界面显示或隐藏, 就需要调用此方法
        /// </summary>
        private void DisplaySharedFoldersRefreshSingleRootPickerFolder()
        {
            // The existing shared files root is always removed and re-added if the switch is on,
            // so calling this with the switch unchanged and on still yields a fresh entry.
            foreach (Model.WpfTreeEntry item in TreeViewEntires)
            {
                if (item.InnerUIObject is Model.SharedFilesRootPickerEntry)
                {
                    TreeViewEntires.Remove(item);
                    break;
                }
            }

            Model.WpfRootPickerEntry needdelEntry = null;
            foreach (Model.WpfRootPickerEntry item in _rootFolders)
            {
                if (item is Model.SharedFilesRootPickerEntry)
                {
                    needdelEntry = item;
                    break;
                }
            }
            // Removes whatever shared files root was found; needdelEntry is null when none was
            // present.
            _rootFolders.Remove(needdelEntry);
            if (needdelEntry != null)
            {
                // Its parser cluster is unregistered only when an entry was found, matching the
                // AddParser call made when it was created.
                CloudStoragePicker.PickerEntryParser.WpfParser.RemoveParser((needdelEntry as Model.SharedFilesRootPickerEntry).GetParserRootFolderCluster());
            }

            if (CloudStoragePicker.PickerRegeditOperationForWPF.IsShowSharedFiles())
            {
                var sharedFile = CreateSharedFilesPickerFolders();
                var sharedEntry = new Model.SharedFilesRootPickerEntry(sharedFile);
                _rootFolders.Add(sharedEntry);
                TreeViewEntires.Add(new Model.WpfTreeEntry(sharedEntry));
                CloudStoragePicker.PickerEntryParser.WpfParser.AddParser(sharedFile);
            }
        }

        /// <summary>
        /// Removes every tree entry and root belonging to the picker's creator id, covering both
        /// root entries and cloud entries in the tree.
        /// </summary>
        private void RemoveSingleRootPickerFolder(CloudStoragePicker.Picker picker)
        {
            for (int i = 0; i < TreeViewEntires.Count; i++)
            {
                var entry = TreeViewEntires[i];
                var tmp = entry.InnerUIObject as Model.WpfRootPickerEntry;
                if (tmp != null)
                {
                    if (tmp.PickerEntry.GetPickerCreatorId() == picker.PickerCreatorId)
                    {
                        // The index is stepped back after RemoveAt so the element that shifts into
                        // slot i is not skipped. Example: entries [a, b] both matching; i=0
                        // removes a, i becomes -1, the loop increments it to 0, and b is checked
                        // next.
                        TreeViewEntires.RemoveAt(i--);
                    }
                }
                var cloudEntry = entry.InnerUIObject as Model.WpfCloudEntry;
                if (cloudEntry != null)
                {
                    if (cloudEntry.Picker.PickerCreatorId == picker.PickerCreatorId)
                    {
                        TreeViewEntires.RemoveAt(i--);
                    }
                }
            }

            // The root list uses the same step-back pattern, keyed on each root's creator id.
            for (int i = 0; i < _rootFolders.Count; i++)
            {
                if (_rootFolders[i].PickerEntry.GetPickerCreatorId() == picker.PickerCreatorId)
                {
                    _rootFolders.RemoveAt(i--);
                }
            }
        }

        /// <summary>
        /// Walks the cached root list; for each root of the picker's creator id that wraps a
        /// CloudRootPickerFolder, it reloads the display info and resets the cloud state with
        /// false.
        /// </summary>
        private void LogInRefreshNickName(Model.WpfRootPickerEntries rootFolders, CloudStoragePicker.Picker picker)
        {
            foreach (Model.WpfRootPickerEntry item in _rootFolders)
            {
                if (item.PickerEntry.GetPickerCreatorId() == picker.PickerCreatorId)
                {
                    var tmp = item.PickerEntry as CloudStoragePicker.PickerEntry.CloudRootPickerFolder;
                    if (tmp != null)
                    {
                        tmp.RefreshDisplayInfo();
                        item.UpdateCloudState(false);
                    }
                }
            }

        }

        /// <summary>
        /// Needs the root list to have been built first, since it enumerates _rootFolders directly;
        /// roots without quota are left alone.
        /// </summary>
        public void RefreshQuota()
        {
            foreach (Model.WpfRootPickerEntry item in _rootFolders)
            {
                if (item.HasQuota)
                    item.RefreshQuota();
            }
        }
        #endregion
        #region

        /// <summary>
        /// The frequent folder is backed by the local hard drive picker and pulls its contents
        /// through GetFrequentFolderFromQuavoTor whenever the folder asks for them.
        /// </summary>
        private CloudStoragePicker.PickerEntry.VirtualFrequentPickerFolder CreateFrequentPickerFolders()
        {
            CloudStoragePicker.Picker localPicker = CloudStoragePicker.PickerManager.Instance.GetLocalPicker(CloudStoragePicker.PickerType.HardDrive);

            return new CloudStoragePicker.PickerEntry.VirtualFrequentPickerFolder(CloudStoragePicker.Properties.Resources.ROOT_NODE_FREQUENTFOLDERS, localPicker,
                CloudStoragePicker.Properties.Resources.FrequentFoldersIco, "1", _rootContext.IconImages, GetFrequentFolderFromQuavoTor);

        }

        /// <summary>
        /// First throws InvalidOperationException when no frequent folder root exists, for example
        /// if IsShowFrequentFolder was false at the last rebuild.
        /// </summary>
        public Model.WpfRootPickerEntry GetFrequentFoldersEntry()
        {
            Model.WpfRootPickerEntry entry = GetRootPickerFolders(false).First(folder =>folder.PickerEntry is CloudStoragePicker.PickerEntry.VirtualFrequentPickerFolder); 
            return entry;
        }

        /// <summary>
        /// Runs the callback loop on the application's dispatcher thread and blocks the caller
        /// until it finishes; when already on that thread, Dispatcher.Invoke runs it directly.
        /// </summary>
        private System.Collections.Generic.List<CloudStoragePicker.PickerEntry.FrequentFolder> GetFrequentFolderFromQuavoTor()
        {
            return System.Windows.Application.Current.Dispatcher.Invoke(GetFrequentFolderFromQuavoTorInDispatcher);
        }

        private System.Collections.Generic.List<CloudStoragePicker.PickerEntry.FrequentFolder> GetFrequentFolderFromQuavoTorInDispatcher()
        {
            System.Collections.Generic.List<CloudStoragePicker.PickerEntry.FrequentFolder> list = new System.Collections.Generic.List<CloudStoragePicker.PickerEntry.FrequentFolder>();

            // Asks the callback for index 0, 1, 2 and so on until it returns false; with three
            // frequent folders, indexes 0 to 2 succeed, 3 returns false, and the list holds three
            // items.
            for (int i = 0; ; i++)
            {
                CloudStoragePicker.PickerEntry.FrequentFolder frequentFolder;

                if (!this._rootContext.Callback.OnFilePaneGetFrequentFolder(i, out frequentFolder))
                    break;

                list.Add(frequentFolder);
            }
            return list;
        }

        private bool IsShowFrequentFolder()
        {
            return CloudStoragePicker.PickerRegeditOperationForWPF.IsShowFrequentFolder();
        }
        #endregion

        #region
        /// <summary>
        /// Built like the frequent folder on the local hard drive picker, but with no content
        /// callback.
        /// </summary>
        private CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder CreateShared2MeRootPickerFolders()
        {
            CloudStoragePicker.Picker localPicker = CloudStoragePicker.PickerManager.Instance.GetLocalPicker(CloudStoragePicker.PickerType.HardDrive);

            return new CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder(CloudStoragePicker.Properties.Resources.CLOUDFOLDER_SHARED, localPicker,
                CloudStoragePicker.Properties.Resources.SharedFolderIcon, "1", _rootContext.IconImages);
        }

        /// <summary>
        /// FirstOrDefault returns null when the shared-with-me root is hidden, unlike the frequent
        /// and shared files getters, which throw.
        /// </summary>
        public Model.WpfRootPickerEntry GetShared2MeRootEntry()
        {
            Model.WpfRootPickerEntry entry = GetRootPickerFolders(false).FirstOrDefault(folder => folder.PickerEntry is CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder);
            return entry;
        }
        /// <summary>
        /// True only when the shared-with-me setting is on and at least one supported picker id has
        /// one or more pickers in PickerManager.
        /// </summary>
        private bool IsShowShared2MeRootFolder()
        {
            if (CloudStoragePicker.PickerRegeditOperationForPicker.IsShowCloudShared2MeFolder())
            {
                foreach (CloudStorageService.PickerId id in CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder.SharedToMeSupportedPickers)
                {
                    if (CloudStoragePicker.PickerManager.Instance.GetPickers((int)id).Length > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region
        /// <summary>
        /// Passes ShowSharedFilesDlg to the folder as the check it runs before opening.
        /// </summary>
        private CloudStoragePicker.PickerEntry.VirtualSharedFilesFolder CreateSharedFilesPickerFolders()
        {
            CloudStoragePicker.Picker localPicker = CloudStoragePicker.PickerManager.Instance.GetLocalPicker(CloudStoragePicker.PickerType.HardDrive);

            return new CloudStoragePicker.PickerEntry.VirtualSharedFilesFolder(CloudStoragePickerPaneUI.Properties.Resources.ROOT_NODE_SHAREDFILES, localPicker, CloudStoragePickerPaneUI.Properties.Resources.SharedFiles,
                "z", _rootContext.IconImages, ShowSharedFilesDlg);
        }

        /// <summary>
        /// First throws InvalidOperationException when the shared files switch was off at the last
        /// rebuild.
        /// </summary>
        public Model.WpfRootPickerEntry GetSharedFilesEntry()
        {
            Model.WpfRootPickerEntry entry = GetRootPickerFolders(false).First(folder => folder.PickerEntry is CloudStoragePicker.PickerEntry.VirtualSharedFilesFolder);
            return entry;
        }
        /// <summary>
        /// 点击文件夹的时候会出现这个对话框
        /// </summary>
        private bool ShowSharedFilesDlg(CloudStoragePicker.PickerEntry.VirtualSharedFilesFolder sharedFilesFolder)
        {
            if (!sharedFilesFolder.HasZenlaRoAccount && !_rootContext.Callback.ShowSharedFilesDialog())
                return false;
            return true;
        }
        #endregion
        #region
        /// <summary>
        /// The field is assigned before FillWith runs, so a nested call made while
        /// GetRootPickerFolders builds the roots gets this same instance instead of creating
        /// another one.
        /// </summary>
        public Model.WpfTreeEntries TreeViewEntires
        {
            get
            {
                if (_treeviewEntires == null)
                {
                    _treeviewEntires = new Model.WpfTreeEntries();
                    _treeviewEntires.FillWith(GetRootPickerFolders(false));
                }

                return _treeviewEntires;
            }
        }

        /// <summary>
        /// Finds the tree node by the FindEntry match rule and re-initialises it from entry;
        /// nothing happens when no node matches.
        /// </summary>
        public void UpdateEntry(Model.WpfCloudEntry entry)
        {
            var foundEntry = FindEntry(entry);
            if (foundEntry != null)
            {
                foundEntry.Init(entry);
            }
        }

        public void RefreshTreeViewRoot(Model.WpfRootPickerEntries root)
        {
            TreeViewEntires.ReplaceWith(root, true);


        }

        /// <summary>
        /// Uses the same match rule as UpdateEntry, so a true result means UpdateEntry would find a
        /// node.
        /// </summary>
        public bool CheckIfInTreeData(Model.WpfCloudEntry entry)
        {
            return FindEntry(entry) != null;
        }

        /// <summary>
        /// Searches each top-level entry in order and returns the first hit.
        /// </summary>
        private Model.WpfTreeEntry FindEntry(UIObject entry, System.Collections.Generic.IList<Model.WpfTreeEntry> path)
        {
            foreach (var entries in this.TreeViewEntires)
            {
                Model.WpfTreeEntry result = FindEntry(entries, entry, path);
                if (null != result)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// A node matches when the ids are equal and either side is not a cloud entry, the sought
        /// picker is local, or the full paths are equal ignoring case; for example "/A/b" matches
        /// "/a/B" but not "/c/b". The path list receives the match first, then each ancestor as the
        /// recursion unwinds, so it runs from leaf to root.
        /// </summary>
        private Model.WpfTreeEntry FindEntry(Model.WpfTreeEntry node, UIObject entry, System.Collections.Generic.IList<Model.WpfTreeEntry> path)
        {
            if (node.InnerUIObject.ID == entry.ID)
            {
                Model.WpfCloudEntry nodeEntry = node.InnerUIObject as Model.WpfCloudEntry;
                Model.WpfCloudEntry seekEntry = entry as Model.WpfCloudEntry;
                if (nodeEntry == null || seekEntry == null || seekEntry.Picker.Type == CloudStoragePicker.PickerType.Local || string.Equals(nodeEntry.FullPath, seekEntry.FullPath, System.StringComparison.OrdinalIgnoreCase))
                {
                    if (path != null)
                    {
                        path.Add(node);
                    }
                    return node;
                }
            }
            Model.WpfTreeEntry result = null;
            if (node.InnerUIObject is Model.WpfLoadingFolder)//lazy evaluation not ready
            {
                return result;
            }
            // Depth-first: a child's whole subtree is searched before its next sibling is looked
            // at.
            foreach (var item in node.Entries)
            {
                result = FindEntry(item, entry, path);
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
        /// Returns an empty list when the entry is not in the tree. A UIObject that is not a
        /// WpfCloudEntry is matched by its id alone.
        /// </summary>
        public System.Collections.Generic.IList<Model.WpfTreeEntry> FindPath(UIObject entry)
        {
            System.Collections.Generic.List<Model.WpfTreeEntry> path = new System.Collections.Generic.List<Model.WpfTreeEntry>();
            // The path is filled from the found node upwards to its top-level root.
            FindEntry(entry, path);
            return path;
        }

        /// <summary>
        /// Same search without collecting a path.
        /// </summary>
        public Model.WpfTreeEntry FindEntry(UIObject entry)
        {
            return FindEntry(entry, null);
        }
        #endregion

        /// <summary>
        /// Finds the renamed item's parent in the tree, re-initialises it when exactly one child
        /// still carries the old id, then raises Remove followed by Add for the new entry's node on
        /// the parent's children, so bound views redraw that row.
        /// </summary>
        private void FilePane_OnRenamedHandler(WpfRenamedEventArgs wpfRenamedEventArgs)
        {
            Model.WpfCloudEntry parentEntry = wpfRenamedEventArgs.ParentEntry;
            string id = wpfRenamedEventArgs.OldEntryId;
            Model.WpfCloudEntry newEntry = wpfRenamedEventArgs.NewEntry;

            // Returns early when the parent is not in the tree, since there is no node to update.
            Model.WpfTreeEntry foundEntry = Instance.FindEntry(parentEntry);
            if (foundEntry == null)
                return;

            List<Model.WpfTreeEntry> entries = foundEntry.Entries.Where(entry => entry.InnerUIObject.ID == id).ToList();
            if (entries != null && entries.Count == 1)
            {
                Instance.UpdateEntry(parentEntry);
            }

            Model.WpfTreeEntry newTreeEntry = Instance.FindEntry(newEntry);

            // The item object is the same in both events; the pair signals a change without
            // editing the child collection itself.
            var removeArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, newTreeEntry);
            foundEntry.Entries.TriggerOnCollectionChanged(removeArgs);
            var addArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newTreeEntry);
            foundEntry.Entries.TriggerOnCollectionChanged(addArgs);
        }

        /// <summary>
        /// Matches the deleted entries against the parent's children by id, removes the matches,
        /// also removes them from another tree folder when an entry's own parent differs, then
        /// swaps in a new child collection and refreshes the parent node.
        /// </summary>
        private void TreeView_OnDeletedHandler(WpfDeletedEventArgs wpfDeletedEventArgs)
        {
            Model.WpfCloudEntry parentEntry = wpfDeletedEventArgs.ParentEntry;
            List<Model.WpfCloudEntry> deletedEntries = wpfDeletedEventArgs.DeletedEntries.ToList();

            int count = 0;
            // The arrays are sized to the deleted count; count never exceeds it, because each
            // deleted entry is matched at most once.
            UIObject[] removeUiFileEntrys = new UIObject[deletedEntries.Count];
            Model.WpfCloudEntry[] removeWpfFileEntrys = new Model.WpfCloudEntry[deletedEntries.Count];

            List<UIObject> tempUiFileEntrys = parentEntry.Entries.ToList();
            foreach (UIObject tempUiFileEntry in tempUiFileEntrys)
            {
                foreach (Model.WpfCloudEntry deletedEntry in deletedEntries)
                {
                    if (tempUiFileEntry.ID == deletedEntry.ID)
                    {
                        removeWpfFileEntrys[count] = deletedEntry;
                        removeUiFileEntrys[count++] = tempUiFileEntry;
                        // The matched entry is dropped so it cannot match again, and the break
                        // stops the inner foreach right after the collection changes. Example:
                        // children [a, b, c] with deleted [b, x] gives count 1; x matches no child
                        // and is ignored.
                        deletedEntries.Remove(deletedEntry);
                        break;
                    }
                }
            }
            for (int i = 0; i < count; i++)
            {
                if (removeWpfFileEntrys[i].Entry.Parent.Id != parentEntry.ID)
                {
                    // The folder is built only to reuse FindEntry's id lookup; it gets a default
                    // cancellation token.
                    Model.WpfCloudFolder parentCloudFolder = new Model.WpfCloudFolder(removeWpfFileEntrys[i].Entry.Parent, default(CancellationToken));
                    Model.WpfTreeEntry tmpTreeEntry = FindEntry(parentCloudFolder);
                    if (tmpTreeEntry != null)
                    {
                        (tmpTreeEntry.InnerUIObject as Model.WpfCloudFolder).Entries.Remove(removeWpfFileEntrys[i]);
                    }
                }
                tempUiFileEntrys.Remove(removeUiFileEntrys[i]);
            }
            // A new UIObjects collection replaces the old one instead of the existing collection
            // being edited.
            parentEntry.Entries = new UIObjects(tempUiFileEntrys);
            Instance.UpdateEntry(parentEntry);
        }


        #region
        /// <summary>
        /// Created empty on first read; nothing in this class adds tabs to it.
        /// </summary>
        public Model.WpfTabItems TabItems
        {
            get
            {
                if (_tabItmes == null)
                {
                    _tabItmes = new Model.WpfTabItems();
                }
                return _tabItmes;
            }
        }
        #endregion

    }
}
