/*
 * Builds clipboard data objects for a picker entry and keeps one shared manager for the picker's
 * root folders, tree-view model and tab items. WPFCopyDataObject always registers a Unicode path
 * text and a custom shortcut struct, and adds a Shell IDList Array (CIDA) when the entry wraps an
 * ILocalItem; each format's bytes are built once and copied into a fresh HGLOBAL on request.
 * WpfDataManager has to be created through InitWpfDataManager before Instance is read. It builds
 * the root entries lazily, pushes every rebuild into the tree model, finds tree nodes by ID, and
 * applies rename and delete notifications to the tree.
 */
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.Properties;
using CloudStoragePicker.V230.WPFUI.Model;
using CloudStorageService;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

namespace CloudStoragePicker.V230.WPFUI
{
    public class WPFCopyDataObject : DataObjectBase
    {
        public const string WZ_SHORTCUT_FORMAT_STR = "WZSHORTCUTCUSTOMFORMAT";
        /// <summary>
        /// Both custom format IDs come from DataFormats.GetDataFormat by name and are narrowed to
        /// short to match the DataUnit base constructor.
        /// </summary>
        static private readonly short WZ_SHORTCUT_FORMAT = (short)DataFormats.GetDataFormat(WZ_SHORTCUT_FORMAT_STR).Id;
        /// <summary>
        /// 13 is the standard Win32 clipboard format number for null-terminated UTF-16 text.
        /// </summary>
        const short CF_UNICODETEXT = 13;
        static private readonly short CF_SHELLIDLIST = (short)DataFormats.GetDataFormat("Shell IDList Array").Id;

        /// <summary>
        /// Computes the CIDA bytes once in the constructor, and ConstructContents copies that
        /// cached array into a new HGLOBAL on each call.
        /// </summary>
        private class SHELLIDLISTDataUnit : DataUnit
        {
            byte[] _datas;

            public SHELLIDLISTDataUnit(CloudStorageService.ILocalItem localItem) : base(CF_SHELLIDLIST)
            {
                _datas = CreateCIDAStructBytes(localItem);
            }

            private byte[] CreateCIDAStructBytes(CloudStorageService.ILocalItem localItem)
            {
                // The shell calls run inside a task, and the result is read only after
                // WaitWithMsgPump returns, so this constructor blocks until the bytes exist.
                var t = System.Threading.Tasks.Task<byte[]>.Factory.StartNewTaskInSTA<byte[]>(() =>
                {
                    IntPtr p;
                    // p is the item's absolute ID list, which is freed below.
                    ShellAPI.NativeMethods.SHGetIDListFromObject(localItem.ShellItem, out p);

                    IntPtr pt;
                    object shellFolderObj;
                    var iid = typeof(ShellAPI.IShellFolder).GUID;
                    // SHBindToParent returns the parent IShellFolder and sets pt to the last item
                    // ID inside p, so pt is not a separate allocation.
                    ShellAPI.NativeMethods.SHBindToParent(p, ref iid, out shellFolderObj, out pt);

                    IntPtr np;
                    // np is the absolute ID list of the parent folder, which is the first entry
                    // the CIDA offsets point at.
                    ShellAPI.NativeMethods.SHGetIDListFromObject(shellFolderObj, out np);

                    // The CIDA layout is a UINT count, then one UINT offset for the parent list
                    // and one for the child list, followed by the two lists. ILGetSize includes
                    // the terminator. For example, a 30-byte parent and a 20-byte child give a
                    // 62-byte array with offsets 12 and 42.
                    int HEADER_SIZE = 12; // 4*3 = sizeof(UInt32)*3
                    int PIDL_SIZE = ShellAPI.NativeMethods.ILGetSize(np);
                    int PIDL_CHILD_SIZE = ShellAPI.NativeMethods.ILGetSize(pt);
                    var r = new byte[
                        HEADER_SIZE + PIDL_SIZE + PIDL_CHILD_SIZE];

                    Array.Copy(BitConverter.GetBytes(1), 0, r, 0, 4);/// num of ID, but it seems value no matter
                    Array.Copy(BitConverter.GetBytes(HEADER_SIZE), 0, r, 4, 4);/// offset of PIDL from nearest CIDA struct begining
                    Array.Copy(BitConverter.GetBytes(HEADER_SIZE + PIDL_SIZE), 0, r, 8, 4);/// offset of child-PIDL from nearest CIDA struct begining
                    Marshal.Copy(np, r, HEADER_SIZE, PIDL_SIZE);
                    Marshal.Copy(pt, r, HEADER_SIZE + PIDL_SIZE, PIDL_CHILD_SIZE);

                    // Only p and np are freed because pt points into p; freeing p releases the
                    // child bytes too, and they have already been copied into r.
                    ShellAPI.NativeMethods.ILFree(p);
                    ShellAPI.NativeMethods.ILFree(np);
                    return r;
                });
                t.WaitWithMsgPump();
                return t.Result;
            }

