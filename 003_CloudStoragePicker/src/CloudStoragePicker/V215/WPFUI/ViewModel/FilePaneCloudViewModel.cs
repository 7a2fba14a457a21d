/*
 * Drives one cloud folder page of the file pane: the folder shown, its breadcrumb and back
 * history, the list's selection, sort and view, and the commands run on the selection.
 * InitFolderContext, Enter and BackExecuteAction all lead to Open, which sets CurrentFolder and
 * the crumbs, then calls List. List's continuation on the UI context sorts the entries, syncs the
 * tree and selects a remembered row. Every job goes through the base executor via Run, and Then
 * chains a UI step that runs only when the job succeeds. One page-wide cancellation source is
 * handed to each folder the page makes and linked into each listing. BackToRootPage cancels it and
 * leaves the shared FilePaneNotifier, which the page joins for deletes and renames.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CloudStoragePicker.V215.WPFUI.Commands;
using CloudStoragePicker.V215.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePicker.V215.WPFUI.Model;
using CloudStorageService;
using UIObject = CloudStoragePicker.V225.WPFUI.Model.UIObject;
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePicker.V215.WPFUI.Model.WpfCloudFolder>;
using WpfNavigateEntries = CloudStoragePicker.WpfNavigateEntries<CloudStoragePicker.V215.WPFUI.Model.WpfCloudFolder>;
using Res = CloudStoragePicker.Properties.Resources;

namespace CloudStoragePicker.V215.WPFUI.ViewModel
{
    /// <summary>
    /// The file pane's cloud page: a folder of a place with its tree, breadcrumb and list, written
    /// from what its command model, the pane's tabs and its view call. The work on the place's
    /// entries is FilePaneCloudOperations', what the selection allows FilePaneCloudSelection's,
    /// the host's part goes through the pane's callback.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneCloudViewModel : FilePaneViewModelBase, IFilePaneCloudPage
    {
        /// <summary>
        /// The place this page browses: its Type hides the tree for upload places, and its
        /// PickerAuthId goes with the navigation back to the root page.
        /// </summary>
        private readonly Picker _picker;
        /// <summary>
        /// The page-wide token, given to each folder the page makes and linked into each listing;
        /// only BackToRootPage cancels it.
        /// </summary>
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// One comparer shared by the view of every folder listed here; SortBy changes it in place,
        /// and a view refresh reapplies it.
        /// </summary>
        private readonly FilesSortListBoxComparer _comparer;
        private readonly Action<bool, EventHandler, bool> _slideAnimation;
        /// <summary>
        /// The source of the latest listing, linked to the page token, so CancelListExecuteAction
        /// stops only that listing; each call to List replaces it.
        /// </summary>
        private CancellationTokenSource _listCts;
        private WpfCloudFolder _currentFolder;
        private WpfNavigateEntries _navigateEntries = new WpfNavigateEntries();
        /// <summary>
        /// The back stack. Each entry holds the folder to return to and the id of the entry that
        /// was entered from it, which Open selects again. BackExecuteAction treats an entry that
        /// has no target folder as the root page.
        /// </summary>
        private readonly WpfNavigateEntries _history = new WpfNavigateEntries();
        private string _backButtonToolTip = string.Empty;
        private string _breadcrumbBarToolTip = string.Empty;
        /// <summary>
        /// Replaced as a whole on each selection change; the menu items read from it.
        /// </summary>
        private FilePaneCloudSelection _selection;
        private FilePaneCloudViewCommandModel _viewModelCommands;

        /// <param name="slideAnimation">The page's slide: (animated, what follows it, in or out).</param>
        public FilePaneCloudViewModel(FilePaneViewModel filePaneViewModel, Picker picker, Action<bool> adjustPaneCursor, Action<bool, EventHandler, bool> slideAnimation)
            : base(filePaneViewModel, adjustPaneCursor)
        {
            _picker = picker;
            _slideAnimation = slideAnimation;
            _comparer = new FilesSortListBoxComparer(RootContext.SortPropertyName, RootContext.IsAscendingSort);
            // An empty selection, with no folder and a share-method query that returns 0, gives
            // the menu bindings a value before the list first reports a change.
            _selection = new FilePaneCloudSelection(null, new IPickerEntry[0], FilesOpUtils.ValidateZipFile, () => 0, false, false);
            // Joining the shared notifier lets deletes and renames made from any page update this
            // page's rows; BackToRootPage leaves it again.
            FilePaneNotifier.Instance.OnDeletedHandler += FilePane_OnDeleted;
            FilePaneNotifier.Instance.OnRenamedHandler += FilePane_OnRenamed;
        }

        /// <summary>
        /// Set by the view after construction. Members reached earlier check for null, but
        /// select-all, invert and the sort and view commands use it without a check, so they need
        /// the view attached.
        /// </summary>
        public CloudListViewControl FilesSortListBox { get; set; }

        public CloudTreeViewControl FilesTreeView { get; set; }

        public ListBox NavigateListBox { get; set; }

        public FilePaneCloudViewCommandModel ViewModelCommands => _viewModelCommands ?? (_viewModelCommands = new FilePaneCloudViewCommandModel(this));

        public WpfCloudFolder CurrentFolder
        {
            get => _currentFolder;
            // Each change also retitles the tab that shows this page, when the pane's tab control
            // finds one.
            private set
            {
                _currentFolder = value;
                Notify(nameof(CurrentFolder));
                var tab = RootViewModel.GetRelatedTabItem(this);
                if (tab != null)
                    tab.UpdateTabItem(value);
            }
        }

        public WpfNavigateEntries NavigateEntries
        {
            get => _navigateEntries;
            private set { _navigateEntries = value; Notify(nameof(NavigateEntries)); }
        }

        public string BackButtonToolTip
        {
            get => _backButtonToolTip;
            private set { _backButtonToolTip = value; Notify(nameof(BackButtonToolTip)); }
        }

        public string BreadcrumbBarToolTip
        {
            get => _breadcrumbBarToolTip;
            private set { _breadcrumbBarToolTip = value; Notify(nameof(BreadcrumbBarToolTip)); }
        }

        public WpfTreeEntries TreeViewEntries => WpfDataManager.Instance.TreeViewEntires;

        /// <summary>
        /// Upload places show no tree.
        /// </summary>
        public bool TreeViewVisible => _picker.Type != PickerType.Upload;

        /// <summary>
        /// What the selection allows (the page's menu binds to it).
        /// </summary>
        public FilePaneCloudSelection Selection
        {
            get => _selection;
            private set { _selection = value; Notify(nameof(Selection)); }
        }

        /// <summary>
        /// These forward to the current Selection. OnSelectionChanged notifies HasItemSelected,
        /// IsShowOpenMenuItem, IsShowZipAndShareMenuItem, IsShowConvertToPDFMenuItem and
        /// IsShowResizePhotosMenuItem by name, besides Selection itself.
        /// </summary>
        public bool HasItemSelected => Selection.HasItemSelected;
        public bool IsShowOpenMenuItem => Selection.Open;
        public bool IShowStopSharingMenuItem => Selection.StopSharing;
        public bool IsShowZipAndShareMenuItem => Selection.ZipAndShare;
        public bool IsShowShareCloudLinkToEmailMenuItem => Selection.ShareCloudLinkToEmail;
        public bool IsShowShareCloudLinkToIMMenuItem => Selection.ShareCloudLinkToIM;
        public bool IsShowShareCloudLinkToSMMenuItem => Selection.ShareCloudLinkToSM;
        public bool IsShowConvertToPDFMenuItem => Selection.ConvertToPDF;
        public bool IsShowResizePhotosMenuItem => Selection.ResizePhotos;
        /// <summary>
        /// True only while the folder shown is backed by a picker folder; List notifies it after
        /// each listing.
        /// </summary>
        public bool EnableAddToZipButton => CurrentFolder != null && CurrentFolder.PickerFolder != null;

        /// <summary>
        /// Only selected rows that carry an entry count, so a new-folder row still being named
        /// (Entry null) is left out. The result is empty while the view is not attached.
        /// </summary>
        private WpfCloudEntry[] Selected => FilesSortListBox == null ? new WpfCloudEntry[0]
            : FilesSortListBox.SelectedItems.OfType<WpfCloudEntry>().Where(entry => entry.Entry != null).ToArray();

        private DownloadList SelectedList => FilePaneCloudOperations.DownloadListOf(Selected.Select(entry => entry.Entry));

        /// <summary>
        /// Every job of the page runs with RetryStrategy.Create(false, 0, 500). Then takes its
        /// scheduler from the calling context, so it must be called on the UI thread; a failed or
        /// cancelled job skips the follow-up step.
        /// </summary>
        private Task Run(Func<Task> job) => _executor(job, RetryStrategy.Create(false, 0, 500));

        /// <summary>
        /// The continuation runs on the page's (UI) context once the job ran to its end.
        /// </summary>
        private static Task Then(Task job, Action next) =>
            job.ContinueWith(task => next(), CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());

        #region The folder, the breadcrumb and the way back

        /// <summary>
        /// Opens the folder the page was made for, the root page being the way back.
        /// </summary>
        public void InitFolderContext(IPickerFolder folder)
        {
            // The root page entry sits at the bottom of the history, so going back from the first
            // folder leaves the page.
            _history.Add(WpfNavigateEntry.FilePaneRootEntry);
            BackButtonToolTip = WpfNavigateEntry.FilePaneRootEntry.Name;
            // The first folder is made with the page token, and the listing task is not awaited.
            Run(() => Open(new WpfCloudFolder(folder, _cts.Token), null));
        }

        private Task Open(WpfCloudFolder folder, string selectId)
        {
            // CurrentFolder is set before the listing starts, so List's continuation can tell
            // whether the user has moved on in the meantime.
            CurrentFolder = folder;
            var crumbs = new WpfNavigateEntries { WpfNavigateEntry.FilePaneRootEntry };
            // Walks up the Parent chain from the folder, inserting each step just after the root
            // crumb, so the list reads root, top folder, and so on down to the folder. Each crumb
            // also records the id of the crumb after it. For root > A > B: B goes in with null,
            // then A goes in with B's id, giving [root, A(B.ID), B(null)].
            for (var step = folder; step != null; step = step.Parent)
                crumbs.Insert(1, new WpfNavigateEntry(step, crumbs.Count > 1 ? crumbs[1].NavigateTargetFolder.ID : null));
            NavigateEntries = crumbs;
            // For the crumbs above, this joins their names as root\A\B.
            BreadcrumbBarToolTip = string.Join("\\", crumbs.Select(crumb => crumb.Name));
            // refresh is false: a folder that was listed before shows its entries without a new
            // call.
            return List(folder, selectId, false);
        }

        private Task List(WpfCloudFolder folder, string selectId, bool refresh)
        {
            _listCts = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token);
            // Lists when asked to refresh or when the folder was never listed; otherwise the
            // continuation runs at once on the cached entries.
            var listing = refresh || !folder.IsListed ? folder.ListAsync(_listCts.Token) : Task.Factory.CompletedTask();
            return Then(listing, () =>
            {
                // A listing that ends after another folder was opened changes nothing on the page.
                if (folder != CurrentFolder)
                    return;
                var view = CollectionViewSource.GetDefaultView(folder.Entries) as ListCollectionView;
                if (view != null)
                    view.CustomSort = _comparer;
                WpfDataManager.Instance.UpdateEntry(folder);
                SetManageFilePanel();
                if (FilesTreeView != null)
                    FilesTreeView.SelectCurrentFolderInTreeView(false);
                // A null selectId selects nothing. Otherwise the first row with that id is
                // selected and scrolled into view, for example the folder the page has just come
                // back out of.
                var select = folder.Entries.OfType<WpfCloudEntry>().FirstOrDefault(entry => selectId != null && entry.ID == selectId);
                if (select != null && FilesSortListBox != null)
                {
                    FilesSortListBox.SelectedItem = select;
                    FilesSortListBox.ScrollIntoView(select);
                }
                // Each listing re-evaluates whether the toolbar's Zip button is usable.
                Notify(nameof(EnableAddToZipButton));
            });
        }

        private void Enter(WpfCloudFolder folder)
        {
            // Null, or the folder already shown, does nothing, so repeated clicks on the same
            // folder add nothing to the history.
            if (folder == null || folder == CurrentFolder)
                return;
            // Pushes the current folder with the id of the folder entered, so going back returns
            // here with that folder selected.
            _history.Add(new WpfNavigateEntry(CurrentFolder, folder.ID));
            BackButtonToolTip = CurrentFolder.Name;
            Run(() => Open(folder, null));
        }

        public void ClickNavigateItemExecuteAction(WpfNavigateEntry entry)
        {
            // The root crumb leaves the page with animation, the CollapsedEntry crumb does
            // nothing, and any other crumb is entered like a folder, which pushes history.
            if (entry == WpfNavigateEntry.FilePaneRootEntry)
                BackToRootPage(true);
            else if (entry != WpfNavigateEntry.CollapsedEntry)
                Enter(entry.NavigateTargetFolder);
        }

        public void NavigateListBoxLeftExecuteAction() => MoveInBreadcrumb(-1);

        public void NavigateListBoxRightExecuteAction() => MoveInBreadcrumb(1);

        private void MoveInBreadcrumb(int step)
        {
            // Moves the selection by step, clamped to the list. With 4 crumbs at index 3, Right
            // stays at 3; at index 0, Left stays at 0. With nothing selected (-1), Right goes to
            // 0.
            if (NavigateListBox != null && NavigateListBox.Items.Count > 0)
                NavigateListBox.SelectedIndex = Math.Max(0, Math.Min(NavigateListBox.Items.Count - 1, NavigateListBox.SelectedIndex + step));
        }

        public void NavigateListBoxEnterExecuteAction()
        {
            // Only an entry that is actually selected is opened, through the same path as a click.
            if (NavigateListBox != null && NavigateListBox.SelectedItem is WpfNavigateEntry)
                ClickNavigateItemExecuteAction((WpfNavigateEntry)NavigateListBox.SelectedItem);
        }

        /// <summary>
        /// The folder shown before (the entry the page came from selected), else the root page.
        /// </summary>
        public void BackExecuteAction()
        {
            // Peeks at the top of the history, falling back to the root entry when the history is
            // empty.
            var back = _history.Count > 0 ? _history[_history.Count - 1] : WpfNavigateEntry.FilePaneRootEntry;
            // An entry without a target folder means the root page: the page leaves, and the entry
            // stays in the history.
            if (back.NavigateTargetFolder == null)
            {
                BackToRootPage(true);
                return;
            }
            // Pops the entry, shows the new top's name as the Back tooltip (empty when none is
            // left), and reopens the folder with the entry it had been entered from selected. It
            // lists only if that folder was never listed.
            _history.RemoveAt(_history.Count - 1);
            BackButtonToolTip = _history.Count > 0 ? _history[_history.Count - 1].Name : string.Empty;
            Run(() => Open(back.NavigateTargetFolder, back.NavigateSrcEntryId));
        }

        private void BackToRootPage(bool animated)
        {
            // Leaving the notifier and cancelling the page token before the slide means that later
            // deletes and renames do not touch this page, and that the page's listings and folders
            // see the cancellation.
            FilePaneNotifier.Instance.OnDeletedHandler -= FilePane_OnDeleted;
            FilePaneNotifier.Instance.OnRenamedHandler -= FilePane_OnRenamed;
            _cts.Cancel();
            // The slide is animated only when both the pane and the caller allow it; Delete passes
            // false. The root view is reached with the place's auth id once the slide ends.
            _slideAnimation(RootContext.IsAnimation && animated, (sender, e) => RootViewModel.NavigateToFilePaneRootView(_picker.PickerAuthId), false);
        }

        /// <summary>
        /// Relists the folder shown even if it was listed, and keeps the first selected row
        /// selected by its id.
        /// </summary>
        public void RefreshExecuteAction() => Run(() => List(CurrentFolder, Selected.Select(entry => entry.ID).FirstOrDefault(), true));

        /// <summary>
        /// Does nothing before the first listing.
        /// </summary>
        public void CancelListExecuteAction() => _listCts?.Cancel();

        public void EnterExecuteActionWithTreeView(TreeViewItem item)
        {
            var row = item?.DataContext as WpfTreeEntry;
            // Loading placeholder rows, and anything whose data context is not a tree entry, are
            // ignored.
            if (row != null && !(row.InnerUIObject is WpfLoadingFolder))
                Enter(FolderOf(row.InnerUIObject));
        }

        /// <summary>
        /// The folder a tree row stands for: the row's folder, or a place's root folder.
        /// </summary>
        private WpfCloudFolder FolderOf(UIObject row)
        {
            // A place's root row reuses CurrentFolder when that folder is the place's root, so the
            // tree does not make a second object for the folder shown. Otherwise a new folder on
            // the page token is made. Any other row is used only if it is a WpfCloudFolder, and
            // null is returned otherwise.
            var root = row as WpfRootPickerEntry;
            if (root != null && root.PickerEntry is IPickerFolder)
                return CurrentFolder != null && CurrentFolder.PickerFolder == root.PickerEntry ? CurrentFolder : new WpfCloudFolder((IPickerFolder)root.PickerEntry, _cts.Token);
            return row as WpfCloudFolder;
        }

        #endregion

        #region Selection and order

        private void OnSelectionChanged()
        {
            var selected = Selected;
            var single = selected.Length == 1 ? selected[0] : null;
            // Edit and print depend on the single selected row's own flags, so both are false
            // unless exactly one entry is selected; the share methods come from the host callback.
            Selection = new FilePaneCloudSelection(CurrentFolder?.Entry, selected.Select(entry => entry.Entry).ToArray(), FilesOpUtils.ValidateZipFile,
                RootContext.Callback.CheckShareCloudLinkMethods, single != null && single.supportEdit, single != null && single.SupportPrint);
            foreach (var name in new[] { nameof(HasItemSelected), nameof(IsShowOpenMenuItem), nameof(IsShowZipAndShareMenuItem), nameof(IsShowConvertToPDFMenuItem), nameof(IsShowResizePhotosMenuItem) })
                Notify(name);
            // The host hears the count of selected entries, which leaves out new-folder rows, and
            // the pane's preview item is reset.
            RootContext.Callback.OnFilePaneSelectionChanged(selected.Length);
            RootViewModel.ResetPreviewItem();
        }

        /// <summary>
        /// The host's file-management panel follows the page: enabled while a folder is shown.
        /// </summary>
        public void SetManageFilePanel() => RootContext.Callback.OnSetContextView(RootContext.IsExpand, CurrentFolder == null);

        public void SelectAllExecuteAction() => FilesSortListBox.SelectAll();

        public void InvertSelectExecuteAction()
        {
            // The unselected items are collected before the clear, because clearing changes
            // SelectedItems; then exactly those are selected. Items A, B, C with B selected end
            // with A and C selected.
            var unselected = FilesSortListBox.Items.Cast<object>().Where(item => !FilesSortListBox.SelectedItems.Contains(item)).ToList();
            FilesSortListBox.SelectedItems.Clear();
            unselected.ForEach(item => FilesSortListBox.SelectedItems.Add(item));
        }

        public void SelectedBarCheckboxExecuteAction(bool isChecked)
        {
            if (isChecked)
                FilesSortListBox.SelectAll();
            else
                FilesSortListBox.UnselectAll();
        }

        /// <summary>
        /// The Enter command is available only while something is selected.
        /// </summary>
        public bool FilesListBoxEnterCanExecuteAction() => HasItemSelected;

        public void FilesListBoxEnterExecuteAction() => OpenExecuteAction();

        public void FilesListBoxTabExecuteAction() => FilesTreeView?.Focus();

        /// <summary>
        /// Selects the entries whose names match the pattern typed (wildcards * and ?).
        /// </summary>
        public void SelectByNameExecuteAction(ListBox listBox)
        {
            var dialog = new SelectedByNameDialog();
            // The dialog is owned by the host window handle, so it stays above it.
            new System.Windows.Interop.WindowInteropHelper(dialog).Owner = Owner;
            // Cancelling or closing the dialog leaves the selection untouched.
            if (dialog.ShowDialog() != true)
                return;
            var pattern = SelectedByNameDialog.WildcardToRegex(dialog.FileNameTextBox.Text);
            listBox.SelectedItems.Clear();
            // Matches every row of the folder shown, folders included, case-insensitively. The
            // list box passed in gets the selection, not FilesSortListBox.
            foreach (var entry in CurrentFolder.Entries.Where(entry => Regex.IsMatch(entry.Name, pattern, RegexOptions.IgnoreCase)))
                listBox.SelectedItems.Add(entry);
            // With no match, the selection stays cleared and a warning is shown.
            if (listBox.SelectedItems.Count == 0)
                FlatMessageWindows.DisplayErrorMessage(Owner, Res.WARNING_NO_MATCHES_FOUND);
        }

        public void ViewByTallRowsExcuteAction() => ViewBy(ViewPropertyName.TallRows);
        public void ViewByTableExcuteAction() => ViewBy(ViewPropertyName.Table);
        public void ViewByIconExcuteAction() => ViewBy(ViewPropertyName.Icon);

        /// <summary>
        /// The view is the pane's: kept under the host's key and told to the host.
        /// </summary>
        private void ViewBy(ViewPropertyName view)
        {
            // In order: the pane's context, the list's layout, the default stored under the host's
            // global key, and then the host, which is told the enum's integer value.
            RootContext.ViewPropertyName = view;
            FilesSortListBox.ChangeView(view);
            PickerRegeditOperation.SetWpfDefaultViewProperty((int)view, HostApp.GlobalKey);
            RootContext.Callback.OnFilePaneSetViewExecute((int)view);
        }

        public void SortByNameExecuteAction() => SortBy(SortPropertyName.Name);
        public void SortByDateModifiedExecuteAction() => SortBy(SortPropertyName.Time);
        public void SortByTypeExecuteAction() => SortBy(SortPropertyName.Type);
        public void SortBySizeExecuteAction() => SortBy(SortPropertyName.Size);
        public void SortByAscendingExecuteAction() => SortBy(RootContext.SortPropertyName, true);
        public void SortByDescendingExecuteAction() => SortBy(RootContext.SortPropertyName, false);

        /// <summary>
        /// The same column again turns the order round; the order is the pane's, told to the host.
        /// </summary>
        private void SortBy(SortPropertyName column, bool? ascending = null)
        {
            // An explicit direction wins. Otherwise the same column flips the direction and a new
            // column keeps it: sorted by Name ascending, Name again gives descending, and Size
            // after that stays descending.
            RootContext.IsAscendingSort = ascending ?? (RootContext.SortPropertyName == column ? !RootContext.IsAscendingSort : RootContext.IsAscendingSort);
            RootContext.SortPropertyName = column;
            // The comparer is the one set on the view, so the refresh that follows reorders the
            // rows at once.
            _comparer.SortPropertyName = column;
            _comparer.AscendingSort = RootContext.IsAscendingSort;
            (CollectionViewSource.GetDefaultView(CurrentFolder.Entries) as ListCollectionView)?.Refresh();
            // The host hears the direction on every sort.
            if (RootContext.IsAscendingSort)
                RootContext.Callback.OnFilePaneSortAscendingExecute();
            else
                RootContext.Callback.OnFilePaneSortyDescendingExecute();
            // The column is reported only for the column commands, not for the Ascending and
            // Descending ones.
            if (ascending == null)
                RootContext.Callback.OnFilePaneSortColumnExecute((int)column);
        }

        #endregion

        #region Open, and what the host does with the selection

        /// <summary>
        /// A single folder is gone into; files are opened by the host (an archive as a zip).
        /// </summary>
        public void OpenExecuteAction()
        {
            // One selected folder is entered. A single zip, as the last computed Selection says,
            // is opened as a zip. Any other non-empty selection goes to the host as Open, and an
            // empty selection does nothing.
            var selected = Selected;
            if (selected.Length == 1 && selected[0] is WpfCloudFolder)
                Enter((WpfCloudFolder)selected[0]);
            else if (Selection.IsSingleZipSelected)
                OpenAsZipExecuteAction();
            else if (selected.Length > 0)
                RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Open, SelectedList);
        }

        public void OpenAsZipExecuteAction() => RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.OpenAsZip, SelectedList);
        public void OpenWithExecuteAction(string command) => RootContext.Callback.OnFilePaneOpenWith(SelectedList, command);
        /// <summary>
        /// Edit and Print work on the row passed in, not on the selection.
        /// </summary>
        public void EditExecuteAction(WpfCloudEntry entry) => RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Edit, FilePaneCloudOperations.DownloadListOf(new[] { entry.Entry }));
        public void PrintExecuteAction(WpfCloudEntry entry) => RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Print, FilePaneCloudOperations.DownloadListOf(new[] { entry.Entry }));
        public void AddToZipExecuteAction() => RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Add, SelectedList);
        public void ReplaceFilesWithZippedFilesExecuteAction(bool isReplaceZipsWithFileContent) => RootContext.Callback.ReplaceFilesWithZippedFiles(isReplaceZipsWithFileContent);
        public void ZipAndShareExecuteAction() => RootContext.Callback.OnZipAndShareExecute();
        public void ShareCloudLinkToEmailExecuteAction() => RootContext.Callback.ShareCloudLinkToEmail();
        public void ShareCloudLinkToIMExecuteAction() => RootContext.Callback.ShareCloudLinkToIM();
        public void ShareCloudLinkToSMExecuteAction() => RootContext.Callback.ShareCloudLinkToSM();
        public void ShareCloudLinkToClipboardExecuteAction() => RootContext.Callback.ShareCloudLinkToClipboard();
        public void FilePaneTransform(FileTransformType transform) => RootContext.Callback.OnFilePaneTransform((int)transform);
        public void MoreOptionsExecuteAction() => RootContext.Callback.OnFilePaneMoreFMOptions();

        /// <summary>
        /// A shortcut's target (a file of this computer) goes to the zip in its place.
        /// </summary>
        public void AddTargetToZipExecuteAction()
        {
            // Takes the first selected file whose TargetSystemPath is not empty; folders and files
            // without one give null and are skipped, and only that one target is added.
            var target = Selected.Select(entry => (entry.Entry as IPickerFile)?.TargetSystemPath).FirstOrDefault(path => !string.IsNullOrEmpty(path));
            if (target != null)
                AddToZipForDropItemsExecuteAction(new[] { target });
        }

        /// <summary>
        /// The toolbar's Zip button: the selection, or the whole folder when nothing is selected.
        /// </summary>
        public void ClickAddtoZipMainButtonExecuteAction() => RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Add,
            HasItemSelected ? SelectedList : FilePaneCloudOperations.DownloadListOf(CurrentFolder.Entries.OfType<WpfCloudEntry>().Select(entry => entry.Entry)));

        /// <summary>
        /// The Zip button's drop-down: the host's zip options.
        /// </summary>
        public void ClickAddtoZipDropButtonExecuteAction() => RootContext.Callback.OnFilePaneMoreFMOptions();

        public void ExpandPaneExecuteAction(Button collapsedButton, Button expandButton)
        {
            // Asks for the state opposite to the current one, then focuses by RootContext.IsExpand
            // as it reads afterwards: the collapse button when expanded, the expand button when
            // not.
            ExpandFilePaneExecuteAction(!RootContext.IsExpand);
            (RootContext.IsExpand ? collapsedButton : expandButton).Focus();
        }

        /// <summary>
        /// In the shared-files folder: the selected shares are taken off the sharing service.
        /// </summary>
        public void StopShareExecuteAction(object parameter)
        {
            // Needs the selection to allow it, something selected, and the user's confirmation.
            // The shares are removed by FilePaneCloudOperations.Delete with its last argument
            // true, and the folder is relisted only if that job succeeds.
            if (Selection.StopSharing && HasItemSelected && FlatMessageWindows.DisplayConfirmationMessage(Owner, Res.STOP_SHARING_CONFIRM))
                Then(Run(() => FilePaneCloudOperations.Delete(Selection.Selected, Owner, true)), RefreshExecuteAction);
        }

        /// <summary>
        /// Frequent Folders: the host forgets the selected folders, and the list drops them.
        /// </summary>
        public void RemoveFromFrequentFoldersExecuteAction()
        {
            // Selected is an array taken once, so removing rows inside the loop does not disturb
            // it.
            foreach (var entry in Selected)
            {
                // Each folder is reported by the id of its underlying entry when it has one,
                // otherwise by the row's id, together with the place's creator, auth id and
                // nickname.
                RootContext.Callback.FilePaneRemoveRecentFolder(entry.Entry.Entry?.Id ?? entry.ID, entry.Name, IntPtr.Zero,
                    entry.Picker.PickerCreatorId, entry.Picker.PickerAuthId, entry.Picker.AuthNickName);
                // Only the local row is dropped; the folder is not relisted.
                CurrentFolder.Entries.Remove(entry);
            }
        }

        public void MapAsDriveExecuteAction()
        {
            // Uses the first selected entry's system path, and a failed mapping shows a warning.
            // When Selection does not allow mapping, nothing happens.
            if (Selection.MapAsDrive && !FilePaneCloudOperations.MapAsDrive(Selection.Selected[0].SystemPath))
                FlatMessageWindows.DisplayErrorMessage(Owner, Res.WARNING_MAP_AS_DRIVE_FAULT);
        }

        /// <summary>
        /// Unmaps the first selected row's path, and passes null when nothing is selected.
        /// </summary>
        public void ContextMenuUnmapAsDriveExecuteAction() => FilePaneCloudOperations.UnmapAsDrive(Selected.FirstOrDefault()?.SystemPath);

        /// <summary>
        /// The properties of the tree's folder given, else of the selected entry, else of the
        /// folder shown.
        /// </summary>
        public void PropertiesExecuteAction(WpfCloudFolder folder)
        {
            // Picks, in order: the tree folder passed in, then the first selected entry, then the
            // folder shown; with none of them, no dialog opens.
            var entry = folder?.Entry ?? Selected.FirstOrDefault()?.Entry ?? CurrentFolder.Entry;
            if (entry != null)
                Controls.FilePropertiesMessageBox.FilePropertiesMessageBox.ShowDialog(Owner, FilePaneCloudOperations.PropertiesOf(entry));
        }

        #endregion

        #region New folder, rename, delete, copy or move, pin, undo, drop

        /// <summary>
        /// A new folder row is added and named in place (Enter makes it, Escape drops it).
        /// </summary>
        public void NewFolderExecuteAction(ListBox listBox)
        {
            // The new name is chosen so that it does not clash with the names already in the list.
            // The row has no entry yet, so Selected leaves it out, and the folder is only made on
            // the server when EditTextBoxReturnExecuteAction ends the naming.
            var folder = new WpfCloudFolder(FilePaneCloudOperations.NewFolderName(CurrentFolder.Entries.Select(entry => entry.Name)));
            CurrentFolder.Entries.Add(folder);
            listBox.SelectedItem = folder;
            listBox.ScrollIntoView(folder);
            // Edit mode is switched on last, after the row is selected and scrolled into view.
            folder.IsEditingNameMode = true;
        }

        /// <summary>
        /// New folder on a tree row: named in the list when the row is the folder shown, else made
        /// under the row's folder with a name of its own.
        /// </summary>
        public void TreeViewNewFolderExecuteAction(object treeViewItem)
        {
            var row = (treeViewItem as TreeViewItem)?.DataContext as WpfTreeEntry;
            var folder = row == null ? null : FolderOf(row.InnerUIObject);
            // A row that stands for the folder shown is named in the list. Another folder that has
            // a picker folder gets its new folder made directly, and on success its tree row is
            // expanded through ExpandTreeRow.
            if (folder == CurrentFolder)
                NewFolderExecuteAction(FilesSortListBox);
            else if (folder?.PickerFolder != null)
                Then(Run(() => FilePaneCloudOperations.CreateFolder(folder.PickerFolder, FilePaneCloudOperations.NewFolderName(folder.Entries.Select(entry => entry.Name)))),
                    () => ((IFilePaneCloudPage)this).ExpandTreeRow(row));
        }

        public bool CanExecuteRenameActionWithListView() => Selection.Rename;

        public void RenameExecuteActionWithListView()
        {
            // Selection.Rename gates it, and then the first selected row goes into edit mode.
            if (Selection.Rename)
                Selected[0].IsEditingNameMode = true;
        }

        public bool CanExecuteRenameActionWithTreeView(TreeViewItem item) => TreeFolder(item)?.Entry?.SupportRename == true;

        public void RenameExecuteActionWithTreeView(TreeViewItem item)
        {
            if (CanExecuteRenameActionWithTreeView(item))
                ((WpfTreeEntry)item.DataContext).IsEditingNameMode = true;
        }

        /// <summary>
        /// Ends a rename in the list: a new folder row is made, an entry renamed (to the name its
        /// row shows by now); an unchanged or refused name puts the old one back.
        /// </summary>
        public void EditTextBoxReturnExecuteAction(WpfCloudEntry entry)
        {
            // Only a row in edit mode is handled, and its flag is cleared first, so a second call
            // for the same row does nothing.
            if (!entry.IsEditingNameMode)
                return;
            entry.IsEditingNameMode = false;
            // The trimmed name is checked; an error is shown here, and the steps below decide what
            // to keep.
            string name = (entry.Name ?? string.Empty).Trim();
            string error = FilePaneCloudOperations.CheckName(name);
            if (error != null)
                FlatMessageWindows.DisplayErrorMessage(Owner, error);
            // A row without an entry is a new-folder row. It is always removed, and only a valid
            // name makes the folder on the server and then refreshes the list.
            if (entry.Entry == null)
            {
                CurrentFolder.Entries.Remove(entry);
                if (error == null)
                    Then(Run(() => FilePaneCloudOperations.CreateFolder(CurrentFolder.PickerFolder, name)), RefreshExecuteAction);
                return;
            }
            // An invalid or unchanged name puts back the entry's own name without any call.
            if (error != null || name == entry.Entry.Name)
            {
                entry.Name = entry.Entry.Name;
                return;
            }
            // The folder shown now is captured, so the notification names the folder the rename
            // happened in even if the page moves on.
            var folder = CurrentFolder;
            // The continuation runs on the UI context. The original task is returned and
            // unwrapped, so the executor still sees a failure.
            Run(() => FilePaneCloudOperations.Rename(entry.Entry, name, Owner).ContinueWith(task =>
            {
                // On success, the new entry (a folder with its parent set, or a file) is
                // broadcast, so every page showing that folder swaps the row, and the host hears
                // whether undo is possible. On failure, the old name comes back.
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    var renamed = task.Result is IPickerFolder ? (WpfCloudEntry)new WpfCloudFolder((IPickerFolder)task.Result, _cts.Token) { Parent = folder }
                        : new WpfCloudFile((IPickerFile)task.Result, _cts.Token);
                    FilePaneNotifier.Instance.Renamed(new WpfRenamedEventArgs(folder, entry.ID, renamed));
                    RootContext.Callback.OnUndoExecute(UndoContext.CanUndo);
                }
                else
                    entry.Name = entry.Entry.Name;
                return task;
            }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap());
        }

        /// <summary>
        /// Ends a rename in the tree: the row's folder is renamed as in the list.
        /// </summary>
        public void EditTextBoxReturnExecuteAction(WpfTreeEntry treeEntry)
        {
            // The tree row's edit flag is cleared, then the folder goes through the list path. Its
            // own edit flag is set first, because that path ignores rows that are not in edit
            // mode.
            treeEntry.IsEditingNameMode = false;
            var folder = treeEntry.InnerUIObject as WpfCloudFolder;
            if (folder?.Entry != null)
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
            // Escape drops a new-folder row entirely and puts the entry's name back on any other
            // row.
            entry.IsEditingNameMode = false;
            if (entry.Entry == null)
                CurrentFolder.Entries.Remove(entry);
            else
                entry.Name = entry.Entry.Name;
        }

        private static WpfCloudFolder TreeFolder(TreeViewItem item) => (item?.DataContext as WpfTreeEntry)?.InnerUIObject as WpfCloudFolder;

        public bool CanExecuteDeleteActionWithListView() => Selection.Delete;
        public void DeleteExecuteActionWithListView() => Delete(Selected, false);
        public void PermanentlyDeleteExecuteActionWithListView() => Delete(Selected, true);
        public bool CanExecuteDeleteActionWithTreeView(TreeViewItem item) => TreeFolder(item)?.Entry?.SupportDelete == true;

        public void DeleteExecuteActionWithTreeView(TreeViewItem item)
        {
            if (CanExecuteDeleteActionWithTreeView(item))
                Delete(new WpfCloudEntry[] { TreeFolder(item) }, false);
        }

        public void PermanentlyDeleteExecuteActionWithTreeView(TreeViewItem item)
        {
            if (CanExecuteDeleteActionWithTreeView(item))
                Delete(new WpfCloudEntry[] { TreeFolder(item) }, true);
        }

        /// <summary>
        /// Deletes the entries once the user agrees; the pane's pages drop their rows (the page
        /// goes back to the root page when its own folder went).
        /// </summary>
        private void Delete(WpfCloudEntry[] entries, bool permanently)
        {
            // With nothing to delete, or when the user declines, no call is made.
            if (entries.Length == 0 || !FlatMessageWindows.DisplayConfirmationMessage(Owner, Res.DELETE_FILE_FOLDER_CONFIRM))
                return;
            // The folder shown is captured for the notification, since the page may move on before
            // the job ends.
            var folder = CurrentFolder;
            Then(Run(() => FilePaneCloudOperations.Delete(entries.Select(entry => entry.Entry).ToArray(), Owner, permanently)), () =>
            {
                // When the folder shown is itself among the deleted entries, as with a tree delete
                // of it, the page returns to the root page without animation. Otherwise every page
                // hears of the deletion and drops the rows.
                if (entries.Contains(folder))
                    BackToRootPage(false);
                else
                    FilePaneNotifier.Instance.Deleted(new WpfDeletedEventArgs(folder, entries));
            });
        }

        public bool CanExecuteMoveCopyAction() => Selection.CopyMoveTo;

        /// <summary>
        /// Copies or moves the selection to a folder the user picks; the folder shown is listed
        /// again.
        /// </summary>
        public void MoveCopyToExecuteAction(SavePickerAction action)
        {
            // The entries are taken before the folder dialog opens, and SelectFolderPicker may
            // change the action through ref.
            var entries = Selection.Selected;
            var destination = SelectFolderPicker(_picker, ref action) as IPickerFolder;
            if (destination == null)
                return;
            // Anything other than Move counts as a copy.
            bool move = action == SavePickerAction.Move;
            Then(Run(() => Task.Factory.StartNew(() =>
            {
                string[] names;
                // A false result turns into an exception with the same-source-and-destination
                // message, so the refresh chained by Then is skipped.
                if (!FilePaneCloudOperations.MoveCopy(Owner, entries, destination, move, out names))
                    throw new CloudDuplicateFileNameException(Res.DRAG_FILE_SOURCE_DESTINATION_ARE_THE_SAME);
            })), RefreshExecuteAction);
        }

        public void PinToRootExecuteAction()
        {
            // Pins the first selected entry when the selection allows it.
            if (Selection.PinToRoot)
                FilePaneCloudOperations.Pin(Selection.Selected[0]);
        }

        public void PinToRootExecuteActionWithTreeView(TreeViewItem item)
        {
            var folder = TreeFolder(item);
            // A tree folder is pinned only when it has an entry and supports pinning.
            if (folder?.Entry != null && folder.SupportPin)
                FilePaneCloudOperations.Pin(folder.Entry);
        }

        public bool CanExecuteUndoAction() => UndoContext.CanUndo;

        /// <summary>
        /// Undoes the last action, then tells the host whether more can be undone.
        /// </summary>
        public void UndoExecuteAction() => Then(Run(UndoContext.UndoLast), () => RootContext.Callback.OnUndoExecute(UndoContext.CanUndo));

        /// <summary>
        /// The undo list keeps no undone actions, so there is nothing to redo.
        /// </summary>
        public bool CanExecuteRedoAction() => false;

        public void RedoExecuteAction()
        {
        }

        /// <summary>
        /// Files dropped on a folder of the page (or on the page) go into it; the folder shown is
        /// listed again.
        /// </summary>
        public void DropToFolder(WpfCloudFolder folder, DragEventArgs e)
        {
            // The folder is relisted only when the drop succeeded into the folder shown; a drop
            // into another folder changes no visible rows.
            if (folder != null && FilePaneDropTarget.Drop(Owner, e, folder.PickerFolder) && folder == CurrentFolder)
                RefreshExecuteAction();
        }

        private void FilePane_OnDeleted(WpfDeletedEventArgs e)
        {
            // Only a notification for the folder shown is acted on. Rows are matched by ID against
            // the deleted entries, so the page that deleted and any other page on the same folder
            // drop the same rows.
            if (CurrentFolder != null && e.ParentEntry.ID == CurrentFolder.ID)
                foreach (var row in CurrentFolder.Entries.Where(row => e.DeletedEntries.Any(deleted => deleted.ID == row.ID)).ToList())
                    CurrentFolder.Entries.Remove(row);
        }

        private void FilePane_OnRenamed(WpfRenamedEventArgs e)
        {
            // Every row with the old id is removed, then the new entry is added to the collection.
            if (CurrentFolder == null || e.ParentEntry.ID != CurrentFolder.ID)
                return;
            foreach (var row in CurrentFolder.Entries.Where(row => row.ID == e.OldEntryId).ToList())
                CurrentFolder.Entries.Remove(row);
            CurrentFolder.Entries.Add(e.NewEntry);
        }

        #endregion

        #region Input of the page's view (IFilePaneCloudPage), through the command model

        void IFilePaneCloudPage.ListSelectionChanged() => OnSelectionChanged();

        /// <summary>
        /// Goes through the command, so its CanExecute, which needs something selected, gates the
        /// open.
        /// </summary>
        void IFilePaneCloudPage.OpenSelection() => Execute(ViewModelCommands.FilesListBoxEnterCommand, null);

        /// <summary>
        /// Keep sends a list or tree row through the Return command. Otherwise, a list row goes
        /// through the Escape command, and a tree row whose folder has an entry gets its edit flag
        /// cleared and its folder's name restored; other tree rows stay as they are.
        /// </summary>
        void IFilePaneCloudPage.EndRename(TextBox box, bool keep)
        {
            var row = box.DataContext as WpfTreeEntry;
            if (keep)
                Execute(ViewModelCommands.EditTextBoxReturnCommand, new DataResource { BindingTarget = box.DataContext });
            else if (row == null)
                Execute(ViewModelCommands.EditTextBoxEscapeCommand, new DataResource { BindingTarget = box });
            else if (TreeFolderOf(row)?.Entry != null)
            {
                row.IsEditingNameMode = false;
                TreeFolderOf(row).Name = TreeFolderOf(row).Entry.Name;
            }
        }

        private static WpfCloudFolder TreeFolderOf(WpfTreeEntry row) => row.InnerUIObject as WpfCloudFolder;

        void IFilePaneCloudPage.OpenTreeRow(TreeViewItem item) => Execute(ViewModelCommands.TreeViewEnterCommand, item);

        /// <summary>
        /// A tree row expanded: its folder is listed, and its rows become the folder's.
        /// </summary>
        void IFilePaneCloudPage.ExpandTreeRow(object treeRow)
        {
            // Loading rows and rows that give no folder are ignored; a folder is listed only if it
            // never was, on the page token, and the row is then filled from it on the UI context.
            var row = treeRow as WpfTreeEntry;
            var folder = row == null || row.InnerUIObject is WpfLoadingFolder ? null : FolderOf(row.InnerUIObject);
            if (folder != null)
                Then(folder.IsListed ? Task.Factory.CompletedTask() : folder.ListAsync(_cts.Token), () => row.Init(folder));
        }

        bool IFilePaneCloudPage.IsCurrentFolderRow(object treeRow) => (treeRow as WpfTreeEntry)?.InnerUIObject == CurrentFolder;

        /// <summary>
        /// Pasting a shortcut is not a job of this version's page.
        /// </summary>
        void IFilePaneCloudPage.PasteShortcut()
        {
        }

        void IFilePaneCloudPage.DragOver(object row, DragEventArgs e)
        {
            // A row that is not a folder falls back to the folder shown, and the effects come from
            // FilePaneDropTarget for that folder's picker folder.
            e.Effects = FilePaneDropTarget.Effects(e, (row as WpfCloudFolder ?? CurrentFolder)?.PickerFolder);
            e.Handled = true;
        }

        void IFilePaneCloudPage.Drop(object row, DragEventArgs e)
        {
            DropToFolder(row as WpfCloudFolder ?? CurrentFolder, e);
            e.Handled = true;
        }

        private static void Execute(System.Windows.Input.ICommand command, object parameter)
        {
            // A command that cannot execute is skipped without any message.
            if (command.CanExecute(parameter))
                command.Execute(parameter);
        }

        #endregion
    }
}
