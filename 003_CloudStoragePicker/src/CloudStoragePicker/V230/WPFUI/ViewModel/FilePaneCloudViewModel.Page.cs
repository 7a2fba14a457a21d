using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.V230.WPFUI.Commands;
using CloudStoragePicker.V230.WPFUI.Controls;
using CloudStoragePicker.V230.WPFUI.Model;
using CloudStorageService;
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePicker.V230.WPFUI.Model.WpfCloudFolder>;
using WpfNavigateEntries = CloudStoragePicker.WpfNavigateEntries<CloudStoragePicker.V230.WPFUI.Model.WpfCloudFolder>;

namespace CloudStoragePicker.V230.WPFUI.ViewModel
{
    /// <summary>
    /// The cloud page's state and jobs that the rest of the view model (its preview save, open,
    /// delete and folder listing) works on: the folder shown, its breadcrumb and history, the
    /// selection, the tree, the notifier and watcher events, and the actions of the page's
    /// commands.
    /// </summary>
    public partial class FilePaneCloudViewModel : IFilePaneCloudPageMessages
    {
        private readonly CancellationTokenSource _cts;
        private CancellationTokenSource _linkedCts;
        private readonly Task<WpfCloudFolder> _folderTask;
        private Picker _picker;
        private readonly string[] _initSelectItems;
        private readonly Action<bool, EventHandler, bool> _backButtonAnimation;
        private readonly Action _enterFolderAnimation;
        private readonly FilesSortListBoxComparer _filesSortListBoxComparer;
        private readonly SystemWatcherManager _fileSystemWatcher;
        private bool _delayPreviewChangeRefresh;
        private bool _previewChangeRefreshDelayed;
        private WpfCloudFolder _currentFolder;
        private WpfNavigateEntries _navigateEntries = new WpfNavigateEntries();
        private FilePaneCloudViewCommandModel _viewModelCommands;
        private bool _treeViewVisible = true;
        private bool _enableAddToZipButton;
        private bool _enableManageFilesButton;
        private bool _hasItemSelected;
        private bool _isSingleSelected;
        private bool _isSingleZipSelected;
        private int _selectedItemsCount;
        private int _historyIndex = -1;
        private string _breadcrumbBarToolTip;
        private string _backButtonToolTip;

        public FilePaneCloudViewModel(FilePaneViewModel filePaneViewModel, Task<WpfCloudFolder> folderTask, Picker picker, Action<bool> adjustPaneCursor,
            string[] initSelectItems, Action<bool, EventHandler, bool> backButtonAnimation, Action enterFolderAnimation)
            : base(filePaneViewModel, adjustPaneCursor)
        {
            _cts = new CancellationTokenSource();
            _linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token);
            _folderTask = folderTask;
            _picker = picker;
            _initSelectItems = initSelectItems;
            _backButtonAnimation = backButtonAnimation;
            _enterFolderAnimation = enterFolderAnimation;
            HistoryEntries = new WpfNavigateEntries();
            _filesSortListBoxComparer = new FilesSortListBoxComparer(RootContext.SortPropertyName, RootContext.IsAscendingSort);
            _fileSystemWatcher = new SystemWatcherManager();
            _fileSystemWatcher.Changed += FileSystemWatcher_EventHandle;
            FilePaneNotifier.Instance.OnDeletedHandler += FilePane_OnDeletedHandler;
            FilePaneNotifier.Instance.OnRenamedHandler += FilePane_OnRenamedHandler;
            FilePaneNotifier.Instance.OnLoadDataTakenEventHandler += FilePane_OnLoadDataTakenEventHandler;
            UndoContext.OnChange += UndoOnChange;
        }

        #region properties
        public CloudPaneListView FilesSortListBox { get; set; }

        public CloudTreeViewControl FilesTreeView { get; set; }

        public WpfNavigateEntries HistoryEntries { get; private set; }

        public FilePaneCloudViewCommandModel ViewModelCommands
        {
            get { return _viewModelCommands ?? (_viewModelCommands = new FilePaneCloudViewCommandModel(this)); }
        }

