/*
 * Carries out the cloud page's jobs as the view, the command model and the pane reach it. Opening
 * a folder builds the breadcrumb and lists the folder. Once the listing is done, the list is
 * sorted, the host panel is updated, the tree row is picked and the asked-for entries are
 * selected. HistoryEntries holds the back steps, and HistoryIndex points at the next one. Entering
 * a folder drops every step after that index; going back moves the index down. Long jobs go to
 * _executor with a retry strategy and continue on the UI thread's scheduler, so rows, selection
 * and flags change only there. Work on the place's entries goes to FilePaneCloudOperations, and
 * host actions go through RootContext.Callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.V220.WPFUI.Model;
using CloudStorageService;
using UIObject = CloudStoragePicker.V225.WPFUI.Model.UIObject;
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePicker.V220.WPFUI.Model.WpfCloudFolder>;
using WpfNavigateEntries = CloudStoragePicker.WpfNavigateEntries<CloudStoragePicker.V220.WPFUI.Model.WpfCloudFolder>;
using Res = CloudStoragePicker.Properties.Resources;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    /// <summary>
    /// The cloud page's jobs that its view, its command model and the pane call: opening and
    /// listing the folder, the breadcrumb and the back history, the tree, the selection and its
    /// menu, and the actions on the selected entries (the work on the place's entries is
    /// FilePaneCloudOperations', the host's part goes through the pane's callback).
    /// </summary>
    public partial class FilePaneCloudViewModel : IFilePaneCloudPage
    {
        #region Folder and navigation

        /// <summary>
        /// Opens the folder the page was made for: the breadcrumb from the place's root to it, the
        /// root page as the first step back, then its entries.
        /// </summary>
        public Task InitFolderContext()
        {
            // The page's folder comes from _folderTask. On the UI thread the root page becomes the
            // first back step (index 0), then the folder opens with the entries the page was asked
            // to select. Unwrap makes the returned task end with the listing itself, not with the
            // continuation.
            return _executor(() => _folderTask.ContinueWith(task =>
            {
                HistoryEntries.Add(WpfNavigateEntry.FilePaneRootEntry);
                HistoryIndex = 0;
                BackButtonToolTip = WpfNavigateEntry.FilePaneRootEntry.Name;
                // If _folderTask failed, task.Result throws, so this continuation faults and
                // nothing is opened.
                return OpenFolder(task.Result, _initSelectItems);
            }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap(), RetryStrategy.Create(false, 0, 500));
        }

        /// <summary>
        /// Lists the folder again (or the first time) and selects the entries of the ids (or the
        /// paths, for files of this computer) given; with alwaysRefresh the place is asked anew.
        /// </summary>
        public void FolderListAndFocus(WpfCloudFolder folder, string[] selectIds, bool alwaysRefresh, bool fileOperation = false)
        {
            // A file operation forces a fresh listing just as alwaysRefresh does, so rows changed
            // by the operation show up.
            _executor(() => ListFolder(folder, selectIds, alwaysRefresh || fileOperation), RetryStrategy.Create(false, 0, 500));
        }

        private Task OpenFolder(WpfCloudFolder folder, string[] selectIds)
        {
            // CurrentFolder is set before the listing starts. ListFolder's check that the folder
            // is still current therefore passes for this open and fails for any older listing
            // still running.
            CurrentFolder = folder;
            // A folder without a picker of its own keeps the page's previous one.
            _picker = folder.Picker ?? _picker;
            UpdateBreadcrumb(folder);
            return ListFolder(folder, selectIds, false).ContinueWith(task =>
            {
                // The enter animation plays only after a successful listing, and only when the
                // pane animates. The listing task itself is returned, so callers see its fault or
                // cancellation.
                if (task.Status == TaskStatus.RanToCompletion && RootContext.IsAnimation)
                    _enterFolderAnimation();
                return task;
            }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
        }

        private Task ListFolder(WpfCloudFolder folder, string[] selectIds, bool refresh)
        {
            // Each listing gets a new token linked to the page's token. CancelListExecuteAction
            // stops just the latest listing, while cancelling the page's token stops them all.
            _linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_cancellationToken);
            // A folder already listed is not asked again unless refresh is set. The completed task
            // lets the continuation below run at once.
            var listing = refresh || !folder.IsListed ? folder.ListAsync(Owner, _linkedCts.Token) : Task.Factory.CompletedTask();
            return listing.ContinueWith(task =>
            {
                // Results apply only if the listing succeeded and the folder is still the one
                // shown. For example, if the user opens A and then B quickly, A's listing ends
                // after B is current and is ignored.
                if (task.Status == TaskStatus.RanToCompletion && folder == CurrentFolder)
                {
                    WpfDataManager.Instance.UpdateEntry(folder);
                    SortListBoxFilesItem();
                    SetManageFilePanel();
                    SelectItemInTreeView(false);
                    // Selecting comes after the sort, so the row scrolled into view is already in
                    // its sorted place.
                    SelectItems(selectIds);
                }
                return task;
            }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
        }

        private void SelectItems(string[] ids)
        {
            // With no ids given, the current selection is left alone. The list may also not be
            // bound yet.
            if (ids == null || ids.Length == 0 || FilesSortListBox == null)
                return;
            FilesSortListBox.SelectedItems.Clear();
            // A row matches by id (compared exactly) or by system path (ignoring case, for files
            // on this computer). Rows without an entry, such as a new folder still being named,
            // never match.
            foreach (var entry in CurrentFolder.Entries.OfType<WpfCloudEntry>().Where(entry => entry.Entry != null
                && (ids.Contains(entry.Entry.Id) || ids.Contains(entry.Entry.SystemPath, StringComparer.OrdinalIgnoreCase))))
                FilesSortListBox.SelectedItems.Add(entry);
            // SelectedItem is the first selected row, so the list scrolls to that one.
            if (FilesSortListBox.SelectedItem != null)
                FilesSortListBox.ScrollIntoView(FilesSortListBox.SelectedItem);
        }

        /// <summary>
        /// The breadcrumb: the root page, then each folder from the place's root down to this one.
        /// </summary>
        private void UpdateBreadcrumb(WpfCloudFolder folder)
        {
            // Walks the Parent links upward and inserts each at the front, so the chain runs from
            // the place's root down to folder. For example, Work under Docs under Root gives
            // [Root, Docs, Work].
            var chain = new List<WpfCloudFolder>();
            for (var step = folder; step != null; step = step.Parent)
                chain.Insert(0, step);
            var entries = new WpfNavigateEntries();
            entries.Add(WpfNavigateEntry.FilePaneRootEntry);
            for (int i = 0; i < chain.Count; i++)
                entries.Add(new WpfNavigateEntry(chain[i], i + 1 < chain.Count ? chain[i + 1].ID : null));
            NavigateEntries = entries;
            // The tooltip joins the step names with backslashes; for example, steps A, B and C
            // give A\B\C.
            BreadcrumbBarToolTip = string.Join("\\", entries.Select(entry => entry.Name));
        }

        /// <summary>
        /// Goes into the folder, the one shown now becoming the step back.
        /// </summary>
        private void EnterFolder(WpfCloudFolder folder)
        {
            // Entering nothing, or the folder already shown, does nothing.
            if (folder == null || folder == CurrentFolder)
                return;
            // A folder that has no parent but whose place parent id is the shown folder's id is
            // hooked under the shown folder. The breadcrumb then gets the whole chain.
            if (CurrentFolder != null && folder.Parent == null && folder.PickerFolder.Parent != null && folder.PickerFolder.Parent.Id == CurrentFolder.PickerFolder.Id)
                folder.Parent = CurrentFolder;
            // Steps after HistoryIndex are dropped before the new one is added, so the history
            // stays a single line. For example, with 4 steps and the index at 1, steps 2 and 3 go.
            while (HistoryEntries.Count > HistoryIndex + 1)
                HistoryEntries.RemoveAt(HistoryEntries.Count - 1);
            // The folder being left becomes the back step, and it remembers the entered folder's
            // id so that folder is selected on return.
            HistoryEntries.Add(new WpfNavigateEntry(CurrentFolder, folder.ID));
            HistoryIndex = HistoryEntries.Count - 1;
            BackButtonToolTip = CurrentFolder.Name;
            _executor(() => OpenFolder(folder, null), RetryStrategy.Create(false, 0, 500));
        }

        public void ClickNavigateItemExecuteAction(WpfNavigateEntry entry)
        {
            // The root entry leaves the page, the collapsed entry is ignored, and any other step
            // enters its folder.
            if (entry == WpfNavigateEntry.FilePaneRootEntry)
                BackToFilePaneRootPage(back: true);
            else if (entry != WpfNavigateEntry.CollapsedEntry)
                EnterFolder(entry.NavigateTargetFolder);
        }

        public void NavigateListBoxLeftExecuteAction()
        {
            MoveInBreadcrumb(-1);
        }

        public void NavigateListBoxRightExecuteAction()
        {
            MoveInBreadcrumb(1);
        }

        private void MoveInBreadcrumb(int step)
        {
            // The new index is clamped to the list. For example, index 0 with step -1 stays 0, and
            // index 4 of 5 items with step +1 stays 4. An empty or unbound list does nothing.
            if (NavigateListBox != null && NavigateListBox.Items.Count > 0)
                NavigateListBox.SelectedIndex = Math.Max(0, Math.Min(NavigateListBox.Items.Count - 1, NavigateListBox.SelectedIndex + step));
        }

        public void NavigateListBoxEnterExecuteAction()
        {
            // Enter on the breadcrumb acts as a click on its selected step; with nothing selected
            // it does nothing.
            var entry = NavigateListBox == null ? null : NavigateListBox.SelectedItem as WpfNavigateEntry;
            if (entry != null)
                ClickNavigateItemExecuteAction(entry);
        }

        /// <summary>
        /// One step back: the folder shown before (its entry the page came from selected), else
        /// the root page.
        /// </summary>
        public void BackExecuteAction()
        {
            // An index out of range, such as -1 after stepping back past the first entry, falls
            // back to the root entry.
            var back = HistoryIndex >= 0 && HistoryIndex < HistoryEntries.Count ? HistoryEntries[HistoryIndex] : WpfNavigateEntry.FilePaneRootEntry;
            // A step without a target folder, such as the root entry, leaves the page.
            if (back.NavigateTargetFolder == null)
            {
                BackToFilePaneRootPage(back: true);
                return;
            }
            // Moving the index down keeps the later entries for now; the next EnterFolder drops
            // them.
            HistoryIndex--;
            // The tooltip names the next step back, or is empty when none is left.
            BackButtonToolTip = HistoryIndex >= 0 ? HistoryEntries[HistoryIndex].Name : string.Empty;
            // The folder the user came from is selected on return. For example, going back from
            // Docs into Root selects the Docs row.
            var selectIds = back.NavigateSrcEntryId == null ? null : new[] { back.NavigateSrcEntryId };
            _executor(() => OpenFolder(back.NavigateTargetFolder, selectIds), RetryStrategy.Create(false, 0, 500));
        }

        /// <summary>
        /// Leaves the page for the root page: the page stops listening to the pane's events and its
        /// folder, and slides out (when back is set and the pane animates).
        /// </summary>
        private void BackToFilePaneRootPage(bool back)
        {
            // The handlers are detached before leaving, so events from the notifier and the undo
            // list no longer reach this page.
            FilePaneNotifier.Instance.OnDeletedHandler -= FilePane_OnDeletedHandler;
            FilePaneNotifier.Instance.OnRenamedHandler -= FilePane_OnRenamedHandler;
            UndoContext.OnChange -= UndoOnChange;
            // The watcher is switched off and _cts is cancelled before the slide starts.
            _fileSystemWatcher.Enable(false);
            _cts.Cancel();
            // The root page opens in the slide's callback, with the picker's auth id, or null when
            // the page has no picker. Passing back as false asks for no animation, as after the
            // folder shown is deleted.
            _backButtonAnimation(RootContext.IsAnimation && back, (sender, e) =>
                RootViewModel.NavigateToFilePaneRootView(_picker == null ? null : _picker.PickerAuthId), false);
        }

        public void RefreshExecuteAction()
        {
            // The selected ids are passed on, so the same rows are selected again after the fresh
            // listing.
            FolderListAndFocus(CurrentFolder, SelectedEntries.Select(entry => entry.ID).ToArray(), true);
        }

        public void CancelListExecuteAction()
        {
            // Only the latest listing's token is cancelled. Before any listing has started, this
            // does nothing.
            if (_linkedCts != null)
                _linkedCts.Cancel();
        }

        /// <summary>
        /// The tree's row opened: the page goes to its folder.
        /// </summary>
        public void EnterExecuteActionWithTreeView(TreeViewItem item)
        {
            var treeEntry = item == null ? null : item.DataContext as WpfTreeEntry;
            // A loading row has no folder yet and is ignored. EnterFolder runs only if the folder
            // is found.
            if (treeEntry != null && !(treeEntry.InnerUIObject is WpfLoadingFolder))
                GetWpfCloudFolderFromUIObject(treeEntry.InnerUIObject).ContinueWith(task => EnterFolder(task.Result),
                    CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// A tree row expanded: its folder is listed, and its rows become the folder's.
        /// </summary>
        public void ExpandTreeEntry(WpfTreeEntry treeEntry)
        {
            if (treeEntry == null || treeEntry.InnerUIObject is WpfLoadingFolder)
                return;
            // Both steps continue on the UI thread and only after success, so a missing folder or
            // a failed listing leaves the row as it was.
            GetWpfCloudFolderFromUIObject(treeEntry.InnerUIObject).ContinueWith(task =>
            {
                // This listing uses the page's token rather than the linked one, so
                // CancelListExecuteAction does not stop it. An already listed folder fills the row
                // at once.
                var folder = task.Result;
                (folder.IsListed ? Task.Factory.CompletedTask() : folder.ListAsync(Owner, _cancellationToken))
                    .ContinueWith(_ => treeEntry.Init(folder), CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// The folder a tree row stands for: the row's folder, or a place's root folder.
        /// </summary>
        public Task<WpfCloudFolder> GetWpfCloudFolderFromUIObject(UIObject uiObject)
        {
            var folder = uiObject as WpfCloudFolder;
            if (folder != null)
                return Task.FromResult(folder);
            var root = uiObject as WpfRootPickerEntry;
            var pickerFolder = root == null ? null : root.PickerEntry as IPickerFolder;
            // Any other row fails the task with CloudFolderNotFoundException. The callers'
            // OnlyOnRanToCompletion continuations then skip it.
            if (pickerFolder == null)
                return Task<WpfCloudFolder>.Factory.FaultedTask(new CloudFolderNotFoundException());
            // The shown folder is reused when it wraps the same place folder, which keeps its
            // listing and parent; otherwise a new, unlisted folder is made.
            return Task.FromResult(CurrentFolder != null && CurrentFolder.PickerFolder == pickerFolder ? CurrentFolder : new WpfCloudFolder(pickerFolder, _cancellationToken));
        }

        #endregion

        #region Selection

        private WpfCloudEntry[] SelectedEntries
        {
            get
            {
                // Rows without a place entry (a new folder being named) never count as selected.
                // An unbound list gives an empty array.
                return FilesSortListBox == null ? new WpfCloudEntry[0] : FilesSortListBox.SelectedItems.OfType<WpfCloudEntry>().Where(entry => entry.Entry != null).ToArray();
            }
        }

        private IPickerEntry[] SelectedPickerEntries
        {
            get { return SelectedEntries.Select(entry => entry.Entry).ToArray(); }
        }

        /// <summary>
        /// The list's selection changed: the page's state, the menu's items and the host's count.
        /// </summary>
        public void FilesSortListBoxSelectionChanged(ListBox listBox)
        {
            // Every flag is recomputed from one FilePaneCloudSelection, so each menu item's
            // visibility is set afresh on every change.
            var entries = SelectedEntries;
            // Edit and print depend on a single row; with none or several selected, both are off.
            var single = entries.Length == 1 ? entries[0] : null;
            // The zip test compares the name's extension against ZipFileTypes, ignoring case; for
            // example, ".ZIP" matches a listed ".zip".
            var selection = new FilePaneCloudSelection(CurrentFolder.Entry, SelectedPickerEntries,
                name => ZipFileTypes.Contains(System.IO.Path.GetExtension(name), StringComparer.OrdinalIgnoreCase),
                RootContext.Callback.CheckShareCloudLinkMethods, single != null && single.supportEdit, single != null && single.SupportPrint);
            SelectedItemsCount = entries.Length;
            HasItemSelected = selection.HasItemSelected;
            IsSingleSelected = selection.IsSingleSelected;
            FolderSelected = selection.FolderSelected;
            IsSingleZipSelected = selection.IsSingleZipSelected;
            IsShowOpenMenuItem = selection.Open;
            IsDefaultOpenItem = selection.IsSingleSelected;
            IsShowOpenAsZipFileMenuItem = selection.OpenAsZip;
            IsShowOpenWithMenuItem = selection.OpenWith;
            IsShowEditMenuItem = selection.Edit;
            IsShowPrintMenuItem = selection.Print;
            IsShowAddToZipMenuItem = selection.AddToZip;
            IsShowAddTargetToZipMenuItem = selection.AddTargetToZip;
            IsShowReplaceFilesWithZippedFilesMenuItem = selection.ReplaceFilesWithZippedFiles;
            IsShowReplaceZipsWithFileContentMenuItem = selection.ReplaceZipsWithFileContent;
            IsShowZipAndShareMenuItem = selection.ZipAndShare;
            IsShowShareCloudLinkMenuItem = selection.ShareCloudLink;
            IsShowShareCloudLinkToEmailMenuItem = selection.ShareCloudLinkToEmail;
            IsShowShareCloudLinkToIMMenuItem = selection.ShareCloudLinkToIM;
            IsShowShareCloudLinkToSMMenuItem = selection.ShareCloudLinkToSM;
            IsShowCopyCloudLinkToClipboardMenuItem = selection.CopyCloudLinkToClipboard;
            IsShowCopyMoveToMenuItem = selection.CopyMoveTo;
            IsShowRenameMenuItem = selection.Rename;
            IsShowDeleteMenuItem = selection.Delete;
            // The delete header goes back to the plain delete name on each change.
            DeleteHeader = Res.ACTION_NAME_DELETE;
            IsShowRemoveFromFrequentFoldersMenuItem = selection.RemoveFromFrequentFolders;
            IsShowPinToRootMenuItem = selection.PinToRoot;
            IsShowMapAsDriveMenuItem = selection.MapAsDrive;
            IsShowUnmapAsDriveMenuItem = selection.UnmapAsDrive;
            IsShowNewFolderMenuItem = selection.NewFolder;
            IsShowPropertiesMenuItem = selection.Properties;
            // Undo follows the undo list, not the selection. Its header names the last action, or
            // is empty when there is nothing to undo.
            IsShowUndoMenuItem = UndoContext.CanUndo;
            UndoHeader = UndoContext.CanUndo ? UndoContext.Last.ActionName : string.Empty;
            IsShowConvertToPDFMenuItem = selection.ConvertToPDF;
            IsShowResizePhotosMenuItem = selection.ResizePhotos;
            IsShowConvertPhotosMenuItem = selection.ConvertPhotos;
            IsShowRemovePersonalDataMenuItem = selection.RemovePersonalData;
            // The host gets the count, and the preview is reset, only after all the flags are set.
            RootContext.Callback.OnFilePaneSelectionChanged(entries.Length);
            RootViewModel.ResetPreviewItem();
        }

        private static bool IsZipFile(WpfCloudEntry entry)
        {
            // Only files count, so a folder with an archive's extension is not opened as a zip.
            return entry is WpfCloudFile && ZipFileTypes.Contains(System.IO.Path.GetExtension(entry.Name), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The host's file-management panel follows the page: enabled while a folder is shown.
        /// </summary>
        public void SetManageFilePanel()
        {
            // The host gets the pane's expanded state and whether no folder is shown.
            RootContext.Callback.OnSetContextView(RootContext.IsExpand, CurrentFolder == null);
        }

        public void SelectAllExecuteAction()
        {
            // FilesSortListBox must already be bound; these selection actions do not check it for
            // null.
            FilesSortListBox.SelectAll();
        }

        public void InvertSelectExecuteAction()
        {
            // The old selection is copied before clearing, because the live collection would be
            // empty by the time it is compared. For example, rows A, B and C with B selected end
            // with A and C selected.
            var selected = FilesSortListBox.SelectedItems.Cast<object>().ToList();
            FilesSortListBox.SelectedItems.Clear();
            foreach (var item in FilesSortListBox.Items.Cast<object>().Where(item => !selected.Contains(item)).ToList())
                FilesSortListBox.SelectedItems.Add(item);
        }

        public void SelectedBarCheckboxExecuteAction(bool isChecked)
        {
            if (isChecked)
                FilesSortListBox.SelectAll();
            else
                FilesSortListBox.UnselectAll();
        }

        public bool FilesListBoxEnterCanExecuteAction()
        {
            return HasItemSelected;
        }

        /// <summary>
        /// Enter on the list: a single folder is gone into, else the entries are opened.
        /// </summary>
        public void FilesListBoxEnterExecuteAction()
        {
            OpenExecuteAction();
        }

        public void FilesListBoxTabExecuteAction()
        {
            // Tab moves focus to the tree only when the tree is bound and shown.
            if (FilesTreeView != null && TreeViewVisible)
                FilesTreeView.Focus();
        }

        /// <summary>
        /// Orders the list as the pane keeps its sort (column and direction).
        /// </summary>
        public void SortListBoxFilesItem()
        {
            // The comparer takes the pane's sort each time, so a change of column or direction
            // applies on the next listing.
            _filesSortListBoxComparer.SortPropertyName = RootContext.SortPropertyName;
            _filesSortListBoxComparer.AscendingSort = RootContext.IsAscendingSort;
            // CustomSort orders the default view without touching the folder's collection. A view
            // that is not a ListCollectionView, or no folder, leaves the rows unsorted.
            var view = CurrentFolder == null ? null : CollectionViewSource.GetDefaultView(CurrentFolder.Entries) as ListCollectionView;
            if (view != null)
                view.CustomSort = _filesSortListBoxComparer;
        }

        #endregion

        #region Open, and what the host does with the selection

        /// <summary>
        /// A single folder is gone into; files are opened by the host (an archive as a zip).
        /// </summary>
        public void OpenExecuteAction()
        {
            var selected = SelectedEntries;
            // Order matters: one folder is entered, and one archive opens as a zip. One plain
            // file, or several entries, go to the host to open. With nothing selected, nothing
            // happens.
            if (selected.Length == 1 && selected[0] is WpfCloudFolder)
                EnterFolder((WpfCloudFolder)selected[0]);
            else if (selected.Length == 1 && IsZipFile(selected[0]))
                OpenAsZipExecuteAction();
            else if (selected.Length > 0)
                RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Open, SelectedDownloadList());
        }

        public void OpenAsZipExecuteAction()
        {
            RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.OpenAsZip, SelectedDownloadList());
        }

        public void OpenWithExecuteAction(string command)
        {
            RootContext.Callback.OnFilePaneOpenWith(SelectedDownloadList(), command);
        }

        public void EditExecuteAction(WpfCloudEntry entry)
        {
            // Edit and print act on the row passed in, not on the selection.
            RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Edit, FilePaneCloudOperations.DownloadListOf(new[] { entry.Entry }));
        }

        public void PrintExecuteAction(WpfCloudEntry entry)
        {
            RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Print, FilePaneCloudOperations.DownloadListOf(new[] { entry.Entry }));
        }

        public void AddToZipExecuteAction()
        {
            RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Add, SelectedDownloadList());
        }

        /// <summary>
        /// A shortcut's target (a file of this computer) is added to the zip in its place.
        /// </summary>
        public void AddTargetToZipExecuteAction()
        {
            // Takes the first selected file whose shortcut target is not empty. Files without a
            // target are skipped, and if none has one, nothing happens.
            var target = SelectedPickerEntries.OfType<IPickerFile>().Select(file => file.TargetSystemPath).FirstOrDefault(path => !string.IsNullOrEmpty(path));
            if (target != null)
                AddToZipForDropItemsExecuteAction(new[] { target });
        }

        public void ReplaceFilesWithZippedFilesExecuteAction(bool isReplaceZipsWithFileContent)
        {
            RootContext.Callback.ReplaceFilesWithZippedFiles(isReplaceZipsWithFileContent);
        }

        /// <summary>
        /// The toolbar's Zip button: the selection, or the whole folder when nothing is selected.
        /// </summary>
        public void ClickAddtoZipMainButtonExecuteAction()
        {
            // With nothing selected, every row of the folder is passed instead of the selection.
            var list = HasItemSelected ? SelectedDownloadList() : FilePaneCloudOperations.DownloadListOf(CurrentFolder.Entries.OfType<WpfCloudEntry>().Select(entry => entry.Entry));
            RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Add, list);
        }

        public void ClickAddtoZipDropButtonExecuteAction()
        {
            _adjustAddtoZipDropdownMenu();
        }

        public void ZipAndShareExecuteAction()
        {
            RootContext.Callback.OnZipAndShareExecute();
        }

        public void ShareCloudLinkToEmailExecuteAction()
        {
            RootContext.Callback.ShareCloudLinkToEmail();
        }

        public void ShareCloudLinkToIMExecuteAction()
        {
            RootContext.Callback.ShareCloudLinkToIM();
        }

        public void ShareCloudLinkToSMExecuteAction()
        {
            RootContext.Callback.ShareCloudLinkToSM();
        }

        public void ShareCloudLinkToClipboardExecuteAction()
        {
            RootContext.Callback.ShareCloudLinkToClipboard();
        }

        /// <summary>
        /// In the shared-files folder: the selected shares are taken off the sharing service.
        /// </summary>
        public void StopShareExecuteAction(object parameter)
        {
            // Needs the stop-sharing item shown, a selection, and the user's yes; a no changes
            // nothing.
            if (!IShowStopSharingMenuItem || !HasItemSelected || !FlatMessageWindows.DisplayConfirmationMessage(Owner, Res.STOP_SHARING_CONFIRM))
                return;
            // The entries are read before the job starts, so a selection change while it runs does
            // not alter what is stopped. The list is refreshed only when the job succeeds.
            var entries = SelectedPickerEntries;
            _executor(() => FilePaneCloudOperations.Delete(entries, Owner, true), RetryStrategy.Create(false, 0, 500))
                .ContinueWith(task => RefreshExecuteAction(), CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void FilePaneTransform(ItemProcessorAction action)
        {
            RootContext.Callback.OnFilePaneTransform((int)action);
        }

        public void MoreOptionsExecuteAction()
        {
            RootContext.Callback.OnFilePaneMoreFMOptions();
        }

        /// <summary>
        /// The pane's expand and restore buttons (the one shown after the switch gets focus).
        /// </summary>
        public void ExpandPaneExecuteAction(Button collapsedButton, Button expandButton)
        {
            // The flag is read again after the switch, so when the pane is now expanded the
            // collapse button gets focus, and otherwise the expand button does.
            ExpandFilePaneExecuteAction(!RootContext.IsExpand);
            (RootContext.IsExpand ? collapsedButton : expandButton).Focus();
        }

        /// <summary>
        /// Frequent Folders: the host forgets the selected folders, and the list drops them.
        /// </summary>
        public void RemoveFromFrequentFoldersExecuteAction()
        {
            // SelectedEntries is read once into an array, so rows can be removed from the list
            // inside the loop.
            foreach (var entry in SelectedEntries)
            {
                // The id sent is the inner entry's id when there is one, else the row's own id.
                // The row is then removed from the list without listing the folder again.
                RootContext.Callback.FilePaneRemoveRecentFolder(entry.Entry.Entry == null ? entry.ID : entry.Entry.Entry.Id, entry.Name, IntPtr.Zero,
                    entry.Picker.PickerCreatorId, entry.Picker.PickerAuthId, entry.Picker.AuthNickName);
                CurrentFolder.Entries.Remove(entry);
            }
        }

        public void MapAsDriveExecuteAction()
        {
            var folder = SelectedEntries.FirstOrDefault();
            // Only the first selected entry is mapped. A failed map shows a warning; unmapping
            // shows nothing either way.
            if (folder != null && !FilePaneCloudOperations.MapAsDrive(folder.SystemPath))
                FlatMessageWindows.DisplayErrorMessage(Owner, Res.WARNING_MAP_AS_DRIVE_FAULT);
        }

        public void ContextMenuUnmapAsDriveExecuteAction()
        {
            var folder = SelectedEntries.FirstOrDefault();
            if (folder != null)
                FilePaneCloudOperations.UnmapAsDrive(folder.SystemPath);
        }

        /// <summary>
        /// The properties of the selected entry (of the folder shown when none is).
        /// </summary>
        public void PropertiesExecuteAction(object parameter)
        {
            // With nothing selected, the folder shown is described. If it has no entry, no dialog
            // opens.
            var entry = SelectedPickerEntries.FirstOrDefault() ?? CurrentFolder.Entry;
            if (entry != null)
                Controls.FilePropertiesMessageBox.FilePropertiesMessageBox.ShowDialog(Owner, FilePaneCloudOperations.PropertiesOf(entry));
        }

        private DownloadList SelectedDownloadList()
        {
            return FilePaneCloudOperations.DownloadListOf(SelectedPickerEntries);
        }

        #endregion

        #region New folder, rename, delete, copy or move, pin, undo, drop

        private string GenerateNewFolderName(string baseName)
        {
            // The name is chosen against the names of every row shown, so it does not clash with
            // one in the list.
            return FilePaneCloudOperations.NewFolderName(CurrentFolder.Entries.Select(entry => entry.Name), baseName);
        }

        /// <summary>
        /// The picker creator id in a shortcut's argument (a number needs no escaping).
        /// </summary>
        private static string EscapeQuotedArgumentValue(int value)
        {
            // The invariant culture keeps the digits plain whatever the user's locale.
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private static string WildcardToRegex(string pattern)
        {
            return SelectedByNameDialog.WildcardToRegex(pattern);
        }

        /// <summary>
        /// New folder on a tree row: named in the list when the row is the folder shown, else made
        /// under the row's folder with a name of its own.
        /// </summary>
        public void TreeViewNewFolderExecuteAction(object treeViewItem)
        {
            var item = treeViewItem as TreeViewItem;
            var folder = TreeFolder(item);
            if (folder == null || folder.PickerFolder == null)
                return;
            // For the folder shown, the name is typed in the list. Any other folder gets a
            // generated name and is made at once, and the row's expansion runs again after
            // success.
            if (folder == CurrentFolder)
            {
                NewFolderExecuteAction(FilesSortListBox);
                return;
            }
            string name = FilePaneCloudOperations.NewFolderName(folder.Entries.Select(entry => entry.Name));
            _executor(() => FilePaneCloudOperations.CreateFolder(folder.PickerFolder, name), RetryStrategy.Create(false, 0, 500))
                .ContinueWith(task => ExpandTreeEntry(item.DataContext as WpfTreeEntry), CancellationToken.None,
                    TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Ends the renames in progress as Enter would (the edit manager calls it).
        /// </summary>
        private void FinishEdit()
        {
            // The editing rows are copied with ToList first, because ending a rename removes or
            // replaces rows in Entries.
            foreach (var entry in CurrentFolder.Entries.OfType<WpfCloudEntry>().Where(entry => entry.IsEditingNameMode).ToList())
                EditTextBoxReturnExecuteAction(entry);
        }

        public bool CanExecuteRenameActionWithListView()
        {
            return IsShowRenameMenuItem;
        }

        public bool CanExecuteRenameActionWithTreeView(TreeViewItem item)
        {
            var folder = TreeFolder(item);
            return folder != null && folder.Entry != null && folder.SupportRename;
        }

        public void RenameExecuteActionWithListView()
        {
            if (!CanExecuteRenameActionWithListView())
                return;
            // The edit manager restarts before the row enters editing; only the first selected row
            // is renamed.
            EditManager.Restart();
            SelectedEntries[0].IsEditingNameMode = true;
        }

        public void RenameExecuteActionWithTreeView(TreeViewItem item)
        {
            var treeEntry = item == null ? null : item.DataContext as WpfTreeEntry;
            if (treeEntry != null && CanExecuteRenameActionWithTreeView(item))
                treeEntry.IsEditingNameMode = true;
        }

        /// <summary>
        /// Ends a rename in the list: a new folder being named is made, an entry is renamed (the
        /// name its row shows by now); an unchanged or refused name restores the old one.
        /// </summary>
        public void EditTextBoxReturnExecuteAction(WpfCloudEntry entry)
        {
            // Returns at once if the row is not being edited. The flag is cleared right after, so
            // ending the same rename twice acts once.
            if (!entry.IsEditingNameMode)
                return;
            entry.IsEditingNameMode = false;
            EditManager.Stop();
            // The row's Name holds the typed text. Spaces at either end are trimmed, and null
            // counts as empty.
            string newName = (entry.Name ?? string.Empty).Trim();
            string error = FilePaneCloudOperations.CheckName(newName);
            // A row without an entry is a new folder. A refused name is replaced by a generated
            // one instead of being rejected.
            if (entry.Entry == null)
            {
                CreateNewFolder(entry, error == null ? newName : GenerateNewFolderName(null));
                return;
            }
            // An unchanged name skips the rename, and a refused one is shown as an error. In both
            // cases the row's name is restored from its entry.
            if (newName == entry.Entry.Name || error != null)
            {
                if (error != null)
                    FlatMessageWindows.DisplayErrorMessage(Owner, error);
                entry.Name = entry.Entry.Name;
                return;
            }
            // The old id is kept for the renamed event, because the row is replaced by a new one
            // built from the renamed entry.
            var oldId = entry.ID;
            _executor(() => FilePaneCloudOperations.Rename(entry.Entry, newName, Owner).ContinueWith(task =>
            {
                // On failure or cancellation, the row shows the entry's old name again.
                if (task.Status != TaskStatus.RanToCompletion)
                {
                    entry.Name = entry.Entry.Name;
                    return task;
                }
                // The row is swapped for one built from the renamed entry. Other pages hear of it
                // through the notifier, the host's undo state is updated, and the new row is
                // selected.
                var renamed = Wrap(task.Result);
                CurrentFolder.Entries.Remove(entry);
                CurrentFolder.Entries.Add(renamed);
                FilePaneNotifier.Instance.Renamed(new WpfRenamedEventArgs(CurrentFolder, oldId, renamed));
                RootContext.Callback.OnUndoExecute(UndoContext.CanUndo);
                SelectItems(new[] { renamed.ID });
                return task;
            }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap(), RetryStrategy.Create(false, 0, 500));
        }

        /// <summary>
        /// Ends a rename in the tree: the folder of the row is renamed as in the list.
        /// </summary>
        public void EditTextBoxReturnExecuteAction(WpfTreeEntry treeEntry)
        {
            // The tree row's editing ends. Its folder is put into edit mode so that the list's
            // method, which returns unless the row is editing, carries out the rename.
            treeEntry.IsEditingNameMode = false;
            var folder = treeEntry.InnerUIObject as WpfCloudFolder;
            if (folder != null && folder.Entry != null)
            {
                folder.IsEditingNameMode = true;
                EditTextBoxReturnExecuteAction(folder);
            }
        }

        public void EditTextBoxEscapeExecuteAction(TextBox editNameTextBox)
        {
            var entry = editNameTextBox.DataContext as WpfCloudEntry;
            if (entry == null)
                return;
            // Cancelling removes a new folder's row, or restores an existing entry's name. Then
            // the watcher continues and preview refreshes are no longer held back.
            EditManager.Stop();
            entry.IsEditingNameMode = false;
            if (entry.Entry == null)
                CurrentFolder.Entries.Remove(entry);
            else
                entry.Name = entry.Entry.Name;
            _fileSystemWatcher.Continue();
            _delayPreviewChangeRefresh = false;
        }

        private void CreateNewFolder(WpfCloudEntry placeholder, string name)
        {
            // The placeholder row is removed and the watcher continues whatever the result. Only
            // on success is the new folder's row added and selected.
            _executor(() => FilePaneCloudOperations.CreateFolder(CurrentFolder.PickerFolder, name).ContinueWith(task =>
            {
                CurrentFolder.Entries.Remove(placeholder);
                _fileSystemWatcher.Continue();
                _delayPreviewChangeRefresh = false;
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    var folder = Wrap(task.Result);
                    CurrentFolder.Entries.Add(folder);
                    SelectItems(new[] { folder.ID });
                }
                return task;
            }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap(), RetryStrategy.Create(false, 0, 500));
        }

        /// <summary>
        /// A row of the folder shown for an entry of the place.
        /// </summary>
        private WpfCloudEntry Wrap(IPickerEntry entry)
        {
            // Anything not a folder is taken as a file. A folder row gets the shown folder as its
            // parent, so the breadcrumb can build its chain through it.
            var folder = entry as IPickerFolder;
            if (folder == null)
                return new WpfCloudFile((IPickerFile)entry, _cancellationToken);
            return new WpfCloudFolder(folder, _cancellationToken) { Parent = CurrentFolder };
        }

        private static WpfCloudFolder TreeFolder(TreeViewItem item)
        {
            var treeEntry = item == null ? null : item.DataContext as WpfTreeEntry;
            return treeEntry == null ? null : treeEntry.InnerUIObject as WpfCloudFolder;
        }

        public bool CanExecuteDeleteActionWithListView()
        {
            return IsShowDeleteMenuItem;
        }

        public bool CanExecuteDeleteActionWithTreeView(TreeViewItem item)
        {
            var folder = TreeFolder(item);
            return folder != null && folder.Entry != null && folder.SupportDelete;
        }

        public void DeleteExecuteActionWithListView()
        {
            DeleteEntries(SelectedEntries, false);
        }

        public void PermanentlyDeleteExecuteActionWithListView()
        {
            DeleteEntries(SelectedEntries, true);
        }

        public void DeleteExecuteActionWithTreeView(TreeViewItem item)
        {
            if (CanExecuteDeleteActionWithTreeView(item))
                DeleteEntries(new WpfCloudEntry[] { TreeFolder(item) }, false);
        }

        public void PermanentlyDeleteExecuteActionWithTreeView(TreeViewItem item)
        {
            if (CanExecuteDeleteActionWithTreeView(item))
                DeleteEntries(new WpfCloudEntry[] { TreeFolder(item) }, true);
        }

        /// <summary>
        /// Deletes the entries once the user agrees; the pane's pages drop their rows.
        /// </summary>
        private void DeleteEntries(WpfCloudEntry[] entries, bool permanently)
        {
            // An empty list, or a no from the user, ends here.
            if (entries.Length == 0 || !FlatMessageWindows.DisplayConfirmationMessage(Owner, Res.DELETE_FILE_FOLDER_CONFIRM))
                return;
            // When the folder shown is itself being deleted (from the tree), parent is null and
            // the page leaves after success. Otherwise the pages are told to drop the deleted
            // rows.
            var parent = entries[0] == CurrentFolder ? null : CurrentFolder;
            _executor(() => FilePaneCloudOperations.Delete(entries.Select(entry => entry.Entry).ToArray(), Owner, permanently).ContinueWith(task =>
            {
                if (task.Status == TaskStatus.RanToCompletion && parent != null)
                    FilePaneNotifier.Instance.Deleted(new WpfDeletedEventArgs(parent, entries));
                else if (task.Status == TaskStatus.RanToCompletion)
                    BackToFilePaneRootPage(back: false);
                return task;
            }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap(), RetryStrategy.Create(false, 0, 500));
        }

        public bool CanExecuteMoveCopyAction()
        {
            return IsShowCopyMoveToMenuItem;
        }

        /// <summary>
        /// Copies or moves the selection to a folder the user picks; the folder shown is listed
        /// again.
        /// </summary>
        public void MoveCopyToExecuteAction(SavePickerAction action)
        {
            var entries = SelectedPickerEntries;
            // The user may switch between copy and move in the picker, so action is passed by ref
            // and read after the picker closes. A cancelled pick, or one that is not a folder,
            // ends here.
            var destination = SelectFolderPicker(_picker, ref action) as IPickerFolder;
            if (destination == null)
                return;
            bool move = action == SavePickerAction.Move;
            _executor(() => Task.Factory.StartNew(() =>
            {
                string[] names;
                // A false result becomes an exception, so the job faults and the refresh is
                // skipped.
                if (!FilePaneCloudOperations.MoveCopy(Owner, entries, destination, move, out names))
                    throw new CloudDuplicateFileNameException(Res.DRAG_FILE_SOURCE_DESTINATION_ARE_THE_SAME);
            }), RetryStrategy.Create(false, 0, 500)).ContinueWith(task => RefreshExecuteAction(),
                CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void PinToRootExecuteAction()
        {
            var entry = SelectedPickerEntries.FirstOrDefault();
            if (entry != null)
                FilePaneCloudOperations.Pin(entry);
        }

        public void PinToRootExecuteActionWithTreeView(TreeViewItem item)
        {
            var folder = TreeFolder(item);
            if (folder != null && folder.Entry != null && folder.SupportPin)
                FilePaneCloudOperations.Pin(folder.Entry);
        }

        public bool CanExecuteUndoAction()
        {
            return UndoContext.CanUndo;
        }

        /// <summary>
        /// Undoes the last action, then tells the host whether more can be undone.
        /// </summary>
        public void UndoExecuteAction()
        {
            // With no continuation option, the host learns whether more can be undone whether the
            // undo succeeded or failed.
            _executor(() => UndoContext.UndoLast(), RetryStrategy.Create(false, 0, 500))
                .ContinueWith(task => RootContext.Callback.OnUndoExecute(UndoContext.CanUndo), TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// The undo list keeps no undone actions, so there is nothing to redo.
        /// </summary>
        public bool CanExecuteRedoAction()
        {
            return false;
        }

        public void RedoExecuteAction()
        {
        }

        /// <summary>
        /// Files dropped on a folder of the page (or on the page) go into it; the folder shown is
        /// listed again.
        /// </summary>
        public void DropToFolder(WpfCloudFolder folder, DragEventArgs e)
        {
            // The list is refreshed only when the drop succeeded on the folder shown. Drops on a
            // subfolder's row leave the list as it is.
            if (folder != null && FilePaneDropTarget.Drop(Owner, e, folder.PickerFolder) && folder == CurrentFolder)
                RefreshExecuteAction();
        }

        #endregion

        #region Input of the page's view (IFilePaneCloudPage), through the command model

        void IFilePaneCloudPage.ListSelectionChanged()
        {
            FilesSortListBoxSelectionChanged(FilesSortListBox);
        }

        void IFilePaneCloudPage.OpenSelection()
        {
            // Going through the command keeps its CanExecute check; for example, Enter does
            // nothing when no row is selected.
            Execute(ViewModelCommands.FilesListBoxEnterCommand, null);
        }

        void IFilePaneCloudPage.EndRename(TextBox editNameTextBox, bool keep)
        {
            // Keep ends the rename as Enter does. A list row's cancel goes through the escape
            // command, and a tree row's cancel restores its folder's name here directly.
            var treeEntry = editNameTextBox.DataContext as WpfTreeEntry;
            if (keep)
                Execute(ViewModelCommands.EditTextBoxReturnCommand, new DataResource { BindingTarget = editNameTextBox.DataContext });
            else if (treeEntry == null)
                Execute(ViewModelCommands.EditTextBoxEscapeCommand, new DataResource { BindingTarget = editNameTextBox });
            else
            {
                treeEntry.IsEditingNameMode = false;
                var folder = treeEntry.InnerUIObject as WpfCloudFolder;
                if (folder != null && folder.Entry != null)
                    folder.Name = folder.Entry.Name;
            }
        }

        void IFilePaneCloudPage.OpenTreeRow(TreeViewItem item)
        {
            Execute(ViewModelCommands.TreeViewEnterCommand, item);
        }

        void IFilePaneCloudPage.ExpandTreeRow(object treeRow)
        {
            ExpandTreeEntry(treeRow as WpfTreeEntry);
        }

        bool IFilePaneCloudPage.IsCurrentFolderRow(object treeRow)
        {
            var treeEntry = treeRow as WpfTreeEntry;
            // This compares references: the row must hold the very folder object that is shown.
            return treeEntry != null && treeEntry.InnerUIObject == CurrentFolder;
        }

        void IFilePaneCloudPage.PasteShortcut()
        {
            PasteShortcutFromClipboard();
        }

        void IFilePaneCloudPage.DragOver(object row, DragEventArgs e)
        {
            // Over a folder row, that folder is the target; anywhere else it is the folder shown.
            // Handled keeps the event from going further up.
            var folder = row as WpfCloudFolder ?? CurrentFolder;
            e.Effects = FilePaneDropTarget.Effects(e, folder == null ? null : folder.PickerFolder);
            e.Handled = true;
        }

        void IFilePaneCloudPage.Drop(object row, DragEventArgs e)
        {
            DropToFolder(row as WpfCloudFolder ?? CurrentFolder, e);
            e.Handled = true;
        }

        private static void Execute(System.Windows.Input.ICommand command, object parameter)
        {
            // A command runs only when it allows it, as it would from a bound control.
            if (command.CanExecute(parameter))
                command.Execute(parameter);
        }

        #endregion

        #region The tree walk of FilePaneCloudViewModel.TreeWalk.cs

        private CloudTreeViewControl FolderTreeView
        {
            get { return FilesTreeView; }
        }

        /// <summary>
        /// The folders from the place's root down to the one being selected in the tree.
        /// </summary>
        private IList<WpfCloudFolder> SelectedItemChain { get; set; }

        /// <summary>
        /// The first folder of the chain being walked, or the folder shown when there is no chain
        /// or it is empty.
        /// </summary>
        private WpfCloudFolder rootFolder
        {
            get { return SelectedItemChain == null ? CurrentFolder : SelectedItemChain.FirstOrDefault() ?? CurrentFolder; }
        }

        /// <summary>
        /// What the walk asks of the place's storage: the page itself, through the members below.
        /// </summary>
        private FilePaneCloudViewModel CSStorage
        {
            // Both return the page itself, whose members below answer the walk's calls.
            get { return this; }
        }

        private FilePaneCloudViewModel CSStoragePickerService
        {
            get { return this; }
        }

        private Task AddFolderSubToCloudViewAsync(WpfCloudFolder folder)
        {
            // The walk's listings use the page's token directly, not the linked one.
            return folder.ListAsync(Owner, _cancellationToken);
        }

        private Task<WpfCloudFolder> GetRootFolderAsync()
        {
            var root = CurrentFolder;
            // Follows the Parent links to the top. With no folder shown, the result is null.
            while (root != null && root.Parent != null)
                root = root.Parent;
            return Task.FromResult(root);
        }

        private Task<WpfCloudFolder> GetParentOfTargetAsync(WpfCloudFolder target, WpfCloudFolder root)
        {
            // A target without a parent is treated as sitting under the root.
            return Task.FromResult(target.Parent ?? root);
        }

        #endregion
    }
}
