/*
 * Builds the cloud folder page on top of the shared core, supplying this version's navigator,
 * folder types, host callback and event notifications. The constructor opens on the folder the
 * root page preloaded, or else on the given picker folder, and then builds the account list for
 * the Shared with me root. The page acts as its own list, tree, context-menu and search model.
 * Actions such as unzipping, sharing, search and view changes go to the host through
 * RootContext.Callback, converting the core's V250 enums into this version's enums by cast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;
using CloudStoragePickerPaneUI.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.WPFUI.Controls;
using CloudStoragePickerPaneUI.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.WPFUI.Model;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// This version's cloud page (see FilePaneCloudViewModelCore) over its model, list, navigator,
    /// breadcrumb and enums. It opens on the folder the root page loaded ahead, when there is one;
    /// in the Shared with me root it lists the accounts the folder shows (and their column and
    /// sort); it unzips the selected archive through the host and opens a file with the user's
    /// choice of program.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class FilePaneCloudViewModel : FilePaneCloudViewModelCore<FilePaneViewModel, WpfFileRootContext, IWpfCallback, WpfCloudEntry, WpfCloudFolder, WpfCloudFile,
            WpfCloudNavigator, IFilePaneBreadcrumbViewModel, CloudListViewControl, SortPropertyName, ViewPropertyName, TableViewColumnsPropertyName>,
        IFilePaneCloudViewModel, IFilePaneCloudListViewModel, IFilePaneCloudTreeViewModel, IFilePaneCloudContextMenuViewModel, IFilePaneCloudSearchViewModel
    {
        private FilePaneCloudViewCommandModel _viewModelCommands;
        private FilePaneSearchViewCommandModel _searchCommands;

        /// <summary>
        /// The core receives a factory, so the navigator is created from the executor the core
        /// provides.
        /// </summary>
        public FilePaneCloudViewModel(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor, Picker picker, IPickerFolder folder, string[] selectedItemIds)
            : base(filePaneViewModel, adjustPaneCursor, executor => new WpfCloudNavigator(filePaneViewModel, picker, executor))
        {
            // The breadcrumb uses the same navigator as the page, and this page serves as the
            // breadcrumb's context menu.
            BreadcrumbViewModel = new FilePaneBreadcrumbViewModel { WpfNavigator = WpfNavigator, ContextMenuViewModel = this };
            ContextMenuViewModel = this;
            // The tree shows the entries held by the shared data manager instance.
            TreeViewEntries = WpfDataManager.Instance.TreeViewEntires;
            if (filePaneViewModel.PreLoadingFolder != null)
            {
                // Parent folders are used only if their task has already run to completion. A
                // pending, faulted or cancelled task gives null, and the page opens without them.
                var parents = filePaneViewModel.PreLoadingParents.Task;
                OpenOn(filePaneViewModel.PreLoadingFolder.Result, parents.Status == TaskStatus.RanToCompletion ? parents.Result.parentsList : null, selectedItemIds);
            }
            else
            {
                // With nothing preloaded, the page opens on the picker folder it was given.
                OpenOn(new WpfCloudFolder(folder), null, selectedItemIds);
            }
            // Runs last; it builds the list only when StartFolder's folder is the Shared with me
            // root.
            InitCloudServiceComboBoxItems();
        }

        #region IFilePaneCloudViewModel

        /// <summary>
        /// These three models are the page itself, while the context-menu model can be replaced.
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
        /// The accounts the Shared with me root lists (and the choice of all of them).
        /// </summary>
        public List<Shared2MeCloudServiceItem> CloudServiceItems { get; private set; }

        public Shared2MeCloudServiceItem SelectedCloudServiceItem
        {
            get
            {
                var shared = Shared2MeRoot;
                // Null outside the Shared with me root, before the list is built, or when no item
                // has the selected ID.
                return shared == null || CloudServiceItems == null ? null : CloudServiceItems.FirstOrDefault(item => item.Id == shared.SelectedCloudServiceId);
            }
        }

        public void InitCloudServiceComboBoxItems()
        {
            // Outside the Shared with me root the method returns and leaves CloudServiceItems as
            // it was.
            var shared = StartFolder.PickerFolder as CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder;
            if (shared == null)
                return;
            // The "all" item comes first, with no icon, followed by one item per account picker.
            // For example, two pickers give three items.
            CloudServiceItems = new List<Shared2MeCloudServiceItem> { new Shared2MeCloudServiceItem(Utils.ID_ALLCLOUDSERVICES, Properties.Resources.ALL_CLOUD_SERVICES, null) };
            foreach (var picker in shared.CloudServicePickers)
                CloudServiceItems.Add(new Shared2MeCloudServiceItem(picker, shared.GetCloudServiceSmallIcon((PickerId)picker.PickerCreatorId)));
            Notify("CloudServiceItems");
        }

        public void RefreshShared2MeRootFolder()
        {
            RefreshShared2MeExecuteAction();
        }

        /// <summary>
        /// Opens the selected archive in the host and has it unzip it.
        /// </summary>
        public void ClickUnzipToButtonExecuteAction()
        {
            // Nothing is sent unless every selected item is an archive that supports unzipping.
            if (!IsSelectedAllSupportUnzipArchives)
                return;
            // The host first receives the selected downloads to open as an archive, then the unzip
            // button click.
            RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.OpenZipFile, SelectedDownloadList());
            RootContext.Callback.OnActionButtonClick(ActionPaneButtonID.UnzipButton);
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
        /// The list box argument is not used; the menu items depend only on the entry.
        /// </summary>
        public void ShowOrHideCloudViewMenuItem(CloudPaneListView filesSortListBox, WpfCloudEntry entry)
        {
            ShowCloudViewMenuItems(entry);
        }

        public void ShareExecuteAction()
        {
            // Sharing goes to the host as its Email button, with the flag set to true.
            RootContext.Callback.OnOptionButtonClick(ActionPaneButtonID.EmailButton, true);
        }

        public bool IsAllCloudServiceSelected
        {
            // Outside the Shared with me root this counts as all accounts being selected.
            get { return Shared2MeRoot == null || Shared2MeRoot.SelectedCloudServiceId == Utils.ID_ALLCLOUDSERVICES; }
        }

        /// <summary>
        /// The value comes from the column settings, so the setter discards whatever a binding
        /// writes.
        /// </summary>
        public Visibility CloudServiceColumnVisibility { get { return ColumnVisibility(TableViewColumnsPropertyName.Column_CloudService); } set { } }

        public void OpenWithAppletExecuteAction()
        {
            // Picks the first selected file with a non-empty system path, skipping folders and
            // files without one. The "openas" shell verb asks the user which program to open it
            // with.
            var file = SelectedEntries.OfType<WpfCloudFile>().FirstOrDefault(f => !string.IsNullOrEmpty(f.Entry.SystemPath));
            if (file != null)
                Run(file.Entry.SystemPath, "openas");
        }

        public void RefreshShared2MeExecuteAction()
        {
            // In the Shared with me root, the accounts and their shared folders are refreshed and
            // the account list is rebuilt before the view refreshes.
            if (Shared2MeRoot != null)
            {
                Shared2MeRoot.RefreshCloudServicePicker();
                Shared2MeRoot.RefreshCloudServiceShared2MeFolder();
                InitCloudServiceComboBoxItems();
            }
            RefreshExecuteAction(false);
        }

        public void SortByCloudServiceExecuteAction() => SortByExecuteAction(SortPropertyName.CloudService);

        public void ColumnsCloudServiceExecuteAction() => ColumnsByExecuteAction(TableViewColumnsPropertyName.Column_CloudService);

        #endregion

        #region IFilePaneCloudSearchViewModel

        public FilePaneSearchViewCommandModel SearchCommands
        {
            get { return _searchCommands ?? (_searchCommands = new FilePaneSearchViewCommandModel(this)); }
        }

        FilePaneSearchViewCommandModel IFilePaneCloudSearchViewModel.ViewModelCommands { get { return SearchCommands; } }

        public void SendSearchMsg(SearchMsgData searchMsgData)
        {
            RootContext.Callback.SetSearhOptions(searchMsgData);
        }

        protected override void SendSearchMsg(V250.WPFUI.SearchMsgType msgType, string data, bool isOpenSearch, bool isAllSubfolders)
        {
            // The cast maps by numeric value, so the two SearchMsgType enums must keep matching
            // members.
            SendSearchMsg(new SearchMsgData { msgType = (SearchMsgType)msgType, data = data, isOpenSearch = isOpenSearch, isAllSubfolders = isAllSubfolders });
        }

        #endregion

        #region this version's types

        /// <summary>
        /// This cast also maps by value, from V250's ManageFilePanelStatus to this version's.
        /// </summary>
        protected override void SetContextView(bool isExpand, V250.WPFUI.ManageFilePanelStatus status) => RootContext.Callback.OnSetContextView(isExpand, (ManageFilePanelStatus)status);

        protected override WpfCloudFolder NewFolder(IPickerFolder pickerFolder) => new WpfCloudFolder(pickerFolder);

        /// <summary>
        /// Tree folders load their children asynchronously for the owner window and honour the
        /// token for cancellation.
        /// </summary>
        protected override Task ListTreeFolder(WpfCloudFolder folder, CancellationToken cancellationToken) => folder.ListAsync(Owner, cancellationToken, false);

        protected override void UpdateTree(WpfCloudFolder folder) => WpfDataManager.Instance.UpdateEntry(folder);

        /// <summary>
        /// Deletions and renames are broadcast through the shared notifier so other views can
        /// update.
        /// </summary>
        protected override void NotifyDeleted(WpfCloudFolder parent, WpfCloudEntry[] entries) => FilePaneNotifier.Instance.Deleted(new WpfDeletedEventArgs(parent, entries));

        protected override void NotifyRenamed(WpfCloudFolder parent, string oldId, WpfCloudEntry entry) => FilePaneNotifier.Instance.Renamed(new WpfRenamedEventArgs(parent, oldId, entry));

        protected override void CenterOnHost(Window dialog) => dialog.SetWindowStartupCenter(Owner);

        protected override Window MapDriveDialog(string path) => new MapDriveSelectDialog(path);

        #endregion
    }
}
