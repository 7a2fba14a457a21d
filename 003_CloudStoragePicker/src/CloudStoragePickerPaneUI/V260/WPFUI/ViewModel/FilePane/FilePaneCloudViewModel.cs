/*
 * WpfCloudNavigator drives the page. Every navigation, and every search, raises Navigated, which
 * rebinds the list and rebuilds the breadcrumb. Each listing raises Updated, which restores the
 * wanted selection and recomputes _selection. _selection is rebuilt on every selection change and
 * feeds most Enable/IsShow properties, the host's manage-files bits and the ribbon's share tab.
 * The navigator handlers use FilesSortListBox directly, so the view must set it, along with
 * NavigateListBox and SearchBox, before calling Start. Folder jobs run through _executor with a
 * RetryStrategy, and their continuations are scheduled back on the UI thread's synchronization
 * context.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;
using CloudStoragePickerPaneUI.V260.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using FolderListActionEnum = CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane.FolderListActionEnum;
using ViewPropertyName = CloudStoragePickerPaneUI.V250.WPFUI.ViewPropertyName;
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePickerPaneUI.V260.WPFUI.Model.WpfCloudFolder>;
using WpfNavigateEntries = CloudStoragePicker.WpfNavigateEntries<CloudStoragePickerPaneUI.V260.WPFUI.Model.WpfCloudFolder>;

namespace CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The file pane's cloud page: one folder of a place, listed by the navigator, with the
    /// breadcrumb to it, the place's folder tree, a search and the list's menu. What the selection
    /// allows comes from the shared FilePaneCloudSelection; what leaves the pane (open, add to zip,
    /// transforms) goes to the host through the callback with the selection as a download list;
    /// the folder jobs (new folder, delete, properties, pin) are the shared cloud-page operations.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class FilePaneCloudViewModel : FilePaneViewModelBase, IFilePaneCloudViewModel, IFilePaneCloudListViewModel,
        IFilePaneCloudContextMenuViewModel, IFilePaneCloudSearchViewModel, IFilePaneBreadcrumbViewModel, ICloudPageHostCommands
    {
        /// <summary>
        /// This is the selection used until the first listing completes, and whenever no folder is
        /// current. It has no folder and no entries, the zip test always answers false and the
        /// share-link count is 0.
        /// </summary>
        private static readonly FilePaneCloudSelection NoSelection = new FilePaneCloudSelection(null, new IPickerEntry[0], name => false, () => 0, false, false);
        /// <summary>
        /// The parent chain taken from pre-loading; only a pre-loaded start supplies it.
        /// </summary>
        private readonly List<WpfCloudFolder> _startParents;
        /// <summary>
        /// The item ids to reselect when the first folder has been listed.
        /// </summary>
        private readonly string[] _startSelection;
        private FilePaneCloudSelection _selection = NoSelection;
        private FilePaneCloudViewCommandModel _viewModelCommands;
        private FilePaneSearchViewCommandModel _searchCommands;
        private FilePaneBreadcrumbCommandModel _breadcrumbCommands;
        private bool _isShowProgressBar;

        public FilePaneCloudViewModel(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor, Picker picker, IPickerFolder folder, string[] selectedItemIds)
            : base(filePaneViewModel, adjustPaneCursor)
        {
            // Search results come through the same handler as navigation, with a null history, so
            // the list and breadcrumb are reset the same way for both.
            WpfNavigator = new WpfCloudNavigator(filePaneViewModel, picker, _executor);
            WpfNavigator.Navigated += Navigator_Navigated;
            WpfNavigator.Searched += results => Navigator_Navigated(results, null);
            WpfNavigator.Updated += Navigator_Updated;
            NavigateEntries = new WpfNavigateEntries();
            TreeViewEntries = WpfDataManager.Instance.TreeViewEntires;
            var preLoading = filePaneViewModel.PreLoading;
            // The pre-loaded folder is taken and cleared here, so exactly one cloud page consumes
            // it and a later page starts from the folder argument instead.
            filePaneViewModel.PreLoading = null;
            var parents = default(PreLoadingFolderParents);
            // Without pre-loading, the start folder wraps the pane's current folder. Otherwise
            // Take hands over both the folder and its parents.
            StartFolder = preLoading == null ? new WpfCloudFolder(folder) : preLoading.Take(out parents);
            _startParents = parents.parentsList;
            _startSelection = selectedItemIds;
        }

        public WpfCloudNavigator WpfNavigator { get; private set; }

        /// <summary>
        /// The folder the page opens on (its tab's header); null when it could not be loaded.
        /// </summary>
        public WpfCloudFolder StartFolder { get; private set; }

        public WpfCloudFolder CurrentFolder { get { return WpfNavigator.CurrentFolder; } }

        public CloudPaneListView FilesSortListBox { get; set; }

        public ListBox NavigateListBox { get; set; }

        public TextBox SearchBox { get; set; }

        public WpfNavigateEntries NavigateEntries { get; private set; }

        public WpfTreeEntries TreeViewEntries { get; private set; }

        public IFilePaneCloudListViewModel ListViewModel { get { return this; } }
        public IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get { return this; } }
        public IFilePaneBreadcrumbViewModel BreadcrumbViewModel { get { return this; } }
        public IFilePaneCloudSearchViewModel SearchViewModel { get { return this; } }

        public FilePaneCloudViewCommandModel ViewModelCommands
        {
            get { return _viewModelCommands ?? (_viewModelCommands = new FilePaneCloudViewCommandModel(this)); }
        }

        public FilePaneSearchViewCommandModel SearchCommands
        {
            get { return _searchCommands ?? (_searchCommands = new FilePaneSearchViewCommandModel(this)); }
        }

        public FilePaneBreadcrumbCommandModel BreadcrumbCommands
        {
            get { return _breadcrumbCommands ?? (_breadcrumbCommands = new FilePaneBreadcrumbCommandModel(this)); }
        }

        public bool IsShowProgressBar
        {
            get { return _isShowProgressBar; }
            // Every set raises the change, even when the value is unchanged.
            set { _isShowProgressBar = value; Notify("IsShowProgressBar"); }
        }

        #region what the selection allows

        private List<WpfCloudEntry> SelectedEntries
        {
            // Builds a new list on each read, so a caller's copy does not follow later selection
            // changes. It is empty before the view sets the list box, and items that are not
            // WpfCloudEntry are dropped.
            get { return FilesSortListBox == null ? new List<WpfCloudEntry>() : FilesSortListBox.SelectedItems.OfType<WpfCloudEntry>().ToList(); }
        }

        public bool EnableManageFilesButton { get { return _selection.HasItemSelected; } }
        public bool EnableAddToZipButton { get { return _selection.AddToZip; } }
        public bool IsShowConvertToPDFMenuItem { get { return _selection.ConvertToPDF; } }
        /// <summary>
        /// True only when every selected item is a PDF. For example, 3 selected with 3 PDFs gives
        /// true, while 2 PDFs out of 3 gives false.
        /// </summary>
        public bool IsShowConvertFromPDFMenuItem { get { return _selection.ConvertToPDF && PdfCount() == _selection.Selected.Length; } }
        /// <summary>
        /// Combining needs at least two PDFs and nothing else: 2 of 2 gives true, 1 of 1 gives
        /// false.
        /// </summary>
        public bool IsShowCombinePDFMenuItem { get { return _selection.ConvertToPDF && PdfCount() > 1 && PdfCount() == _selection.Selected.Length; } }
        public bool IsShowSignPDFMenuItem { get { return IsShowConvertFromPDFMenuItem; } }
        public bool IsShowResizePhotosMenuItem { get { return _selection.ResizePhotos; } }
        public bool IsShowConvertPhotosMenuItem { get { return _selection.ConvertPhotos; } }
        public bool IsShowWatermarkMenuItem { get { return _selection.ResizePhotos; } }
        public bool IsShowRemovePersonalDataMenuItem { get { return _selection.RemovePersonalData; } }
        public bool IsShowDeleteMenuItem { get { return _selection.Delete; } }
        public bool IsShowNewFolderMenuItem { get { return _selection.NewFolder; } }
        public bool IsShowPinMenuItem { get { return _selection.PinToRoot; } }
        public bool IsShowPropertiesMenuItem { get { return _selection.IsSingleSelected; } }
        public bool EnableOpenSearchButton { get { return CurrentFolder != null && !CurrentFolder.IsSearchFolder; } }
        public bool IsShowSearchButton { get { return true; } }

        private int PdfCount()
        {
            // The extension is compared case-insensitively: "Report.PDF" counts, but "a.pdf.zip"
            // does not, since its extension is ".zip".
            return _selection.Selected.Count(entry => string.Equals(System.IO.Path.GetExtension(entry.Name), ".pdf", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Runs on every selection change and after every listing. It rebuilds _selection first,
        /// because every notification and host call below reads it.
        /// </summary>
        public void FilesSortListBoxSelectionChanged()
        {
            var selected = SelectedEntries;
            _selection = CurrentFolder == null ? NoSelection : new FilePaneCloudSelection(CurrentFolder.Entry, selected.Select(entry => entry.Entry).ToArray(),
                FilesOpUtils.ValidateZipFile, RootContext.Callback.CheckShareCloudLinkMethods, false, false);
            // An empty property name tells WPF bindings that all properties changed, so every
            // Enable/IsShow flag is re-read at once.
            Notify(string.Empty);
            RootContext.Callback.OnFilePaneSelectionChanged(selected.Count);
            SetManageFilePanel();
            SetManageFilesOptions();
            SetShareFilePanel();
        }

        public void SetManageFilePanel()
        {
            // The host is told both the pane's expand state and whether anything is selected.
            var status = !_selection.HasItemSelected ? ManageFilePanelStatus.Disabled : ManageFilePanelStatus.Normal;
            RootContext.Callback.OnSetContextView(RootContext.IsExpand, status);
        }

        /// <summary>
        /// The bits combine: with only open and delete allowed, the value is 1 | 8 = 9.
        /// </summary>
        public void SetManageFilesOptions()
        {
            // The host's bits: open 1, copy/move 2, rename 4, delete 8.
            int options = (_selection.Open ? 1 : 0) | (_selection.CopyMoveTo ? 2 : 0) | (_selection.Rename ? 4 : 0) | (_selection.Delete ? 8 : 0);
            RootContext.Callback.SetManageFilesOptions(options);
        }

        public void SetShareFilePanel()
        {
            // With nothing selected both flags are true. With one folder selected the call becomes
            // (false, true); with files only it becomes (false, false).
            RootContext.Callback.OnSetRibbonShareTab(!_selection.HasItemSelected, !_selection.HasItemSelected || _selection.FolderSelected);
        }

        public void SelectedBarCheckboxExecuteAction(bool isChecked)
        {
            if (isChecked)
                FilesSortListBox.SelectAll();
            else
                FilesSortListBox.UnselectAll();
        }

        #endregion

        #region navigation and the breadcrumb

        /// <summary>
        /// Shows the page's first folder (the view calls it once its parts are set).
        /// </summary>
        public void Start()
        {
            // A start folder that could not be loaded sends the pane straight back to its root
            // page.
            if (StartFolder == null)
            {
                BackFilePaneRootViewAction();
                return;
            }
            // The view layout saved in the root context is applied before the first listing.
            ChangeView(RootContext.ViewPropertyName);
            WpfNavigator.NavigateToFolder(StartFolder, _startParents, _startSelection, FolderListActionEnum.GotoFolder);
        }

        private void Navigator_Navigated(WpfCloudFolder folder, WpfCloudFolder[] history)
        {
            // The list is rebound at once. The progress bar stays on until Navigator_Updated turns
            // it off.
            FilesSortListBox.DataContext = folder;
            IsShowProgressBar = true;
            // The trail always restarts with the pane-root crumb. Search results get only that
            // crumb, because of the early return below.
            NavigateEntries.Clear();
            NavigateEntries.Add(WpfNavigateEntry.FilePaneRootEntry);
            if (folder.IsSearchFolder)
                return;
            // The crumbs are the folder's chain from the place's root, once known.
            PickerFolderChain.GetAllParentAndSelf(folder.PickerFolder).ContinueWith(task =>
            {
                // The crumbs are added only if the chain was loaded and the user is still on this
                // folder. A late result for a folder left behind, or a failed or cancelled load,
                // leaves just the root crumb.
                if (task.Status != TaskStatus.RanToCompletion || CurrentFolder != folder)
                    return;
                // The current folder keeps its existing object; each parent gets a new wrapper.
                var chain = task.Result.Select(parent => parent == folder.PickerFolder ? folder : new WpfCloudFolder(parent)).ToList();
                // Each crumb carries the next crumb's ID so that going back selects the child you
                // came from. For a chain Root, A, B this gives (Root, A.ID), (A, B.ID), (B, null).
                for (int i = 0; i < chain.Count; i++)
                    NavigateEntries.Add(new WpfNavigateEntry(chain[i], i + 1 < chain.Count ? chain[i + 1].ID : null));
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void Navigator_Updated(WpfCloudFolder folder, string[] selectedItemIds, bool isCompleted)
        {
            // Every listing update ends the progress shown since Navigated.
            IsShowProgressBar = false;
            // The wanted items are matched by ID, so entries rebuilt by the listing are still
            // found.
            if (selectedItemIds != null)
                foreach (var entry in folder.Entries.Where(entry => selectedItemIds.Contains(entry.ID)))
                    FilesSortListBox.SelectedItems.Add(entry);
            // The host's new-folder state is only updated for folders that have a picker.
            if (folder.Picker != null)
                RootContext.Callback.SetCurrentFolderStatus(folder.SupportNewFolder);
            FilesSortListBoxSelectionChanged();
        }

        public void BackFilePaneRootViewAction()
        {
            // Any listing in flight is cancelled before the pane returns to its root page.
            WpfNavigator.CancelListExecuteAction();
            RootViewModel.NavigateToFilePaneRootView(null);
        }

        public void BackExecuteAction()
        {
            // History goes first; only when it is empty does Back leave the page for the pane
            // root.
            if (WpfNavigator.CanGoBack)
                WpfNavigator.GoBack();
            else
                BackFilePaneRootViewAction();
        }

        public void ClickNavigateItemExecuteAction(WpfNavigateEntry entry)
        {
            // The root crumb leaves the page. The crumb of the folder already shown does nothing.
            // Any other crumb opens its folder and selects the item recorded in
            // NavigateSrcEntryId.
            if (entry == WpfNavigateEntry.FilePaneRootEntry)
                BackFilePaneRootViewAction();
            else if (entry != null && entry.NavigateTargetFolder != null && entry.NavigateTargetFolder != CurrentFolder)
                WpfNavigator.NavigateToFolder(entry.NavigateTargetFolder, null, new[] { entry.NavigateSrcEntryId }, FolderListActionEnum.GotoFolder);
        }

        public void NavigateListBoxEnterExecuteAction()
        {
            ClickNavigateItemExecuteAction(NavigateListBox == null ? null : NavigateListBox.SelectedItem as WpfNavigateEntry);
        }

        public void NavigateListBoxLeftExecuteAction()
        {
            // Index 0 is the root crumb. Left stops there, and Right stops at the last crumb.
            if (NavigateListBox != null && NavigateListBox.SelectedIndex > 0)
                NavigateListBox.SelectedIndex--;
        }

        public void NavigateListBoxRightExecuteAction()
        {
            if (NavigateListBox != null && NavigateListBox.SelectedIndex < NavigateEntries.Count - 1)
                NavigateListBox.SelectedIndex++;
        }

        public WpfNavigateEntry GetEllipseEntry()
        {
            return NavigateEntries.Contains(WpfNavigateEntry.CollapsedEntry) ? WpfNavigateEntry.CollapsedEntry : null;
        }

        /// <summary>
        /// The bar has no room for the crumb shown: "..." stands for the hidden middle of the trail.
        /// </summary>
        public void AddEllipseEntry(object content)
        {
            // The "..." crumb goes just before the crumb that does not fit. If that crumb is
            // missing (-1) or is the root crumb (0), it goes at index 1, right after the root, or
            // at 0 when the trail is empty. For example, with 4 crumbs and the content at index 2,
            // it is inserted at 2.
            int index = NavigateEntries.IndexOf(content as WpfNavigateEntry);
            NavigateEntries.Insert(index > 0 ? index : Math.Min(1, NavigateEntries.Count), WpfNavigateEntry.CollapsedEntry);
        }

        /// <summary>
        /// A folder of the tree clicked is opened; one expanded is listed, its folders shown under it.
        /// </summary>
        public void ClickTreeEntry(WpfTreeEntry entry)
        {
            var folder = entry == null ? null : entry.InnerUIObject as WpfCloudFolder;
            // Clicking the tree node of the folder already shown does nothing.
            if (folder != null && folder != CurrentFolder)
                WpfNavigator.NavigateToFolder(folder, null, null, FolderListActionEnum.GotoFolder);
        }

        public void ExpandTreeEntry(WpfTreeEntry entry)
        {
            var folder = entry == null ? null : entry.InnerUIObject as WpfCloudFolder;
            // A folder already listed is not listed again, so expanding a node twice lists it
            // once.
            if (folder == null || folder.IsListed)
                return;
            // The listing uses the navigator's linked cancellation token, so it is cancelled along
            // with the navigator's work.
            _executor(() => folder.ListAsync(Owner, WpfNavigator.LinkedCts.Token).ContinueWith(task =>
            {
                // The node is filled from folder.Entries before GetResult rethrows, so the tree is
                // updated even when the listing fails, and the failure still reaches the executor.
                entry.Entries.FillWith(folder.Entries.OfType<WpfCloudFolder>());
                task.GetAwaiter().GetResult();
            }, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 0, 0));
        }

        #endregion

        #region the page's buttons

        protected override void OnPaneLayoutChanged()
        {
            // A layout change only re-sends the manage-file panel state; the selection itself is
            // unchanged.
            SetManageFilePanel();
        }

        public void FilePaneTransform(int spid)
        {
            RootContext.Callback.OnFilePaneTransform(spid);
        }

        /// <summary>
        /// Adds the selection to a new zip (a single archive selected is opened instead); with
        /// nothing selected, the whole folder.
        /// </summary>
        public void ClickAddtoZipMainButtonExecuteAction()
        {
            // With nothing selected the whole folder is used. An empty folder then sends nothing
            // to the host.
            var list = _selection.HasItemSelected ? FilesSortListBox.CreateDownloadListForSelectedEntries() : FilesSortListBox.CreateDownloadListForAllEntries();
            if (list.Count == 0)
                return;
            // The folder is recorded in the recent list before the host receives the files.
            FilesSortListBox.AddCurrentFolderToRecent();
            // A single archive selected is opened rather than added into a new zip.
            RootContext.Callback.OnFilePaneAddButton(_selection.IsSingleZipSelected ? MenuItemOperation.OpenZipFile : MenuItemOperation.AddToZipFile, list);
        }

        public void ClickAddtoZipDropButtonExecuteAction()
        {
            if (_selection.HasItemSelected)
                RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.ManageZipFiles, FilesSortListBox.CreateDownloadListForSelectedEntries());
        }

        /// <summary>
        /// The host zips the selection and puts the zip in place of the files.
        /// </summary>
        public void MoveToZipExecuteAction()
        {
            if (!_selection.HasItemSelected)
                return;
            // Order matters: the zip is requested from the selection first, then the host replaces
            // the files with it.
            RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.AddToZipFile, FilesSortListBox.CreateDownloadListForSelectedEntries());
            RootContext.Callback.ReplaceFilesWithZippedFiles(false);
        }

        #endregion

        #region the list's menu

        public void ViewByIconExcuteAction() { ChangeView(ViewPropertyName.Icon); }
        public void ViewByTableExcuteAction() { ChangeView(ViewPropertyName.Table); }
        public void ViewByTallRowsExcuteAction() { ChangeView(ViewPropertyName.TallRows); }

        private void ChangeView(ViewPropertyName view)
        {
            // The choice is stored in the root context, and Start applies it when the next cloud
            // page opens.
            RootContext.ViewPropertyName = view;
            // The table's columns: name, type, date modified, size (the shared layout's flags).
            CloudListViewLayout.ChangeView(FilesSortListBox, (int)view, 2 | 4 | 8 | 16);
        }

        /// <summary>
        /// A folder opens in the page; archives are opened by the host; other files of this
        /// computer with their program, the others through the host.
        /// </summary>
        public void OpenExecuteAction()
        {
            var selected = SelectedEntries;
            // If any folder is selected, the first one is opened and every selected file is
            // ignored.
            var folder = selected.OfType<WpfCloudFolder>().FirstOrDefault();
            if (folder != null)
            {
                WpfNavigator.NavigateToFolder(folder, null, null, FolderListActionEnum.GotoFolder);
                return;
            }
            foreach (var file in selected.OfType<WpfCloudFile>())
            {
                // Each file gets its own download list, so the host is called once per file.
                var list = new DownloadList(new DownloadItem(file.Picker, file.Entry.Entry, string.Empty));
                // Archives are recognised by name through FilesOpUtils.ValidateZipFile.
                if (FilesOpUtils.ValidateZipFile(file.Name))
                    RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.OpenZipFile, list);
                else if (!string.IsNullOrEmpty(file.Entry.SystemPath))
                    Process.Start(new ProcessStartInfo(file.Entry.SystemPath) { UseShellExecute = true });
                else
                    RootContext.Callback.OnFilePaneOpenByQuickAccess(MenuItemOperation.AddButton, list);
            }
        }

        public void RefreshExecuteAction()
        {
            // The current selection's IDs are passed along so they can be selected again after the
            // refresh. Search results are never refreshed.
            if (CurrentFolder != null && !CurrentFolder.IsSearchFolder)
                WpfNavigator.FolderListAndFocus(CurrentFolder, SelectedEntries.Select(entry => entry.ID).ToArray(), false, false, null, FolderListActionEnum.Refresh);
        }

        public void NewFolderExecuteAction()
        {
            if (!_selection.NewFolder)
                return;
            // The new name is chosen against the names already in the folder.
            string name = FilePaneCloudOperations.NewFolderName(CurrentFolder.Entries.Select(entry => entry.Name));
            _executor(() => FilePaneCloudOperations.CreateFolder(CurrentFolder.PickerFolder, name).ContinueWith(task =>
            {
                // GetResult rethrows a failed creation, so the refresh and the read of task.Result
                // only happen on success. The new folder's Id is what gets selected.
                task.GetAwaiter().GetResult();
                WpfNavigator.FolderListAndFocus(CurrentFolder, new[] { task.Result.Id }, false, false, null, FolderListActionEnum.Refresh);
            }, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 0, 0));
        }

        public void DeleteExecuteAction()
        {
            // The selection is captured before the asynchronous delete, so selection changes made
            // during it do not alter what is deleted.
            var selected = SelectedEntries;
            if (_selection.Delete)
                _executor(() => FilePaneCloudOperations.Delete(selected.Select(entry => entry.Entry).ToArray(), Owner, false).ContinueWith(task =>
                {
                    // The list is refreshed before GetResult, so it is refreshed even after a
                    // failed delete; the failure then goes on to the executor.
                    RefreshExecuteAction();
                    task.GetAwaiter().GetResult();
                }, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 0, 0));
        }

        /// <summary>
        /// Stops sharing the files of the Shared Files root (taken off its list).
        /// </summary>
        public void StopShareExecuteAction(List<WpfCloudEntry> entries)
        {
            _executor(() => entries.Select(entry => entry.Entry).ToArray().Delete().ContinueWith(task =>
            {
                // The entries are taken off the folder shown when the call returns, before
                // GetResult rethrows any failure.
                foreach (var entry in entries)
                    CurrentFolder.Entries.Remove(entry);
                task.GetAwaiter().GetResult();
            }, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 0, 0));
        }

        public void PinExecuteAction()
        {
            var entry = SelectedEntries.FirstOrDefault();
            // Only the first selected entry is pinned, and only when the selection allows pinning.
            if (_selection.PinToRoot && entry != null)
                FilePaneCloudOperations.Pin(entry.Entry);
        }

        public void PropertiesExecuteAction()
        {
            var entry = SelectedEntries.FirstOrDefault();
            // Properties are shown for the first selected entry only.
            if (entry != null && entry.Entry != null)
                FilePropertiesMessageBox.ShowDialog(Owner, FilePaneCloudOperations.PropertiesOf(entry.Entry));
        }

        #endregion

        #region search

        public void OpenSearchExecuteAction()
        {
            if (SearchBox != null)
                SearchBox.Focus();
        }

        /// <summary>
        /// Searches the folder shown (and its subfolders) for the text; it goes into the recent
        /// searches.
        /// </summary>
        public void ClickSearchExecuteAction(string searchText, bool isSearchAgainIn)
        {
            // An empty text, or no folder shown, does nothing. Otherwise the search always covers
            // all subfolders, and the text is recorded among recent searches before the search
            // starts.
            if (string.IsNullOrEmpty(searchText) || CurrentFolder == null)
                return;
            var options = new SearchOptions { IsAllSubfolders = true };
            SearchManager.UpdateSearchTextList(searchText, options, true);
            WpfNavigator.Search(searchText, options, isSearchAgainIn);
        }

        public void ClickSearchCloseExecuteAction()
        {
            // Cancels the search's listing and hides the progress that Navigated turned on.
            WpfNavigator.CancelListExecuteAction();
            IsShowProgressBar = false;
        }

        public void ExitSearchExecuteAction(bool isFromRibbon)
        {
            WpfNavigator.OnExitSearch(false);
        }

        #endregion

        #region drops

        /// <summary>
        /// Entries of a pane list dropped on a folder: handed on as files (FilePaneListViewCore),
        /// taken as any dropped files are.
        /// </summary>
        public DragDropEffects InternalDropToTargetFolder(WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs)
        {
            // Drops from inside the pane are handled the same way as drops from outside.
            return ExternalDropToTargetFolder(targetFolder, dataObject, dragArgs);
        }

        /// <summary>
        /// Files dropped on a folder are copied into it (moved with Shift).
        /// </summary>
        public DragDropEffects ExternalDropToTargetFolder(WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs)
        {
            try
            {
                // If the drop helper reports nothing done, the drop ends with None. On success the
                // folder is refreshed and the drag's own effect is returned.
                if (!FilePaneDropTarget.Drop(Owner, dragArgs, targetFolder.PickerFolder))
                    return DragDropEffects.None;
                RefreshExecuteAction();
                return dragArgs.Effects;
            }
            catch (Exception ex)
            {
                // Any failure goes to HandleException and ends the drop with None, so an
                // unauthorised place sends the pane back to its root page.
                HandleException(ex);
                return DragDropEffects.None;
            }
        }

        public DragDropEffects DropToLinkFile(WpfCloudFile targetLinkFile, IDataObject dataObject, DragEventArgs dragArgs)
        {
            // A link file is resolved to its target folder and the drop goes there. A link with no
            // target refuses the drop.
            var target = FilePaneDrops.LinkTarget(targetLinkFile.Entry, RootContext.IconImages);
            return target == null ? DragDropEffects.None : ExternalDropToTargetFolder(new WpfCloudFolder(target), dataObject, dragArgs);
        }

        /// <summary>
        /// Files dropped on an archive are added to it by the host.
        /// </summary>
        public DragDropEffects DropToZipFile(WpfCloudFile zipFile, IDataObject dataObject, DragEventArgs dragArgs)
        {
            // A drop with no usable files is refused before the host is called.
            var list = FilePaneDrops.Dropped(dataObject);
            if (list == null || list.Count == 0)
                return DragDropEffects.None;
            // The archive is opened first, then the dropped files are added into it.
            RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.OpenZipFile, new DownloadList(new DownloadItem(zipFile.Picker, zipFile.Entry.Entry, string.Empty)));
            RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.AddToZipFile, list);
            // The effect comes from the host: None when the user cancelled the copy into the
            // archive, otherwise Copy.
            return RootContext.Callback.IsMoveCopyToZipFileCanceled() ? DragDropEffects.None : DragDropEffects.Copy;
        }

        #endregion

        #region the host's messages

        void ICloudPageHostCommands.HandSelectionToHost(IntPtr lParam)
        {
            // The host's lParam is passed back unchanged with the selection's download list.
            RootContext.Callback.OnActionConvertFilePaneDownloadList(FilesSortListBox.CreateDownloadListForSelectedEntries(), lParam);
        }

        /// <summary>
        /// The host's commands reuse the page's own actions, so each one keeps the same guards as
        /// the menu.
        /// </summary>
        void ICloudPageHostCommands.NewFolder() { NewFolderExecuteAction(); }
        void ICloudPageHostCommands.ShowProperties() { PropertiesExecuteAction(); }
        void ICloudPageHostCommands.Refresh() { RefreshExecuteAction(); }
        void ICloudPageHostCommands.Undo() { UndoExecuteAction(); }

        #endregion

        protected override bool HandleException(Exception ex)
        {
            // Losing authorisation to the place ends the page: the pane goes back to its root page
            // and the exception counts as handled. Other exceptions go to the base.
            if (ex is CloudUnauthorizedAccessException)
            {
                BackFilePaneRootViewAction();
                return true;
            }
            return base.HandleException(ex);
        }
    }
}
