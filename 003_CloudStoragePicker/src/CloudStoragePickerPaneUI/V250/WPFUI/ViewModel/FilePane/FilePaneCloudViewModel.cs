/*
 * Fills the shared cloud-page core with this version's types and routes the page's requests to the
 * host callback. The constructor builds the navigator from the picker and sets up the breadcrumb
 * and the shared tree entries. It then opens on the folder the pane loaded ahead, taking it off
 * the pane, or else on the given folder. The page serves as its own list, tree, context-menu and
 * search view model. Search messages, preview saves, sharing and the selection handed over on the
 * host's request all go to the root context's callback. The overrides at the end plug in folder
 * creation, tree listing, change notices and dialogs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V250.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.V250.WPFUI.Controls;
using CloudStoragePickerPaneUI.V250.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// This version's cloud page (see FilePaneCloudViewModelCore) over its model, list, navigator,
    /// breadcrumb and enums. It opens on the folder the root page loaded ahead, when there is one,
    /// and takes the host's messages to the page (ICloudPageHostCommands).
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class FilePaneCloudViewModel : FilePaneCloudViewModelCore<FilePaneViewModel, WpfFileRootContext, IWpfCallback, WpfCloudEntry, WpfCloudFolder, WpfCloudFile,
            WpfCloudNavigator, IFilePaneBreadcrumbViewModel, CloudListViewControl, SortPropertyName, ViewPropertyName, TableViewColumnsPropertyName>,
        IFilePaneCloudViewModel, IFilePaneCloudListViewModel, IFilePaneCloudTreeViewModel, IFilePaneCloudContextMenuViewModel, IFilePaneCloudSearchViewModel, ICloudPageHostCommands
    {
        /// <summary>
        /// Both command models are created on first read and reused after that.
        /// </summary>
        private FilePaneCloudViewCommandModel _viewModelCommands;
        private FilePaneSearchViewCommandModel _searchCommands;

        /// <summary>
        /// The base makes the navigator through this factory and passes it its own executor.
        /// selectedItemIds goes on to OpenOn.
        /// </summary>
        public FilePaneCloudViewModel(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor, Picker picker, IPickerFolder folder, string[] selectedItemIds)
            : base(filePaneViewModel, adjustPaneCursor, executor => new WpfCloudNavigator(filePaneViewModel, picker, executor))
        {
            // The breadcrumb shares the page's navigator and uses the page as its context-menu
            // model.
            BreadcrumbViewModel = new FilePaneBreadcrumbViewModel { WpfNavigator = WpfNavigator, ContextMenuViewModel = this };
            ContextMenuViewModel = this;
            // The tree binds to the data manager's single shared entry set instead of a set of its
            // own.
            TreeViewEntries = WpfDataManager.Instance.TreeViewEntires;
            var preLoading = filePaneViewModel.PreLoading;
            // Cleared at once, so the preloaded folder opens only one page. A later cloud page
            // starts from the folder it is given.
            filePaneViewModel.PreLoading = null;
            var parents = default(PreLoadingFolderParents);
            // When nothing was preloaded, parents keeps its default value and its parentsList is
            // passed as it is. Otherwise Take sets parents.
            OpenOn(preLoading == null ? new WpfCloudFolder(folder) : preLoading.Take(out parents), parents.parentsList, selectedItemIds);
        }

        #region IFilePaneCloudViewModel

        /// <summary>
        /// The page implements the list, tree and search interfaces itself. Only the context-menu
        /// model can be set, and the constructor points it at this page too.
        /// </summary>
        public IFilePaneCloudListViewModel ListViewModel { get { return this; } }
        public IFilePaneCloudTreeViewModel TreeViewModel { get { return this; } }
        public IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; set; }
        public IFilePaneCloudSearchViewModel SearchViewModel { get { return this; } }

        public FilePaneCloudViewCommandModel ViewModelCommands
        {
            get { return _viewModelCommands ?? (_viewModelCommands = new FilePaneCloudViewCommandModel(this)); }
        }

        public WpfTreeEntries TreeViewEntries { get; set; }

        /// <summary>
        /// Casts the enum to int for the base's overload.
        /// </summary>
        public void FilePaneTransform(TransformType spid)
        {
            FilePaneTransform((int)spid);
        }

        #endregion

        #region IFilePaneCloudListViewModel, IFilePaneCloudTreeViewModel, IFilePaneCloudContextMenuViewModel

        public void SavePreviewChanges(PreviewSaveData data)
        {
            RootContext.Callback.OnSavePreviewChanges(data);
        }

        FilePaneTreeViewCommandModel IFilePaneCloudTreeViewModel.ViewModelCommands { get { return TreeViewCommands; } }

        FilePaneContextMenuCommandModel IFilePaneCloudContextMenuViewModel.ViewModelCommands { get { return ContextMenuCommands; } }

        /// <summary>
        /// The list box argument is ignored; the menu items depend on the entry alone.
        /// </summary>
        public void ShowOrHideCloudViewMenuItem(CloudPaneListView filesSortListBox, WpfCloudEntry entry)
        {
            ShowCloudViewMenuItems(entry);
        }

        /// <summary>
        /// Passes EmailButton and true to the host's option-button callback.
        /// </summary>
        public void ShareExecuteAction()
        {
            RootContext.Callback.OnOptionButtonClick(ActionPaneButtonID.EmailButton, true);
        }

        #endregion

        #region IFilePaneCloudSearchViewModel

        public FilePaneSearchViewCommandModel SearchCommands
        {
            get { return _searchCommands ?? (_searchCommands = new FilePaneSearchViewCommandModel(this)); }
        }

        /// <summary>
        /// Returns the same SearchCommands instance as the public property.
        /// </summary>
        FilePaneSearchViewCommandModel IFilePaneCloudSearchViewModel.ViewModelCommands { get { return SearchCommands; } }

        public void SendSearchMsg(SearchMsgData searchMsgData)
        {
            RootContext.Callback.SetSearhOptions(searchMsgData);
        }

        /// <summary>
        /// Packs the base's four search arguments into one SearchMsgData for the host callback.
        /// </summary>
        protected override void SendSearchMsg(SearchMsgType msgType, string data, bool isOpenSearch, bool isAllSubfolders)
        {
            SendSearchMsg(new SearchMsgData { msgType = msgType, data = data, isOpenSearch = isOpenSearch, isAllSubfolders = isAllSubfolders });
        }

        #endregion

        #region the host's messages

        /// <summary>
        /// Gathers the selection with ExpandMode.None. When gathering reports a cancel, nothing
        /// reaches the host; otherwise the list goes to the host with lParam unchanged.
        /// </summary>
        void ICloudPageHostCommands.HandSelectionToHost(IntPtr lParam)
        {
            bool canceled;
            var list = GetSelectedDownloadList(ExpandMode.None, out canceled);
            if (!canceled)
                RootContext.Callback.OnActionConvertFilePaneDownloadList(list, lParam);
        }

        /// <summary>
        /// Each host command runs the same action as the page's own command.
        /// </summary>
        void ICloudPageHostCommands.NewFolder() { NewFolderExecuteAction(); }
        void ICloudPageHostCommands.ShowProperties() { PropertiesExecuteAction(); }
        void ICloudPageHostCommands.Refresh() { RefreshExecuteAction(); }
        void ICloudPageHostCommands.Undo() { UndoExecuteAction(); }

        #endregion

        #region this version's types

        protected override void SetContextView(bool isExpand, ManageFilePanelStatus status) => RootContext.Callback.OnSetContextView(isExpand, status);

        protected override WpfCloudFolder NewFolder(IPickerFolder pickerFolder) => new WpfCloudFolder(pickerFolder);

        /// <summary>
        /// Tree listing passes the page's owner and the token, with false as the third argument.
        /// </summary>
        protected override Task ListTreeFolder(WpfCloudFolder folder, CancellationToken cancellationToken) => folder.ListAsync(Owner, cancellationToken, false);

        /// <summary>
        /// Tree updates go to the shared data manager. Deletes and renames are announced through
        /// the shared FilePaneNotifier.
        /// </summary>
        protected override void UpdateTree(WpfCloudFolder folder) => WpfDataManager.Instance.UpdateEntry(folder);

        protected override void NotifyDeleted(WpfCloudFolder parent, WpfCloudEntry[] entries) => FilePaneNotifier.Instance.Deleted(new WpfDeletedEventArgs(parent, entries));

        protected override void NotifyRenamed(WpfCloudFolder parent, string oldId, WpfCloudEntry entry) => FilePaneNotifier.Instance.Renamed(new WpfRenamedEventArgs(parent, oldId, entry));

        /// <summary>
        /// Dialogs are centered on the pane's owner window.
        /// </summary>
        protected override void CenterOnHost(Window dialog) => dialog.SetWindowStartupCenter(Owner);

        protected override Window MapDriveDialog(string path) => new MapDriveSelectDialog(path);

        #endregion
    }
}
