/*
 * Runs the cloud page's context menu and list commands. ShowCloudViewMenuItems (list) and
 * ShowOrHideTreeViewMenuItem (tree) turn the selection into the visibility flags the menu binds
 * to. Each ExecuteAction then works on SelectedEntries or CurrentFolder in one of three ways:
 * locally through the shell, the file system or the clipboard; through WpfNavigator; or by handing
 * DownloadLists to RootContext.Callback. Slow changes (new folder, rename, delete, stop sharing)
 * run through _executor, with continuations on the captured synchronization context that update
 * the folder's Entries and, for rename and delete, tell the other panes. A rename keeps
 * _nameBeforeEdit from BeginRename until Return, Escape or the rename's end. View, sort and
 * columns are held in fields, applied to FilesSortListBox when it exists, saved with
 * PickerRegeditOperation and reported to the host, and the versions' enums cross over through
 * their int values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;
using CloudStorageService;
using FolderListActionEnum = CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane.FolderListActionEnum;
using SortPropertyName = CloudStoragePickerPaneUI.V250.WPFUI.SortPropertyName;
using TableViewColumnsPropertyName = CloudStoragePickerPaneUI.V250.WPFUI.TableViewColumnsPropertyName;
using ViewPropertyName = CloudStoragePickerPaneUI.V250.WPFUI.ViewPropertyName;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// The cloud page's context menu on the list's selection: what is shown for it and what each
    /// item does; the list's views, sort and columns.
    /// </summary>
    public abstract partial class FilePaneCloudViewModelCore<TFilePaneViewModel, TRootContext, TCallback, TEntry, TFolder, TFile, TNavigator, TBreadcrumb, TList, TSortProperty, TViewProperty, TColumns>
    {
        /// <summary>
        /// Made on the first read of ContextMenuCommands and reused afterwards.
        /// </summary>
        private FilePaneContextMenuCommandModel _contextMenuCommands;
        /// <summary>
        /// The table's shown columns as a bit set of the version's column enum; it starts at zero,
        /// so every column reads Collapsed until ShowColumn sets bits.
        /// </summary>
        private TColumns _columns;
        /// <summary>
        /// Sorting starts by name, ascending together with _sortAscending; SetListBoxCustomSort
        /// reads both fields each time it runs.
        /// </summary>
        private TSortProperty _sortProperty = Sort(SortPropertyName.Name);
        private bool _sortAscending = true;
        /// <summary>
        /// The name an entry had when its rename began; Return, Escape and a failed rename put it
        /// back.
        /// </summary>
        private string _nameBeforeEdit;
        private string _undoHeader;
        private string _deleteHeader = Properties.Resources.MENU_ITEM_DELETE;
        private string _scheduleDeletionHeader;

        public FilePaneContextMenuCommandModel ContextMenuCommands
        {
            get { return _contextMenuCommands ?? (_contextMenuCommands = new FilePaneContextMenuCommandModel(this)); }
        }

        /// <summary>
        /// The menu's own Edit and Print pass null, so they act on the first selected entry.
        /// </summary>
        void IFilePaneCloudMenuActions.EditSelectedExecuteAction() => EditExecuteAction(null);
        void IFilePaneCloudMenuActions.PrintSelectedExecuteAction() => PrintExecuteAction(null);
        void IFilePaneCloudMenuActions.PropertiesOfSelectedExecuteAction() => PropertiesExecuteAction();

        public bool DelayPreviewChangeRefresh { get; set; }
        public int SelectedItemsCount { get; set; }
        /// <summary>
        /// Each menu flag below is stored through Flag(); ShowCloudViewMenuItems and
        /// ShowOrHideTreeViewMenuItem write them before the menu shows.
        /// </summary>
        public bool HasItemSelected { get { return Flag(); } set { Flag(value); } }
        public bool IsContextMenuOpen { get { return Flag(); } set { Flag(value); } }
        public bool IsShowUndoMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowOpenWithMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsOpenWithSubMenuItemOpen { get { return Flag(); } set { Flag(value); } }
        public bool IsShowMapAsDriveMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowUnmapAsDriveMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowShareMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowZipAndShareMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowCombinePDFFilesMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowCreateAQuavoTorJobMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowShareCloudLinkMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowDeleteMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowScheduleDeletionMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowOpenMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowOpenZipMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowAddToZipInsideZipFileMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowPrintMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowEditMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowRenameMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowRemoveFromFrequentFoldersMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowCopyMoveToMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowOpenAsZipFileMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowAddToZipMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowOpenFileLocationMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowReplaceZipsWithFileContentMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowReplaceFilesWithZippedFilesMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowAddTargetToZipMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsDefaultOpenItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowPinMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowPropertiesMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool EnableAddToZipButton { get { return Flag(); } set { Flag(value); } }
        public bool IsAllInsideFilesInSameZip { get { return Flag(); } set { Flag(value); } }
        public bool IsShowShareCloudLinkToEmailMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowShareCloudLinkToIMMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowShareCloudLinkToSMMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowShareCloudLinkToWCMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowCopyCloudLinkToClipboardMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowNewFolderMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsShowSignPDFFilesMenuItem { get { return Flag(); } set { Flag(value); } }
        public bool IsNewSubMenuItemOpen { get { return Flag(); } set { Flag(value); } }
        public bool IsExplorerSubMenuItemOpen { get { return Flag(); } set { Flag(value); } }
        public bool IsShowOpenFolderInExplorerMenuItem { get { return Flag(); } set { Flag(value); } }

        /// <summary>
        /// Stopping a share is offered only for what the Shared Files root lists.
        /// </summary>
        public bool IShowStopSharingMenuItem
        {
            // Read afresh on each get: the shown folder must be the shared-files root and
            // something must be selected.
            get { return CurrentFolder != null && CurrentFolder.Entry is CloudStoragePicker.PickerEntry.VirtualSharedFilesFolder && HasItemSelected; }
        }

        /// <summary>
        /// Each header setter raises its change notice so the bound menu text follows; UndoHeader
        /// is null when there is nothing to undo.
        /// </summary>
        public string UndoHeader { get { return _undoHeader; } set { _undoHeader = value; Notify("UndoHeader"); } }
        public string DeleteHeader { get { return _deleteHeader; } set { _deleteHeader = value; Notify("DeleteHeader"); } }
        public string ScheduleDeletionHeader { get { return _scheduleDeletionHeader; } set { _scheduleDeletionHeader = value; Notify("ScheduleDeletionHeader"); } }

        /// <summary>
        /// These setters drop the value; ShowColumn raises the notices that make bindings read
        /// these getters again.
        /// </summary>
        public Visibility TypeColumnVisibility { get { return ColumnVisibility(Column(TableViewColumnsPropertyName.Column_Type)); } set { } }
        public Visibility DateColumnVisibility { get { return ColumnVisibility(Column(TableViewColumnsPropertyName.Column_Date_Modified)); } set { } }
        public Visibility SizeColumnVisibility { get { return ColumnVisibility(Column(TableViewColumnsPropertyName.Column_Size)); } set { } }
        public Visibility AttributesColumnVisibility { get { return ColumnVisibility(Column(TableViewColumnsPropertyName.Column_Attributes)); } set { } }

        protected Visibility ColumnVisibility(TColumns column)
        {
            // Visible when any of the column's bits is set in _columns; e.g. with Type and Size
            // shown, Type reads Visible and Attributes reads Collapsed.
            return (Bits(_columns) & Bits(column)) != 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public ObservableCollection<FrameworkElement> OpenWithMenuItems { get; private set; }

        public ObservableCollection<FrameworkElement> NewMenuItems { get; private set; }

        #region what the menu shows

        /// <summary>
        /// Sets what the list's menu offers for the selection (the entry right-clicked among it).
        /// </summary>
        protected void ShowCloudViewMenuItems(TEntry entry)
        {
            // The selection is read once here, so every flag below is worked out from the same
            // entries.
            var selected = SelectedEntries;
            bool any = selected.Count > 0;
            bool single = selected.Count == 1;
            // file is set only when exactly one file is selected; with two or more entries, the
            // file-only items (open as zip, edit, print, schedule) are hidden.
            var file = single ? selected[0] as TFile : null;
            // A local folder is a single selected folder with a file-system path; only then can it
            // be mapped as a drive or opened in Explorer.
            bool localFolder = single && selected[0] is TFolder && !string.IsNullOrEmpty(selected[0].Entry.SystemPath);
            // cloud is true when the page is on a picker of type Picker; the share-link items are
            // offered only then.
            bool cloud = WpfNavigator.Picker != null && WpfNavigator.Picker.Type == PickerType.Picker;
            IsShowOpenMenuItem = any;
            // For a single file exactly one of these two shows: Open zip for a name
            // ValidateZipFile accepts, Open as zip for any other name.
            IsShowOpenAsZipFileMenuItem = file != null && !FilesOpUtils.ValidateZipFile(file.Name);
            IsShowOpenZipMenuItem = file != null && FilesOpUtils.ValidateZipFile(file.Name);
            // Open file location is offered only in a search's results, where the entry's own
            // folder is not the one shown.
            IsShowOpenFileLocationMenuItem = any && CurrentFolder.IsSearchFolder;
            IsShowEditMenuItem = file != null && file.SupportEdit;
            IsShowPrintMenuItem = file != null && file.SupportPrint;
            IsShowAddToZipMenuItem = EnableAddToZipButton = any;
            IsShowReplaceFilesWithZippedFilesMenuItem = any && IsAllSelectedItemsSupportDelete();
            // The PDF items follow IsPDFFileSufficient, which leaves selected folders out of its
            // count.
            IsShowCombinePDFFilesMenuItem = IsPDFFileSufficient(TransformType.CombinePDF);
            IsShowSignPDFFilesMenuItem = IsPDFFileSufficient(TransformType.SignPDF);
            // Rename needs exactly one entry; delete and replace-with-zipped-files need every
            // selected entry to allow deletion.
            IsShowRenameMenuItem = single && IsAllSelectedItemsSupportRename();
            IsShowDeleteMenuItem = any && IsAllSelectedItemsSupportDelete();
            IsShowCopyMoveToMenuItem = CanExecuteMoveCopyAction();
            IsShowScheduleDeletionMenuItem = file != null && IsDeletionScheduleMenuSupport(file.Entry);
            // Pin is offered only for a single folder whose picker entry says it can be pinned.
            IsShowPinMenuItem = single && selected[0] is TFolder && selected[0].Entry.CanbePin;
            IsShowMapAsDriveMenuItem = localFolder;
            // Unmap does not depend on the selection: it shows whenever any drive in
            // DriveMapper.AllDrives is mapped.
            IsShowUnmapAsDriveMenuItem = DriveMapper.AllDrives.Any(DriveMapper.IsDriveMapped);
            // The share-link items need a cloud picker and one entry that supports share links;
            // the WC item further needs the host's charms-share check to pass.
            IsShowShareCloudLinkMenuItem = IsShowCopyCloudLinkToClipboardMenuItem = cloud && single && selected[0].SupportShareLink;
            IsShowShareCloudLinkToEmailMenuItem = IsShowShareCloudLinkToIMMenuItem = IsShowShareCloudLinkToSMMenuItem = IsShowShareCloudLinkMenuItem;
            IsShowShareCloudLinkToWCMenuItem = IsShowShareCloudLinkMenuItem && RootContext.Callback.CheckShareWindowsCharmsSupport();
            IsShowShareMenuItem = IsShowZipAndShareMenuItem = any;
            // New folder is offered only with nothing selected, and only when the shown folder
            // allows new folders.
            IsShowNewFolderMenuItem = !any && CanExecuteNewFolderAction();
            IsShowOpenFolderInExplorerMenuItem = localFolder;
            // Properties follows the right-clicked entry passed in, not the whole selection.
            IsShowPropertiesMenuItem = IsShowProperties(entry);
            IsShowUndoMenuItem = CanExecuteUndoAction();
            // The header names the last undoable action, or is null when there is nothing to undo.
            UndoHeader = UndoContext.Last == null ? null : UndoContext.Last.ActionName;
        }

        public void ShowOrHideTreeViewMenuItem(TEntry entry)
        {
            // A tree row counts as a folder only if it is a TFolder with a picker entry; otherwise
            // these four items are hidden. Only five flags are set here, and the rest keep their
            // last values.
            bool folder = entry is TFolder && entry.Entry != null;
            IsShowNewFolderMenuItem = folder && ((TFolder)entry).SupportNewFolder;
            IsShowRenameMenuItem = folder && entry.SupportRename;
            IsShowDeleteMenuItem = folder && entry.SupportDelete;
            IsShowPinMenuItem = folder && entry.Entry.CanbePin;
            IsShowPropertiesMenuItem = IsShowProperties(entry);
        }

        public bool IsShowProperties(TEntry entry)
        {
            // False for null, for fake rows and for rows without a picker entry.
            return entry != null && !entry.IsFake && entry.Entry != null;
        }

        public bool IsAllSelectedItemsSupportDelete()
        {
            var selected = SelectedEntries;
            // The Count check is needed because All is true on an empty list; without it, an empty
            // selection would offer delete.
            return selected.Count > 0 && selected.All(e => e.Entry != null && e.SupportDelete);
        }

        public bool IsAllSelectedItemsSupportRename()
        {
            var selected = SelectedEntries;
            return selected.Count > 0 && selected.All(e => e.Entry != null && e.SupportRename);
        }

        public bool IsSelectedIncludeShared2MeFolder()
        {
            // Matched by ID suffix: a folder whose ID ends with the splitter plus the shared-to-me
            // folder id, compared ordinally and so case-sensitively.
            return SelectedEntries.Any(e => e is TFolder && e.ID.EndsWith(Utils.SPLITTERCHAR + Utils.CLDID_SHARED2MEFOLDER, StringComparison.Ordinal));
        }

        public bool IsSelectedIncludeSharedWithMeFile()
        {
            // Also true whenever Shared2MeRoot is set, whatever is selected.
            return SelectedEntries.Any(e => e.ID.EndsWith(Utils.SPLITTERCHAR + Utils.CLDID_SHAREDITEM, StringComparison.Ordinal)) || Shared2MeRoot != null;
        }

        /// <summary>
        /// Whether the selected files suit the PDF conversion: from PDF and signing take PDFs only,
        /// combining takes two PDFs or more, the others any file.
        /// </summary>
        public bool IsPDFFileSufficient(TransformType transformType)
        {
            // Only files count; selected folders are neither PDFs nor files here.
            var files = SelectedEntries.OfType<TFile>().ToList();
            // The extension is compared without case, so "a.PDF" counts; e.g. a.pdf, b.pdf and
            // c.txt give 2 PDFs out of 3 files, so combine and sign are both refused.
            int pdfs = files.Count(f => string.Equals(Path.GetExtension(f.Name), ".pdf", StringComparison.OrdinalIgnoreCase));
            switch (transformType)
            {
                case TransformType.ConvertFromPDF:
                case TransformType.SignPDF:
                    return pdfs > 0 && pdfs == files.Count;
                case TransformType.CombinePDF:
                    // Combining needs at least two PDFs and no other files: a.pdf with b.pdf
                    // passes, a.pdf alone does not.
                    return pdfs > 1 && pdfs == files.Count;
                default:
                    // Any other transform takes a selection holding at least one file.
                    return files.Count > 0;
            }
        }

        public bool IsDeletionScheduleMenuSupport(IPickerEntry entry)
        {
            // Only files can be scheduled for deletion, and only when the host supports it.
            return entry is IPickerFile && RootContext.Callback.IsScheduleDeletionSupport();
        }

        public bool CheckIsAuthorized()
        {
            var picker = WpfNavigator.Picker;
            // No picker, a non-cloud picker or an authorized account all pass. Otherwise the page
            // goes back to the root view and false tells the caller to stop.
            if (picker == null || picker.Type != PickerType.Picker || PickerManager.Instance.IsAuthorized(picker.PickerAuthId))
                return true;
            BackFilePaneRootViewAction();
            return false;
        }

        /// <summary>
        /// A frequent folder that is gone is taken off the list (told when showPrompt); true then.
        /// </summary>
        public bool CheckFolderExistWithinFrequentFolder(bool isNeedCancel, bool isShowPromptDialog)
        {
            // Only the first selected entry is checked.
            var entry = SelectedEntries.FirstOrDefault();
            // Nothing happens outside the frequent-folders list, without a selection, for an entry
            // with no system path, or while its directory still exists.
            if (!(CurrentFolder.Entry is CloudStoragePicker.PickerEntry.VirtualFrequentPickerFolder) || entry == null
                || string.IsNullOrEmpty(entry.Entry.SystemPath) || Directory.Exists(entry.Entry.SystemPath))
                return false;
            if (isShowPromptDialog)
                FlatMessageWindows.DisplayWarningMessage(Owner, string.Format(Properties.Resources.WARNING_FOLDER_NOT_EXIST, entry.Name));
            // The entry is taken off the shown folder's Entries, so it leaves the list.
            CurrentFolder.Entries.Remove(entry);
            return true;
        }

        public Task CheckFolderExistWithinFrequentFolderTask()
        {
            // The check runs synchronously, with its warning, before the task is returned.
            CheckFolderExistWithinFrequentFolder(false, true);
            return Task.Factory.CompletedTask();
        }

        public ListBoxItem ChoseOpenContextMenuItem()
        {
            // Null when nothing is selected, or when the list has no generated container for the
            // item, since ContainerFromItem returns null then.
            return FilesSortListBox.SelectedItem == null ? null : FilesSortListBox.ItemContainerGenerator.ContainerFromItem(FilesSortListBox.SelectedItem) as ListBoxItem;
        }

        public void OnClosed(object sender, RoutedEventArgs e)
        {
            IsContextMenuOpen = false;
        }

        public void InitNewSubMenuItems()
        {
            // The list is cleared first so repeated openings do not stack duplicate items; without
            // the new-folder right, the submenu stays empty.
            NewMenuItems.Clear();
            if (CanExecuteNewFolderAction())
                NewMenuItems.Add(new MenuItem { Header = CloudStoragePicker.Properties.Resources.NEW_FOLDER_NAME, Command = ContextMenuCommands.NewFolderCommand });
        }

        #endregion

        #region open

        public bool FilesListBoxEnterCanExecuteAction()
        {
            return SelectedEntries.Count > 0;
        }

        public void FilesListBoxEnterExecuteAction()
        {
            OpenExecuteAction();
        }

        public void FilesListBoxTabExecuteAction()
        {
            // Tab moves focus to the tree only when the tree exists and is visible; otherwise
            // nothing happens.
            if (FilesTreeView != null && FilesTreeView.IsVisible)
                FilesTreeView.Focus();
        }

        public void OpenExecuteAction()
        {
            OpenExecuteAction(SelectedEntries);
        }

        /// <summary>
        /// A folder is opened in the page; archives are opened by the host; other files of this
        /// computer with their program, other files through the host.
        /// </summary>
        public void OpenExecuteAction(List<TEntry> entries)
        {
            // A folder wins: if any folder is selected, the first one is opened in the page and
            // the selected files are left alone.
            var folder = entries.OfType<TFolder>().FirstOrDefault();
            if (folder != null)
            {
                WpfNavigator.NavigateToFolder(folder, null, null, FolderListActionEnum.GotoFolder);
                return;
            }
            var files = entries.OfType<TFile>().ToList();
            // All archives go to the host together, in one DownloadList, as an OpenZipFile
            // request.
            var archives = files.Where(f => FilesOpUtils.ValidateZipFile(f.Name)).ToList();
            if (archives.Count > 0)
                RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.OpenZipFile, new DownloadList(archives.Select(f => new DownloadItem(f.Picker, f.Entry.Entry, string.Empty)).ToArray()));
            // The rest are opened one by one. E.g. selecting a.zip, b.txt with a system path and
            // c.doc without one sends a.zip to the host, starts b.txt with its program and hands
            // c.doc to the host's quick-access open.
            foreach (var file in files.Except(archives))
            {
                if (!string.IsNullOrEmpty(file.Entry.SystemPath))
                    Run(file.Entry.SystemPath, null);
                else
                    RootContext.Callback.OnFilePaneOpenByQuickAccess(MenuItemOperation.AddButton, CreateSingleDownloadList(file));
            }
        }

        public void OpenAsZipExecuteAction()
        {
            var file = SelectedEntries.OfType<TFile>().FirstOrDefault();
            if (file != null)
                RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.OpenZipFile, CreateSingleDownloadList(file));
        }

        public void OpenWithExecuteAction(string command)
        {
            // The path is quoted so that a path with spaces stays one argument; entries with no
            // system path are skipped.
            foreach (var entry in SelectedEntries.Where(e => !string.IsNullOrEmpty(e.Entry.SystemPath)))
                Run(command, null, "\"" + entry.Entry.SystemPath + "\"");
        }

        public void ExplorerExecuteAction(string command)
        {
            // Here command is the shell verb run on each entry's own path, not a program.
            foreach (var entry in SelectedEntries.Where(e => !string.IsNullOrEmpty(e.Entry.SystemPath)))
                Run(entry.Entry.SystemPath, command);
        }

        public void EditExecuteAction(TEntry entry)
        {
            // A null entry means the first selected one; nothing is run without edit support or a
            // file-system path.
            entry = entry ?? SelectedEntries.FirstOrDefault();
            if (entry != null && entry.SupportEdit && !string.IsNullOrEmpty(entry.Entry.SystemPath))
                Run(entry.Entry.SystemPath, "edit");
        }

        public void PrintExecuteAction(TEntry entry)
        {
            // Same rules as edit, with the print verb.
            entry = entry ?? SelectedEntries.FirstOrDefault();
            if (entry != null && entry.SupportPrint && !string.IsNullOrEmpty(entry.Entry.SystemPath))
                Run(entry.Entry.SystemPath, "print");
        }

        public void OpenFolderInExplorerExecuteAction()
        {
            // The first selected folder is used, or else the folder shown; a folder without a
            // system path opens nothing.
            var folder = SelectedEntries.OfType<TFolder>().FirstOrDefault() ?? CurrentFolder;
            if (!string.IsNullOrEmpty(folder.Entry.SystemPath))
                Run("explorer.exe", null, "\"" + folder.Entry.SystemPath + "\"");
        }

        /// <summary>
        /// A search's entry shown in its folder.
        /// </summary>
        public void OpenFileLocationExecuteAction()
        {
            var entry = SelectedEntries.FirstOrDefault();
            if (entry == null || entry.Entry.Parent == null)
                return;
            // The search is left first, with true, so the search folder is not listed again before
            // the page goes to the entry's parent.
            WpfNavigator.OnExitSearch(true);
            // The parent is wrapped as a page folder and listed, with the entry's ID handed on as
            // the entry to select; GotoFolder puts it in the back history.
            WpfNavigator.NavigateToFolder(NewFolder(entry.Entry.Parent), null, new[] { entry.ID }, FolderListActionEnum.GotoFolder);
        }

        protected void Run(string file, string verb, string arguments = null)
        {
            try
            {
                // UseShellExecute lets file be a document as well as a program; an empty verb runs
                // its default action, and null arguments become empty.
                Process.Start(new ProcessStartInfo(file, arguments ?? string.Empty) { Verb = verb ?? string.Empty, UseShellExecute = true });
            }
            catch (Exception ex)
            {
                // Start failures go to HandleException instead of escaping the menu command.
                HandleException(ex);
            }
        }

        public void InsideZipFileExecuteAction(SearchInsideZipFileOperation operation)
        {
            RootContext.Callback.OperationIndideFileForSearch(operation, SelectedDownloadList());
        }

        #endregion

        #region zip, convert, share

        public void AddToZipExecuteAction()
        {
            // Authorization is checked first; an unauthorized picker sends the page back to the
            // root view and nothing is zipped.
            if (CheckIsAuthorized() && SelectedEntries.Count > 0)
                RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.AddToZipFile, SelectedDownloadList());
        }

        /// <summary>
        /// A shortcut's target added to a zip.
        /// </summary>
        public void AddTargetToZipExecuteAction()
        {
            var list = FilesSortListBox.CreateDownloadListForSelectedLinkFile();
            // Nothing is sent when the list built from the selected shortcut is empty.
            if (list.Count > 0)
                RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.AddToZipFile, list);
        }

        public void ReplaceFilesWithZippedFilesExecuteAction(bool isReplaceZipsWithFileContent)
        {
            RootContext.Callback.ReplaceFilesWithZippedFiles(isReplaceZipsWithFileContent);
        }

        public void CombinePDFFilesExecuteAction()
        {
            // The transform is passed by its int value.
            FilePaneTransform((int)TransformType.CombinePDF);
        }

        public void SignPDFFilesExecuteAction()
        {
            FilePaneTransform((int)TransformType.SignPDF);
        }

        public void ZipAndShareExecuteAction() => RootContext.Callback.OnZipAndShareExecute();
        public void CreateAQuavoTorJobExecuteAction() => RootContext.Callback.OnCreateAQuavoTorJobExecute();
        public void ShareCloudLinkToEmailExecuteAction() => RootContext.Callback.ShareCloudLinkToEmail();
        public void ShareCloudLinkToIMExecuteAction() => RootContext.Callback.ShareCloudLinkToIM();
        public void ShareCloudLinkToSMExecuteAction() => RootContext.Callback.ShareCloudLinkToSM();
        public void ShareCloudLinkToWCExecuteAction() => RootContext.Callback.ShareCloudLinkToWC();
        public void ShareCloudLinkToClipboardExecuteAction() => RootContext.Callback.ShareCloudLinkToClipboard();

        /// <summary>
        /// Stops sharing the files of the Shared Files root (taken off its list).
        /// </summary>
        public void StopShareExecuteAction(List<TEntry> entries)
        {
            // The picker entries are deleted in one call, and the continuation runs on the
            // captured synchronization context so it may change the shown list.
            _executor(() => entries.Select(e => e.Entry).ToArray().Delete().ContinueWith(task =>
            {
                // The entries are taken off the shown folder first; GetResult then rethrows any
                // failure to the executor.
                foreach (var entry in entries)
                    CurrentFolder.Entries.Remove(entry);
                task.GetAwaiter().GetResult();
            }, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 0, 0));
        }

        #endregion

        #region pins, drives, properties, deletion schedule

        public void PinToQuickAccessExecuteAction()
        {
            // Only selected folders are pinned; selected files are skipped.
            foreach (var folder in SelectedEntries.OfType<TFolder>())
                Pin(folder);
        }

        public void PinLocationToQuickAccessExecuteAction()
        {
            Pin(CurrentFolder);
        }

        private static void Pin(TEntry entry)
        {
            FilePaneCloudOperations.Pin(entry.Entry);
        }

        public void RemoveFromFrequentFoldersExecuteAction()
        {
            // This only takes the entries off the shown folder's Entries collection.
            foreach (var entry in SelectedEntries)
                CurrentFolder.Entries.Remove(entry);
        }

        /// <summary>
        /// Maps the selected folder of this computer as a drive the user picks.
        /// </summary>
        public void MapAsDriveExecuteAction()
        {
            var folder = SelectedEntries.OfType<TFolder>().FirstOrDefault();
            // A selected folder with a file-system path is needed.
            if (folder == null || string.IsNullOrEmpty(folder.Entry.SystemPath))
                return;
            var dialog = MapDriveDialog(folder.Entry.SystemPath);
            // The dialog is centered on the host and then shown modally.
            CenterOnHost(dialog);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Unmaps the drives the pane mapped.
        /// </summary>
        public void ContextMenuUnmapAsDriveExecuteAction()
        {
            // Every drive that DriveMapper reports as mapped is unmapped, whatever is selected.
            foreach (var drive in DriveMapper.AllDrives.Where(DriveMapper.IsDriveMapped))
                DriveMapper.UnmapDrive(drive);
        }

        public void PropertiesExecuteAction(TFolder wpfCloudFolder = null)
        {
            // The folder given comes first, then the first selected entry, then the folder shown.
            TEntry entry = wpfCloudFolder ?? SelectedEntries.FirstOrDefault() ?? CurrentFolder;
            if (!IsShowProperties(entry))
                return;
            FilePropertiesMessageBox.ShowDialog(Owner, FilePaneCloudOperations.PropertiesOf(entry.Entry));
        }

        public void ScheduleDeletionExecuteAction()
        {
            var list = SelectedDownloadList();
            // The flag passed is true when the host does not yet report the list as a scheduled
            // entry.
            RootContext.Callback.OnAddChangeScheduleDeletionExecute(list, !RootContext.Callback.IsDeletionScheduleEntry(list));
        }

        public void RemoveDeletionScheduleEntry(IPickerEntry entry)
        {
            // The entry is wrapped as a one-item DownloadList with an empty third field.
            RootContext.Callback.RemoveDeletionScheduleEntry(new DownloadList(new DownloadItem(entry.Picker, entry.Entry, string.Empty)));
        }

        public void UpdateDeletionSchedule(IPickerEntry oldEntry, IPickerEntry newEntry)
        {
            RootContext.Callback.UpdateDeletionScheduleEntry(new DownloadList(new DownloadItem(newEntry.Picker, newEntry.Entry, string.Empty)));
        }

        #endregion

        #region selection

        public void SelectAllExecuteAction()
        {
            FilesSortListBox.SelectAll();
        }

        public void InvertSelectExecuteAction()
        {
            // The selection is copied into a set before it is cleared, or it would be lost; e.g.
            // items A, B and C with B selected end with A and C selected.
            var selected = new HashSet<object>(FilesSortListBox.SelectedItems.Cast<object>());
            FilesSortListBox.SelectedItems.Clear();
            foreach (var item in FilesSortListBox.Items.Cast<object>().Where(item => !selected.Contains(item)).ToList())
                FilesSortListBox.SelectedItems.Add(item);
        }

        /// <summary>
        /// Selects the entries whose names match the wildcard pattern the user enters.
        /// </summary>
        public void SelectByNameExecuteAction()
        {
            var dialog = new SelectedByNameDialog();
            CenterOnHost(dialog);
            // Cancel or an empty pattern leaves the selection as it was.
            if (dialog.ShowDialog() != true || string.IsNullOrEmpty(dialog.FileNameTextBox.Text))
                return;
            // Matching ignores case, and the selection is replaced, not extended.
            var pattern = new Regex(SelectedByNameDialog.WildcardToRegex(dialog.FileNameTextBox.Text), RegexOptions.IgnoreCase);
            FilesSortListBox.SelectedItems.Clear();
            foreach (var entry in FilesSortListBox.Items.OfType<TEntry>().Where(e => pattern.IsMatch(e.Name)).ToList())
                FilesSortListBox.SelectedItems.Add(entry);
        }

        #endregion

        #region new, rename, delete, copy and move

        public bool CanExecuteNewFolderAction()
        {
            // False before any folder is shown.
            return CurrentFolder != null && CurrentFolder.SupportNewFolder;
        }

        public void NewItemExecuteAction()
        {
            // The submenu is rebuilt each time it opens, so it follows the folder shown.
            InitNewSubMenuItems();
            IsNewSubMenuItemOpen = true;
        }

        /// <summary>
        /// Makes a folder with a free name and lets the user name it.
        /// </summary>
        public void NewFolderExecuteAction()
        {
            if (!CanExecuteNewFolderAction())
                return;
            // The name is picked against the names already listed in the folder.
            string name = FilePaneCloudOperations.NewFolderName(CurrentFolder.Entries.Select(e => e.Name));
            // The folder is captured so the new entry goes into it even if the page moves on
            // before the creation ends.
            var folder = CurrentFolder;
            _executor(() => folder.CreateFolder(name).ContinueWith(task =>
            {
                // GetResult comes first, so a failed creation throws before anything is added,
                // selected or renamed.
                var created = task.GetAwaiter().GetResult();
                folder.Entries.Add(created);
                FilesSortListBox.SelectedItem = created;
                FilesSortListBox.ScrollIntoView(created);
                // The new folder is selected, scrolled into view and put straight into rename
                // mode.
                BeginRename(created);
            }, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 0, 0));
        }

        /// <summary>
        /// A new empty file of the name given (numbered when taken) in a folder of this computer.
        /// </summary>
        public void NewExecuteAction(string itemInfo)
        {
            // This works only for a folder of this computer and a non-empty name.
            if (!IsLocalFolder || string.IsNullOrEmpty(itemInfo))
                return;
            string name = FreeName(Path.GetFileNameWithoutExtension(itemInfo), Path.GetExtension(itemInfo));
            try
            {
                // A zero-byte file is written, then the listing is refreshed, without rerunning a
                // search page, so the file appears.
                File.WriteAllBytes(Path.Combine(CurrentFolder.PickerFolder.SystemPath, name), new byte[0]);
                RefreshExecuteAction(false);
            }
            catch (Exception ex)
            {
                // A failed write goes to HandleException, and no refresh happens then.
                HandleException(ex);
            }
        }

        private string FreeName(string name, string extension)
        {
            // Existing names are compared without case.
            var names = new HashSet<string>(CurrentFolder.Entries.Select(e => e.Name), StringComparer.OrdinalIgnoreCase);
            string candidate = name + extension;
            // Numbering starts at 2: with "Doc.txt" and "doc (2).txt" listed, name "Doc" and
            // extension ".txt" give "Doc (3).txt".
            for (int i = 2; names.Contains(candidate); i++)
                candidate = name + " (" + i + ")" + extension;
            return candidate;
        }

        public void CreateFolder(object fakeFolder, TextBox element)
        {
            var folder = CurrentFolder;
            // Nothing is made without a shown folder or with an empty name.
            if (folder == null || string.IsNullOrEmpty(element.Text))
                return;
            // The created folder is added to the folder captured at the start; a failure throws in
            // GetResult and adds nothing.
            _executor(() => folder.CreateFolder(element.Text).ContinueWith(task => folder.Entries.Add(task.GetAwaiter().GetResult()),
                TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 0, 0));
        }

        public void CreateFile(object fakeFile, TextBox element)
        {
            // Same rules as NewExecuteAction: local folders only, and the name is numbered when
            // already taken.
            NewExecuteAction(element.Text);
        }

        public bool CanExecuteRenameActionWithListView()
        {
            return SelectedEntries.Count == 1 && IsAllSelectedItemsSupportRename();
        }

        public void RenameExecuteActionWithListView()
        {
            if (CanExecuteRenameActionWithListView())
                BeginRename(SelectedEntries[0]);
        }

        private void BeginRename(TEntry entry)
        {
            // The old name is kept for Return, Escape and a failed rename to restore.
            _nameBeforeEdit = entry.Name;
            entry.IsEditingNameMode = true;
            EditManager.Start();
        }

        /// <summary>
        /// Ends the list's rename in progress with the name typed (the edit box writes it to the entry).
        /// </summary>
        private void FinishEdit()
        {
            // The entry still in editing mode is the one being renamed; if there is none, only the
            // edit manager is stopped.
            var entry = FilesSortListBox == null ? null : FilesSortListBox.Items.OfType<TEntry>().FirstOrDefault(e => e.IsEditingNameMode);
            if (entry != null)
                EditTextBoxReturnExecuteAction(entry);
            EditManager.Stop();
        }

        public void EditTextBoxReturnExecuteAction(object entry)
        {
            var cloudEntry = entry as TEntry;
            if (cloudEntry == null || !cloudEntry.IsEditingNameMode)
                return;
            // Edit mode is turned off first, so a second call for the same entry, e.g. from
            // FinishEdit, returns at the check above.
            cloudEntry.IsEditingNameMode = false;
            string newName = cloudEntry.Name;
            // An empty or unchanged name restores the old one and renames nothing.
            if (string.IsNullOrEmpty(newName) || newName == _nameBeforeEdit)
            {
                cloudEntry.Name = _nameBeforeEdit;
                return;
            }
            Rename(cloudEntry, newName, CurrentFolder);
        }

        public void EditTextBoxEscapeExecuteAction(TextBox editNameTextBox)
        {
            var entry = editNameTextBox.DataContext as TEntry;
            if (entry != null)
            {
                // Escape restores the name saved by BeginRename and leaves edit mode without
                // renaming.
                entry.Name = _nameBeforeEdit;
                entry.IsEditingNameMode = false;
            }
            EditManager.Stop();
        }

        public void RenameEntry(TEntry entry, TextBox element)
        {
            Rename(entry, element.Text, CurrentFolder);
        }

        /// <summary>
        /// Renames the entry; the panes showing it are told (FilePaneNotifier), a failure puts the
        /// old name back.
        /// </summary>
        private void Rename(TEntry entry, string newName, TFolder parent)
        {
            // The ID is captured before the rename runs, so the panes are told the ID from before
            // the call.
            string oldId = entry.ID;
            // If no edit began here, the entry's current name is the one restored on failure.
            string oldName = _nameBeforeEdit ?? entry.Name;
            _executor(() => entry.Rename(Owner, newName).ContinueWith(task =>
            {
                // A failed or cancelled rename puts the old name back; only a completed one is
                // announced to the other panes.
                if (task.Status != TaskStatus.RanToCompletion)
                    entry.Name = oldName;
                else
                    NotifyRenamed(parent, oldId, entry);
                // Editing stops either way; GetResult then rethrows a failure to the executor.
                EditManager.Stop();
                task.GetAwaiter().GetResult();
            }, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 0, 0));
        }

        public bool CanExecuteDeleteActionWithListView()
        {
            return IsAllSelectedItemsSupportDelete();
        }

        public void DeleteExecuteActionWithListView()
        {
            Delete(SelectedEntries, false);
        }

        public void PermanentlyDeleteExecuteActionWithListView()
        {
            Delete(SelectedEntries, true);
        }

        public void PreviewDeleteExecuteAction()
        {
            // The previewed entry is deleted on its own, with the same checks and confirmation.
            var preview = FilesSortListBox.PreviewItem;
            if (preview != null)
                Delete(new List<TEntry> { preview }, false);
        }

        /// <summary>
        /// After the user confirms: to the recycle bin where the entries can go there (unless
        /// permanently), else deleted; the folder's list and the panes showing it follow.
        /// </summary>
        private void Delete(List<TEntry> entries, bool permanently)
        {
            // Every entry must have a picker entry and allow deletion, and then the user must
            // confirm; the message differs for permanent deletion.
            if (entries.Count == 0 || !entries.All(e => e.Entry != null && e.SupportDelete)
                || !FlatMessageWindows.DisplayConfirmationMessage(Owner, permanently ? Properties.Resources.DELETE_PERMANENTLY_FILE_FOLDER_CONFIRM : CloudStoragePicker.Properties.Resources.DELETE_FILE_FOLDER_CONFIRM))
                return;
            // The parent and the entries are captured so later navigation or selection changes do
            // not alter what is removed.
            var parent = CurrentFolder;
            var array = entries.ToArray();
            _executor(() => FilePaneCloudOperations.Delete(array.Select(e => e.Entry).ToArray(), Owner, permanently).ContinueWith(task =>
            {
                // GetResult comes first: on failure it throws, so no pane is told and nothing
                // leaves the list.
                task.GetAwaiter().GetResult();
                NotifyDeleted(parent, array);
                foreach (var entry in array)
                    parent.Entries.Remove(entry);
            }, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 0, 0));
        }

        public bool CanExecuteMoveCopyAction()
        {
            var selected = SelectedEntries;
            // Each selected entry needs copy or move support; an empty selection gives false.
            return selected.Count > 0 && selected.All(e => e.Entry != null && (e.SupportCopy || e.SupportMove));
        }

        /// <summary>
        /// Copies or moves the selection to a folder the user picks on this computer.
        /// </summary>
        public void MoveCopyToExecuteAction(SavePickerAction action)
        {
            if (!CanExecuteMoveCopyAction())
                return;
            // action is passed by ref, so the picker may change it; the entries are moved only
            // when it comes back as MoveHere.
            var destination = SelectFolderPicker(WpfNavigator.Picker, ref action) as IPickerFolder;
            if (destination != null)
                MoveCopy(SelectedEntries.ToArray(), NewFolder(destination), action == SavePickerAction.MoveHere);
        }

        public bool CanExecuteRedoAction()
        {
            return false;
        }

        /// <summary>
        /// The pane keeps no redo (UndoContext undoes only).
        /// </summary>
        public void RedoExecuteAction()
        {
        }

        public bool CopyPathToClipboard()
        {
            // Each entry gives its file-system path, or its FullPath when it has none.
            var paths = SelectedEntries.Select(e => string.IsNullOrEmpty(e.Entry.SystemPath) ? e.FullPath : e.Entry.SystemPath).ToArray();
            if (paths.Length == 0)
                return false;
            // One path per line.
            Clipboard.SetText(string.Join(Environment.NewLine, paths));
            return true;
        }

        /// <summary>
        /// Shortcuts in a folder of this computer to the files on the clipboard.
        /// </summary>
        public bool PasteShortcutFromClipboard()
        {
            // A folder of this computer and a file-drop list on the clipboard are both needed;
            // otherwise the result is false and nothing is made.
            if (!IsLocalFolder || !Clipboard.ContainsFileDropList())
                return false;
            foreach (string path in Clipboard.GetFileDropList())
            {
                var link = (ShellAPI.IShellLinkW)new ShellAPI.ShellLink();
                // The shortcut is named after the file with ".lnk" appended, e.g. "a.txt" gives
                // "a.txt.lnk", and saved in the folder shown.
                link.SetPath(path);
                ((ShellAPI.IPersistFile)link).Save(Path.Combine(CurrentFolder.PickerFolder.SystemPath, Path.GetFileName(path) + ".lnk"), true);
            }
            // The folder is refreshed once, after all links are made, without rerunning a search.
            RefreshExecuteAction(false);
            return true;
        }

        public bool CanExecuteWipeAction()
        {
            return IsAllSelectedItemsSupportDelete();
        }

        public bool CanExecutePropertiesAction()
        {
            // Same fallback as PropertiesExecuteAction: the first selected entry, or else the
            // folder shown.
            return IsShowProperties(SelectedEntries.FirstOrDefault() ?? CurrentFolder);
        }

        public bool CanExecuteEditAction()
        {
            var selected = SelectedEntries;
            // Exactly one selected file, and it must support editing.
            return selected.Count == 1 && selected[0] is TFile && selected[0].SupportEdit;
        }

        #endregion

        #region refresh

        public void RefreshExecuteAction(bool refreshSearchPage = true)
        {
            if (CurrentFolder == null)
                return;
            // A search page is not relisted: it is searched again by its name, and only when
            // refreshSearchPage is set.
            if (CurrentFolder.IsSearchFolder)
            {
                if (refreshSearchPage)
                    RefreshSearchAction(CurrentFolder.SearchName);
                return;
            }
            // The selected IDs are passed so the same entries are selected again once the new
            // listing ends.
            var selected = SelectedEntries.Select(e => e.ID).ToArray();
            // The folder is neither treated as new nor added to the history, and the Refresh
            // action makes the navigator list it anew, cancelling any listing in progress.
            WpfNavigator.FolderListAndFocus(CurrentFolder, selected, false, false, null, FolderListActionEnum.Refresh);
        }

        public void RefreshAfterReplaceExecuteAction()
        {
            // False, so a replace does not rerun a search page.
            RefreshExecuteAction(false);
        }

        #endregion

        #region view, sort, columns

        public void ViewByTallRowsExcuteAction() => ViewByExcuteAction(View(ViewPropertyName.TallRows));
        public void ViewByTableExcuteAction() => ViewByExcuteAction(View(ViewPropertyName.Table));
        public void ViewByIconExcuteAction() => ViewByExcuteAction(View(ViewPropertyName.Icon));

        /// <summary>
        /// Shows the list in the view (kept for the next start) and tells the host.
        /// </summary>
        public void ViewByExcuteAction(TViewProperty viewProperty)
        {
            ChangeListView(viewProperty);
            // The view's int value is stored under the host's global key for the next start, and
            // then the host is told.
            PickerRegeditOperation.SetWpfDefaultViewProperty(Bits(viewProperty), HostApp.GlobalKey);
            RootContext.Callback.OnFilePaneSetViewExecute(Bits(viewProperty));
        }

        private void ChangeListView(TViewProperty viewProperty)
        {
            // The view is recorded on the root context even when no list has been handed in yet.
            RootContext.ViewPropertyName = viewProperty;
            if (FilesSortListBox != null)
                FilesSortListBox.ChangeView(viewProperty);
        }

        public void SortByNameExecuteAction() => SortByExecuteAction(Sort(SortPropertyName.Name));
        public void SortByDateExecuteAction() => SortByExecuteAction(Sort(SortPropertyName.Time));
        public void SortByTypeExecuteAction() => SortByExecuteAction(Sort(SortPropertyName.Type));
        public void SortBySizeExecuteAction() => SortByExecuteAction(Sort(SortPropertyName.Size));
        public void SortByAttributesExecuteAction() => SortByExecuteAction(Sort(SortPropertyName.Attributes));

        public void SortByAscendingExecuteAction()
        {
            // The sort property is kept; only the direction changes.
            _sortAscending = true;
            SetListBoxCustomSort();
            RootContext.Callback.OnFilePaneSortAscendingExecute();
        }

        public void SortByDescendingExecuteAction()
        {
            _sortAscending = false;
            SetListBoxCustomSort();
            RootContext.Callback.OnFilePaneSortyDescendingExecute();
        }

        public void SortByExecuteAction(TSortProperty sortProperty, bool isCloudPageLoad = false)
        {
            _sortProperty = sortProperty;
            SetListBoxCustomSort();
            // While the page loads, the sort is applied without telling the host.
            if (!isCloudPageLoad)
                RootContext.Callback.OnFilePaneSortColumnExecute(Bits(sortProperty));
        }

        /// <summary>
        /// Sorts the list by the chosen property (folders first, as the shared comparer does).
        /// </summary>
        public void SetListBoxCustomSort()
        {
            // view is null without a list or items; CustomSort exists only on ListCollectionView,
            // so any other view is left as it is.
            var view = FilesSortListBox == null || FilesSortListBox.ItemsSource == null ? null : CollectionViewSource.GetDefaultView(FilesSortListBox.ItemsSource) as ListCollectionView;
            // A new comparer is set each time with the current property and direction, and setting
            // CustomSort makes the view sort again.
            if (view != null)
                view.CustomSort = new FilesSortListBoxComparer(_sortProperty, _sortAscending);
        }

        public void ColumnsTypeExecuteAction() => ColumnsByExecuteAction(Column(TableViewColumnsPropertyName.Column_Type));
        public void ColumnsSizeExecuteAction() => ColumnsByExecuteAction(Column(TableViewColumnsPropertyName.Column_Size));
        public void ColumnsDateNoneExecuteAction() => ColumnsDateExecuteAction(Column(TableViewColumnsPropertyName.Column_Date_None));
        public void ColumnsDateModifiedExecuteAction() => ColumnsDateExecuteAction(Column(TableViewColumnsPropertyName.Column_Date_Modified));
        public void ColumnsDateCreatedExecuteAction() => ColumnsDateExecuteAction(Column(TableViewColumnsPropertyName.Column_Date_Created));
        public void ColumnsDateTakenExecuteAction() => ColumnsDateExecuteAction(Column(TableViewColumnsPropertyName.Column_Date_Taken));
        public void ColumnsAttributesExecuteAction() => ColumnsByExecuteAction(Column(TableViewColumnsPropertyName.Column_Attributes));

        /// <summary>
        /// Shows the column when hidden and hides it when shown.
        /// </summary>
        public void ColumnsByExecuteAction(TColumns name, bool isFromRibbon = false)
        {
            // This toggles the column: it is shown when none of its bits is set, and hidden
            // otherwise.
            ColumnsExecuteAction(name, (Bits(_columns) & Bits(name)) == 0, isFromRibbon);
        }

        /// <summary>
        /// One date column at a time: the others are hidden (Date_None shows none).
        /// </summary>
        public void ColumnsDateExecuteAction(TColumns date, bool isShow = true, bool isFromRibbon = false)
        {
            // Every date column is hidden except the one asked for, which is shown only when
            // isShow is set.
            foreach (var other in new[] { TableViewColumnsPropertyName.Column_Date_Modified, TableViewColumnsPropertyName.Column_Date_Created, TableViewColumnsPropertyName.Column_Date_Taken })
                ShowColumn(Column(other), isShow && (int)other == Bits(date));
            // Date_None is passed with isShow false, so its bits are cleared and no date column
            // shows; e.g. Date_Created hides Modified and Taken and shows Created.
            ColumnsExecuteAction(date, isShow && Bits(date) != (int)TableViewColumnsPropertyName.Column_Date_None, isFromRibbon);
        }

        /// <summary>
        /// Shows or hides the table's column (kept for the next start; the host is told unless
        /// the ribbon asked).
        /// </summary>
        public void ColumnsExecuteAction(TColumns column, bool isShow, bool isFromRibbon = false)
        {
            ShowColumn(column, isShow);
            // The whole column set is stored, not just this change.
            PickerRegeditOperation.SetWpfDefaultColumnsProperty(Bits(_columns), HostApp.GlobalKey);
            if (!isFromRibbon)
                RootContext.Callback.OnFilePaneSetColumnsExecute();
        }

        public void ShowColumn(TColumns column, bool isShow)
        {
            // The column's bits are set or cleared; e.g. with Type and Size shown, hiding Size
            // leaves Type. The result passes through TableViewColumnsPropertyName because the
            // versions' enums share their numbers.
            _columns = Column((TableViewColumnsPropertyName)(isShow ? Bits(_columns) | Bits(column) : Bits(_columns) & ~Bits(column)));
            // The list's own layout is updated when the list exists.
            if (FilesSortListBox != null)
                FilesSortListBox.ShowColumn(column, isShow);
            // Bindings to the column visibilities are told to read them again.
            Notify("TypeColumnVisibility");
            Notify("DateColumnVisibility");
            Notify("SizeColumnVisibility");
            Notify("AttributesColumnVisibility");
            Notify("CloudServiceColumnVisibility");
        }

        #endregion

        #region the versions' enums (the same numbers)

        protected static int Bits(Enum value)
        {
            // Convert.ToInt32 throws OverflowException for a value beyond the int range.
            return Convert.ToInt32(value);
        }

        protected static TColumns Column(TableViewColumnsPropertyName column)
        {
            // Enum.ToObject takes any int, so combined flags that match no named member still
            // convert.
            return (TColumns)Enum.ToObject(typeof(TColumns), (int)column);
        }

        protected static TSortProperty Sort(SortPropertyName sortProperty)
        {
            return (TSortProperty)Enum.ToObject(typeof(TSortProperty), (int)sortProperty);
        }

        protected static TViewProperty View(ViewPropertyName viewProperty)
        {
            return (TViewProperty)Enum.ToObject(typeof(TViewProperty), (int)viewProperty);
        }

        #endregion
    }
}
