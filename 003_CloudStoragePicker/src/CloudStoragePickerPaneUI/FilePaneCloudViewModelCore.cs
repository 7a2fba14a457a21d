using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;
using CloudStorageService;
using FilePaneEditManager = CloudStoragePicker.V240.WPFUI.FilePaneEditManager;
using FolderListActionEnum = CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane.FolderListActionEnum;
using ManageFilesOptions = CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane.ManageFilesOptions;
using ManageFilePanelStatus = CloudStoragePickerPaneUI.V250.WPFUI.ManageFilePanelStatus;
using TableViewColumnsPropertyName = CloudStoragePickerPaneUI.V250.WPFUI.TableViewColumnsPropertyName;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// The V250 and WPFUI file panes' cloud page: one folder of a place, shown as a list with the
    /// place's folder tree and a breadcrumb, searchable. Its navigator lists the folder and keeps
    /// the history; the page's list, tree, context menu and search are the parts this model
    /// implements (the breadcrumb is the version's FilePaneBreadcrumbViewModel). What leaves the
    /// pane (open, add to zip, convert, share a link) is handed to the host through the callback
    /// with the selection as a download list. Each version's FilePaneCloudViewModel names its own
    /// model, list, navigator and enums here and implements its first-commit interfaces
    /// (IFilePaneCloud*ViewModel) with these members; the few calls that take the version's own
    /// types (its breadcrumb, data manager, notifier, dialogs, host messages) are its overrides.
    /// The enums of the two versions have the same numbers (V250's names are used here).
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract partial class FilePaneCloudViewModelCore<TFilePaneViewModel, TRootContext, TCallback, TEntry, TFolder, TFile, TNavigator, TBreadcrumb, TList, TSortProperty, TViewProperty, TColumns>
        : FilePanePageViewModelCore<TFilePaneViewModel, TRootContext>, IFilePaneCloudPage, IFilePaneCloudMenuActions, IFilePaneCloudTreeActions
        where TFilePaneViewModel : FilePaneViewModelCore<TRootContext>
        where TRootContext : WpfFileRootContextBase<TCallback, TViewProperty>
        where TCallback : IFilePaneCloudPageCallback
        where TEntry : UIObject, ICloudPageEntry
        where TFolder : TEntry, ICloudPageFolder<TFolder>
        where TFile : TEntry
        where TNavigator : CloudNavigatorCore<TFolder>, ICloudPageNavigator<TFolder>
        where TBreadcrumb : class, ICloudPageBreadcrumb<TFolder>
        where TList : FilePaneListViewCore, ICloudPageList<TEntry, TViewProperty, TColumns>
        where TSortProperty : struct, Enum
        where TViewProperty : struct, Enum
        where TColumns : struct, Enum
    {
        private readonly Dictionary<string, bool> _flags = new Dictionary<string, bool>();
        private TFolder _startFolder;
        private string[] _startSelection;
        private List<TFolder> _startParents;
        private ListBox _navigateListBox;

        /// <param name="createNavigator">The version's navigator over the page's job runner.</param>
        protected FilePaneCloudViewModelCore(TFilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor, Func<Func<Func<Task>, RetryStrategy, Task>, TNavigator> createNavigator)
            : base(filePaneViewModel, adjustPaneCursor)
        {
            WpfNavigator = createNavigator(_executor);
            WpfNavigator.Follow(Navigator_Navigate, Navigator_Search, Navigator_Update);
            EditManager = new FilePaneEditManager(FinishEdit);
            FileSystemWatcher = new SystemWatcherManager();
            FileSystemWatcher.Changed += (sender, e) => Dispatcher?.BeginInvoke(new Action(() => RefreshExecuteAction(false)));
            TreeViewVisible = true;
            OpenWithMenuItems = new System.Collections.ObjectModel.ObservableCollection<FrameworkElement>();
            NewMenuItems = new System.Collections.ObjectModel.ObservableCollection<FrameworkElement>();
            _columns = Column(TableViewColumnsPropertyName.Column_Name | TableViewColumnsPropertyName.Column_Type | TableViewColumnsPropertyName.Column_Size | TableViewColumnsPropertyName.Column_Date_Modified);
        }

        /// <summary>
        /// The folder the page opens on (its parents, for the tree; the entries to select).
        /// </summary>
        protected void OpenOn(TFolder folder, List<TFolder> parents, string[] selectedItemIds)
        {
            _startFolder = folder;
            _startParents = parents;
            _startSelection = selectedItemIds;
        }

        #region what the version gives

        /// <summary>
        /// A folder of the version's model for the picker folder.
        /// </summary>
        protected abstract TFolder NewFolder(IPickerFolder pickerFolder);

        /// <summary>
        /// Lists the folder for the tree (the dates taken left unread).
        /// </summary>
        protected abstract Task ListTreeFolder(TFolder folder, CancellationToken cancellationToken);

        /// <summary>
        /// Tells the pane's tree (the version's data manager) that the folder's entries changed.
        /// </summary>
        protected abstract void UpdateTree(TFolder folder);

        /// <summary>
        /// Tells the version's panes of a delete or a rename in the folder (its FilePaneNotifier).
        /// </summary>
        protected abstract void NotifyDeleted(TFolder parent, TEntry[] entries);

        protected abstract void NotifyRenamed(TFolder parent, string oldId, TEntry entry);

        /// <summary>
        /// The host's layout call with its manage-file panel state (the version's
        /// ManageFilePanelStatus of the same number).
        /// </summary>
        protected abstract void SetContextView(bool isExpand, ManageFilePanelStatus status);

        /// <summary>
        /// Centres the page's dialog over the host's window (the version's way).
        /// </summary>
        protected abstract void CenterOnHost(Window dialog);

        /// <summary>
        /// The version's dialog that maps the folder of the path as a drive.
        /// </summary>
        protected abstract Window MapDriveDialog(string path);

        #endregion

        #region state

        /// <summary>
        /// A switch of the page that a view binds (a menu item shown, an option set), by name.
        /// </summary>
        private bool Flag([CallerMemberName] string name = null)
        {
            bool value;
            return _flags.TryGetValue(name, out value) && value;
        }

        private void Flag(bool value, [CallerMemberName] string name = null)
        {
            if (Flag(name) == value)
                return;
            _flags[name] = value;
            Notify(name);
        }

        public TNavigator WpfNavigator { get; set; }

        /// <summary>
        /// The folder the page opens on (its tab's header).
        /// </summary>
        public TFolder StartFolder { get { return _startFolder; } }

        public SystemWatcherManager FileSystemWatcher { get; private set; }

        public TList FilesSortListBox { get; set; }

        public CloudTreeViewControl FilesTreeView { get; set; }

        public TreeViewItem FilesTreeViewItem { get; set; }

        /// <summary>
        /// The version's breadcrumb (its FilePaneBreadcrumbViewModel), made with the page.
        /// </summary>
        public TBreadcrumb BreadcrumbViewModel { get; protected set; }

        public ListBox NavigateListBox
        {
            get { return _navigateListBox; }
            set
            {
                _navigateListBox = value;
                BreadcrumbViewModel.NavigateListBox = value;
            }
        }

        public FilePaneEditManager EditManager { get; set; }

        public int HistoryIndex { get { return WpfNavigator.HistoryIndex; } }

        public TFolder CurrentFolder { get { return WpfNavigator.CurrentFolder; } }

        public bool TreeViewVisible { get { return Flag(); } set { Flag(value); } }
        public bool FolderSelected { get { return Flag(); } set { Flag(value); } }
        public bool EnableManageFilesButton { get { return Flag(); } set { Flag(value); } }
        public bool IsShowConvertFromPDFMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowConvertToPDFMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowCombinePDFMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowSignPDFMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowResizePhotosMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowConvertPhotosMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowWatermarkMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowRemovePersonalDataMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsSingleSelected { get { return Flag(); } set { Flag(value); } }
        public bool IsSingleZipSelected { get { return Flag(); } set { Flag(value); } }
        public bool IsSelectedAllArchives { get { return Flag(); } set { Flag(value); } }
        public bool IsSelectedAllSupportUnzipArchives { get { return Flag(); } set { Flag(value); } }

        /// <summary>
        /// The Shared with me root when the page shows it.
        /// </summary>
        protected CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder Shared2MeRoot
        {
            get { return CurrentFolder == null ? null : CurrentFolder.PickerFolder as CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder; }
        }

        protected List<TEntry> SelectedEntries
        {
            get { return FilesSortListBox == null ? new List<TEntry>() : FilesSortListBox.SelectedItems.OfType<TEntry>().ToList(); }
        }

        private bool IsLocalFolder
        {
            get { return CurrentFolder != null && CurrentFolder.PickerFolder != null && !string.IsNullOrEmpty(CurrentFolder.PickerFolder.SystemPath); }
        }

        #endregion

        #region navigation

        /// <summary>
        /// Shows the page's first folder (the view calls it once its parts are set); with none,
        /// the pane goes back to its root page.
        /// </summary>
        public void Start()
        {
            if (_startFolder == null)
            {
                BackFilePaneRootViewAction();
                return;
            }
            ChangeListView(RootContext.ViewPropertyName);
            WpfNavigator.NavigateToFolder(_startFolder, _startParents, _startSelection, FolderListActionEnum.GotoFolder);
        }

        /// <summary>
        /// The page's view hands it its list, breadcrumb, search box and tree.
        /// </summary>
        public void Open(TList filesSortListBox, ListBox navigateListBox, TextBox searchBox, CloudTreeViewControl filesTreeView)
        {
            FilesSortListBox = filesSortListBox;
            NavigateListBox = navigateListBox;
            SearchBox = searchBox;
            InitCloudTreeViewModel(WpfNavigator, filesTreeView, EditManager);
        }

        bool IFilePaneCloudPage.IsOpen { get { return FilesSortListBox != null; } }

        void IFilePaneCloudPage.ClickCrumb(object item)
        {
            var entry = item as WpfNavigateEntry<TFolder>;
            if (entry != null)
                BreadcrumbViewModel.ClickNavigateItemExecuteAction(entry);
        }

        void IFilePaneCloudPage.OpenItem(object item)
        {
            var entry = item as TEntry;
            if (entry != null)
                DoubleClickCloudItem(entry);
        }

        void IFilePaneCloudPage.ShowMenuFor(object item)
        {
            ShowCloudViewMenuItems(item as TEntry);
        }

        private void Navigator_Navigate(TFolder folder, TFolder[] history)
        {
            FilesSortListBox.DataContext = folder;
            if (history != null)
                BreadcrumbViewModel.CreateBreadcrumbByWpfCloudFolderArray(history);
            else
                BreadcrumbViewModel.CreateBreadcrumbByWpfCloudFolder(folder);
            BreadcrumbViewModel.UpdateBreadcrumbBarToolTip();
            IsShowProgressBar = true;
            Notify("CurrentFolder");
            Notify("HistoryIndex");
            EnableSystemWatcher(true);
        }

        private void Navigator_Search(TFolder folder)
        {
            FilesSortListBox.DataContext = folder;
            IsShowProgressBar = true;
            Notify("CurrentFolder");
        }

        private void Navigator_Update(TFolder folder, string[] selectedItemIds)
        {
            UpdateSearchStatus(folder);
            if (selectedItemIds != null)
                SelectItems(selectedItemIds);
            SetListBoxCustomSort();
            if (FilesTreeView != null && !folder.IsSearchFolder)
                FilesTreeView.SelectCurrentFolderInTreeView(false);
            if (folder.Picker != null)
                RootViewModel.RootContext.Callback.SetCurrentFolderStatus(folder.SupportNewFolder);
            FilesSortListBoxSelectionChanged();
        }

        /// <summary>
        /// Opens the folder of the id in the account (the page's own when the account is unknown).
        /// </summary>
        public void FolderList(string pickerAuthId, string folderId)
        {
            var picker = PickerManager.Instance.GetPicker(pickerAuthId) ?? WpfNavigator.Picker;
            var cloudFolder = picker.ServiceInternal.GetFolderById(folderId, null);
            if (cloudFolder != null)
                WpfNavigator.NavigateToFolder(NewFolder(picker.CreatePickerFolder(cloudFolder, null, RootContext.IconImages)), null, null, FolderListActionEnum.GotoFolder);
        }

        public void BackFilePaneRootViewAction()
        {
            WpfNavigator.CancelListExecuteAction();
            EnableSystemWatcher(false);
            RootViewModel.NavigateToFilePaneRootView(null);
        }

        public void BackExecuteAction()
        {
            if (WpfNavigator.CanGoBack)
                WpfNavigator.GoBack();
            else
                BackFilePaneRootViewAction();
        }

        public bool CheckCurrentFolderAvailable()
        {
            if (CurrentFolder == null)
                return false;
            return !IsLocalFolder || Directory.Exists(CurrentFolder.PickerFolder.SystemPath);
        }

        public void EnableSystemWatcher(bool enable)
        {
            FileSystemWatcher.Enable(enable && IsLocalFolder, IsLocalFolder ? CurrentFolder.PickerFolder.SystemPath : null);
        }

        public void UpdateHiddenItems()
        {
            RefreshExecuteAction(false);
        }

        #endregion

        #region the page's buttons

        protected override void OnFilePaneMaximizeButton(bool expand)
        {
            RootContext.Callback.OnFilePaneMaximizeButton(expand);
        }

        protected override void OnUndoExecute(bool canUndo)
        {
            RootContext.Callback.OnUndoExecute(canUndo);
        }

        protected override void OnFilePaneHideButton()
        {
            RootContext.Callback.OnFilePaneHideButton();
        }

        protected override void OnFilePaneMoreOptions()
        {
            RootContext.Callback.OnFilePaneMoreFMOptions();
        }

        protected override void OnPaneLayoutChanged()
        {
            SetManageFilePanel();
        }

        public void SelectedBarCheckboxExecuteAction(bool isChecked)
        {
            SetSelectedStatusforEntries(isChecked);
        }

        public void FilePaneTransform(int spid)
        {
            RootContext.Callback.OnFilePaneTransform(spid);
        }

        /// <summary>
        /// Adds the selection to a new zip; a single archive selected is opened instead. With
        /// nothing selected the whole folder is offered.
        /// </summary>
        public void ClickAddtoZipMainButtonExecuteAction()
        {
            if (!CheckIsAuthorized())
                return;
            var list = SelectedEntries.Count > 0 ? SelectedDownloadList() : FilesSortListBox.CreateDownloadListForAllEntries();
            if (list.Count == 0)
                return;
            FilesSortListBox.AddCurrentFolderToRecent();
            RootContext.Callback.OnFilePaneAddButton(IsSingleZipSelected ? MenuItemOperation.OpenZipFile : MenuItemOperation.AddToZipFile, list);
        }

        /// <summary>
        /// The drop-down beside Add to Zip: the host's zip management for the selection.
        /// </summary>
        public void ClickAddtoZipDropButtonExecuteAction()
        {
            if (!CheckIsAuthorized() || !EnableManageFilesButton)
                return;
            RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.ManageZipFiles, SelectedDownloadList());
        }

        /// <summary>
        /// Moves the selection into a zip: the host zips the files and replaces them with it.
        /// </summary>
        public void MoveToZipExecuteAction()
        {
            if (!CheckIsAuthorized() || SelectedEntries.Count == 0)
                return;
            RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.AddToZipFile, SelectedDownloadList());
            RootContext.Callback.ReplaceFilesWithZippedFiles(false);
        }

        public bool CanUnzipToCurrentFolder()
        {
            return CurrentFolder != null && CurrentFolder.PickerFolder != null && CurrentFolder.PickerFolder.SupportCreateFolder && !CurrentFolder.IsSearchFolder;
        }

        public void AdjustRibbonButton()
        {
            RootContext.Callback.OnUndoExecute(CanExecuteUndoAction());
            RootContext.Callback.OnPaneUpdateRibbonCloudStates();
        }

        #endregion

        #region the selection handed on

        protected DownloadList SelectedDownloadList()
        {
            return FilesSortListBox.CreateDownloadListForSelectedEntries();
        }

        public DownloadList GetCurrentFolderAsDownloadList()
        {
            return new DownloadList(new DownloadItem(CurrentFolder.Picker, CurrentFolder.Entry.Entry, string.Empty));
        }

        public int GetCloudProviderId()
        {
            return CurrentFolder.Entry.GetPickerCreatorId();
        }

        /// <summary>
        /// The selection as the host's download list; with Recursive each selected folder is
        /// replaced by all the files under it (listed now; canceled when a listing fails).
        /// </summary>
        public DownloadList GetSelectedDownloadList(ExpandMode expandMode, out bool canceled, bool sharedFileLoadRealFullPath = false)
        {
            canceled = false;
            var list = FilesSortListBox.CreateDownloadListForSelectedEntries(sharedFileLoadRealFullPath);
            if (expandMode == ExpandMode.None)
                return list;
            var expanded = new DownloadList();
            try
            {
                for (int i = 0; i < list.Count; i++)
                    AddExpanded(list[i].Picker, list[i].entry, list[i].path, expanded);
            }
            catch (Exception)
            {
                canceled = true;
                return new DownloadList();
            }
            return expanded;
        }

        private static void AddExpanded(Picker picker, ICloudEntry entry, string path, DownloadList list)
        {
            var folder = entry as ICloudFolder;
            if (folder == null)
            {
                list.Add(new DownloadItem(picker, entry, path));
                return;
            }
            var children = folder.List(CancellationToken.None);
            children.WaitWithMsgPump();
            foreach (var child in children.Result)
                AddExpanded(picker, child, Path.Combine(path ?? string.Empty, folder.Name), list);
        }

        public DownloadList CreateSingleDownloadList(TEntry entry)
        {
            return new DownloadList(new DownloadItem(entry.Picker, entry.Entry.Entry, string.Empty));
        }

        public Task PrepareDragDrop()
        {
            return Task.Factory.CompletedTask();
        }

        /// <summary>
        /// Adds the files to an archive of the pane: the host opens it and adds them; false when
        /// the user canceled.
        /// </summary>
        public bool DoMoveCopyToZipFileExecuteAction(DownloadList destDownloadList, DownloadList downloadList)
        {
            RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.OpenZipFile, destDownloadList);
            RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.AddToZipFile, downloadList);
            return !RootContext.Callback.IsMoveCopyToZipFileCanceled();
        }

        #endregion

        #region drops

        /// <summary>
        /// Entries dragged from a pane list into a folder: the list hands them on as files
        /// (FilePaneListViewCore), taken as any dropped files are.
        /// </summary>
        public DragDropEffects InternalDropToTargetFolder(TFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs)
        {
            return ExternalDropToTargetFolder(targetFolder, dataObject, dragArgs);
        }

        /// <summary>
        /// Files of this computer dropped on a folder: copied into it (moved with Shift).
        /// </summary>
        public DragDropEffects ExternalDropToTargetFolder(TFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs)
        {
            try
            {
                if (!FilePaneDropTarget.Drop(Owner, dragArgs, targetFolder.PickerFolder))
                    return DragDropEffects.None;
                RefreshExecuteAction(false);
                return dragArgs.Effects;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return DragDropEffects.None;
            }
        }

        /// <summary>
        /// A drop on a shortcut to a folder goes to the folder it points at.
        /// </summary>
        public DragDropEffects DropToLinkFile(TFile targetLinkFile, IDataObject dataObject, DragEventArgs e)
        {
            var target = FilePaneDrops.LinkTarget(targetLinkFile.Entry, RootContext.IconImages);
            if (target == null)
                return DragDropEffects.None;
            var folder = NewFolder(target);
            return dataObject.GetDataPresent(typeof(DownloadList)) ? InternalDropToTargetFolder(folder, dataObject, e) : ExternalDropToTargetFolder(folder, dataObject, e);
        }

        /// <summary>
        /// A drop on an archive adds the dropped files to it (the host does it).
        /// </summary>
        public DragDropEffects DropToZipFile(TFile zipFile, IDataObject dataObject, DragEventArgs dragArgs)
        {
            var list = FilePaneDrops.Dropped(dataObject);
            if (list == null || list.Count == 0)
                return DragDropEffects.None;
            return DoMoveCopyToZipFileExecuteAction(CreateSingleDownloadList(zipFile), list) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Copies or moves the entries into the folder (the shared cloud-page operation).
        /// </summary>
        private bool MoveCopy(TEntry[] entries, TFolder targetFolder, bool move)
        {
            try
            {
                string[] names;
                bool done = FilePaneCloudOperations.MoveCopy(Owner, entries.Select(e => e.Entry).ToArray(), targetFolder.PickerFolder, move, out names);
                if (done)
                    RefreshExecuteAction(false);
                return done;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return false;
            }
        }

        /// <summary>
        /// Takes out of the list the entries the host moved elsewhere (those of includeFiles that
        /// aren't in excludeFiles).
        /// </summary>
        public void MoveDeleteAction(string[] includeFiles, string[] excludeFiles)
        {
            var moved = new HashSet<string>(includeFiles ?? new string[0]);
            moved.ExceptWith(excludeFiles ?? new string[0]);
            foreach (var entry in CurrentFolder.Entries.OfType<TEntry>().Where(e => moved.Contains(e.SystemPath) || moved.Contains(e.ID)).ToList())
                CurrentFolder.Entries.Remove(entry);
            UpdateTree(CurrentFolder);
        }

        public Action RefreshAction()
        {
            return () => RefreshExecuteAction(false);
        }

        public Action DeleteAction()
        {
            return DeleteExecuteActionWithListView;
        }

        /// <summary>
        /// What the list's drag records: the folder shown goes into the host's recent folders.
        /// </summary>
        public void AddRecentFolder(TFolder folder)
        {
            RootContext.Callback.OnPaneUpdateRibbonCloudStates();
        }

        #endregion

        #region the list

        public void FilesSortListBoxSelectionChanged()
        {
            var selected = SelectedEntries;
            IsSingleSelected = selected.Count == 1;
            IsSelectedAllArchives = selected.Count > 0 && selected.All(e => e is TFile && FilesOpUtils.ValidateZipFile(e.Name));
            IsSingleZipSelected = IsSingleSelected && IsSelectedAllArchives;
            IsSelectedAllSupportUnzipArchives = IsSelectedAllArchives;
            FolderSelected = selected.Any(e => e is TFolder);
            EnableManageFilesButton = selected.Count > 0;
            SelectedItemsCount = selected.Count;
            HasItemSelected = selected.Count > 0;
            ShowTransforms(selected);
            RootContext.Callback.OnFilePaneSelectionChanged(selected.Count);
            SetManageFilePanel();
            SetManageFilesOptions();
            SetShareFilePanel();
        }

        /// <summary>
        /// The conversions offered for the selected files (by their names' extensions).
        /// </summary>
        private void ShowTransforms(List<TEntry> selected)
        {
            var files = selected.OfType<TFile>().ToList();
            bool onlyFiles = files.Count > 0 && files.Count == selected.Count;
            IsShowConvertToPDFMenuItem = onlyFiles;
            IsShowConvertFromPDFMenuItem = onlyFiles && IsPDFFileSufficient(TransformType.ConvertFromPDF);
            IsShowCombinePDFMenuItem = onlyFiles && IsPDFFileSufficient(TransformType.CombinePDF);
            IsShowSignPDFMenuItem = onlyFiles && IsPDFFileSufficient(TransformType.SignPDF);
            bool images = onlyFiles && files.All(f => ImageHelper.IsImageFile(f.Name));
            IsShowResizePhotosMenuItem = IsShowConvertPhotosMenuItem = IsShowWatermarkMenuItem = images;
            IsShowRemovePersonalDataMenuItem = onlyFiles;
        }

        public void SetManageFilePanel()
        {
            var selected = SelectedEntries;
            var status = selected.Count == 0 ? ManageFilePanelStatus.Disabled
                : IsSelectedIncludeSharedWithMeFile() ? ManageFilePanelStatus.SharedWithMe : ManageFilePanelStatus.Normal;
            SetContextView(RootContext.IsExpand, status);
        }

        public void SetManageFilesOptions()
        {
            var selected = SelectedEntries;
            ManageFilesOptions options = 0;
            if (selected.Count > 0)
                options |= ManageFilesOptions.Open;
            if (CanExecuteMoveCopyAction())
                options |= ManageFilesOptions.CopyMoveto;
            if (selected.Count == 1 && IsAllSelectedItemsSupportRename())
                options |= ManageFilesOptions.Rename;
            if (selected.Count > 0 && IsAllSelectedItemsSupportDelete())
                options |= ManageFilesOptions.Delete;
            RootContext.Callback.SetManageFilesOptions((int)options);
        }

        public void SetShareFilePanel()
        {
            bool none = SelectedEntries.Count == 0;
            RootContext.Callback.OnSetRibbonShareTab(none, none || FolderSelected);
        }

        public void DoubleClickCloudItem(TEntry entry)
        {
            OpenExecuteAction(new List<TEntry> { entry });
        }

        public void PreparePreviewFullData()
        {
            RootContext.Callback.OnPreparePreviewFullData();
        }

        public void IgnorePreviewChanges()
        {
            RootContext.Callback.OnIgnorePreviewChanges();
        }

        public void RefreshFilePaneCloudViewSelectedStatus()
        {
            SetManageFilePanel();
            SetManageFilesOptions();
        }

        public void SelectNextItemExecuteAction(int next)
        {
            int count = FilesSortListBox.Items.Count;
            if (count == 0)
                return;
            int index = Math.Max(0, Math.Min(count - 1, FilesSortListBox.SelectedIndex + next));
            FilesSortListBox.SelectedIndex = index;
            FilesSortListBox.ScrollIntoView(FilesSortListBox.SelectedItem);
        }

        public bool SelectItems(string[] selectedItemIds)
        {
            var ids = new HashSet<string>(selectedItemIds ?? new string[0]);
            var found = FilesSortListBox.Items.OfType<TEntry>().Where(e => ids.Contains(e.ID)).ToList();
            FilesSortListBox.SelectedItems.Clear();
            foreach (var entry in found)
                FilesSortListBox.SelectedItems.Add(entry);
            if (found.Count > 0)
                FilesSortListBox.ScrollIntoView(found[0]);
            return found.Count > 0;
        }

        public void SetSelectedStatusforEntries(bool status)
        {
            if (FilesSortListBox == null)
                return;
            if (status)
                FilesSortListBox.SelectAll();
            else
                FilesSortListBox.UnselectAll();
        }

        #endregion

        protected override bool HandleException(Exception ex)
        {
            if (ex is CloudUnauthorizedAccessException)
            {
                BackFilePaneRootViewAction();
                return true;
            }
            return base.HandleException(ex);
        }
    }
}