            protected override IntPtr ConstructContents()
            {
                // Each call makes a new block of exactly _datas.Length bytes, so repeated requests
                // never share memory.
                IntPtr r = Marshal.AllocHGlobal(_datas.Length);
                Marshal.Copy(_datas, 0, r, _datas.Length);
                return r;
            }
        }

        private class CFUNICODETEXTDataUnit : DataUnit
        {
            byte[] _datas;

            /// <summary>
            /// Builds a backslash-separated path of display names. Ancestors are added only while
            /// the parent's inner Entry is non-null, so the top node whose Entry is null is left
            /// out. A folder B under A under such a root gives "A\B\".
            /// </summary>
            public CFUNICODETEXTDataUnit(CloudStoragePicker.V230.WPFUI.Model.WpfCloudEntry wpfCloudEntry) : base(CF_UNICODETEXT)
            {
                var entry = wpfCloudEntry.Entry;
                // Prefers the wrapped entry's name and falls back to the picker entry's own Name
                // when nothing is wrapped.
                var name = (entry.Entry == null ? entry.Name : entry.Entry.Name);
                if (wpfCloudEntry is WpfCloudFolder)
                {
                    name += "\\";
                }

                var parent = wpfCloudEntry.Entry.Parent;
                while (parent != null && ((IPickerEntry)parent).Entry != null)
                {
                    name = ((IPickerEntry)parent).Name + "\\" + name;
                    parent = ((IPickerEntry)parent).Parent;
                }

                // The explicit '\0' gives the null terminator that CF_UNICODETEXT readers expect,
                // and Encoding.Unicode writes it as two zero bytes.
                _datas = Encoding.Unicode.GetBytes(name + '\0');
            }

            protected override IntPtr ConstructContents()
            {
                IntPtr r = Marshal.AllocHGlobal(_datas.Length);
                Marshal.Copy(_datas, 0, r, _datas.Length);
                return r;
            }
        }

        private class WZShortcutDataUnit : DataUnit
        {
            WZSHORTCUTCUSTOMFORMAT _data;
            /// <summary>
            /// With no selected entry, the shortcut names navigateFolder and selectedEntryId is
            /// empty. Otherwise it takes the selected entry's name and ID and still records the
            /// folder's ID. The picker identifiers always come from navigateFolder's picker.
            /// </summary>
            public WZShortcutDataUnit(CloudStoragePicker.V230.WPFUI.Model.WpfCloudEntry selectEntry, WpfCloudFolder navigateFolder) : base(WZ_SHORTCUT_FORMAT)
            {
                _data = new WZSHORTCUTCUSTOMFORMAT
                {
                    pickerCreatorId = navigateFolder.Picker.PickerCreatorId,
                    pickerAuthId = navigateFolder.Picker.PickerAuthId,
                    authNickName = navigateFolder.Picker.AuthNickName,
                    shortcutName = selectEntry == null ?
                    (navigateFolder.Entry.Entry == null ? navigateFolder.Entry.Name : navigateFolder.Entry.Entry.Name) :
                    selectEntry.Entry.Entry.Name,
                    navigateFolderId = navigateFolder.Entry.Entry == null ? navigateFolder.Entry.Id : navigateFolder.Entry.Entry.Id,
                    selectedEntryId = selectEntry == null ? String.Empty : selectEntry.Entry.Entry.Id,
                };
            }

            protected override IntPtr ConstructContents()
            {
                // The block is sized with Marshal.SizeOf of the struct, and fDeleteOld is false
                // because freshly allocated memory holds no previous structure to release.
                IntPtr r = Marshal.AllocHGlobal(Marshal.SizeOf(_data));
                Marshal.StructureToPtr(_data, r, false);
                return r;
            }
        }