        /// <summary>
        /// The folder the page shows; the file watcher follows it and its tab takes its name.
        /// </summary>
        public WpfCloudFolder CurrentFolder
        {
            get { return _currentFolder; }
            set
            {
                if (_currentFolder == value)
                    return;
                _currentFolder = value;
                Notify("CurrentFolder");
                _fileSystemWatcher.Enable(!string.IsNullOrEmpty(value.SystemPath), value.SystemPath);
                var tab = _filePaneViewModel.GetRelatedTabItem(this);
                if (tab != null)
                    tab.UpdateTabItem(value);
            }
        }

        public WpfNavigateEntries NavigateEntries
        {
            get { return _navigateEntries; }
        }

        public WpfTreeEntries TreeViewEntries
        {
            get { return WpfDataManager.Instance.TreeViewEntires; }
        }

        public int HistoryIndex { get => _historyIndex; set => Set(ref _historyIndex, value, nameof(HistoryIndex)); }
        public string BackButtonToolTip { get => _backButtonToolTip; set => Set(ref _backButtonToolTip, value, nameof(BackButtonToolTip)); }
        public string BreadcrumbBarToolTip { get => _breadcrumbBarToolTip; set => Set(ref _breadcrumbBarToolTip, value, nameof(BreadcrumbBarToolTip)); }
        public bool TreeViewVisible { get => _treeViewVisible; set => Set(ref _treeViewVisible, value, nameof(TreeViewVisible)); }
        public bool EnableAddToZipButton { get => _enableAddToZipButton; set => Set(ref _enableAddToZipButton, value, nameof(EnableAddToZipButton)); }
        public bool EnableManageFilesButton { get => _enableManageFilesButton; set => Set(ref _enableManageFilesButton, value, nameof(EnableManageFilesButton)); }
        public bool HasItemSelected { get => _hasItemSelected; set => Set(ref _hasItemSelected, value, nameof(HasItemSelected)); }
        public bool IsSingleSelected { get => _isSingleSelected; set => Set(ref _isSingleSelected, value, nameof(IsSingleSelected)); }
        public bool IsSingleZipSelected { get => _isSingleZipSelected; set => Set(ref _isSingleZipSelected, value, nameof(IsSingleZipSelected)); }
        public int SelectedItemsCount { get => _selectedItemsCount; set => Set(ref _selectedItemsCount, value, nameof(SelectedItemsCount)); }

