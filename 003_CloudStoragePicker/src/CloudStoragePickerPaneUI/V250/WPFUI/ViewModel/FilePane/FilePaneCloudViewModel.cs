using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;
using CloudStoragePickerPaneUI.V250.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.V250.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using CloudStorageService;
using FilePaneEditManager = CloudStoragePicker.V240.WPFUI.FilePaneEditManager;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The file pane's cloud page: one folder of a place, shown as a list with the place's folder
    /// tree and a breadcrumb, searchable. Its navigator (WpfCloudNavigator) lists the folder and
    /// keeps the history; the page's list, tree, context menu and search are the parts this model
    /// implements (the breadcrumb is FilePaneBreadcrumbViewModel). What leaves the pane (open,
    /// add to zip, convert, share a link) is handed to the host through the callback with the
    /// selection as a download list.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal partial class FilePaneCloudViewModel : FilePaneViewModelBase, IFilePaneCloudViewModel, IFilePaneCloudListViewModel,
        IFilePaneCloudTreeViewModel, IFilePaneCloudContextMenuViewModel, IFilePaneCloudSearchViewModel, ICloudPageHostCommands
    {
        private readonly Dictionary<string, bool> _flags = new Dictionary<string, bool>();
        private readonly WpfCloudFolder _startFolder;
        private readonly string[] _startSelection;
        private readonly List<WpfCloudFolder> _startParents;
        private FilePaneCloudViewCommandModel _viewModelCommands;
        private ListBox _navigateListBox;

        public FilePaneCloudViewModel(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor, Picker picker, IPickerFolder folder, string[] selectedItemIds)
            : base(filePaneViewModel, adjustPaneCursor)
        {
            WpfNavigator = new WpfCloudNavigator(filePaneViewModel, picker, _executor);
            WpfNavigator.WpfCloudNavigateEvent += Navigator_Navigate;
            WpfNavigator.WpfCloudSearchEvent += Navigator_Search;
            WpfNavigator.WpfCloudUpdateEvent += Navigator_Update;
            var breadcrumb = new FilePaneBreadcrumbViewModel { WpfNavigator = WpfNavigator };
            breadcrumb.ContextMenuViewModel = this;
            BreadcrumbViewModel = breadcrumb;
            ContextMenuViewModel = this;
            EditManager = new FilePaneEditManager(FinishEdit);
            FileSystemWatcher = new SystemWatcherManager();
            FileSystemWatcher.Changed += (sender, e) => Dispatcher?.BeginInvoke(new Action(() => RefreshExecuteAction(false)));
            TreeViewEntries = WpfDataManager.Instance.TreeViewEntires;
            TreeViewVisible = true;
            OpenWithMenuItems = new System.Collections.ObjectModel.ObservableCollection<FrameworkElement>();
            NewMenuItems = new System.Collections.ObjectModel.ObservableCollection<FrameworkElement>();
            _columns = TableViewColumnsPropertyName.Column_Name | TableViewColumnsPropertyName.Column_Type | TableViewColumnsPropertyName.Column_Size | TableViewColumnsPropertyName.Column_Date_Modified;
            var preLoading = filePaneViewModel.PreLoading;
            filePaneViewModel.PreLoading = null;
            var parents = default(PreLoadingFolderParents);
            _startFolder = preLoading == null ? new WpfCloudFolder(folder) : preLoading.Take(out parents);
            _startParents = parents.parentsList;
            _startSelection = selectedItemIds;
        }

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

        public WpfCloudNavigator WpfNavigator { get; set; }

        /// <summary>
        /// The folder the page opens on (its tab's header).
        /// </summary>
        public WpfCloudFolder StartFolder { get { return _startFolder; } }

        public SystemWatcherManager FileSystemWatcher { get; private set; }

        public CloudListViewControl FilesSortListBox { get; set; }

        public CloudTreeViewControl FilesTreeView { get; set; }

        public TreeViewItem FilesTreeViewItem { get; set; }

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

        public IFilePaneBreadcrumbViewModel BreadcrumbViewModel { get; private set; }
        public IFilePaneCloudListViewModel ListViewModel { get { return this; } }
        public IFilePaneCloudTreeViewModel TreeViewModel { get { return this; } }
        public IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; set; }
        public IFilePaneCloudSearchViewModel SearchViewModel { get { return this; } }

        public FilePaneCloudViewCommandModel ViewModelCommands
        {
            get { return _viewModelCommands ?? (_viewModelCommands = new FilePaneCloudViewCommandModel(this)); }
        }

        public int HistoryIndex { get { return WpfNavigator.HistoryIndex; } }

        public WpfCloudFolder CurrentFolder { get { return WpfNavigator.CurrentFolder; } }

        public WpfTreeEntries TreeViewEntries { get; set; }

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

        private CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder Shared2MeRoot
        {
            get { return CurrentFolder == null ? null : CurrentFolder.PickerFolder as CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder; }
        }

        private List<WpfCloudEntry> SelectedEntries
        {
            get { return FilesSortListBox == null ? new List<WpfCloudEntry>() : FilesSortListBox.SelectedItems.OfType<WpfCloudEntry>().ToList(); }
        }

        private bool IsLocalFolder
        {
            get { return CurrentFolder != null && CurrentFolder.PickerFolder != null && !string.IsNullOrEmpty(CurrentFolder.PickerFolder.SystemPath); }
        }

        #endregion

        #region navigation

        /// <summary>
        /// Shows the page's first folder (the view calls it once its parts are set).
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

        private void Navigator_Navigate(object sender, WpfCloudNavigateEventArgs e)
        {
            FilesSortListBox.DataContext = e.Folder;
            if (e.History != null)
                BreadcrumbViewModel.CreateBreadcrumbByWpfCloudFolderArray(e.History);
            else
                BreadcrumbViewModel.CreateBreadcrumbByWpfCloudFolder(e.Folder);
            BreadcrumbViewModel.UpdateBreadcrumbBarToolTip();
            IsShowProgressBar = true;
            Notify("CurrentFolder");
            Notify("HistoryIndex");
            EnableSystemWatcher(true);
        }

        private void Navigator_Search(object sender, WpfCloudSearchEventArgs e)
        {
            FilesSortListBox.DataContext = e.Folder;
            IsShowProgressBar = true;
            Notify("CurrentFolder");
        }

        private void Navigator_Update(object sender, WpfCloudUpdateEventArgs e)
        {
            UpdateSearchStatus(e.Folder);
            if (e.SelectedItemIds != null)
                SelectItems(e.SelectedItemIds);
            SetListBoxCustomSort();
            if (FilesTreeView != null && !e.Folder.IsSearchFolder)
                FilesTreeView.SelectCurrentFolderInTreeView(false);
            if (e.Folder.Picker != null)
                RootViewModel.RootContext.Callback.SetCurrentFolderStatus(e.Folder.SupportNewFolder);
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
                WpfNavigator.NavigateToFolder(new WpfCloudFolder(picker.CreatePickerFolder(cloudFolder, null, RootContext.IconImages)), null, null, FolderListActionEnum.GotoFolder);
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

        protected override void OnPaneLayoutChanged()
        {
            SetManageFilePanel();
        }

        public void SelectedBarCheckboxExecuteAction(bool isChecked)
        {
            SetSelectedStatusforEntries(isChecked);
        }

        public void FilePaneTransform(TransformType spid)
        {
            RootContext.Callback.OnFilePaneTransform((int)spid);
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

        private DownloadList SelectedDownloadList()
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

        public DownloadList CreateSingleDownloadList(WpfCloudEntry entry)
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
        public DragDropEffects InternalDropToTargetFolder(WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs)
        {
            return ExternalDropToTargetFolder(targetFolder, dataObject, dragArgs);
        }

        /// <summary>
        /// Files of this computer dropped on a folder: copied into it (moved with Shift).
        /// </summary>
        public DragDropEffects ExternalDropToTargetFolder(WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs)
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
        public DragDropEffects DropToLinkFile(WpfCloudFile targetLinkFile, IDataObject dataObject, DragEventArgs e)
        {
            var target = FilePaneDrops.LinkTarget(targetLinkFile.Entry, RootContext.IconImages);
            if (target == null)
                return DragDropEffects.None;
            var folder = new WpfCloudFolder(target);
            return dataObject.GetDataPresent(typeof(DownloadList)) ? InternalDropToTargetFolder(folder, dataObject, e) : ExternalDropToTargetFolder(folder, dataObject, e);
        }

        /// <summary>
        /// A drop on an archive adds the dropped files to it (the host does it).
        /// </summary>
        public DragDropEffects DropToZipFile(WpfCloudFile zipFile, IDataObject dataObject, DragEventArgs dragArgs)
        {
            var list = FilePaneDrops.Dropped(dataObject);
            if (list == null || list.Count == 0)
                return DragDropEffects.None;
            return DoMoveCopyToZipFileExecuteAction(CreateSingleDownloadList(zipFile), list) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Copies or moves the entries into the folder (the shared cloud-page operation).
        /// </summary>
        private bool MoveCopy(WpfCloudEntry[] entries, WpfCloudFolder targetFolder, bool move)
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
            foreach (var entry in CurrentFolder.Entries.OfType<WpfCloudEntry>().Where(e => moved.Contains(e.SystemPath) || moved.Contains(e.ID)).ToList())
                CurrentFolder.Entries.Remove(entry);
            WpfDataManager.Instance.UpdateEntry(CurrentFolder);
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
        public void AddRecentFolder(WpfCloudFolder folder)
        {
            RootContext.Callback.OnPaneUpdateRibbonCloudStates();
        }

        #endregion

        #region the list

        public void FilesSortListBoxSelectionChanged()
        {
            var selected = SelectedEntries;
            IsSingleSelected = selected.Count == 1;
            IsSelectedAllArchives = selected.Count > 0 && selected.All(e => e is WpfCloudFile && FilesOpUtils.ValidateZipFile(e.Name));
            IsSingleZipSelected = IsSingleSelected && IsSelectedAllArchives;
            IsSelectedAllSupportUnzipArchives = IsSelectedAllArchives;
            FolderSelected = selected.Any(e => e is WpfCloudFolder);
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
        private void ShowTransforms(List<WpfCloudEntry> selected)
        {
            var files = selected.OfType<WpfCloudFile>().ToList();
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
            RootContext.Callback.OnSetContextView(RootContext.IsExpand, status);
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

        public void DoubleClickCloudItem(WpfCloudEntry entry)
        {
            OpenExecuteAction(new List<WpfCloudEntry> { entry });
        }

        public void PreparePreviewFullData()
        {
            RootContext.Callback.OnPreparePreviewFullData();
        }

        public void SavePreviewChanges(PreviewSaveData data)
        {
            RootContext.Callback.OnSavePreviewChanges(data);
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
            var found = FilesSortListBox.Items.OfType<WpfCloudEntry>().Where(e => ids.Contains(e.ID)).ToList();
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

        #region the host's messages

        void ICloudPageHostCommands.HandSelectionToHost(IntPtr lParam)
        {
            bool canceled;
            var list = GetSelectedDownloadList(ExpandMode.None, out canceled);
            if (!canceled)
                RootContext.Callback.OnActionConvertFilePaneDownloadList(list, lParam);
        }

        void ICloudPageHostCommands.NewFolder() { NewFolderExecuteAction(); }
        void ICloudPageHostCommands.ShowProperties() { PropertiesExecuteAction(); }
        void ICloudPageHostCommands.Refresh() { RefreshExecuteAction(); }
        void ICloudPageHostCommands.Undo() { UndoExecuteAction(); }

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
