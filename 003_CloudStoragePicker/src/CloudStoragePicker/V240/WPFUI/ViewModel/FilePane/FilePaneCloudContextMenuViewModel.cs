/*
 * View model behind a folder page's context menus. It keeps the menu flags, headers and column
 * visibilities in a name-keyed dictionary that notifies only on real changes, and
 * ShowOrHideCloudViewMenuItem and ShowOrHideTreeViewMenuItem recompute them each time a menu
 * opens. Actions read the chosen entries through Selected (the list's items without fake entries)
 * and the folder through WpfNavigator. They then navigate or refresh in the pane, run shell verbs,
 * edit names, or pass a DownloadList to the host callback from RootContext. Sort, view and column
 * choices go to RootContext, the list, the registry helper and the host, in that order. New
 * entries and renames add or mark an entry for in-place editing under EditManager; Enter commits
 * through the page's list view model and Escape drops. Most members use FilesSortListBox,
 * EditManager and WpfNavigator without null checks, so all three must be set first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using CloudStorageService;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.V240.WPFUI.Commands.FilePane;
using CloudStoragePicker.V240.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.WPFUI;
using Res = CloudStoragePicker.Properties.Resources;
using UIObject = CloudStoragePickerPaneUI.UIObject;
using FilePropertiesMessageBox = CloudStoragePicker.V230.WPFUI.Controls.FilePropertiesMessageBox;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The menus of a folder page of the 2.40 file pane: which items its list's and tree's context
    /// menus show for what is chosen (ShowOrHide...MenuItem), and what they do: open, add to zip,
    /// pin, rename, new folder or file, delete, copy or move, properties, sort, views and columns,
    /// selection, map as a drive, share and the host's jobs. The entries are the list's selection
    /// (FilesSortListBox); the folder is the navigator's.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
#pragma warning disable 0618
    public class FilePaneCloudContextMenuViewModel : FilePaneViewModelBase, IFilePaneCloudContextMenuViewModel
#pragma warning restore 0618
    {
        /// <summary>
        /// Transform id passed unchanged to the host's OnFilePaneTransform by
        /// CombinePDFFilesExecuteAction.
        /// </summary>
        private const int CombinePdfTransform = 65;
        /// <summary>
        /// Backing store for the Get/Set properties, keyed by property name. A name not yet stored
        /// reads as its type's default: false, 0, null, or Visibility.Visible, since that enum's
        /// zero value is Visible.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        /// <summary>
        /// Created on the first read of ViewModelCommands.
        /// </summary>
        private FilePaneContextMenuCommandModel _viewModelCommands;

        public FilePaneCloudContextMenuViewModel(WpfCloudNavigator wpfNavigator, FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
#pragma warning disable 0618
            : base(filePaneViewModel, adjustPaneCursor)
#pragma warning restore 0618
        {
            WpfNavigator = wpfNavigator;
            OpenWithMenuItems = new ObservableCollection<FrameworkElement>();
            NewMenuItems = new ObservableCollection<FrameworkElement>();
            // The chained assignment stores Visible under all three column names, raising one
            // notification for each.
            TypeColumnVisibility = SizeColumnVisibility = DateColumnVisibility = Visibility.Visible;
        }

        #region state
        /// <summary>
        /// Supplies the folder shown (CurrentFolder) and its picker; most members dereference it
        /// without checking.
        /// </summary>
        public WpfCloudNavigator WpfNavigator { get; private set; }
        /// <summary>
        /// Breadcrumb list that gets the focus on Tab; it may be null, and that case is checked.
        /// </summary>
        public ListBox NavigateListBox { get; set; }
        public CloudListViewControl FilesSortListBox { get; set; }
        /// <summary>
        /// Started when a name goes into edit mode and stopped on Escape.
        /// </summary>
        public FilePaneEditManager EditManager { get; set; }
        public bool DelayPreviewChangeRefresh { get; set; }
        public ObservableCollection<FrameworkElement> OpenWithMenuItems { get; private set; }
        public ObservableCollection<FrameworkElement> NewMenuItems { get; private set; }

        public FilePaneContextMenuCommandModel ViewModelCommands
        {
            // Lazy creation, so the MenuItems built in InitNewSubMenuItems and FillOpenWith share
            // one command model with the XAML bindings.
            get { return _viewModelCommands ?? (_viewModelCommands = new FilePaneContextMenuCommandModel(this)); }
        }

        /// <summary>
        /// Each of these properties is stored in _values under its own name through
        /// CallerMemberName, so its setter notifies the view only when the value actually changes.
        /// </summary>
        public int SelectedItemsCount { get { return Get<int>(); } set { Set(value); } }
        public bool IsShowUndoMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowOpenWithMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowMapAsDriveMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowUnmapAsDriveMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowShareMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowZipAndShareMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowCombinePDFFilesMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowCreateAQuavoTorJobMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowShareCloudLinkMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowDeleteMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowScheduleDeletionMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowOpenMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowPrintMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowEditMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowRenameMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowRemoveFromFrequentFoldersMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowCopyMoveToMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowOpenAsZipFileMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowAddToZipMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowOpenFileLocationMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowReplaceZipsWithFileContentMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowReplaceFilesWithZippedFilesMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowAddTargetToZipMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsDefaultOpenItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowPinMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowPropertiesMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool EnableAddToZipButton { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowShareCloudLinkToEmailMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowShareCloudLinkToIMMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowShareCloudLinkToSMMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowShareCloudLinkToWCMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowCopyCloudLinkToClipboardMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool IsShowNewFolderMenuItem { get { return Get<bool>(); } set { Set(value); } }
        public bool HasItemSelected { get { return Get<bool>(); } set { Set(value); } }
        public bool IsContextMenuOpen { get { return Get<bool>(); } set { Set(value); } }
        public bool IsNewSubMenuItemOpen { get { return Get<bool>(); } set { Set(value); } }
        public bool IsExplorerSubMenuItemOpen { get { return Get<bool>(); } set { Set(value); } }
        public string UndoHeader { get { return Get<string>(); } set { Set(value); } }
        public string DeleteHeader { get { return Get<string>(); } set { Set(value); } }
        public string ScheduleDeletionHeader { get { return Get<string>(); } set { Set(value); } }
        public Visibility TypeColumnVisibility { get { return Get<Visibility>(); } set { Set(value); } }
        public Visibility DateColumnVisibility { get { return Get<Visibility>(); } set { Set(value); } }
        public Visibility SizeColumnVisibility { get { return Get<Visibility>(); } set { Set(value); } }

        /// <summary>
        /// Stop sharing is offered in the shared-files folder, whose entries are the user's shares.
        /// </summary>
        public bool IShowStopSharingMenuItem
        {
            // Recomputed on every read and raises no notification of its own, so the view sees a
            // new value only when it reads the property again.
            get { return CurrentFolder != null && CurrentFolder.Entry is VirtualSharedFilesFolder && HasItemSelected; }
        }

        /// <summary>
        /// The compiler fills name with the calling property's name. Before any set,
        /// SelectedItemsCount reads 0 and UndoHeader reads null.
        /// </summary>
        private T Get<T>([CallerMemberName] string name = null)
        {
            object value;
            return _values.TryGetValue(name, out value) ? (T)value : default(T);
        }

        /// <summary>
        /// Equals compares the boxed values. The first set of a name always stores and notifies,
        /// even when the value equals the default; for example, setting IsShowOpenMenuItem to false
        /// notifies once, and setting false again does nothing.
        /// </summary>
        private void Set<T>(T value, [CallerMemberName] string name = null)
        {
            object old;
            if (_values.TryGetValue(name, out old) && Equals(old, value))
                return;
            _values[name] = value;
            Notify(name);
        }

        private WpfCloudFolder CurrentFolder
        {
            get { return WpfNavigator.CurrentFolder; }
        }

        private List<WpfCloudEntry> Selected
        {
            // A new list on every read, holding WpfCloudEntry items minus fake ones (new entries
            // still being named). Callers that use the selection twice copy it into a local first.
            get { return FilesSortListBox.SelectedItems.OfType<WpfCloudEntry>().Where(entry => !entry.IsFake).ToList(); }
        }

        private IWpfCallback Callback
        {
            get { return RootContext.Callback; }
        }

        private DownloadList DownloadListOf(IEnumerable<WpfCloudEntry> entries)
        {
            // Converts to the host's DownloadList through each item's underlying picker entry.
            return FilePaneCloudOperations.DownloadListOf(entries.Select(entry => entry.Entry));
        }
        #endregion

        #region menus shown
        /// <summary>
        /// The New menu of the folder: a folder, and a text document.
        /// </summary>
        public void InitNewSubMenuItems()
        {
            // Cleared first, so a folder without new-folder support shows an empty New menu rather
            // than stale items.
            NewMenuItems.Clear();
            if (CurrentFolder == null || !CurrentFolder.SupportNewFolder)
                return;
            NewMenuItems.Add(new MenuItem { Header = Res.NEW_FOLDER_MENU, Command = ViewModelCommands.NewFolderCommand });
            // The parameter is the localized document name plus ".txt"; NewExecuteAction derives
            // the new file's name from it.
            NewMenuItems.Add(new MenuItem { Header = Res.NEW_TEXT_DOCUMENT, Command = ViewModelCommands.NewItemCommand, CommandParameter = Res.NEW_TEXT_DOCUMENT + ".txt" });
        }

        /// <summary>
        /// Sets what the list's context menu shows for the chosen entries (entry is the one the
        /// menu opened on; none: the folder's menu).
        /// </summary>
        public void ShowOrHideCloudViewMenuItem(CloudPaneListView filesSortListBox, WpfCloudEntry entry)
        {
            // Same filter as Selected, but applied to the list passed in.
            List<WpfCloudEntry> selected = filesSortListBox.SelectedItems.OfType<WpfCloudEntry>().Where(item => !item.IsFake).ToList();
            bool any = selected.Count > 0, one = selected.Count == 1;
            // chosen is the single selected entry, otherwise the entry the menu opened on. That
            // may be null, or with several selected, the row clicked.
            WpfCloudEntry chosen = one ? selected[0] : entry;
            // zips is true only when something is selected and every selected name passes
            // ValidateZipFile. So with any selection exactly one of the two Replace items shows,
            // and with none, neither does.
            bool file = chosen is WpfCloudFile, zips = any && selected.All(item => FilesOpUtils.ValidateZipFile(item.Name));
            // local means chosen has a path on this computer; edit and print need one because
            // RunVerb starts that path with a shell verb.
            bool local = chosen != null && !string.IsNullOrEmpty(chosen.SystemPath);
            // Bit mask of the host's link-sharing methods, asked for only when something is
            // selected; each ShareBy flag below is tested with &.
            int share = any ? Callback.CheckShareCloudLinkMethods() : 0;

            IsShowOpenMenuItem = IsDefaultOpenItem = any;
            IsShowOpenAsZipFileMenuItem = one && file && zips;
            // EnableAddToZipButton is set outside this method, so this item follows that button's
            // state.
            IsShowAddToZipMenuItem = any && EnableAddToZipButton;
            IsShowAddTargetToZipMenuItem = one && file && ".lnk".Equals(Path.GetExtension(chosen.Name), StringComparison.OrdinalIgnoreCase);
            IsShowReplaceZipsWithFileContentMenuItem = zips;
            IsShowReplaceFilesWithZippedFilesMenuItem = any && !zips;
            IsShowOpenWithMenuItem = one && file;
            IsShowEditMenuItem = one && local && chosen.supportEdit;
            IsShowPrintMenuItem = one && local && chosen.SupportPrint;
            IsShowRenameMenuItem = CanExecuteRenameActionWithListView();
            IsShowDeleteMenuItem = any && IsAllSelectedItemsSupportDelete();
            IsShowCopyMoveToMenuItem = CanExecuteMoveCopyAction();
            IsShowPinMenuItem = any && selected.All(item => item.Entry.CanbePin);
            IsShowPropertiesMenuItem = IsShowProperties(chosen ?? CurrentFolder);
            IsShowShareMenuItem = any && Callback.CheckShareWindowsCharmsSupport();
            IsShowZipAndShareMenuItem = IsShowCreateAQuavoTorJobMenuItem = any;
            // Link sharing needs exactly one entry that supports links and at least one method bit
            // from the host.
            IsShowShareCloudLinkMenuItem = one && chosen.SupportShareLink && share != 0;
            IsShowShareCloudLinkToEmailMenuItem = IsShowShareCloudLinkMenuItem && (share & FilePaneCloudSelection.ShareByEmail) != 0;
            IsShowShareCloudLinkToIMMenuItem = IsShowShareCloudLinkMenuItem && (share & FilePaneCloudSelection.ShareByIM) != 0;
            IsShowShareCloudLinkToSMMenuItem = IsShowShareCloudLinkMenuItem && (share & FilePaneCloudSelection.ShareBySM) != 0;
            IsShowShareCloudLinkToWCMenuItem = IsShowShareCloudLinkMenuItem && Callback.CheckShareWindowsCharmsSupport();
            IsShowCopyCloudLinkToClipboardMenuItem = IsShowShareCloudLinkMenuItem && (share & FilePaneCloudSelection.ShareToClipboard) != 0;
            IsShowScheduleDeletionMenuItem = any && IsDeletionScheduleMenuSupport(chosen.Entry);
            // The host says whether the selection is already scheduled: the header reads Change
            // when it is and Schedule when it is not.
            ScheduleDeletionHeader = IsShowScheduleDeletionMenuItem && Callback.IsDeletionScheduleEntry(DownloadListOf(selected))
                ? Res.MENU_CHANGE_DELETION_SCHEDULE : Res.MENU_SCHEDULE_DELETION;
            IsShowCombinePDFFilesMenuItem = IsSelectTwoOrMorePDFFiles();
            IsShowRemoveFromFrequentFoldersMenuItem = any && CurrentFolder.Entry is VirtualFrequentPickerFolder;
            IsShowOpenFileLocationMenuItem = one && CurrentFolder.IsSearchFolder;
            IsShowNewFolderMenuItem = !any && CurrentFolder.SupportNewFolder;
            string mapped = MappedDrive();
            // Map is offered only with nothing selected, a folder not yet mapped, a local path,
            // and a NetworkDrive picker.
            IsShowMapAsDriveMenuItem = !any && mapped == null && !string.IsNullOrEmpty(CurrentFolder.SystemPath) && WpfNavigator.Picker.Type == PickerType.NetworkDrive;
            IsShowUnmapAsDriveMenuItem = !any && mapped != null;
            IsShowUndoMenuItem = CanExecuteUndoAction();
            // The header is formatted from the last undo step's action name; it is null when Undo
            // is hidden.
            UndoHeader = IsShowUndoMenuItem ? string.Format(Res.MENU_UNDO, UndoContext.Last.ActionName) : null;
            DeleteHeader = Res.ACTION_NAME_DELETE;
            // Open With programs are listed only for a single file; otherwise the list is cleared.
            FillOpenWith(one && file ? chosen : null);
        }

        /// <summary>
        /// Sets what the tree's context menu shows for a folder row.
        /// </summary>
        public void ShowOrHideTreeViewMenuItem(WpfCloudEntry entry)
        {
            // Only real folders get items; fake rows and files clear every flag set here.
            bool folder = entry is WpfCloudFolder && !entry.IsFake;
            IsShowOpenMenuItem = folder;
            IsShowRenameMenuItem = folder && entry.SupportRename;
            IsShowDeleteMenuItem = folder && entry.SupportDelete;
            IsShowPinMenuItem = folder && entry.Entry.CanbePin;
            // The cast holds because folder is true only for a WpfCloudFolder.
            IsShowNewFolderMenuItem = folder && ((WpfCloudFolder)entry).SupportNewFolder;
            IsShowPropertiesMenuItem = folder && IsShowProperties(entry);
        }

        private void FillOpenWith(WpfCloudEntry file)
        {
            OpenWithMenuItems.Clear();
            // The host answers with program names joined by '|'. A null or empty answer gives no
            // items, and empty pieces are dropped, so "A||B" gives items A and B.
            string programs = file == null ? null : Callback.OnFilePaneQueryOpenWith(file.Name);
            foreach (string program in (programs ?? string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                OpenWithMenuItems.Add(new MenuItem { Header = program, Command = ViewModelCommands.OpenWithCommand, CommandParameter = program });
        }

        public ListBoxItem ChoseOpenContextMenuItem()
        {
            object item = FilesSortListBox.SelectedItem;
            // Null when nothing is selected or the row's container has not been generated.
            return item == null ? null : FilesSortListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
        }

        public bool IsShowProperties(WpfCloudEntry entry)
        {
            // The frequent-folders and shared-files virtual folders, fake entries and entries
            // without a picker entry get no properties.
            return entry != null && !entry.IsFake && entry.Entry != null
                && !(entry.Entry is VirtualFrequentPickerFolder) && !(entry.Entry is VirtualSharedFilesFolder);
        }

        public bool IsAllSelectedItemsSupportDelete()
        {
            List<WpfCloudEntry> selected = Selected;
            // Checks the count first, so an empty selection gives false instead of the true that
            // All alone returns.
            return selected.Count > 0 && selected.All(entry => entry.SupportDelete);
        }

        public bool IsSelectTwoOrMorePDFFiles()
        {
            // When the combine-PDF bit is set in the registry's disabled-transform mask, the item
            // is never offered.
            if ((PickerRegeditOperationForWPF.GetDisableTransform() & (int)PickerDisableTransformation.DIS_SPID_COMBINEPDF) > 0)
                return false;
            // Counts files whose extension is .pdf in any case: a.PDF and b.pdf count, while a
            // folder named c.pdf does not; two or more are needed.
            return Selected.Count(entry => entry is WpfCloudFile && ".pdf".Equals(Path.GetExtension(entry.Name), StringComparison.OrdinalIgnoreCase)) >= 2;
        }

        public bool IsDeletionScheduleMenuSupport(IPickerEntry entry)
        {
            return entry != null && entry.Entry != null && Callback.IsScheduleDeletionSupport();
        }

        private string MappedDrive()
        {
            string path = CurrentFolder == null ? null : CurrentFolder.SystemPath;
            // Drive letter mapped to the folder's local path, or null when there is no path or no
            // mapping.
            return string.IsNullOrEmpty(path) ? null : FilePaneCloudSelection.MappedDrive(path);
        }
        #endregion

        #region sort, views, columns
        public void SortByNameExecuteAction() { SortByExecuteAction(SortPropertyName.Name); }
        public void SortByDateExecuteAction() { SortByExecuteAction(SortPropertyName.Time); }
        public void SortByTypeExecuteAction() { SortByExecuteAction(SortPropertyName.Type); }
        public void SortBySizeExecuteAction() { SortByExecuteAction(SortPropertyName.Size); }
        public void SortByAscendingExecuteAction() { SortOrder(true); }
        public void SortByDescendingExecuteAction() { SortOrder(false); }

        /// <summary>
        /// Sorts the list by the column (and keeps it for the pane); the host's ribbon follows,
        /// unless the page is only loading.
        /// </summary>
        public void SortByExecuteAction(SortPropertyName sortProperty, bool isCloudPageLoad = false)
        {
            // Stored before the comparer is built, because SetListBoxCustomSort reads it from
            // RootContext.
            RootContext.SortPropertyName = sortProperty;
            SetListBoxCustomSort();
            // During a page load the sort is applied but neither saved nor reported to the host.
            if (isCloudPageLoad)
                return;
            SaveSort();
            Callback.OnFilePaneSortColumnExecute((int)sortProperty);
        }

        private void SortOrder(bool ascending)
        {
            RootContext.IsAscendingSort = ascending;
            SetListBoxCustomSort();
            SaveSort();
            // Ascending and descending use separate host calls.
            if (ascending)
                Callback.OnFilePaneSortAscendingExecute();
            else
                Callback.OnFilePaneSortyDescendingExecute();
        }

        private void SaveSort()
        {
            // The column is saved as its int value with the order as 0 for ascending and 1 for
            // descending, under the host's global key.
            PickerRegeditOperationForWPF.SetWpfDefaultSortPropertyAndOrder((int)RootContext.SortPropertyName, RootContext.IsAscendingSort ? 0 : 1, HostApp.GlobalKey);
        }

        public void SetListBoxCustomSort()
        {
            // Only a ListCollectionView takes a custom comparer; any other view leaves the list
            // unsorted.
            var view = CollectionViewSource.GetDefaultView(FilesSortListBox.ItemsSource) as ListCollectionView;
            if (view != null)
                view.CustomSort = new FilesSortListBoxComparer(RootContext.SortPropertyName, RootContext.IsAscendingSort);
        }

        public void ViewByTallRowsExcuteAction() { ViewByExcuteAction(ViewPropertyName.TallRows); }
        public void ViewByTableExcuteAction() { ViewByExcuteAction(ViewPropertyName.Table); }
        public void ViewByIconExcuteAction() { ViewByExcuteAction(ViewPropertyName.Icon); }

        public void ViewByExcuteAction(ViewPropertyName viewProperty)
        {
            RootContext.ViewPropertyName = viewProperty;
            FilesSortListBox.ChangeView(viewProperty);
            // The view is saved as the default before the host is told.
            PickerRegeditOperationForWPF.SetWpfDefaultViewProperty((int)viewProperty, HostApp.GlobalKey);
            Callback.OnFilePaneSetViewExecute((int)viewProperty);
        }

        public void ColumnsTypeExecuteAction() { ColumnsByExecuteAction(TableViewColumnsPropertyName.Column_Type); }
        public void ColumnsSizeExecuteAction() { ColumnsByExecuteAction(TableViewColumnsPropertyName.Column_Size); }
        public void ColumnsDateNoneExecuteAction() { ColumnsDateExecuteAction(TableViewColumnsPropertyName.Column_Date_None, false); }
        public void ColumnsDateModifiedExecuteAction() { ColumnsDateExecuteAction(TableViewColumnsPropertyName.Column_Date_Modified); }
        public void ColumnsDateCreatedExecuteAction() { ColumnsDateExecuteAction(TableViewColumnsPropertyName.Column_Date_Created); }
        public void ColumnsDateTakenExecuteAction() { ColumnsDateExecuteAction(TableViewColumnsPropertyName.Column_Date_Taken); }

        /// <summary>
        /// Shows the column when it is hidden, hides it when shown.
        /// </summary>
        public void ColumnsByExecuteAction(TableViewColumnsPropertyName name, bool isFromRibbon = false)
        {
            // Columns is a flag set. A clear bit means show and a set bit means hide: with Columns
            // = Type|Size, a Size click hides Size.
            ColumnsExecuteAction(name, (FilesSortListBox.Columns & name) == 0, isFromRibbon);
        }

        /// <summary>
        /// Shows the date column of that date (the list's time is that date then); Date_None hides it.
        /// </summary>
        public void ColumnsDateExecuteAction(TableViewColumnsPropertyName date, bool isShow = true, bool isFromRibbon = false)
        {
            if (date == TableViewColumnsPropertyName.Column_Date_None)
            {
                // Hides whichever date column is the default and leaves the default as it is, so a
                // later date pick replaces it.
                ColumnsExecuteAction(RootContext.DefaultColumnsDatePropertyName, false, isFromRibbon);
                return;
            }
            // The picked date becomes the default before it is shown.
            RootContext.DefaultColumnsDatePropertyName = date;
            ColumnsExecuteAction(date, isShow, isFromRibbon);
        }

        public void ColumnsExecuteAction(TableViewColumnsPropertyName column, bool isShow, bool isFromRibbon = false)
        {
            ShowColumn(column, isShow);
            // The whole column set is saved after each change; changes that came from the ribbon
            // are not reported back to the host.
            PickerRegeditOperationForWPF.SetWpfDefaultColumnsProperty((int)FilesSortListBox.Columns, HostApp.GlobalKey);
            if (!isFromRibbon)
                Callback.OnFilePaneSetColumnsExecute();
        }

        public void ShowColumn(TableViewColumnsPropertyName column, bool isShow)
        {
            FilesSortListBox.ShowColumn(column, isShow);
            TableViewColumnsPropertyName columns = FilesSortListBox.Columns;
            // Visibilities are read back from the list's flags after the change, not from the
            // arguments, so they match what the list shows.
            TypeColumnVisibility = (columns & TableViewColumnsPropertyName.Column_Type) != 0 ? Visibility.Visible : Visibility.Collapsed;
            SizeColumnVisibility = (columns & TableViewColumnsPropertyName.Column_Size) != 0 ? Visibility.Visible : Visibility.Collapsed;
            // Date is visible when any one of the three date bits is set.
            DateColumnVisibility = (columns & (TableViewColumnsPropertyName.Column_Date_Modified | TableViewColumnsPropertyName.Column_Date_Created
                | TableViewColumnsPropertyName.Column_Date_Taken)) != 0 ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion

        #region names (new, rename)
        /// <summary>
        /// Ends the editing of a name with what was typed: a new folder or file is made, an entry
        /// renamed.
        /// </summary>
        public void EditTextBoxReturnExecuteAction(object entry)
        {
            var edited = entry as WpfCloudEntry;
            TextBox box = EditBoxOf(edited);
            IFilePaneCloudViewModel page = FilesSortListBox.CloudViewModel;
            // Nothing happens when the row has no generated edit box or the list has no page view
            // model.
            if (edited == null || box == null || page == null)
                return;
            // A fake folder becomes a new folder, a fake file a new file, and a real entry is
            // renamed; the page's list view model reads the name from the box.
            if (edited.IsFake && edited is WpfCloudFolder)
                page.ListViewModel.CreateFolder(edited, box);
            else if (edited.IsFake)
                page.ListViewModel.CreateFile(edited, box);
            else
                page.ListViewModel.RenameEntry(edited, box);
        }

        /// <summary>
        /// Drops the name typed: a new entry goes, a renamed one keeps its name.
        /// </summary>
        public void EditTextBoxEscapeExecuteAction(TextBox editNameTextBox)
        {
            var edited = editNameTextBox.DataContext as WpfCloudEntry;
            if (edited == null)
                return;
            // Edit mode ends before the fake entry is removed or the real name restored.
            edited.IsEditingNameMode = false;
            if (edited.IsFake)
                CurrentFolder.Entries.Remove(edited);
            else
                edited.Name = edited.Entry.Name;
            // Stops the editing started by StartNew or RenameExecuteActionWithListView and gives
            // the focus back to the list.
            EditManager.Stop();
            FilesSortListBox.Focus();
        }

        private TextBox EditBoxOf(WpfCloudEntry entry)
        {
            var row = entry == null ? null : FilesSortListBox.ItemContainerGenerator.ContainerFromItem(entry) as DependencyObject;
            // Looks inside the generated row for the TextBox named EditNameTextBox.
            return row == null ? null : VisualTreeHelperUtils.FindVisualChild<TextBox>(row, box => box.Name == "EditNameTextBox");
        }

        public bool CanExecuteRenameActionWithListView()
        {
            List<WpfCloudEntry> selected = Selected;
            // Exactly one entry that supports rename, and not in search results.
            return selected.Count == 1 && selected[0].SupportRename && !CurrentFolder.IsSearchFolder;
        }

        public void RenameExecuteActionWithListView()
        {
            if (!CanExecuteRenameActionWithListView())
                return;
            WpfCloudEntry entry = Selected[0];
            entry.IsEditingNameMode = true;
            EditManager.Start();
        }

        public void NewFolderExecuteAction()
        {
            if (CurrentFolder == null || !CurrentFolder.SupportNewFolder)
                return;
            // Name chosen so as not to clash with the folder's current entries.
            string name = FilePaneViewModelTools.GenerateNewFolderName(null, CurrentFolder.Entries);
            // A fake folder with no picker entry (null), added to the list for naming; Enter
            // creates the real one.
            StartNew(new WpfCloudFolder(name, RootContext.IconImages, RootContext.ViewPropertyName, null));
        }

        /// <summary>
        /// A new file of the name (itemInfo: the New menu's file name), named in the list.
        /// </summary>
        public void NewExecuteAction(string itemInfo)
        {
            if (CurrentFolder == null || !CurrentFolder.SupportNewFolder || string.IsNullOrEmpty(itemInfo))
                return;
            // Derived from the New menu's name so it does not clash with the folder's entries.
            string name = FilePaneViewModelTools.GenerateNewFileNameByOldName(itemInfo, CurrentFolder.Entries);
            StartNew(new WpfCloudFile(name, RootContext.IconImages, RootContext.ViewPropertyName, itemInfo));
        }

        /// <summary>
        /// Order matters: adding the entry lets the list generate its row, which is then selected
        /// and scrolled to before edit mode and EditManager start, so EditBoxOf can find the row's
        /// box.
        /// </summary>
        private void StartNew(WpfCloudEntry standIn)
        {
            CurrentFolder.Entries.Add(standIn);
            FilesSortListBox.SelectedItem = standIn;
            FilesSortListBox.ScrollIntoView(standIn);
            standIn.IsEditingNameMode = true;
            EditManager.Start();
        }
        #endregion

        #region open, zip, host jobs
        public void OpenExecuteAction()
        {
            OpenExecuteAction(Selected);
        }

        /// <summary>
        /// One folder opens in the pane; zips open in the host, other files in their program
        /// (the host opens them).
        /// </summary>
        public void OpenExecuteAction(List<WpfCloudEntry> entries)
        {
            // Only a lone folder navigates; a folder among other entries is skipped, because only
            // files are taken below.
            if (entries.Count == 1 && entries[0] is WpfCloudFolder)
            {
                WpfNavigator.NavigateToFolder((WpfCloudFolder)entries[0], null, null, FolderListActionEnum.GotoFolder);
                return;
            }
            List<WpfCloudEntry> files = entries.OfType<WpfCloudFile>().Cast<WpfCloudEntry>().ToList();
            List<WpfCloudEntry> zips = files.Where(file => FilesOpUtils.ValidateZipFile(file.Name)).ToList();
            if (zips.Count > 0)
            {
                // The folder is recorded as recent before the host opens the zips.
                FilesSortListBox.AddCurrentFolderToRecent();
                Callback.OnFilePaneAddButton(MenuItemOperation.OpenZipFile, DownloadListOf(zips));
            }
            // Files that are not zips. With a.zip, b.txt and c.pdf, the host opens a.zip as a zip,
            // and b.txt and c.pdf go to OnFilePaneOpenWith with an empty command.
            List<WpfCloudEntry> others = files.Except(zips).ToList();
            if (others.Count > 0)
                Callback.OnFilePaneOpenWith(DownloadListOf(others), string.Empty);
        }

        public void OpenAsZipExecuteAction()
        {
            List<WpfCloudEntry> selected = Selected;
            // Exactly one entry; any other count does nothing.
            if (selected.Count != 1)
                return;
            FilesSortListBox.AddCurrentFolderToRecent();
            Callback.OnFilePaneAddButton(MenuItemOperation.OpenZipFile, DownloadListOf(selected));
        }

        public void AddToZipExecuteAction()
        {
            // The sign-in check comes first; a signed-out cloud place sends the pane to its root
            // page and nothing is zipped.
            if (!CheckIsAuthorized() || Selected.Count == 0)
                return;
            FilesSortListBox.AddCurrentFolderToRecent();
            Callback.OnFilePaneAddButton(MenuItemOperation.AddToZipFile, FilesSortListBox.CreateDownloadListForSelectedEntries());
        }

        public void AddTargetToZipExecuteAction()
        {
            DownloadList target = FilesSortListBox.CreateDownloadListForSelectedLinkFile();
            // Nothing is sent when the list built from the selected link files is empty.
            if (target.Count > 0)
                Callback.OnFilePaneAddButton(MenuItemOperation.AddToZipFile, target);
        }

        public void ReplaceFilesWithZippedFilesExecuteAction(bool isReplaceZipsWithFileContent)
        {
            Callback.ReplaceFilesWithZippedFiles(isReplaceZipsWithFileContent);
        }

        public void OpenWithExecuteAction(string command)
        {
            // command is the program name carried by the Open With item.
            Callback.OnFilePaneOpenWith(DownloadListOf(Selected), command);
        }

        /// <summary>
        /// Runs the shell's verb on the chosen items of this computer.
        /// </summary>
        public void ExplorerExecuteAction(string command)
        {
            // Entries without a local path are skipped.
            foreach (WpfCloudEntry entry in Selected.Where(item => !string.IsNullOrEmpty(item.SystemPath)))
                RunVerb(entry, command);
        }

        public void EditExecuteAction(WpfCloudEntry entry)
        {
            RunVerb(entry, "edit");
        }

        public void PrintExecuteAction(WpfCloudEntry entry)
        {
            RunVerb(entry, "print");
        }

        /// <summary>
        /// Starts the path through the shell with the verb. A failure such as no program for the
        /// verb is shown to the user as an exception message and not rethrown.
        /// </summary>
        private void RunVerb(WpfCloudEntry entry, string verb)
        {
            if (entry == null || string.IsNullOrEmpty(entry.SystemPath))
                return;
            try
            {
                Process.Start(new ProcessStartInfo(entry.SystemPath) { Verb = verb, UseShellExecute = true });
            }
            catch (Exception ex)
            {
                FlatMessageWindows.DipsplayExceptionMessage(Owner, ex);
            }
        }

        public void ShareExecuteAction() { Callback.OnFilePaneShareWithWindowsCharm(DownloadListOf(Selected)); }
        public void ZipAndShareExecuteAction() { Callback.OnZipAndShareExecute(); }
        public void CreateAQuavoTorJobExecuteAction() { Callback.OnCreateAQuavoTorJobExecute(); }
        public void CombinePDFFilesExecuteAction() { Callback.OnFilePaneTransform(CombinePdfTransform); }
        public void ShareCloudLinkToEmailExecuteAction() { Callback.ShareCloudLinkToEmail(); }
        public void ShareCloudLinkToIMExecuteAction() { Callback.ShareCloudLinkToIM(); }
        public void ShareCloudLinkToSMExecuteAction() { Callback.ShareCloudLinkToSM(); }
        public void ShareCloudLinkToWCExecuteAction() { Callback.ShareCloudLinkToWC(); }
        public void ShareCloudLinkToClipboardExecuteAction() { Callback.ShareCloudLinkToClipboard(); }

        /// <summary>
        /// Ends the shares of the entries (in the shared-files folder each entry is a share) and
        /// shows the folder again.
        /// </summary>
        public void StopShareExecuteAction(List<WpfCloudEntry> entries)
        {
            // A null argument means the current selection.
            entries = entries ?? Selected;
            // The underlying entries are deleted in parallel through the retry executor. The
            // refresh runs on the caller's synchronization context whether the deletes succeed or
            // fail, so this must be called on a thread that has one.
            _executor(() => Task.WhenAll(entries.Select(entry => entry.Entry.Entry.Delete())), RetryStrategy.Create(true))
                .ContinueWith(_ => WpfNavigator.RefreshFolder(CurrentFolder), TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void ScheduleDeletionExecuteAction()
        {
            DownloadList list = DownloadListOf(Selected);
            // The second argument is true when the list is not yet scheduled (add) and false when
            // it is (change).
            Callback.OnAddChangeScheduleDeletionExecute(list, !Callback.IsDeletionScheduleEntry(list));
        }

        public void RemoveDeletionScheduleEntry(IPickerEntry entry)
        {
            DownloadList list = FilePaneCloudOperations.DownloadListOf(new[] { entry });
            // The host is asked to remove the entry only when it is scheduled.
            if (Callback.IsDeletionScheduleEntry(list))
                Callback.RemoveDeletionScheduleEntry(list);
        }

        /// <summary>
        /// An entry scheduled for deletion keeps its schedule under its new form (renamed, moved):
        /// the host gets the old entry and the new one.
        /// </summary>
        public void UpdateDeletionSchedule(IPickerEntry oldEntry, IPickerEntry newEntry)
        {
            // Only the old entry is checked; the update list holds the old entry, then the new
            // one.
            if (Callback.IsDeletionScheduleEntry(FilePaneCloudOperations.DownloadListOf(new[] { oldEntry })))
                Callback.UpdateDeletionScheduleEntry(FilePaneCloudOperations.DownloadListOf(new[] { oldEntry, newEntry }));
        }

        public void IgnorePreviewChanges()
        {
            Callback.OnIgnorePreviewChanges();
        }

        public DownloadList CreateSingleDownloadList(WpfCloudEntry entry)
        {
            return DownloadListOf(new[] { entry });
        }
        #endregion

        #region pin, delete, copy/move, properties, drives
        public void PinToQuickAccessExecuteAction()
        {
            // Entries that cannot be pinned are skipped silently.
            foreach (WpfCloudEntry entry in Selected.Where(item => item.Entry.CanbePin))
                FilePaneCloudOperations.Pin(entry.Entry);
        }

        public void PinLocationToQuickAccessExecuteAction()
        {
            if (CurrentFolder != null && CurrentFolder.Entry.CanbePin)
                FilePaneCloudOperations.Pin(CurrentFolder.Entry);
        }

        public bool CanExecuteDeleteActionWithListView()
        {
            return IsAllSelectedItemsSupportDelete();
        }

        public void DeleteExecuteActionWithListView()
        {
            Delete(false);
        }

        public void PermanentlyDeleteExecuteActionWithListView()
        {
            Delete(true);
        }

        private void Delete(bool permanently)
        {
            // Nothing happens when any selected entry cannot be deleted. Only a permanent delete
            // asks for confirmation, and a No returns.
            if (!CanExecuteDeleteActionWithListView() || (permanently && !FlatMessageWindows.DisplayConfirmationMessage(Owner, Res.DELETE_FILE_FOLDER_CONFIRM)))
                return;
            // Failures of the delete task are not surfaced here.
            WpfNavigator.MoveToRecycleBin(Selected.ToArray(), CurrentFolder, permanently).IgnoreExceptions();
        }

        /// <summary>
        /// Takes the chosen folders off the host's frequent folders.
        /// </summary>
        public void RemoveFromFrequentFoldersExecuteAction()
        {
            foreach (WpfCloudEntry entry in Selected)
            {
                Picker picker = entry.Picker;
                // The id is the underlying cloud entry's Id when there is one, otherwise the
                // entry's own ID.
                Callback.FilePaneRemoveRecentFolder(entry.Entry.Entry == null ? entry.ID : entry.Entry.Entry.Id, entry.Name, IntPtr.Zero,
                    picker.PickerCreatorId, picker.PickerAuthId, picker.AuthNickName);
            }
            // Refreshed so the removed folders leave the list.
            WpfNavigator.RefreshFolder(CurrentFolder).IgnoreExceptions();
        }

        public bool CanExecuteMoveCopyAction()
        {
            List<WpfCloudEntry> selected = Selected;
            // Each entry needs copy or move support, not necessarily the same one.
            return selected.Count > 0 && selected.All(entry => entry.SupportCopy || entry.SupportMove);
        }

        /// <summary>
        /// Copies or moves the chosen entries to a folder the user picks; the list shows the
        /// folder again afterwards.
        /// </summary>
        public void MoveCopyToExecuteAction(SavePickerAction action)
        {
            if (!CanExecuteMoveCopyAction())
                return;
            IPickerEntry[] entries = Selected.Select(entry => entry.Entry).ToArray();
            // action is passed by ref because the folder picker can switch between copy and move;
            // MoveTo is tested only after it returns.
            IPickerFolder destination = SelectFolderPicker(WpfNavigator.Picker, ref action);
            string[] names;
            // The list refreshes only when a destination was picked and MoveCopy reports success.
            if (destination != null && FilePaneCloudOperations.MoveCopy(Owner, entries, destination, action == SavePickerAction.MoveTo, out names))
                WpfNavigator.RefreshFolder(CurrentFolder).IgnoreExceptions();
        }

        public override bool CanExecuteUndoAction()
        {
            return UndoContext.CanUndo;
        }

        public override void UndoExecuteAction()
        {
            base.UndoExecuteAction();
            // The folder is refreshed after the base undo so the list shows the restored state.
            WpfNavigator.RefreshFolder(CurrentFolder).IgnoreExceptions();
        }

        /// <summary>
        /// The pane keeps no redo list: what Undo took back stays so.
        /// </summary>
        public bool CanExecuteRedoAction()
        {
            return false;
        }

        public void RedoExecuteAction()
        {
        }

        /// <summary>
        /// The properties of the folder given, of the chosen entries, or of the folder shown: the
        /// shell's box for the items of this computer, the pane's own box for a place's entry.
        /// </summary>
        public void PropertiesExecuteAction(WpfCloudFolder wpfCloudFolder = null)
        {
            // An explicit folder takes precedence, then the selection, then the folder shown.
            List<WpfCloudEntry> entries = wpfCloudFolder != null ? new List<WpfCloudEntry> { wpfCloudFolder } : Selected;
            if (entries.Count == 0 && CurrentFolder != null)
                entries.Add(CurrentFolder);
            // Virtual folders and fake entries are dropped.
            entries = entries.Where(IsShowProperties).ToList();
            if (entries.Count == 0)
                return;
            var shellItems = new List<ShellAPI.IShellItem>();
            foreach (WpfCloudEntry entry in entries.Where(item => !string.IsNullOrEmpty(item.SystemPath)))
            {
                ShellAPI.IShellItem item;
                // A zero return (S_OK) means the shell item was made; paths it cannot parse are
                // left out.
                if (ShellAPI.NativeMethods.SHCreateItemFromParsingName(entry.SystemPath, null, typeof(ShellAPI.IShellItem).GUID, out item) == 0)
                    shellItems.Add(item);
            }
            // The shell box is used only when every entry got a shell item. With 3 entries of
            // which 2 are local, 2 != 3, so the pane's box shows just entries[0].
            if (shellItems.Count == entries.Count)
            {
                FilePaneViewModelTools.ShowProperties(shellItems);
                return;
            }
            FilePropertiesMessageBox.ShowDialog(Owner, FilePaneCloudOperations.PropertiesOf(entries[0].Entry));
        }

        /// <summary>
        /// Maps the folder shown (a network share) as the first free drive letter.
        /// </summary>
        public void MapAsDriveExecuteAction()
        {
            // Takes the first drive letter not mapped; when there is none, or mapping fails, the
            // same warning is shown.
            string drive = DriveMapper.AllDrives.FirstOrDefault(DriveMapper.IsNotMapDrive);
            if (drive == null || !DriveMapper.MapDrive(drive, CurrentFolder.SystemPath))
                FlatMessageWindows.DisplayWarningMessage(Owner, Res.WARNING_MAP_AS_DRIVE_FAULT);
        }

        public void ContextMenuUnmapAsDriveExecuteAction()
        {
            // Unmaps only when the folder's path is mapped to a drive.
            string drive = MappedDrive();
            if (drive != null)
                DriveMapper.UnmapDrive(drive);
        }
        #endregion

        #region list selection and keys
        public bool FilesListBoxEnterCanExecuteAction()
        {
            return Selected.Count > 0;
        }

        public void FilesListBoxEnterExecuteAction()
        {
            if (FilesListBoxEnterCanExecuteAction())
                OpenExecuteAction();
        }

        /// <summary>
        /// Tab leaves the list for the breadcrumb bar.
        /// </summary>
        public void FilesListBoxTabExecuteAction()
        {
            if (NavigateListBox != null)
                NavigateListBox.Focus();
        }

        public void SelectAllExecuteAction()
        {
            FilesSortListBox.SelectAll();
        }

        public void InvertSelectExecuteAction()
        {
            // Items not selected become the selection: with 5 items and 2 selected, the other 3
            // are selected.
            var unselected = FilesSortListBox.Items.Cast<object>().Where(item => !FilesSortListBox.SelectedItems.Contains(item)).ToList();
            FilesSortListBox.SetSelectedItems(unselected);
        }

        public void SetSelectedStatusforEntries(bool status)
        {
            if (status)
                FilesSortListBox.SelectAll();
            else
                FilesSortListBox.UnselectAll();
        }

        /// <summary>
        /// Selects the entries whose names match the pattern the user types (* and ?).
        /// </summary>
        public void SelectByNameExecuteAction()
        {
            var dialog = new SelectedByNameDialog();
            new System.Windows.Interop.WindowInteropHelper(dialog).Owner = Owner;
            if (dialog.ShowDialog() != true)
                return;
            // The typed wildcard is turned into a regex and matched against entry names without
            // regard to case; items that are not entries are never selected.
            var pattern = new Regex(SelectedByNameDialog.WildcardToRegex(dialog.FileNameTextBox.Text), RegexOptions.IgnoreCase);
            FilesSortListBox.SetSelectedItems(FilesSortListBox.Items.OfType<WpfCloudEntry>().Where(entry => pattern.IsMatch(entry.Name)).ToList());
        }

        /// <summary>
        /// Selects the entries of the ids and shows the first; false when none of them is listed.
        /// </summary>
        public bool SelectItems(string[] selectedItemIds)
        {
            if (selectedItemIds == null || selectedItemIds.Length == 0)
                return false;
            // Ids match exactly; found keeps the list's order, so the first found is the one
            // scrolled to and focused.
            var found = FilesSortListBox.Items.OfType<WpfCloudEntry>().Where(entry => selectedItemIds.Contains(entry.ID)).ToList();
            if (found.Count == 0)
                return false;
            FilesSortListBox.SetSelectedItems(found);
            FilesSortListBox.ScrollIntoView(found[0]);
            (FilesSortListBox.ItemContainerGenerator.ContainerFromItem(found[0]) as ListBoxItem)?.Focus();
            return true;
        }

        public void BackExecuteAction()
        {
            WpfNavigator.GoBack();
        }

        /// <summary>
        /// Shows the chosen search result in its own folder, selected.
        /// </summary>
        public void OpenFileLocationExecuteAction()
        {
            List<WpfCloudEntry> selected = Selected;
            if (selected.Count != 1 || selected[0].Entry.Parent == null)
                return;
            WpfNavigator.OnExitSearch(false);
            // Search is left first; the parent is wrapped as a new folder and given the entry's id
            // so it comes up selected there.
            WpfNavigator.NavigateToFolder(new WpfCloudFolder(selected[0].Entry.Parent), null, new[] { selected[0].ID }, FolderListActionEnum.GotoFolder);
        }

        public void RefreshExecuteAction(bool refreshSearchPage = true)
        {
            // A search folder reruns its search text unless refreshSearchPage is false, in which
            // case it refreshes like a folder.
            if (CurrentFolder.IsSearchFolder && refreshSearchPage)
                WpfNavigator.RefreshSearch(CurrentFolder.BeforeParseSearchText);
            else
                WpfNavigator.RefreshFolder(CurrentFolder).IgnoreExceptions();
        }
        #endregion

        #region checks
        /// <summary>
        /// Whether the place of the folder shown is still signed in; else the pane goes back to
        /// its root page, where the account shows signed out.
        /// </summary>
        public bool CheckIsAuthorized()
        {
            Picker picker = WpfNavigator.Picker;
            // A null picker, non-cloud pickers and signed-in clouds all pass.
            if (picker == null || picker.Type != PickerType.Cloud || PickerManager.Instance.IsAuthorized(picker))
                return true;
            FlatMessageWindows.DisplayWarningMessage(Owner, string.Format(CloudStoragePickerPaneUI.Properties.Resources.WARNING_CLOUD_LOGED_OUT, picker.AuthNickName));
            WpfNavigator.NavigateToFilePaneRootPage(true, false);
            return false;
        }

        /// <summary>
        /// Whether the folder shown, one of the host's frequent folders, is gone from this
        /// computer (told to the user when asked); true then, and the pane goes back to its root
        /// page when isNeedCancel.
        /// </summary>
        public bool CheckFolderExistWithinFrequentFolder(bool isNeedCancel, bool isShowPromptDialog)
        {
            // Returns false (nothing missing) when there is no folder, no frequent folder in the
            // navigation history, no local path, or the directory exists.
            if (CurrentFolder == null || !(WpfNavigator.HistoryEntries.Any(entry => entry.NavigateTargetFolder != null
                && entry.NavigateTargetFolder.Entry is VirtualFrequentPickerFolder)) || string.IsNullOrEmpty(CurrentFolder.SystemPath)
                || Directory.Exists(CurrentFolder.SystemPath))
                return false;
            if (isShowPromptDialog)
                FlatMessageWindows.DisplayWarningMessage(Owner, string.Format(CloudStoragePickerPaneUI.Properties.Resources.WARNING_FOLDER_NOT_EXIST, CurrentFolder.SystemPath));
            if (isNeedCancel)
                WpfNavigator.NavigateToFilePaneRootPage(false, false);
            return true;
        }

        /// <summary>
        /// Completes when the folder shown is there; cancelled when it is a frequent folder gone
        /// from this computer.
        /// </summary>
        public Task CheckFolderExistWithinFrequentFolderTask()
        {
            var tcs = new TaskCompletionSource<bool>();
            // A cancelled task lets the caller's continuations see that the folder is gone.
            if (CheckFolderExistWithinFrequentFolder(true, true))
                tcs.SetCanceled();
            else
                tcs.SetResult(true);
            return tcs.Task;
        }
        #endregion
    }

    /// <summary>
    /// The folder page asks the frequent-folder check in its short form.
    /// </summary>
    internal static class FilePaneCloudContextMenuViewModelExtension
    {
        public static bool CheckFolderExistWithinFrequentFolder(this IFilePaneCloudContextMenuViewModel viewModel)
        {
            // Always both warns and goes back to the root page.
            return viewModel.CheckFolderExistWithinFrequentFolder(true, true);
        }
    }
}