        private void Set<T>(ref T field, T value, string name)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            Notify(name);
        }

        private WpfCloudEntry[] SelectedEntries
        {
            get { return FilesSortListBox.GetSelectedEntries().OfType<WpfCloudEntry>().ToArray(); }
        }
        #endregion

        #region listing, breadcrumb, history
        /// <summary>
        /// Shows the folder: lists it (again when reload is set), selects the entries of the ids
        /// (the first row when none of them is there) and keeps the breadcrumb. Going to another
        /// folder (or with addToHistory) puts the folder left in the history, where Back returns.
        /// </summary>
        internal Task FolderListAndFocus(WpfCloudFolder folder, string[] selectIds, bool addToHistory, bool reload, WpfCloudFolder[] history, Action listed,
            FolderListActionEnum action = FolderListActionEnum.GotoFolder)
        {
            var left = CurrentFolder;
            if (action == FolderListActionEnum.GotoFolder && folder != left)
            {
                _linkedCts.Cancel();
                _linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token);
                addToHistory = true;
            }
            return FolderList(folder).ContinueWith(task =>
            {
                if (task.Status != TaskStatus.RanToCompletion)
                    return;
                if (addToHistory && left != null && action != FolderListActionEnum.BacktoHistory)
                {
                    HistoryEntries.Add(new WpfNavigateEntry(left, null));
                    HistoryIndex = HistoryEntries.Count - 1;
                }
                if (HistoryIndex >= 0)
                    BackButtonToolTip = string.Format(Properties.Resources.TOOLTIP_BACKTO, HistoryEntries[HistoryIndex].Name);
                if (history != null)
                    CreateBreadcrumbByWpfCloudFolderArray(history);
                else
                    ReStructureBreadcrumb(ref folder);
                WpfDataManager.Instance.UpdateEntry(folder);
                if (!SelectItems(selectIds))
                {
                    var first = FilesSortListBox.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                    if (first != null)
                        first.Focus();
                }
                if (listed != null)
                    listed();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Opens a folder of the list or the tree in this page.
        /// </summary>
        public void NavigateToFolder(WpfCloudFolder folder, string[] selectIds = null)
        {
            FolderListAndFocus(folder, selectIds, true, false, null, null).IgnoreExceptions();
        }

        /// <summary>
        /// The breadcrumb of the folder: the files root, then the folder's parents down to it.
        /// </summary>
        private void ReStructureBreadcrumb(ref WpfCloudFolder folder)
        {
            CreateBreadcrumbByWpfCloudFolderArray(GetAllParentAndSelf(folder).ToArray());
        }

        private void CreateBreadcrumbByWpfCloudFolderArray(WpfCloudFolder[] history)
        {
            NavigateEntries.Clear();
            NavigateEntries.Add(WpfNavigateEntry.FilePaneRootEntry);
            foreach (var folder in history)
                NavigateEntries.Add(new WpfNavigateEntry(folder, null));
            UpdateBreadcrumbBarToolTip();
        }

        /// <summary>
        /// The folder and its parents as the pane's folders, top folder first.
        /// </summary>
        private List<WpfCloudFolder> GetAllParentAndSelf(WpfCloudFolder folder)
        {
            var chain = new List<WpfCloudFolder> { folder };
            var parent = folder.PickerFolder == null ? null : folder.PickerFolder.Parent;
            for (; parent != null; parent = parent.Parent)
                chain.Insert(0, new WpfCloudFolder(parent, _linkedCts.Token));
            return chain;
        }

        /// <summary>
        /// Lists the folders one after the other (their tree rows then have their children).
        /// </summary>
        private Task ListAllFolders(IList<WpfCloudFolder> folders, CancellationToken cancellationToken)
        {
            Task listed = Task.Factory.CompletedTask();
            foreach (var folder in folders)
            {
                var next = folder;
                listed = listed.ContinueWith(_ => next.ListAsync(Owner, cancellationToken)
                    .ContinueWith(task => WpfDataManager.Instance.UpdateEntry(next), CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext()),
                    cancellationToken, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
            }
            return listed;
        }

        /// <summary>
        /// Expands and selects the tree's rows of the folders, from the top one.
        /// </summary>
        private void SelectTreeItemRecursion(TaskCompletionSource<VoidTaskResult> tcs, List<WpfCloudFolder> parents, int index, ItemsControl treeView)
        {
            FilesTreeView.SetAllExpandItems(parents);
            SelectItemInTreeView(true);
            tcs.TrySetResult();
        }

        private void SelectItemInTreeView(bool includeUnExpanded)
        {
            if (FilesTreeView != null)
                FilesTreeView.SelectCurrentFolderInTreeView(includeUnExpanded);
        }

        /// <summary>
        /// Selects the list's entries of the ids; false when none of them is listed.
        /// </summary>
        private bool SelectItems(string[] ids)
        {
            if (ids == null || ids.Length == 0 || CurrentFolder == null)
                return false;
            var entries = CurrentFolder.Entries.OfType<WpfCloudEntry>().Where(entry => ids.Contains(entry.ID)).ToList();
            if (entries.Count == 0)
                return false;
            FilesSortListBox.SelectedItems.Clear();
            foreach (var entry in entries)
                FilesSortListBox.SelectedItems.Add(entry);
            FilesSortListBox.ScrollIntoView(entries[0]);
            return true;
        }

        /// <summary>
        /// Back in the history: the folder shown before, or the root page from the first one.
        /// </summary>
        public void BackExecuteAction()
        {
            var back = HistoryIndex < 0 ? null : HistoryEntries[HistoryIndex].NavigateTargetFolder;
            if (back == null)
            {
                BackToFilePaneRootPage();
                return;
            }
            HistoryEntries.RemoveAt(HistoryIndex);
            HistoryIndex--;
            FolderListAndFocus(back, new[] { CurrentFolder.ID }, false, false, null, null, FolderListActionEnum.BacktoHistory).IgnoreExceptions();
        }

        /// <summary>
        /// The parent of the folder shown; the root page from a top folder.
        /// </summary>
        public void UpOneLevelExecuteAction()
        {
            var parent = CurrentFolder == null || CurrentFolder.PickerFolder == null ? null : CurrentFolder.PickerFolder.Parent;
            if (parent == null)
                BackToFilePaneRootPage();
            else
                NavigateToFolder(new WpfCloudFolder(parent, _linkedCts.Token), new[] { CurrentFolder.ID });
        }

        /// <summary>
        /// A breadcrumb entry: its folder, or the root page for the files root.
        /// </summary>
        public void ClickNavigateItemExecuteAction(WpfNavigateEntry entry)
        {
            if (entry == null || entry == WpfNavigateEntry.CollapsedEntry)
                return;
            if (entry.NavigateTargetFolder == null)
                BackToFilePaneRootPage();
            else
                NavigateToFolder(entry.NavigateTargetFolder);
        }

        public void RefreshExecuteAction()
        {
            FolderListAndFocus(CurrentFolder, SelectedEntries.Select(entry => entry.ID).ToArray(), false, true, null, null, FolderListActionEnum.Refresh).IgnoreExceptions();
        }

        public void CancelListExecuteAction()
        {
            _linkedCts.Cancel();
            _linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token);
        }

        /// <summary>
        /// The folder of a tree row: the row's own folder, or a place's top folder.
        /// </summary>
        public WpfCloudFolder TreeFolder(WpfTreeEntry row)
        {
            var item = row == null ? null : row.InnerUIObject;
            var place = item as WpfRootPickerEntry;
            if (place != null)
                return place.PickerEntry is IPickerFolder ? new WpfCloudFolder((IPickerFolder)place.PickerEntry, _linkedCts.Token) : null;
            return item as WpfCloudFolder;
        }

        public void BackFilePaneRootViewAction()
        {
            BackToFilePaneRootPage();
        }
        #endregion

        #region selection and the host's manage-files state
        /// <summary>
        /// The list's selection changed: the page's selection state, the host's ribbon.
        /// </summary>
        public void SetManageFilePanel()
        {
            SetPropertiesStatus(FilesSortListBox);
            _filePaneViewModel.SetManageFilePanel(!HasItemSelected);
            RootContext.Callback.OnFilePaneSelectionChanged(SelectedItemsCount);
        }

        /// <summary>
        /// Tells the host which manage-files buttons the selection allows.
        /// </summary>
        public void SetManageFilesOptions()
        {
            var entries = SelectedEntries;
            ManageFilesOptions options = 0;
            if (entries.Length > 0)
            {
                options |= ManageFilesOptions.Open;
                if (entries.All(entry => entry.SupportCopy || entry.SupportMove))
                    options |= ManageFilesOptions.CopyMoveto;
                if (entries.Length == 1 && entries[0].SupportRename)
                    options |= ManageFilesOptions.Rename;
                if (entries.All(entry => entry.SupportDelete))
                    options |= ManageFilesOptions.Delete;
            }
            RootContext.Callback.SetManageFilesOptions((int)options);
        }

        private void SetSelectedStatusforEntries(bool selected)
        {
            if (selected)
                FilesSortListBox.SelectAll();
            else
                FilesSortListBox.UnselectAll();
        }

        public void SelectAllExecuteAction()
        {
            SetSelectedStatusforEntries(true);
        }
        #endregion

        #region files
        private DownloadList CreateSingleDownloadList(WpfCloudFile file)
        {
            return FilePaneCloudOperations.DownloadListOf(new[] { file.Entry });
        }

        private void OpenLocalFile(string path)
        {
            try
            {
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                FlatMessageWindows.DipsplayExceptionMessage(Owner, e, false);
            }
        }

        /// <summary>
        /// Opens the selection: a folder in this page, files with the host or their program.
        /// </summary>
        public void OpenExecuteAction()
        {
            var entries = SelectedEntries;
            var folder = entries.OfType<WpfCloudFolder>().FirstOrDefault();
            if (folder != null)
                NavigateToFolder(folder);
            else if (entries.Length > 0)
                OpenFiles(entries.ToList());
        }

        public void AddToZipExecuteAction()
        {
            AddOpenToZip(FilesSortListBox.CreateDownloadListForSelectedEntries());
        }

        /// <summary>
        /// Moves the entries to the recycle bin (their service's trash); the panes drop them.
        /// </summary>
        private Task MoveToRecycleBin(WpfCloudEntry[] entries, WpfCloudFolder parent)
        {
            return Delete(entries, parent, false);
        }

        /// <summary>
        /// Deletes the entries of the folder (to the recycle bin, or for good); the panes drop them.
        /// </summary>
        private Task Delete(WpfCloudEntry[] entries, WpfCloudFolder parent, bool permanently)
        {
            return _executor(() => FilePaneCloudOperations.Delete(entries.Select(entry => entry.Entry).ToArray(), Owner, permanently)
                .ContinueWith(task =>
                {
                    task.Wait();
                    FilePaneNotifier.Instance.Deleted(new WpfDeletedEventArgs(parent, entries));
                }, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 0, 500));
        }

        public void DeleteExecuteAction(bool permanently)
        {
            var entries = SelectedEntries;
            if (entries.Length == 0 || !FlatMessageWindows.DisplayConfirmationMessage(Owner, permanently
                ? CloudStoragePickerPaneUI.Properties.Resources.DELETE_PERMANENTLY_FILE_FOLDER_CONFIRM : Properties.Resources.DELETE_FILE_FOLDER_CONFIRM))
                return;
            if (!permanently)
            {
                DeleteAction()();
                return;
            }
            Delete(entries, CurrentFolder, true).IgnoreExceptions();
        }

        /// <summary>
        /// A new folder in the folder shown, named "New folder" (numbered when taken).
        /// </summary>
        public void NewFolderExecuteAction()
        {
            if (CurrentFolder == null || CurrentFolder.PickerFolder == null)
                return;
            var name = FilePaneCloudOperations.NewFolderName(CurrentFolder.Entries.Select(entry => entry.Name));
            _executor(() => FilePaneCloudOperations.CreateFolder(CurrentFolder.PickerFolder, name)
                .ContinueWith(task => FolderListAndFocus(CurrentFolder, new[] { task.Result.Id }, false, true, null, null, FolderListActionEnum.Refresh),
                    TaskScheduler.FromCurrentSynchronizationContext()).Unwrap(), RetryStrategy.Create(false, 0, 500)).IgnoreExceptions();
        }

        /// <summary>
        /// Puts the selected entry's name in edit mode; EditTextBoxReturnExecuteAction takes it.
        /// </summary>
        public void RenameExecuteAction()
        {
            var entries = SelectedEntries;
            if (entries.Length == 1 && entries[0].SupportRename)
                entries[0].IsEditingNameMode = true;
        }

        /// <summary>
        /// Renames the entry to the edited name (the panes hear of it; the rename can be undone);
        /// an empty or invalid name is refused.
        /// </summary>
        public void EditTextBoxReturnExecuteAction(WpfCloudEntry entry, string newName)
        {
            entry.IsEditingNameMode = false;
            if (newName == entry.Name)
                return;
            var error = FilePaneCloudOperations.CheckName(newName);
            if (error != null)
            {
                FlatMessageWindows.DisplayErrorMessage(Owner, error);
                return;
            }
            var parent = CurrentFolder;
            string oldId = entry.ID;
            _executor(() => FilePaneCloudOperations.Rename(entry.Entry, newName, Owner).ContinueWith(task =>
            {
                var renamed = task.Result is IPickerFolder ? (WpfCloudEntry)new WpfCloudFolder((IPickerFolder)task.Result) : new WpfCloudFile((IPickerFile)task.Result);
                FilePaneNotifier.Instance.Renamed(new WpfRenamedEventArgs(parent, oldId, renamed));
            }, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 0, 500)).IgnoreExceptions();
        }

        /// <summary>
        /// Copies or moves the selection to a folder the user picks.
        /// </summary>
        public void MoveCopyToExecuteAction(SavePickerAction action)
        {
            var entries = SelectedEntries.Select(entry => entry.Entry).ToArray();
            if (entries.Length == 0)
                return;
            var destination = SelectFolderPicker(_picker, ref action, CurrentFolder.PickerFolder) as IPickerFolder;
            if (destination == null)
                return;
            string[] names;
            _executor(() => Task.Factory.StartNew(() => FilePaneCloudOperations.MoveCopy(Owner, entries, destination, action == SavePickerAction.Move, out names))
                .ContinueWith(task =>
                {
                    if (task.Result && action == SavePickerAction.Move)
                        RefreshExecuteAction();
                }, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 0, 500)).IgnoreExceptions();
        }

        public void PropertiesExecuteAction()
        {
            var entries = SelectedEntries;
            if (entries.Length == 1)
                FilePropertiesMessageBox.ShowDialog(Owner, FilePaneCloudOperations.PropertiesOf(entries[0].Entry));
        }

        /// <summary>
        /// Pins the selected folder (or the folder shown) to the root page.
        /// </summary>
        public void PinToRootExecuteAction()
        {
            var folder = SelectedEntries.OfType<WpfCloudFolder>().FirstOrDefault() ?? CurrentFolder;
            if (folder != null && folder.Entry != null && folder.Entry.CanbePin)
                FilePaneCloudOperations.Pin(folder.Entry);
        }

        /// <summary>
        /// Maps the folder shown (or the selected folder) as a drive letter the user picks.
        /// </summary>
        public void MapAsDriveExecuteAction()
        {
            var folder = SelectedEntries.OfType<WpfCloudFolder>().FirstOrDefault() ?? CurrentFolder;
            if (folder == null || string.IsNullOrEmpty(folder.SystemPath))
                return;
            new MapDriveSelectDialog(folder.SystemPath).ShowDialog();
        }

        /// <summary>
        /// Stops sharing the entries (from the shared files): they go from the sharing account.
        /// </summary>
        public void StopShareExecuteAction(List<WpfCloudEntry> entries)
        {
            if (entries.Count > 0)
                Delete(entries.ToArray(), CurrentFolder, true).IgnoreExceptions();
        }

        /// <summary>
        /// Before a drag out: the selection's entries are loaded.
        /// </summary>
        public Task PrepareDragDrop()
        {
            return Task.WhenAll(SelectedEntries.Where(entry => entry.Entry != null && !entry.Entry.Loaded).Select(entry => entry.Entry.Load()));
        }

        /// <summary>
        /// Files dropped on the list or a folder row: copied (moved with Shift) into the folder.
        /// </summary>
        public void DropToFolder(WpfCloudFolder folder, DragEventArgs e)
        {
            var target = (folder ?? CurrentFolder).PickerFolder;
            if (FilePaneDropTarget.Drop(Owner, e, target) && (folder == null || folder == CurrentFolder))
                RefreshExecuteAction();
        }
        #endregion

        #region view and sort
        public void ViewByExcuteAction(ViewPropertyName viewProperty)
        {
            RootContext.ViewPropertyName = viewProperty;
            CloudListViewLayout.ChangeView(FilesSortListBox, (int)viewProperty, TableViewColumns.LayoutColumns(RootContext.ColumnsPropertyName));
            PickerRegeditOperationForWPF.SetWpfDefaultViewProperty((int)viewProperty, HostApp.GlobalKey);
            RootContext.Callback.OnFilePaneSetViewExecute((int)viewProperty);
        }

        /// <summary>
        /// Sorts by the column; the same column again turns the order round.
        /// </summary>
        public void SortByExecuteAction(SortPropertyName sortProperty)
        {
            if (RootContext.SortPropertyName == sortProperty)
                RootContext.IsAscendingSort = !RootContext.IsAscendingSort;
            else
                RootContext.SortPropertyName = sortProperty;
            SortListBoxFilesItem();
            if (RootContext.IsAscendingSort)
                RootContext.Callback.OnFilePaneSortAscendingExecute();
            else
                RootContext.Callback.OnFilePaneSortyDescendingExecute();
            RootContext.Callback.OnFilePaneSortColumnExecute((int)RootContext.SortPropertyName);
        }
        #endregion

        #region events
        private void FilePane_OnDeletedHandler(WpfDeletedEventArgs e)
        {
            RunOnPage(() =>
            {
                if (CurrentFolder == null || e.ParentEntry == null || CurrentFolder.ID != e.ParentEntry.ID)
                    return;
                foreach (var gone in CurrentFolder.Entries.Where(entry => e.DeletedEntries.Any(deleted => deleted.ID == entry.ID)).ToList())
                    CurrentFolder.Entries.Remove(gone);
            });
        }

        private void FilePane_OnRenamedHandler(WpfRenamedEventArgs e)
        {
            RunOnPage(() =>
            {
                if (CurrentFolder == null || e.ParentEntry == null || CurrentFolder.ID != e.ParentEntry.ID)
                    return;
                var old = CurrentFolder.Entries.Where(entry => entry.ID == e.OldEntryId).ToList();
                if (old.Count == 0)
                    return;
                foreach (var entry in old)
                    CurrentFolder.Entries.Remove(entry);
                CurrentFolder.Entries.Add(e.NewEntry);
            });
        }

        /// <summary>
        /// The host has taken the data it loaded (a preview's save); a refresh held back meanwhile
        /// runs now.
        /// </summary>
        private void FilePane_OnLoadDataTakenEventHandler()
        {
            RunOnPage(() =>
            {
                _delayPreviewChangeRefresh = false;
                if (_previewChangeRefreshDelayed)
                {
                    _previewChangeRefreshDelayed = false;
                    RefreshExecuteAction();
                }
            });
        }

        /// <summary>
        /// An undone action changed an entry of the folder shown: the folder is listed again.
        /// </summary>
        private void UndoOnChange(ICloudEntry oldEntry, ICloudEntry newEntry, string oldPickerAuthId, string newPickerAuthId)
        {
            RunOnPage(() =>
            {
                var folderId = CurrentFolder == null || CurrentFolder.Entry == null || CurrentFolder.Entry.Entry == null ? null : CurrentFolder.Entry.Entry.Id;
                if (folderId != null && ((oldEntry != null && oldEntry.Parent != null && oldEntry.Parent.Id == folderId)
                    || (newEntry != null && newEntry.Parent != null && newEntry.Parent.Id == folderId)))
                    RefreshExecuteAction();
            });
        }

        /// <summary>
        /// The folder shown changed on disk: listed again (a deletion after a moment, as the shell
        /// deletes in steps).
        /// </summary>
        private void FileSystemWatcher_EventHandle(object sender, FileSystemEventArgs e)
        {
            Utils.DelayExecute(e.ChangeType == WatcherChangeTypes.Deleted ? 300 : 0, CancellationToken.None, () => RunOnPage(RefreshExecuteAction));
        }

        private void RunOnPage(Action action)
        {
            if (Dispatcher == null)
                return;
            if (Dispatcher.CheckAccess())
                action();
            else
                Dispatcher.BeginInvoke(action);
        }
        #endregion
    }
}