        /// <summary>
        /// selectEntry may be null, in which case navigateFolder supplies the text path and the
        /// local-item check. The shell ID list format is added only when that entry's inner Entry
        /// is an ILocalItem.
        /// </summary>
        public WPFCopyDataObject(WpfCloudEntry selectEntry, WpfCloudFolder navigateFolder)
        {
            SetInherentData(new CFUNICODETEXTDataUnit(selectEntry ?? navigateFolder));
            SetInherentData(new WZShortcutDataUnit(selectEntry, navigateFolder));
            var localItem = (selectEntry ?? navigateFolder).Entry.Entry as CloudStorageService.ILocalItem;
            if (localItem != null)
            {
                SetInherentData(new SHELLIDLISTDataUnit(localItem));
            }
        }
    }

    class WpfDataManager
    {
        private static WpfDataManager _instance;
        public static WpfDataManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Reading Instance before InitWpfDataManager throws rather than returning
                    // null.
                    throw new Exception("WpfDataManager not inited");
                }
                return _instance;
            }
        }

        /// <summary>
        /// Only the first call creates the instance, so later calls are ignored along with their
        /// rootContext.
        /// </summary>
        public static void InitWpfDataManager(WpfFileRootContext rootContext)
        {
            if (_instance == null)
            {
                _instance = new WpfDataManager(rootContext);
            }
        }

        private WpfFileRootContext _rootContext;
        private WpfDataManager(WpfFileRootContext rootContext)
        {
            _rootContext = rootContext;
            // Subscribes to the shared notifier once, because the constructor runs only through
            // the single InitWpfDataManager path.
            FilePaneNotifier.Instance.OnRenamedHandler += FilePane_OnRenamedHandler;
            FilePaneNotifier.Instance.OnDeletedHandler += TreeView_OnDeletedHandler;
        }

        #region Root Folder Related

        private WpfRootPickerEntries _rootFolders;
        /// <summary>
        /// Rebuilds when nothing is cached or refreshRoot is true. Base roots come first, then the
        /// optional frequent-folders and shared-files roots, each also registered with the WPF
        /// parser on every rebuild.
        /// </summary>
        public WpfRootPickerEntries GetRootPickerFolders(bool refreshRoot)
        {
            if (_rootFolders == null | refreshRoot)
            {
                _rootFolders = WpfRootEntryFactory.CreateRootPickerFolders(
                    _rootContext.PickerDisplayLocations,
                    _rootContext.PickerCapability,
                    _rootContext.IconImages);
                if (IsShowFrequentFolder())
                {
                    var frequentPickerFolders = CreateFrequentPickerFolders();
                    _rootFolders.Add(new WpfRootPickerEntry(frequentPickerFolders));
                    PickerEntryParser.WpfParser.AddParser(frequentPickerFolders);
                }

                if (PickerRegeditOperationForWPF.IsShowSharedFiles())
                {
                    var sharedFilesPickerFolders = CreateSharedFilesPickerFolders();
                    _rootFolders.Add(
                        new SharedFilesRootPickerEntry(sharedFilesPickerFolders));
                    PickerEntryParser.WpfParser.AddParser(sharedFilesPickerFolders);
                }

                // _rootFolders is assigned before this call. If the tree model does not exist yet,
                // TreeViewEntires fills it from the cached roots instead of recursing, and
                // ReplaceWith then runs over it.
                RefreshTreeViewRoot(_rootFolders);
            }
            return _rootFolders;
        }

        #region FrequentFolder
        /// <summary>
        /// The folder list is not read here; the last argument is a delegate the virtual folder
        /// calls whenever it needs its contents.
        /// </summary>
        private VirtualFrequentPickerFolder CreateFrequentPickerFolders()
        {
            var localPicker = PickerManager.Instance.GetLocalPicker(PickerType.SystemPickerProvider64);
            return new VirtualFrequentPickerFolder(
                Resources.ROOT_NODE_FREQUENTFOLDERS,
                localPicker,
                Resources.FrequentFoldersIco,
                "1",
                 _rootContext.IconImages,
                () => GetFrequentFolderFromQuavoTor());
        }

        public WpfRootPickerEntry GetFrequentFoldersEntry()
        {
            // Null when the frequent-folders root was not added at the last build; the callers then
            // fall back to the root page.
            return GetRootPickerFolders(false).FirstOrDefault(folder => folder.PickerEntry is VirtualFrequentPickerFolder);
        }

        private List<FrequentFolder> GetFrequentFolderFromQuavoTor()
        {
            // Runs the enumeration on the application's dispatcher thread and blocks the caller
            // until the list comes back.
            return Application.Current.Dispatcher.Invoke(() =>
                GetFrequentFolderFromQuavoTorInDispatcher());
        }

        private List<FrequentFolder> GetFrequentFolderFromQuavoTorInDispatcher()
        {
            // Asks the callback for index 0, 1, 2 and so on until it returns false. With three
            // folders, calls 0–2 succeed, call 3 fails, and the list holds three entries. The out
            // value from the failing call is dropped.
            var frequetPickerFolders = new List<FrequentFolder>();
            int i = 0;
            while (true)
            {
                FrequentFolder entry;
                if (!_rootContext.Callback.OnFilePaneGetFrequentFolder(i, out entry))
                {
                    break;
                }

                i++;
                frequetPickerFolders.Add(entry);
            }

            return frequetPickerFolders;
        }

        private bool IsShowFrequentFolder()
        {
            return PickerRegeditOperationForWPF.IsShowFrequentFolder();
        }

        #endregion

        #region SharedFolder

        private VirtualSharedFilesFolder CreateSharedFilesPickerFolders()
        {
            var localPicker = PickerManager.Instance.GetLocalPicker(

                PickerType.SystemPickerProvider64);
            return new VirtualSharedFilesFolder(
                CloudStoragePickerPaneUI.Properties.Resources.ROOT_NODE_SHAREDFILES,
                localPicker,
                CloudStoragePickerPaneUI.Properties.Resources.SharedFiles,
                "z",
                _rootContext.IconImages,
                ShowSharedFilesDlg);
        }

        public WpfRootPickerEntry GetSharedFilesEntry()
        {
            // Null when the shared-files root was not added at the last build; the callers then fall
            // back to the root page.
            return GetRootPickerFolders(false).FirstOrDefault(folder => folder.PickerEntry is VirtualSharedFilesFolder);
        }

        /// <summary>
        /// Shows the dialog only when the folder has no account. Without one, the dialog's result
        /// is returned; with one, true is returned at once.
        /// </summary>
        private bool ShowSharedFilesDlg(VirtualSharedFilesFolder sharedFilesFolder)
        {
            if (!sharedFilesFolder.HasZenlaRoAccount)
            {
                return _rootContext.Callback.ShowSharedFilesDialog();
            }
            return true;
        }

        #endregion

        #endregion

        #region TreeView
        private WpfTreeEntries _treeviewEntires;
        /// <summary>
        /// Created and filled from the cached roots on first access; later rebuilds reach it
        /// through RefreshTreeViewRoot.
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
        /// Finds the tree node with the same ID and reinitializes it from entry. Nothing happens
        /// when the entry is not in the tree.
        /// </summary>
        public void UpdateEntry(WpfCloudEntry entry)
        {
            var wpfEntry = FindEntry(entry);
            if (wpfEntry != null)
            {
                wpfEntry.Init(entry);
            }
        }

        public void RefreshTreeViewRoot(WpfRootPickerEntries root)
        {
            TreeViewEntires.ReplaceWith(root, true);
        }

        public bool CheckIfInTreeData(WpfCloudEntry entry)
        {
            return FindEntry(entry) != null;
        }

        /// <summary>
        /// Searches the root nodes in order and returns the first depth-first match, so if an ID
        /// appears twice the earlier branch wins.
        /// </summary>
        private WpfTreeEntry FindEntry(
            CloudStoragePicker.V230.WPFUI.Model.UIObject entry,
            IList<WpfTreeEntry> path)
        {
            foreach (var e in TreeViewEntires)
            {
                var r = FindEntry(e, entry, path);
                if (r != null)
                {
                    return r;
                }
            }
            return null;
        }

        /// <summary>
        /// Nodes are matched by ID only. A loading placeholder is compared itself but never
        /// descended into. When path is given, the match is added first and each ancestor is added
        /// as the recursion unwinds, so finding B in R &gt; A &gt; B gives [B, A, R].
        /// </summary>
        private WpfTreeEntry FindEntry(WpfTreeEntry node, CloudStoragePicker.V230.WPFUI.Model.UIObject entry, IList<WpfTreeEntry> path)
        {
            if (node.InnerUIObject.ID == entry.ID)
            {
                if (path != null)
                {
                    path.Add(node);
                }
                return node;
            }

            WpfTreeEntry r = null;
            if (node.InnerUIObject is WpfLoadingFolder)
            {
                return null;
            }

            foreach (var e in node.Entries)
            {
                r = FindEntry(e, entry, path);
                if (r != null)
                {
                    if (path != null)
                    {
                        path.Add(node);
                    }
                    return r;
                }
            }
            return r;
        }

        /// <summary>
        /// Returns an empty list when the entry is not found, and the list runs from the node up to
        /// its root.
        /// </summary>
        public IList<WpfTreeEntry> FindPath(CloudStoragePicker.V230.WPFUI.Model.UIObject entry)
        {
            List<WpfTreeEntry> path = new List<WpfTreeEntry>();
            FindEntry(entry, path);
            return path;
        }

        public WpfTreeEntry FindEntry(CloudStoragePicker.V230.WPFUI.Model.UIObject entry)
        {
            return FindEntry(entry, null);
        }
        #endregion

        #region Event
        /// <summary>
        /// Does nothing when the parent is not in the tree. The parent is reinitialized only when
        /// exactly one loaded child still has the old ID. A Remove followed by an Add for the
        /// renamed node is then raised on the parent's children so bound views redraw it.
        /// </summary>
        private void FilePane_OnRenamedHandler(WpfRenamedEventArgs wpfRenamedEventArgs)
        {
            var parentWpfEntry = wpfRenamedEventArgs.ParentEntry;
            var oldEntryId = wpfRenamedEventArgs.OldEntryId;
            var newEntry = wpfRenamedEventArgs.NewEntry;

            var findEntry = WpfDataManager.Instance.FindEntry(parentWpfEntry);
            if (findEntry == null)
            {
                return;
            }

            var oldEntries = findEntry.Entries.Where(entry =>
              entry.InnerUIObject.ID == oldEntryId).ToList();
            if (oldEntries != null && oldEntries.Count == 1)
            {
                /// 试图加载过的话需要刷新他们
                WpfDataManager.Instance.UpdateEntry(parentWpfEntry);
            }

            var newFindRenamedEntry = WpfDataManager.Instance.FindEntry(newEntry);
            var evt = new NotifyCollectionChangedEventArgs(
                 NotifyCollectionChangedAction.Remove, newFindRenamedEntry);
            findEntry.Entries.TriggerOnCollectionChanged(evt);
            evt = new NotifyCollectionChangedEventArgs(
                 NotifyCollectionChangedAction.Add, newFindRenamedEntry);
            findEntry.Entries.TriggerOnCollectionChanged(evt);

        }

        /// <summary>
        /// Works on the event's parent object directly, without looking it up in the tree first. It
        /// removes every child whose ID matches a deleted entry and then always reinitializes the
        /// parent.
        /// </summary>
        private void TreeView_OnDeletedHandler(WpfDeletedEventArgs wpfDeletedEventArgs)
        {
            var parentWpfEntry = wpfDeletedEventArgs.ParentEntry;
            var wpfDeletedEntries = wpfDeletedEventArgs.DeletedEntries;

            var parentEntryInTree = parentWpfEntry;
            // ToList takes a snapshot, so the removals below do not change the collection while it
            // is still being enumerated.
            var deletedTreeEntries = parentEntryInTree.Entries.Where(
                entry => wpfDeletedEntries.Any(entry1 => entry1.ID == entry.ID)).ToList();
            if (deletedTreeEntries != null && deletedTreeEntries.Count > 0)
            {
                /// 试图加载过的话需要刷新他们
                foreach (var deleteEntry in deletedTreeEntries)
                {
                    parentWpfEntry.Entries.Remove(deleteEntry);
                }
            }
            WpfDataManager.Instance.UpdateEntry(parentWpfEntry);
        }
        #endregion

        #region TabView

        private WpfTabItems _tabItmes;
        /// <summary>
        /// Created empty on first access and kept for the manager's lifetime.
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
