/*
 * Carries out the cloud page's work for its command model, the host's messages and the list's and
 * tree's input. Listing goes through FolderListAndFocus. It cancels a pending listing when the
 * folder changes, then, on the UI thread, updates the history, breadcrumb, sort and selection.
 * Back, breadcrumb clicks, refresh, a new list folder and a pasted shortcut all end there. A
 * selection change first recomputes the menu flags from a FilePaneCloudSelection, then the host's
 * manage-files options from those flags. Storage jobs mostly go through Run on the shared
 * executor, with their results applied in continuations on the UI context. A list-row name edit
 * pairs EditManager.Start and the watcher's pause with a later Return or Escape that undoes both.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.V225.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePicker.V225.WPFUI.Model;
using CloudStorageService;
using Res = CloudStoragePicker.Properties.Resources;
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePicker.V225.WPFUI.Model.WpfCloudFolder>;
using ManageFilesOptions = CloudStoragePicker.V230.WPFUI.ViewModel.ManageFilesOptions;
using FilePropertiesMessageBox = CloudStoragePicker.V230.WPFUI.Controls.FilePropertiesMessageBox;
using SortPropertyName = CloudStoragePicker.V230.WPFUI.SortPropertyName;

namespace CloudStoragePicker.V225.WPFUI.ViewModel
{
    /// <summary>
    /// The cloud page's jobs its command model and view call that the rest of the view model
    /// lacks: listing a folder with its breadcrumb and history, the selection and the menu it
    /// allows (FilePaneCloudSelection), the entries' actions (open, zip, share, copy/move,
    /// delete, rename and new folder, pin, map drive, properties, transforms) and the tree's.
    /// </summary>
    public partial class FilePaneCloudViewModel : IFilePaneCloudPage, V230.WPFUI.IFilePaneCloudPageMessages
    {
        /// <summary>
        /// A snapshot of the list's selection, kept as an array and limited to WpfCloudEntry items;
        /// it is empty while the list box is not yet set.
        /// </summary>
        private WpfCloudEntry[] Selected => FilesSortListBox == null ? new WpfCloudEntry[0] : FilesSortListBox.GetSelectedEntries().OfType<WpfCloudEntry>().ToArray();

        /// <summary>
        /// The list box builds the host's download list from its selected entries; the host-facing
        /// actions pass this instead of the rows.
        /// </summary>
        private DownloadList SelectedList => FilesSortListBox.CreateDownloadListForSelectedEntries();

        /// <summary>
        /// Every job sent through Run reaches the shared executor with the same retry strategy;
        /// callers get the executor's task and mostly discard its exceptions.
        /// </summary>
        private Task Run(Func<Task> job) => _executor(job, RetryStrategy.Create(false, 0, 500));

        #region listing, breadcrumb, history
        /// <summary>
        /// Lists the folder and shows it: another folder than the one shown goes after it in the
        /// history (Back returns), the breadcrumb is the folder's chain (or the one given), the
        /// entries of the ids are selected (else the first row has the focus).
        /// </summary>
        internal Task FolderListAndFocus(WpfCloudFolder folder, string[] selectIds, bool addToHistory = false, bool reload = false,
            WpfCloudFolder[] history = null, Action listed = null, FolderListActionEnum action = FolderListActionEnum.GotoFolder)
        {
            // The folder shown when the call was made, captured before listing starts so the
            // continuation can tell whether the page moved and what to push into the history.
            var left = CurrentFolder;
            // Listing another folder cancels any listing still running; a refresh of the same
            // folder leaves running work alone.
            if (folder != left)
                CancelListExecuteAction();
            // The continuation is bound to the synchronization context of the calling thread, so
            // this must be called on the UI thread, where the list and breadcrumb can be touched.
            return FolderList(folder).ContinueWith(task =>
            {
                // A faulted or canceled listing leaves the history, breadcrumb and selection as
                // they were.
                if (task.Status != TaskStatus.RanToCompletion)
                    return;
                // Only a GotoFolder move pushes history, and only when a folder was shown before.
                // Refresh and BacktoHistory never push. NavigateToFolder passes addToHistory, so
                // it pushes even when it lists the same folder again.
                if (left != null && action == FolderListActionEnum.GotoFolder && (addToHistory || folder != left))
                {
                    // The folder being left is what is pushed, and the index points at the newest
                    // entry, so Back returns to it.
                    HistoryEntries.Add(new WpfNavigateEntry(left, null));
                    HistoryIndex = HistoryEntries.Count - 1;
                }
                // The Back tooltip names the entry Back would list next.
                if (HistoryIndex >= 0)
                    BackButtonToolTip = string.Format(Res.TOOLTIP_BACKTO, HistoryEntries[HistoryIndex].Name);
                // A given chain, as from NavigateToPath, is used as it stands; otherwise the chain
                // is rebuilt from the folder's parents.
                if (history != null)
                    CreateBreadcrumbByWpfCloudFolderArray(history);
                else
                    ReStructureBreadcrumb(ref folder);
                WpfDataManager.Instance.UpdateEntry(folder);
                // Sorting runs after the data manager's update, so the rows just listed are placed
                // by the root's current sort.
                SortListBoxFilesItem();
                // When no id matched, or none were given, the first generated row takes the focus.
                // ContainerFromIndex gives null for an empty or not yet generated list, so nothing
                // is focused then.
                if (!SelectItems(selectIds))
                    (FilesSortListBox.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem)?.Focus();
                listed?.Invoke();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void NavigateToFolder(WpfCloudFolder folder, string sourceId = null, string[] selectIds = null)
        {
            // addToHistory is true, so even the folder already shown is pushed again.
            FolderListAndFocus(folder, selectIds, true).IgnoreExceptions();
        }

        /// <summary>
        /// A folder reached by its path (a library's default folder): its breadcrumb is its chain.
        /// </summary>
        public void NavigateToPath(WpfCloudFolder folder, string[] selectIds)
        {
            // The folder's parent chain becomes the breadcrumb and the history argument at once.
            FolderListAndFocus(folder, selectIds, true, false, GetAllParentAndSelf(folder).ToArray()).IgnoreExceptions();
        }

        private void ReStructureBreadcrumb(ref WpfCloudFolder folder)
        {
            CreateBreadcrumbByWpfCloudFolderArray(GetAllParentAndSelf(folder).ToArray());
        }

        /// <summary>
        /// The breadcrumb always starts with the root entry, followed by the chain in order.
        /// Example: the chain [Docs, Work] gives Root &gt; Docs &gt; Work.
        /// </summary>
        private void CreateBreadcrumbByWpfCloudFolderArray(WpfCloudFolder[] chain)
        {
            NavigateEntries.Clear();
            NavigateEntries.Add(WpfNavigateEntry.FilePaneRootEntry);
            Array.ForEach(chain, folder => NavigateEntries.Add(new WpfNavigateEntry(folder, null)));
            UpdateBreadcrumbBarToolTip();
        }

        /// <summary>
        /// The folder's chain, its place's top folder first.
        /// </summary>
        private List<WpfCloudFolder> GetAllParentAndSelf(WpfCloudFolder folder)
        {
            // Parents are walked upward and each is inserted at the front, so the result runs from
            // top to the folder. The parents are new WpfCloudFolder objects, which is why callers
            // compare folders by ID. When PickerFolder is null, the list holds only the folder.
            var chain = new List<WpfCloudFolder> { folder };
            for (var parent = folder.PickerFolder?.Parent; parent != null; parent = parent.Parent)
                chain.Insert(0, new WpfCloudFolder(parent, _linkedCts.Token));
            return chain;
        }

        private bool SelectItems(string[] ids)
        {
            // Rows are matched by ID among the shown folder's entries. Null ids, no folder shown
            // or no match return false and leave the selection untouched.
            var rows = ids == null || CurrentFolder == null ? new WpfCloudEntry[0] : CurrentFolder.Entries.OfType<WpfCloudEntry>().Where(row => ids.Contains(row.ID)).ToArray();
            if (rows.Length == 0)
                return false;
            // The selection is replaced, not extended, and the first match in entry order is
            // scrolled into view.
            FilesSortListBox.SelectedItems.Clear();
            Array.ForEach(rows, row => FilesSortListBox.SelectedItems.Add(row));
            FilesSortListBox.ScrollIntoView(rows[0]);
            return true;
        }

        private void SortListBoxFilesItem()
        {
            // The root's sort property and direction are copied into the comparer before it is
            // applied, so every page lists in the same order.
            _filesSortListBoxComparer.SortPropertyName = RootContext.SortPropertyName;
            _filesSortListBoxComparer.AscendingSort = RootContext.IsAscendingSort;
            SetListBoxCustomSort();
        }

        /// <summary>
        /// Back in the history; from the first folder, the root page.
        /// </summary>
        public void BackExecuteAction()
        {
            // With no history, or an entry without a folder, Back goes to the root page.
            var back = HistoryIndex < 0 ? null : HistoryEntries[HistoryIndex].NavigateTargetFolder;
            if (back == null)
            {
                BackToFilePaneRootPage();
                return;
            }
            // The postfix decrement removes the entry being returned to and then steps the index
            // back. Example: entries [A, B] with index 1 remove B, leave index 0 and list B. The
            // folder being left is selected there by its ID, and BacktoHistory keeps the
            // continuation from pushing history again.
            HistoryEntries.RemoveAt(HistoryIndex--);
            FolderListAndFocus(back, new[] { CurrentFolder.ID }, action: FolderListActionEnum.BacktoHistory).IgnoreExceptions();
        }

        public void ClickNavigateItemExecuteAction(WpfNavigateEntry entry)
        {
            // The collapsed entry does nothing when clicked.
            if (entry == null || entry == WpfNavigateEntry.CollapsedEntry)
                return;
            // An entry with no target folder leads to the root page; the folder already shown is
            // not listed again.
            if (entry.NavigateTargetFolder == null)
                BackToFilePaneRootPage();
            else if (entry.NavigateTargetFolder.ID != CurrentFolder.ID)
                NavigateToFolder(entry.NavigateTargetFolder);
        }

        /// <summary>
        /// The breadcrumb's keys: Left and Right move along it, Enter opens the entry.
        /// </summary>
        public void NavigateListBoxLeftExecuteAction() => MoveInBreadcrumb(-1);

        public void NavigateListBoxRightExecuteAction() => MoveInBreadcrumb(1);

        public void NavigateListBoxEnterExecuteAction() => ClickNavigateItemExecuteAction(NavigateListBox?.SelectedItem as WpfNavigateEntry);

        /// <summary>
        /// The new index is clamped to the list. Example: with 3 items at index 2, Right stays at
        /// 2; with nothing selected (index -1), Left gives 0.
        /// </summary>
        private void MoveInBreadcrumb(int step)
        {
            if (NavigateListBox != null && NavigateListBox.Items.Count > 0)
                NavigateListBox.SelectedIndex = Math.Max(0, Math.Min(NavigateListBox.Items.Count - 1, NavigateListBox.SelectedIndex + step));
        }

        public void BackFilePaneRootViewAction() => BackToFilePaneRootPage();

        public void CancelListExecuteAction()
        {
            // A canceled source cannot be reused, so a fresh one is linked to the outer token.
            // Later listings still stop when the outer token is canceled, while the old ones stop
            // now.
            _linkedCts.Cancel();
            _linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_cancellationToken);
        }

        public void RefreshExecuteAction()
        {
            // A refresh keeps the selection by ID and, as Refresh, adds no history.
            FolderListAndFocus(CurrentFolder, Selected.Select(row => row.ID).ToArray(), action: FolderListActionEnum.Refresh).IgnoreExceptions();
        }
        #endregion

        #region selection
        /// <summary>
        /// The selection changed: what its menu offers, and the host's ribbon.
        /// </summary>
        public void SetManageFilePanel()
        {
            // Read once so that every flag below comes from the same snapshot.
            var rows = Selected;
            // Null entries are dropped before FilePaneCloudSelection judges the selection. Edit
            // and print count only for a single row that supports them.
            var allows = new FilePaneCloudSelection(CurrentFolder?.Entry, rows.Select(row => row.Entry).Where(entry => entry != null).ToArray(),
                FilesOpUtils.ValidateZipFile, RootContext.Callback.CheckShareCloudLinkMethods, rows.Length == 1 && rows[0].supportEdit, rows.Length == 1 && rows[0].SupportPrint);
            HasItemSelected = allows.HasItemSelected;
            IsSingleSelected = allows.IsSingleSelected;
            IsSingleZipSelected = allows.IsSingleZipSelected;
            FolderSelected = allows.FolderSelected;
            SelectedItemsCount = rows.Length;
            IsShowOpenMenuItem = allows.Open;
            IsShowOpenAsZipFileMenuItem = allows.OpenAsZip;
            IsShowOpenWithMenuItem = allows.OpenWith;
            IsShowEditMenuItem = allows.Edit;
            IsShowPrintMenuItem = allows.Print;
            IsShowAddToZipMenuItem = allows.AddToZip;
            IsShowAddTargetToZipMenuItem = allows.AddTargetToZip;
            IsShowReplaceFilesWithZippedFilesMenuItem = allows.ReplaceFilesWithZippedFiles;
            IsShowReplaceZipsWithFileContentMenuItem = allows.ReplaceZipsWithFileContent;
            IsShowZipAndShareMenuItem = allows.ZipAndShare;
            IsShowShareCloudLinkMenuItem = allows.ShareCloudLink;
            IsShowShareCloudLinkToEmailMenuItem = allows.ShareCloudLinkToEmail;
            IsShowShareCloudLinkToIMMenuItem = allows.ShareCloudLinkToIM;
            IsShowShareCloudLinkToSMMenuItem = allows.ShareCloudLinkToSM;
            // Sharing to the Windows charm needs both a share link and the host's support for the
            // charm.
            IsShowShareCloudLinkToWCMenuItem = allows.ShareCloudLink && RootContext.Callback.CheckShareWindowsCharmsSupport();
            IsShowCopyCloudLinkToClipboardMenuItem = allows.CopyCloudLinkToClipboard;
            IsShowCopyMoveToMenuItem = allows.CopyMoveTo;
            IsShowRenameMenuItem = allows.Rename;
            IsShowDeleteMenuItem = allows.Delete;
            // Scheduled deletion is offered for any selection, as long as the host supports it.
            IsShowScheduleDeletionMenuItem = allows.HasItemSelected && RootContext.Callback.IsScheduleDeletionSupport();
            IsShowRemoveFromFrequentFoldersMenuItem = allows.RemoveFromFrequentFolders;
            IsShowPinToRootMenuItem = allows.PinToRoot;
            // Map and Unmap are never shown together; a folder already mapped offers only Unmap.
            IsShowMapAsDriveMenuItem = allows.MapAsDrive && !allows.UnmapAsDrive;
            IsShowUnmapAsDriveMenuItem = allows.UnmapAsDrive;
            IsShowNewFolderMenuItem = allows.NewFolder;
            IsShowPropertiesMenuItem = allows.Properties;
            // Undo follows UndoContext, not the selection.
            IsShowUndoMenuItem = UndoContext.CanUndo;
            IsShowConvertToPDFMenuItem = allows.ConvertToPDF;
            IsShowResizePhotosMenuItem = allows.ResizePhotos;
            IsShowConvertPhotosMenuItem = allows.ConvertPhotos;
            IsShowRemovePersonalDataMenuItem = allows.RemovePersonalData;
            // The file pane's panel is told whether nothing is selected, and the host is given the
            // row count.
            _filePaneViewModel.SetManageFilePanel(!HasItemSelected);
            RootContext.Callback.OnFilePaneSelectionChanged(rows.Length);
        }

        /// <summary>
        /// The host's manage-files buttons the selection allows.
        /// </summary>
        public void SetManageFilesOptions()
        {
            // Built from the flags SetManageFilePanel set, so it must run after that call, as
            // ListSelectionChanged does. A false flag adds nothing (0) to the mask.
            var options = (HasItemSelected ? ManageFilesOptions.Open : 0) | (IsShowCopyMoveToMenuItem ? ManageFilesOptions.CopyMoveto : 0)
                | (IsShowRenameMenuItem ? ManageFilesOptions.Rename : 0) | (IsShowDeleteMenuItem ? ManageFilesOptions.Delete : 0);
            RootContext.Callback.SetManageFilesOptions((int)options);
        }

        private void SetSelectedStatusforEntries(bool selected)
        {
            if (selected)
                FilesSortListBox.SelectAll();
            else
                FilesSortListBox.UnselectAll();
        }

        public void SelectAllExecuteAction() => SetSelectedStatusforEntries(true);

        public void SelectedBarCheckboxExecuteAction(bool all) => SetSelectedStatusforEntries(all);

        public void InvertSelectExecuteAction()
        {
            // The unselected rows are collected into a list before the selection is cleared, since
            // the query reads SelectedItems. Example: 5 rows with 2 selected end with the other 3
            // selected.
            var unselected = FilesSortListBox.Items.Cast<object>().Where(row => !FilesSortListBox.SelectedItems.Contains(row)).ToList();
            FilesSortListBox.SelectedItems.Clear();
            unselected.ForEach(row => FilesSortListBox.SelectedItems.Add(row));
        }

        /// <summary>
        /// Tab leaves the list for the tree.
        /// </summary>
        public void FilesListBoxTabExecuteAction() => FilesTreeView?.Focus();

        public bool FilesListBoxEnterCanExecuteAction() => HasItemSelected;

        public void FilesListBoxEnterExecuteAction() => OpenExecuteAction();
        #endregion

        #region opening and zipping
        /// <summary>
        /// A folder opens in this page; an archive or a cloud file goes to the host to open, a
        /// file of this computer to its program.
        /// </summary>
        public void OpenExecuteAction()
        {
            // A folder anywhere in the selection wins and the other rows are ignored. Otherwise a
            // single row that is not an archive and has a local path opens with its program. Any
            // other selection goes to the host to open.
            var rows = Selected;
            var folder = rows.OfType<WpfCloudFolder>().FirstOrDefault();
            if (folder != null)
                NavigateToFolder(folder);
            else if (rows.Length == 1 && !FilesOpUtils.ValidateZipFile(rows[0].Name) && !string.IsNullOrEmpty(rows[0].SystemPath))
                OpenWithShell(rows[0].SystemPath);
            else if (rows.Length > 0)
                RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Open, SelectedList);
        }

        private void OpenWithShell(string path)
        {
            try
            {
                // Shell execution opens the file with the program associated with it; a failure is
                // shown in a message window, not thrown.
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                FlatMessageWindows.DipsplayExceptionMessage(Owner, e, false);
            }
        }

        public void OpenAsZipExecuteAction() => RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.OpenAsZip, SelectedList);

        public void OpenWithExecuteAction(string program) => RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.OpenWith, SelectedList);

        /// <summary>
        /// Edit and Print act on the file given, not on the selection.
        /// </summary>
        public void EditExecuteAction(WpfCloudEntry file) => RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Edit, FilePaneCloudOperations.DownloadListOf(new[] { file.Entry }));

        public void PrintExecuteAction(WpfCloudEntry file) => RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Print, FilePaneCloudOperations.DownloadListOf(new[] { file.Entry }));

        /// <summary>
        /// The selection into the host's archive (a single archive opens instead).
        /// </summary>
        public void AddToZipExecuteAction()
        {
            // A single archive selected is opened instead of being added.
            RootContext.Callback.OnFilePaneAddButton(IsSingleZipSelected ? MenuItemOperation.Open : MenuItemOperation.Add, SelectedList);
        }

        public void ClickAddtoZipMainButtonExecuteAction()
        {
            // With nothing selected, the shown folder itself is added.
            if (HasItemSelected)
                AddToZipExecuteAction();
            else if (CurrentFolder != null)
                RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Add, FilePaneCloudOperations.DownloadListOf(new[] { CurrentFolder.Entry }));
        }

        public void ClickAddtoZipDropButtonExecuteAction() => _adjustAddtoZipDropdownMenu();

        /// <summary>
        /// The file a selected shortcut points to, into the archive.
        /// </summary>
        public void AddTargetToZipExecuteAction()
        {
            // The first file entry in the selection is used, and only when it points at a target
            // path; that path goes to the host as a local item.
            var file = Selected.Select(row => row.Entry).OfType<IPickerFile>().FirstOrDefault();
            if (file != null && !string.IsNullOrEmpty(file.TargetSystemPath))
                RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Add, FilePaneCloudOperations.LocalItems(new[] { file.TargetSystemPath }));
        }

        public void ReplaceFilesWithZippedFilesExecuteAction(bool zipsWithContent) => RootContext.Callback.ReplaceFilesWithZippedFiles(zipsWithContent);

        public void FilePaneTransform(FilePaneTransformAction action) => RootContext.Callback.OnFilePaneTransform((int)action);

        public void MoreOptionsExecuteAction() => RootContext.Callback.OnFilePaneMoreFMOptions();
        #endregion

        #region sharing
        public void ZipAndShareExecuteAction() => RootContext.Callback.OnZipAndShareExecute();

        public void ShareCloudLinkToEmailExecuteAction() => RootContext.Callback.ShareCloudLinkToEmail();

        public void ShareCloudLinkToIMExecuteAction() => RootContext.Callback.ShareCloudLinkToIM();

        public void ShareCloudLinkToSMExecuteAction() => RootContext.Callback.ShareCloudLinkToSM();

        public void ShareCloudLinkToWCExecuteAction() => RootContext.Callback.ShareCloudLinkToWC();

        public void ShareCloudLinkToClipboardExecuteAction() => RootContext.Callback.ShareCloudLinkToClipboard();

        /// <summary>
        /// The entries (the selection when none are given) leave the shared files: they go from the
        /// sharing account.
        /// </summary>
        public void StopShareExecuteAction(List<WpfCloudEntry> entries)
        {
            // Passing true deletes permanently.
            DeleteRows((entries ?? Selected.ToList()).ToArray(), true);
        }
        #endregion

        #region copy, move, delete
        public bool CanExecuteMoveCopyAction() => IsShowCopyMoveToMenuItem;

        /// <summary>
        /// The selection to a folder the user picks (moved there for a move).
        /// </summary>
        public void MoveCopyToExecuteAction(SavePickerAction action)
        {
            var entries = Selected.Select(row => row.Entry).ToArray();
            // There is no picker without a selection. The picker may switch the action between
            // copy and move through ref, and a cancel or a pick that is not a folder ends here.
            var destination = entries.Length == 0 ? null : SelectFolderPicker(_picker, ref action, CurrentFolder.PickerFolder) as IPickerFolder;
            if (destination == null)
                return;
            string[] names;
            // MoveCopy runs on a thread-pool task and its names are not used here. Only a
            // successful move refreshes, since only moved rows leave this folder.
            Run(() => Task.Factory.StartNew(() => FilePaneCloudOperations.MoveCopy(Owner, entries, destination, action == SavePickerAction.Move, out names))
                .ContinueWith(task =>
                {
                    if (task.Result && action == SavePickerAction.Move)
                        RefreshExecuteAction();
                }, TaskScheduler.FromCurrentSynchronizationContext())).IgnoreExceptions();
        }

        public bool CanExecuteDeleteActionWithListView() => IsShowDeleteMenuItem;

        public void DeleteExecuteActionWithListView() => DeleteExecuteAction(false);

        public void PermanentlyDeleteExecuteActionWithListView() => DeleteExecuteAction(true);

        /// <summary>
        /// The selection to the recycle bin (its service's trash), or gone for good; asked first.
        /// </summary>
        public void DeleteExecuteAction(bool permanently)
        {
            var rows = Selected;
            // Nothing is asked or deleted without a selection; the confirmation text depends on
            // whether the delete is permanent.
            if (rows.Length > 0 && FlatMessageWindows.DisplayConfirmationMessage(Owner, permanently
                ? CloudStoragePickerPaneUI.Properties.Resources.DELETE_PERMANENTLY_FILE_FOLDER_CONFIRM : Res.DELETE_FILE_FOLDER_CONFIRM))
                DeleteRows(rows, permanently);
        }

        private void DeleteRows(WpfCloudEntry[] rows, bool permanently)
        {
            // Captured before the delete starts, so the notice names the folder the rows were in
            // even if the page has moved on.
            var parent = CurrentFolder;
            Run(() => FilePaneCloudOperations.Delete(rows.Select(row => row.Entry).ToArray(), Owner, permanently).ContinueWith(task =>
            {
                // Wait rethrows the delete's failure, so a failed delete sends no notice and its
                // error reaches the task Run returns.
                task.Wait();
                FilePaneNotifier.Instance.Deleted(new WpfDeletedEventArgs(parent, rows));
            }, TaskScheduler.FromCurrentSynchronizationContext())).IgnoreExceptions();
        }

        /// <summary>
        /// After a drag out moved the files: the ones the target took (by its filters) go here.
        /// </summary>
        public void FilterDelete(string[] includes, string[] excludes)
        {
            // The folder is captured before the filtering runs, so the entries moved are cleared
            // from the folder they left.
            var parent = CurrentFolder;
            FilterDeleteEntry(SelectedList, includes, excludes).ContinueWith(task =>
            {
                var moved = task.Result;
                // Only the entries the target took leave the folder; a null or empty result
                // changes nothing.
                if (moved != null && moved.Count > 0)
                    parent.ClearDeletedEntry(moved);
            }, TaskScheduler.FromCurrentSynchronizationContext()).IgnoreExceptions();
        }

        /// <summary>
        /// The selected frequent folders leave the frequent folders shown.
        /// </summary>
        public void RemoveFromFrequentFoldersExecuteAction()
        {
            // Only the shown folder's list changes here.
            Array.ForEach(Selected, row => CurrentFolder.Entries.Remove(row));
        }

        /// <summary>
        /// The selection is scheduled for deletion by the host, or leaves the schedule when it is in.
        /// </summary>
        public void ScheduleDeletionExecuteAction()
        {
            var list = SelectedList;
            // A list not yet scheduled is passed with true and a scheduled one with false, so the
            // same command adds or takes off.
            RootContext.Callback.OnAddChangeScheduleDeletionExecute(list, !RootContext.Callback.IsDeletionScheduleEntry(list));
        }

        /// <summary>
        /// An entry of the schedule changed to another (a rename, an undo): the schedule follows.
        /// </summary>
        private void UpdateDeletionSchedule(IPickerEntry old, IPickerEntry renamed)
        {
            // Nothing changes unless the old entry was scheduled; then the old entry is taken off
            // and the new one added, so the schedule follows the entry.
            var list = FilePaneCloudOperations.DownloadListOf(new[] { old });
            if (!RootContext.Callback.IsDeletionScheduleEntry(list))
                return;
            RootContext.Callback.RemoveDeletionScheduleEntry(list);
            RootContext.Callback.OnAddChangeScheduleDeletionExecute(FilePaneCloudOperations.DownloadListOf(new[] { renamed }), true);
        }

        private void RemoveDeletionScheduleEntry(IPickerEntry gone)
        {
            var list = FilePaneCloudOperations.DownloadListOf(new[] { gone });
            // Taken off only when it is in the schedule.
            if (RootContext.Callback.IsDeletionScheduleEntry(list))
                RootContext.Callback.RemoveDeletionScheduleEntry(list);
        }
        #endregion

        #region rename and new folder
        public bool CanExecuteRenameActionWithListView() => IsShowRenameMenuItem;

        /// <summary>
        /// The selected row's name is edited in place; Enter (or leaving it) keeps it.
        /// </summary>
        public void RenameExecuteActionWithListView()
        {
            var rows = Selected;
            // Only a single row that supports renaming enters edit mode.
            if (rows.Length == 1 && rows[0].SupportRename)
                BeginEdit(rows[0]);
        }

        private void BeginEdit(WpfCloudEntry row)
        {
            // The file watcher is paused for the whole edit; Return and Escape both continue it.
            EditManager.Start();
            _fileSystemWatcher.Pause();
            row.IsEditingNameMode = true;
        }

        /// <summary>
        /// Keeps an edited name: a folder being made is made under it, an entry is renamed (the
        /// rename can be undone; the panes hear of it). A name refused leaves things as they were.
        /// </summary>
        public void EditTextBoxReturnExecuteAction(WpfCloudEntry row)
        {
            // Guards against a second call for the same edit, such as Enter followed by the box
            // losing focus.
            if (!row.IsEditingNameMode)
                return;
            // Edit mode, EditManager, the watcher and the preview flag are all reset before the
            // name is judged, so a refused name still ends the edit.
            row.IsEditingNameMode = false;
            EditManager.Stop();
            _fileSystemWatcher.Continue();
            _delayPreviewChangeRefresh = false;
            // One check serves both a new folder and a rename.
            var error = FilePaneCloudOperations.CheckName(row.Name);
            // A row with no entry is a folder not yet made. A refused name removes that row. An
            // accepted name creates the folder, then relists and selects it by the new ID; Unwrap
            // lets Run's task cover the listing.
            if (row.Entry == null)
            {
                if (error != null)
                    CurrentFolder.Entries.Remove(row);
                else
                    Run(() => FilePaneCloudOperations.CreateFolder(CurrentFolder.PickerFolder, row.Name).ContinueWith(task =>
                        FolderListAndFocus(CurrentFolder, new[] { task.Result.Id }, action: FolderListActionEnum.Refresh),
                        TaskScheduler.FromCurrentSynchronizationContext()).Unwrap()).IgnoreExceptions();
            }
            else if (row.Name != row.Entry.Name)
            {
                if (error != null)
                    row.Name = row.Entry.Name;
                else
                    Rename(CurrentFolder, row, row.Name);
            }
            // The error is shown only after the row is back in a consistent state.
            if (error != null)
                FlatMessageWindows.DisplayErrorMessage(Owner, error);
        }

        private void Rename(WpfCloudFolder parent, WpfCloudEntry row, string name)
        {
            var old = row.Entry;
            Run(() => FilePaneCloudOperations.Rename(old, name, Owner).ContinueWith(task =>
            {
                // The result is wrapped by its kind as a new folder or file row. The panes get the
                // parent, the old ID and the new row, then the deletion schedule follows. A failed
                // rename throws at Result, so nothing is announced.
                var renamed = task.Result is IPickerFolder ? (WpfCloudEntry)new WpfCloudFolder((IPickerFolder)task.Result) : new WpfCloudFile((IPickerFile)task.Result);
                FilePaneNotifier.Instance.Renamed(new WpfRenamedEventArgs(parent, old.Id, renamed));
                UpdateDeletionSchedule(old, task.Result);
            }, TaskScheduler.FromCurrentSynchronizationContext())).IgnoreExceptions();
        }

        /// <summary>
        /// A tree row's name kept: its folder is renamed.
        /// </summary>
        public void EditTextBoxReturnExecuteAction(WpfTreeEntry row)
        {
            var folder = row.InnerUIObject as WpfCloudFolder;
            // The tree edit is ended before any check, even when nothing changed; tree renames
            // never paused the watcher, so it is not continued here.
            row.IsEditingNameMode = false;
            EditManager.Stop();
            if (folder == null || folder.Entry == null || folder.Name == folder.Entry.Name)
                return;
            var error = FilePaneCloudOperations.CheckName(folder.Name);
            if (error != null)
            {
                folder.Name = folder.Entry.Name;
                FlatMessageWindows.DisplayErrorMessage(Owner, error);
                return;
            }
            var parent = folder.PickerFolder.Parent;
            // A top folder has no parent, so the notice carries a null parent.
            Rename(parent == null ? null : new WpfCloudFolder(parent), folder, folder.Name);
        }

        /// <summary>
        /// Escape on a name box: the name goes back, a folder being made goes away.
        /// </summary>
        public void EditTextBoxEscapeExecuteAction(TextBox box)
        {
            var treeRow = box.DataContext as WpfTreeEntry;
            // A list box holds a row; a tree box holds a tree row whose inner object is the row.
            // Both leave edit mode.
            var row = box.DataContext as WpfCloudEntry ?? treeRow?.InnerUIObject as WpfCloudEntry;
            if (treeRow != null)
                treeRow.IsEditingNameMode = false;
            if (row != null)
            {
                row.IsEditingNameMode = false;
                // A folder not yet made is removed; an existing entry gets its old name back.
                if (row.Entry == null)
                    CurrentFolder.Entries.Remove(row);
                else
                    row.Name = row.Entry.Name;
            }
            EditManager.Stop();
            _fileSystemWatcher.Continue();
            _delayPreviewChangeRefresh = false;
        }

        /// <summary>
        /// Before another job (EditManager.Wait): a name being edited is kept.
        /// </summary>
        private void FinishEdit()
        {
            // The row still in edit mode among the shown entries is kept as if Return were
            // pressed; without one, only EditManager is stopped.
            var row = CurrentFolder?.Entries.OfType<WpfCloudEntry>().FirstOrDefault(entry => entry.IsEditingNameMode);
            if (row != null)
                EditTextBoxReturnExecuteAction(row);
            else
                EditManager.Stop();
        }

        /// <summary>
        /// The names of the shown entries are passed, so the name chosen avoids them.
        /// </summary>
        private string GenerateNewFolderName(string baseName) =>
            FilePaneCloudOperations.NewFolderName(CurrentFolder.Entries.Select(entry => entry.Name), baseName);

        private static string WildcardToRegex(string pattern) => SelectedByNameDialog.WildcardToRegex(pattern);
        #endregion

        #region tree
        /// <summary>
        /// The folder of a tree row: its own, or a place's top folder.
        /// </summary>
        private WpfCloudFolder TreeFolder(object row)
        {
            // A place's top folder gets a new folder object on the current token, and a place that
            // is not a folder gives null. Any other row gives its folder, or null.
            var item = (row as WpfTreeEntry)?.InnerUIObject;
            var place = item as WpfRootPickerEntry;
            return place == null ? item as WpfCloudFolder
                : place.PickerEntry is IPickerFolder ? new WpfCloudFolder((IPickerFolder)place.PickerEntry, _linkedCts.Token) : null;
        }

        private static WpfTreeEntry TreeRow(TreeViewItem item) => item?.DataContext as WpfTreeEntry;

        public void EnterExecuteActionWithTreeView(TreeViewItem item)
        {
            var folder = TreeFolder(TreeRow(item));
            // Compared by ID, since TreeFolder may create a new object for the same folder.
            if (folder != null && (CurrentFolder == null || folder.ID != CurrentFolder.ID))
                NavigateToFolder(folder);
        }

        public bool CanExecuteDeleteActionWithTreeView(TreeViewItem item) => TreeRow(item)?.InnerUIObject is WpfCloudFolder folder && folder.SupportDelete;

        public void DeleteExecuteActionWithTreeView(TreeViewItem item) => DeleteTreeFolder(item, false);

        public void PermanentlyDeleteExecuteActionWithTreeView(TreeViewItem item) => DeleteTreeFolder(item, true);

        private void DeleteTreeFolder(TreeViewItem item, bool permanently)
        {
            var folder = TreeRow(item)?.InnerUIObject as WpfCloudFolder;
            // A folder without a parent (a place's top) is neither confirmed nor deleted.
            var parent = folder?.PickerFolder?.Parent;
            if (folder == null || parent == null || !FlatMessageWindows.DisplayConfirmationMessage(Owner, permanently
                ? CloudStoragePickerPaneUI.Properties.Resources.DELETE_PERMANENTLY_FILE_FOLDER_CONFIRM : Res.DELETE_FILE_FOLDER_CONFIRM))
                return;
            Run(() => FilePaneCloudOperations.Delete(new[] { folder.Entry }, Owner, permanently).ContinueWith(task =>
            {
                // Wait rethrows a failed delete, so no notice is sent and the page stays.
                task.Wait();
                FilePaneNotifier.Instance.Deleted(new WpfDeletedEventArgs(new WpfCloudFolder(parent), new WpfCloudEntry[] { folder }));
                // When the shown folder is the deleted one or lies inside it, its chain contains
                // that ID, and the page moves to the deleted folder's parent.
                if (CurrentFolder != null && GetAllParentAndSelf(CurrentFolder).Any(chain => chain.ID == folder.ID))
                    NavigateToFolder(new WpfCloudFolder(parent, _linkedCts.Token));
            }, TaskScheduler.FromCurrentSynchronizationContext())).IgnoreExceptions();
        }

        public bool CanExecuteRenameActionWithTreeView(TreeViewItem item) => TreeRow(item)?.InnerUIObject is WpfCloudFolder folder && folder.SupportRename;

        public void RenameExecuteActionWithTreeView(TreeViewItem item)
        {
            var row = TreeRow(item);
            // Only folder rows are edited; the watcher stays running, as tree names are kept
            // without it.
            if (row != null && row.InnerUIObject is WpfCloudFolder)
            {
                EditManager.Start();
                row.IsEditingNameMode = true;
            }
        }

        public void PinToRootExecuteActionWithTreeView(TreeViewItem item) => Pin(TreeFolder(TreeRow(item)));

        /// <summary>
        /// A new folder in a tree row's folder (named "New folder", numbered when taken); the row
        /// lists it.
        /// </summary>
        public void TreeViewNewFolderExecuteAction(object item)
        {
            // The folder is listed first so the new name avoids names already in it. Then it is
            // created, the folder listed again and the data manager updated, with each step on the
            // UI context and the inner tasks unwrapped into one chain.
            var folder = TreeFolder(TreeRow(item as TreeViewItem));
            if (folder == null || !folder.SupportNewFolder)
                return;
            Run(() => folder.ListAsync(Owner, _linkedCts.Token)
                .ContinueWith(listed => FilePaneCloudOperations.CreateFolder(folder.PickerFolder, FilePaneCloudOperations.NewFolderName(folder.Entries.Select(entry => entry.Name))), TaskScheduler.FromCurrentSynchronizationContext()).Unwrap()
                .ContinueWith(made => folder.ListAsync(Owner, _linkedCts.Token), TaskScheduler.FromCurrentSynchronizationContext()).Unwrap()
                .ContinueWith(listed => WpfDataManager.Instance.UpdateEntry(folder), TaskScheduler.FromCurrentSynchronizationContext())).IgnoreExceptions();
        }
        #endregion

        #region pin, drive, properties, pane
        /// <summary>
        /// A selected folder wins, else the folder shown.
        /// </summary>
        public void PinToRootExecuteAction() => Pin(Selected.OfType<WpfCloudFolder>().FirstOrDefault() ?? CurrentFolder);

        private static void Pin(WpfCloudFolder folder)
        {
            // Only entries that report CanbePin are pinned.
            if (folder != null && folder.Entry != null && folder.Entry.CanbePin)
                FilePaneCloudOperations.Pin(folder.Entry);
        }

        /// <summary>
        /// Recomputed on each read: a selected folder, else the shown folder, else null.
        /// </summary>
        private string DrivePath => (Selected.OfType<WpfCloudFolder>().FirstOrDefault() ?? CurrentFolder)?.SystemPath;

        public void MapAsDriveExecuteAction()
        {
            // A map that reports false shows an error; an empty path does nothing.
            if (!string.IsNullOrEmpty(DrivePath) && !FilePaneCloudOperations.MapAsDrive(DrivePath))
                FlatMessageWindows.DisplayErrorMessage(Owner, Res.WARNING_MAP_AS_DRIVE_FAULT);
        }

        public void ContextMenuUnmapAsDriveExecuteAction()
        {
            if (!string.IsNullOrEmpty(DrivePath))
                FilePaneCloudOperations.UnmapAsDrive(DrivePath);
        }

        /// <summary>
        /// The properties of the tree row's folder, else of the single selection, else of the
        /// folder shown.
        /// </summary>
        public void PropertiesExecuteAction(WpfCloudFolder folder)
        {
            var rows = Selected;
            // The folder given wins, then a single selected row, then the shown folder. Example:
            // with two rows selected and no folder given, the shown folder's properties appear.
            var entry = folder ?? (rows.Length == 1 ? rows[0] : CurrentFolder);
            if (entry != null && entry.Entry != null)
                FilePropertiesMessageBox.ShowDialog(Owner, FilePaneCloudOperations.PropertiesOf(entry.Entry));
        }

        /// <summary>
        /// The pane widened or back: the button of the other state shows.
        /// </summary>
        public void ExpandPaneExecuteAction(Button expand, Button restore)
        {
            // The state is toggled first and the buttons read the new state, so Expand hides once
            // the pane is widened.
            ExpandFilePaneExecuteAction(!RootContext.IsExpand);
            expand.Visibility = RootContext.IsExpand ? Visibility.Collapsed : Visibility.Visible;
            restore.Visibility = RootContext.IsExpand ? Visibility.Visible : Visibility.Collapsed;
        }

        public void HideFilePaneExecuteAction() => RootContext.Callback.OnFilePaneHideButton();

        /// <summary>
        /// This version's undo keeps no steps to do again.
        /// </summary>
        public bool CanExecuteRedoAction() => false;

        public void RedoExecuteAction()
        {
        }

        private static string GetDiskOrRemoteMachineName(string path) => DropPaths.DiskOrMachine(path);
        #endregion

        #region the host's messages (PaneHost)
        void V230.WPFUI.IFilePaneCloudPageMessages.NewFolderExecuteAction() => NewFolderExecuteAction(FilesSortListBox);

        void V230.WPFUI.IFilePaneCloudPageMessages.SortByExecuteAction(SortPropertyName sortProperty) => SortByExecuteAction(sortProperty);

        /// <summary>
        /// Passing null makes PropertiesExecuteAction fall back to the selection or the shown
        /// folder.
        /// </summary>
        void V230.WPFUI.IFilePaneCloudPageMessages.PropertiesExecuteAction() => PropertiesExecuteAction(null);
        #endregion

        #region the list's and the tree's input (FilePaneCloudPageInput)
        /// <summary>
        /// The menu flags are set before the manage-files options, which read them.
        /// </summary>
        void IFilePaneCloudPage.ListSelectionChanged()
        {
            SetManageFilePanel();
            SetManageFilesOptions();
        }

        void IFilePaneCloudPage.OpenSelection() => OpenExecuteAction();

        /// <summary>
        /// Escape discards for either kind of box; a kept name goes by the box's row type, with
        /// tree rows checked first.
        /// </summary>
        void IFilePaneCloudPage.EndRename(TextBox box, bool keep)
        {
            if (!keep)
                EditTextBoxEscapeExecuteAction(box);
            else if (box.DataContext is WpfTreeEntry)
                EditTextBoxReturnExecuteAction((WpfTreeEntry)box.DataContext);
            else if (box.DataContext is WpfCloudEntry)
                EditTextBoxReturnExecuteAction((WpfCloudEntry)box.DataContext);
        }

        void IFilePaneCloudPage.OpenTreeRow(TreeViewItem item)
        {
            // The tree item is remembered before its folder is opened.
            FilesTreeViewItem = item;
            EnterExecuteActionWithTreeView(item);
        }

        /// <summary>
        /// A tree row opened: its folder is listed, so the row shows its folders.
        /// </summary>
        void IFilePaneCloudPage.ExpandTreeRow(object row)
        {
            var folder = (row as WpfTreeEntry)?.InnerUIObject as WpfCloudFolder;
            // Only a folder not yet listed is listed. The data manager is updated on the UI
            // context, and only after a listing that completed.
            if (folder != null && !folder.IsListed)
                folder.ListAsync(Owner, _linkedCts.Token).ContinueWith(task => WpfDataManager.Instance.UpdateEntry(folder),
                    CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Compared by ID, since TreeFolder may build a new folder object.
        /// </summary>
        bool IFilePaneCloudPage.IsCurrentFolderRow(object row) => CurrentFolder != null && TreeFolder(row)?.ID == CurrentFolder.ID;

        /// <summary>
        /// Ctrl+V: a shortcut copied from a pane (its WZSHORTCUTCUSTOMFORMAT) is made in the folder
        /// shown, or on the desktop when the folder takes none.
        /// </summary>
        void IFilePaneCloudPage.PasteShortcut()
        {
            // Unreadable clipboard data only shows an error. A shown folder with a local path gets
            // the shortcut, then a refresh selects its path. Otherwise the user is asked to create
            // it on the desktop instead, and the outcome there is not checked.
            var data = ShortcutOnClipboard();
            var folder = CurrentFolder?.PickerFolder?.SystemPath;
            string path;
            if (data == null)
                FlatMessageWindows.DisplayErrorMessage(Owner, Res.WARNING_FILE_PANE_SHORTCUT_INVALID_PATH);
            else if (!string.IsNullOrEmpty(folder) && CreateShortcut(folder, data, out path))
                FolderListAndFocus(CurrentFolder, new[] { path }, action: FolderListActionEnum.Refresh).IgnoreExceptions();
            else if (FlatMessageWindows.DisplayConfirmationMessage(Owner, Res.WARNING_FILE_PANE_SHORTCUT_CREATE_FAIL))
                CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), data, out path);
        }

        private static WZSHORTCUTCUSTOMFORMAT ShortcutOnClipboard()
        {
            // Data shorter than the structure gives null, so the marshaling below never reads past
            // the bytes.
            var bytes = (Clipboard.GetData("WZSHORTCUTCUSTOMFORMAT") as MemoryStream)?.ToArray();
            if (bytes == null || bytes.Length < Marshal.SizeOf(typeof(WZSHORTCUTCUSTOMFORMAT)))
                return null;
            // The array is pinned so its address stays fixed while the structure is copied, and
            // freed in finally even when the copy throws.
            var pinned = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                return (WZSHORTCUTCUSTOMFORMAT)Marshal.PtrToStructure(pinned.AddrOfPinnedObject(), typeof(WZSHORTCUTCUSTOMFORMAT));
            }
            finally
            {
                pinned.Free();
            }
        }

        /// <summary>
        /// A new helper is built for each event; over a non-row, the shown folder is the target.
        /// </summary>
        void IFilePaneCloudPage.DragOver(object row, DragEventArgs e) => new CloudDragDropListBoxHelper(this, FilesSortListBox).SetDragOverEffects(row as WpfCloudEntry ?? CurrentFolder, e);

        /// <summary>
        /// As with DragOver, a drop outside a row targets the shown folder.
        /// </summary>
        void IFilePaneCloudPage.Drop(object row, DragEventArgs e) => new CloudDragDropListBoxHelper(this, FilesSortListBox).HandleDrop(row as WpfCloudEntry ?? CurrentFolder, e);
        #endregion
    }
}
