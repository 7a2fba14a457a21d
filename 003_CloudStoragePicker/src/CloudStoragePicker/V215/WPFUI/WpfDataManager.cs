/*
 * Keeps one shared store of the file pane's tree data: the root places, with an optional
 * frequent-folders entry and an optional shared-files entry, the tree nodes built from them, and
 * the tab items. GetRootPickerFolders builds and caches the roots and pushes them into the lazily
 * built tree, and the lookups walk that tree by entry ID. The notifier's rename and delete events
 * are handled here, so tree views refresh without the pane touching them. InitWpfDataManager must
 * run before Instance is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.Properties;
using CloudStoragePicker.V215.WPFUI.Model;
using CloudStoragePickerPaneUI.Properties;
using Microsoft.Win32;
using UIObject = CloudStoragePicker.V225.WPFUI.Model.UIObject;

namespace CloudStoragePicker.V215.WPFUI
{
    class WpfDataManager
    {
        static private WpfDataManager _instance;
        private const string WzPoliciesKey = @"Software\QuavoTor Computing\QuavoTor\Policies";
        private const string WzDisableFrequentFolderKey = "DisableFreqFolders";
        private WpfFileRootContext _rootContext;
        /// <summary>
        /// Cached roots; rebuilt only when GetRootPickerFolders is asked to refresh.
        /// </summary>
        private WpfRootPickerEntries _rootFolders;
        private WpfTreeEntries _treeviewEntires;
        private WpfTabItems _tabItmes = null;

        static public WpfDataManager Instance
        {
            get
            {
                // Reading Instance before InitWpfDataManager is an error, not a lazy create.
                if(_instance ==  null)
                    throw new Exception("WpfDataManager not inited");
                return _instance;
            }
        }
        static public void InitWpfDataManager(WpfFileRootContext rootContext)
        {
            // Only the first call counts; a later context is ignored and the existing instance
            // keeps its first context.
            if (_instance == null)
                _instance = new WpfDataManager(rootContext);
        }

        private WpfDataManager(WpfFileRootContext rootContext)
        {
            _rootContext = rootContext;

            // Subscribed once for the singleton's lifetime, so every rename and delete from the
            // pane reaches the tree.
            FilePaneNotifier.Instance.OnRenamedHandler += FilePane_OnRenamedHandler;
            FilePaneNotifier.Instance.OnDeletedHandler += TreeView_OnDeletedHandler;
        }

        public WpfRootPickerEntries GetRootPickerFolders(bool refreshRoot)
        {
            if (_rootFolders == null | refreshRoot)
            {
                // The roots are assigned to _rootFolders before RefreshTreeViewRoot runs, so a
                // first read of TreeViewEntires inside it gets these roots instead of building
                // them again.
                _rootFolders = WpfRootEntryFactory.CreateRootPickerFolders(_rootContext.PickerDisplayLocations, _rootContext.PickerCapability, _rootContext.IconImages);
                //Add Frequent Picker Folders.
                if (IsShowFrequentFolder())
                {
                    VirtualFrequentPickerFolder frequentFolder = CreateFrequentPickerFolders();
                    _rootFolders.Add(new WpfRootPickerEntry(frequentFolder));
                    // Each virtual folder is registered with the parser as it is added, so its
                    // entries can be resolved like other places.
                    PickerEntryParser.WpfParser.AddParser(frequentFolder);
                }

                //Add Shared Files Picker Folders.
                if (PickerRegeditOperationForWPF.IsShowSharedFiles())
                {
                    VirtualSharedFilesFolder sharedFilesFolder = CreateSharedFilesPickerFolders();
                    _rootFolders.Add(new SharedFilesRootPickerEntry(sharedFilesFolder));
                    PickerEntryParser.WpfParser.AddParser(sharedFilesFolder);
                }

                // The tree's top level is replaced with the new roots, so a refresh shows up in
                // tree views too.
                RefreshTreeViewRoot(_rootFolders);
            }
            return _rootFolders;
        }

        private VirtualFrequentPickerFolder CreateFrequentPickerFolders()
        {
            var localPicker = PickerManager.Instance.GetLocalPicker(PickerType.LOCAL);
            var frequentFolder = new VirtualFrequentPickerFolder(CloudStoragePicker.Properties.Resources.ROOT_NODE_FREQUENTFOLDERS, localPicker, CloudStoragePicker.Properties.Resources.FrequentFoldersIco, "1", _rootContext.IconImages, GetFrequentFolderFromQuavoTor);
            return frequentFolder;
        }
        public WpfRootPickerEntry GetFrequentFoldersEntry()
        {
            // First throws when no frequent-folders entry exists, for example when policy hides
            // it, so callers must expect that case.
            return GetRootPickerFolders(false).First(folder => folder.PickerEntry is VirtualFrequentPickerFolder);
        }
        
        List<FrequentFolder> GetFrequentFolderFromQuavoTor()
        {
            // The host callback is asked on the UI thread; the folder's loader may call this from
            // another thread, and the call blocks until the list is built.
            return Application.Current.Dispatcher.Invoke(() => {
                return GetFrequentFolderFromQuavoTorInDispatcher();
             });
        }
        private List<FrequentFolder> GetFrequentFolderFromQuavoTorInDispatcher()
        {
            var lists = new List<FrequentFolder>();
            int i = 0;
            // The host is asked by index until it answers false; with two frequent folders,
            // indexes 0 and 1 give entries and index 2 ends the loop, giving a list of two.
            while (true)
            {
                FrequentFolder frequentFolder;
                if (!_rootContext.Callback.OnFilePaneGetFrequentFolder(i, out frequentFolder))
                    break;
                i++;
                lists.Add(frequentFolder);
            }
            return lists;
        }
        private Boolean IsShowFrequentFolder()
        {
            var bshow = true;

            // A missing policies key leaves the entry shown.
            using (var mainkey = Registry.LocalMachine.OpenSubKey(WzPoliciesKey, false))
            {
                if (mainkey != null)
                    bshow = (mainkey.GetValue(WzDisableFrequentFolderKey) as string != "1");
            }
            return bshow;
        }

        private VirtualSharedFilesFolder CreateSharedFilesPickerFolders()
        {
            var localPicker = PickerManager.Instance.GetLocalPicker(PickerType.LOCAL);
            var sharedFilesFolder = new VirtualSharedFilesFolder(CloudStoragePickerPaneUI.Properties.Resources.ROOT_NODE_SHAREDFILES, localPicker, CloudStoragePickerPaneUI.Properties.Resources.SharedFiles, "z", _rootContext.IconImages, ShowSharedFilesDlg);

            return sharedFilesFolder;
        }
        public WpfRootPickerEntry GetSharedFilesEntry()
        {
            return GetRootPickerFolders(false).First(folder => folder.PickerEntry is VirtualSharedFilesFolder);
        }

        private bool ShowSharedFilesDlg(VirtualSharedFilesFolder sharedFilesFolder)
        {
            // When the folder reports no account through its flag, the host's dialog decides; its
            // false result is passed on, otherwise true.
            if (!sharedFilesFolder.HasZenlaRoAccount)
            {
                if (!_rootContext.Callback.ShowSharedFilesDialog())
                    return false;
            }

            return true;
        }

        //for tree view
        public WpfTreeEntries TreeViewEntires
        {
            get
            {
                // Built on first use from the cached roots, which are built first if none exist
                // yet.
                if (_treeviewEntires == null)
                {
                    _treeviewEntires = new WpfTreeEntries();
                    _treeviewEntires.FillWith(GetRootPickerFolders(false));
                }
                    
                return _treeviewEntires;
            }
        }
        public void UpdateEntry(WpfCloudEntry entry)
        {
            var e = FindEntry(entry);
            // Entries not in the tree are left alone; a found node is re-initialised from the
            // given entry.
            e?.Init(entry);
        }
        public void RefreshTreeViewRoot(WpfRootPickerEntries root)
        {
            TreeViewEntires.ReplaceWith(root, true);
        }
        public bool CheckIfInTreeData(WpfCloudEntry entry)
        {
            return FindEntry(entry) != null;
        }
        private WpfTreeEntry FindEntry(UIObject entry, IList<WpfTreeEntry> path)
        {
            foreach(var node in TreeViewEntires)
            {
                // Roots are searched in order, and the first match in depth-first order wins.
                var ret = FindEntry(node, entry, path);
                if (ret != null)
                    return ret;
            }
            return null;
        }
        private WpfTreeEntry FindEntry(WpfTreeEntry node, UIObject entry, IList<WpfTreeEntry> path)
        {
            // Nodes are matched by ID, not by reference, so a fresh entry object for the same item
            // finds the existing node.
            if(node.InnerUIObject.ID == entry.ID)
            {
                if(path != null)
                    path.Add(node);
                return node;
            }
            WpfTreeEntry ret = null;
            // A loading placeholder's children are not searched, so entries below a folder still
            // loading are not found.
            if (node.InnerUIObject is WpfLoadingFolder)
                return ret;
            foreach (var subNode in node.Entries)
            {
                ret = FindEntry(subNode, entry, path);
                if(ret != null)
                {
                    // The path is filled as the recursion unwinds: for root R holding A holding B,
                    // finding B gives [B, A, R], the found node first and the root last.
                    if (path != null)
                        path.Add(node);
                    return ret;
                }
            }
            return ret;
        }
        public IList<WpfTreeEntry> FindPath(UIObject entry)
        {
            var path = new List<WpfTreeEntry>();
            // Only cloud entries are searched; any other object gives an empty path, as does an
            // entry not in the tree.
            if (entry is WpfCloudEntry)
                FindEntry(entry, path);
            return path;
        }
        public WpfTreeEntry FindEntry(UIObject entry)
        {
            return FindEntry(entry, null);
        }


        //events handler from file pane.
        private void FilePane_OnRenamedHandler(WpfRenamedEventArgs wpfRenamedEventArgs)
        {
            WpfCloudEntry parentEntry = wpfRenamedEventArgs.ParentEntry;
            string oldEntryId = wpfRenamedEventArgs.OldEntryId;
            WpfCloudEntry newEntry = wpfRenamedEventArgs.NewEntry;

            //Update the treeview data
            WpfTreeEntry parent = Instance.FindEntry(parentEntry);
            // A rename under a folder the tree has never shown needs no tree update.
            if (parent == null)
                return;
            WpfTreeEntry newTreeEntry = Instance.FindEntry(newEntry);

            // A Remove then Add of the renamed node on the parent's children makes bound views
            // drop and re-add it, so its new name and place are shown.
            var args = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, newTreeEntry);
            parent.Entries.TriggerOnCollectionChanged(args);

            args = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, newTreeEntry);
            parent.Entries.TriggerOnCollectionChanged(args);
            
        }

        private void TreeView_OnDeletedHandler(WpfDeletedEventArgs wpfDeletedEventArgs)
        {
            WpfCloudEntry parentEntry = wpfDeletedEventArgs.ParentEntry;
            WpfCloudEntry[] deletedEntries = wpfDeletedEventArgs.DeletedEntries;

            // Matching entries are gathered into a list first, because removing from the
            // collection while the query still enumerates it would change it mid-iteration.
            List<UIObject> deletedTreeEnties = parentEntry.Entries.Where(entry => deletedEntries.Any(entry1 => entry1.ID == entry.ID)).ToList();
            if (deletedTreeEnties != null && deletedTreeEnties.Count > 0)
            {
                foreach(var deletedEntry in deletedTreeEnties)
                {
                    parentEntry.Entries.Remove(deletedEntry);
                }

            }
            //Update tree view
            Instance.UpdateEntry(parentEntry);
        }
        public WpfTabItems TabItems
        {
            get
            {
                // Created empty on first use and kept for the singleton's lifetime.
                if(_tabItmes == null)
                {
                    _tabItmes = new WpfTabItems();
                }
                return _tabItmes;
            }
        }
    }

}
