using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V250.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.V250.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using CloudStorageService;
using FilePaneEditManager = CloudStoragePicker.V240.WPFUI.FilePaneEditManager;
using SearchLocation = CloudStoragePicker.SearchLocation;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The cloud page's folder tree (the pane's tree of places, WpfDataManager's) and its search.
    /// </summary>
    internal partial class FilePaneCloudViewModel
    {
        private FilePaneTreeViewCommandModel _treeViewCommands;
        private FilePaneSearchViewCommandModel _searchCommands;
        private string _searchTooltip;

        #region tree

        public FilePaneTreeViewCommandModel TreeViewCommands
        {
            get { return _treeViewCommands ?? (_treeViewCommands = new FilePaneTreeViewCommandModel(this)); }
        }

        FilePaneTreeViewCommandModel IFilePaneCloudTreeViewModel.ViewModelCommands { get { return TreeViewCommands; } }

        public bool IsMouseOn { get; set; }

        public bool IsLoseFocus { get; set; }

        public void InitCloudTreeViewModel(WpfCloudNavigator wpfNavigator, CloudTreeViewControl filesTreeView, FilePaneEditManager editManager)
        {
            WpfNavigator = wpfNavigator;
            FilesTreeView = filesTreeView;
            EditManager = editManager;
            filesTreeView.IsCurrentFolder = item =>
            {
                var entry = item as WpfTreeEntry;
                return entry != null && CurrentFolder != null && entry.InnerUIObject.ID == CurrentFolder.ID;
            };
        }

        /// <summary>
        /// The folder a tree row stands for: a place's root or a folder under it.
        /// </summary>
        private static WpfCloudFolder FolderOf(UIObject item)
        {
            var folder = item as WpfCloudFolder;
            if (folder != null)
                return folder;
            var root = item as WpfRootPickerEntry;
            var pickerFolder = root == null ? null : root.PickerEntry as IPickerFolder;
            return pickerFolder == null ? null : new WpfCloudFolder(pickerFolder);
        }

        private static WpfCloudFolder FolderOf(TreeViewItem item)
        {
            var entry = item == null ? null : item.DataContext as WpfTreeEntry;
            return entry == null ? null : FolderOf(entry.InnerUIObject);
        }

        public void EnterExecuteActionWithTreeView(TreeViewItem treeviewItem)
        {
            ClickTreeViewItemExecuteAction((treeviewItem.DataContext as WpfTreeEntry)?.InnerUIObject, null);
        }

        public void ClickTreeViewItemExecuteAction(UIObject folder, Action reSetTreeViewFocusAction)
        {
            var target = FolderOf(folder);
            if (target == null || target.Entry == null || (CurrentFolder != null && target.IsSameFolder(CurrentFolder)))
                return;
            WpfNavigator.OnExitSearch(true);
            WpfNavigator.NavigateToFolder(target, null, null, FolderListActionEnum.GotoFolder);
            reSetTreeViewFocusAction?.Invoke();
        }

        /// <summary>
        /// Lists the folder so the tree shows its sub-folders.
        /// </summary>
        public void ExpandTreeViewItemExecuteAction(UIObject folder, Action preSetSelectedItem)
        {
            var cloudFolder = folder as WpfCloudFolder;
            if (cloudFolder == null || cloudFolder.IsListed)
                return;
            _executor(() => cloudFolder.ListAsync(Owner, WpfNavigator.LinkedCts.Token, false).ContinueWith(task =>
            {
                WpfDataManager.Instance.UpdateEntry(cloudFolder);
                preSetSelectedItem?.Invoke();
                task.GetAwaiter().GetResult();
            }, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 0, 0));
        }

        public void ExpandExecuteActionWithTreeView(TreeViewItem treeViewItem)
        {
            treeViewItem.IsExpanded = !treeViewItem.IsExpanded;
        }

        public void SelectAllTreeItem(List<WpfCloudFolder> parents)
        {
            if (FilesTreeView != null)
                FilesTreeView.SelectCurrentFolderInTreeView(true);
        }

        public bool CanExecuteDeleteActionWithTreeView(TreeViewItem treeviewItem)
        {
            var folder = FolderOf(treeviewItem);
            return folder != null && folder.Entry != null && folder.SupportDelete;
        }

        public void DeleteExecuteActionWithTreeView(TreeViewItem treeviewItem)
        {
            DeleteTreeFolder(treeviewItem, false);
        }

        public void PermanentlyDeleteExecuteActionWithTreeView(TreeViewItem treeviewItem)
        {
            DeleteTreeFolder(treeviewItem, true);
        }

        private void DeleteTreeFolder(TreeViewItem treeviewItem, bool permanently)
        {
            var folder = FolderOf(treeviewItem);
            if (folder == null || !CanExecuteDeleteActionWithTreeView(treeviewItem))
                return;
            if (CurrentFolder != null && folder.IsSameFolder(CurrentFolder))
                BackExecuteAction();
            Delete(new List<WpfCloudEntry> { folder }, permanently);
        }

        public bool CanExecuteRenameActionWithTreeView(TreeViewItem treeviewItem)
        {
            var folder = FolderOf(treeviewItem);
            return folder != null && folder.Entry != null && folder.SupportRename;
        }

        public void RenameExecuteActionWithTreeView(TreeViewItem treeViewItem)
        {
            var entry = treeViewItem.DataContext as WpfTreeEntry;
            if (entry == null || !CanExecuteRenameActionWithTreeView(treeViewItem))
                return;
            FilesTreeViewItem = treeViewItem;
            _nameBeforeEdit = entry.InnerUIObject.Name;
            entry.IsEditingNameMode = true;
        }

        public void RenameEntry(WpfCloudEntry entry, TextBox element, WpfCloudFolder folder)
        {
            Rename(entry, element.Text, folder);
        }

        public void PinToQuickAccessExecuteActionWithTreeView(TreeViewItem treeViewItem)
        {
            var folder = FolderOf(treeViewItem);
            if (folder != null && folder.Entry != null && folder.Entry.CanbePin)
                Pin(folder);
        }

        public void ExecuteNewFolder(TreeViewItem treeViewItem)
        {
            var folder = FolderOf(treeViewItem);
            if (folder == null || !folder.SupportNewFolder)
                return;
            string name = FilePaneCloudOperations.NewFolderName(folder.Entries.Select(e => e.Name));
            _executor(() => folder.CreateFolder(name).ContinueWith(task =>
            {
                task.GetAwaiter().GetResult();
                WpfDataManager.Instance.UpdateEntry(folder);
            }, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 0, 0));
        }

        public void ExecuteProperties(TreeViewItem treeViewItem)
        {
            PropertiesExecuteAction(FolderOf(treeViewItem));
        }

        public void CreateFolder(object fakeFolder, ListBox filesSortListBox, TextBox element)
        {
            CreateFolder(fakeFolder, element);
        }

        #endregion

        #region search

        public FilePaneSearchViewCommandModel SearchCommands
        {
            get { return _searchCommands ?? (_searchCommands = new FilePaneSearchViewCommandModel(this)); }
        }

        FilePaneSearchViewCommandModel IFilePaneCloudSearchViewModel.ViewModelCommands { get { return SearchCommands; } }

        public TextBox SearchBox { get; set; }

        public bool EnableSearchTextBox { get { return CurrentFolder != null; } }
        public bool EnableOpenSearchButton { get { return CurrentFolder != null && !CurrentFolder.IsSearchFolder; } }
        public bool IsShowOpenSearchButton { get { return !IsShowSearchTools; } }
        public string SearchButtonToolTip
        {
            get { return EnableOpenSearchButton ? Properties.Resources.SUPPORT_SEARCH_BUTTON_TOOLTIP : Properties.Resources.CURRENT_FOLDER_NOT_SUPPORT_SEARCH_BUTTON_TOOLTIP; }
        }
        public bool IsShowSearchButton { get { return !IsShowProgressBar; } }
        public bool IsShowProgressBar { get { return Flag(); } private set { Flag(value); Notify("IsShowSearchButton"); } }
        public bool IsShowSearchTools { get { return Flag(); } set { Flag(value); Notify("IsShowOpenSearchButton"); } }
        public bool IsShowSearchTooltip { get { return !string.IsNullOrEmpty(_searchTooltip); } }
        public string SearchTooltip { get { return _searchTooltip; } }
        public bool IsSearchAllSubFolders { get { return Flag(); } set { Flag(value); } }
        public bool IsSearchFileContents { get { return Flag(); } set { Flag(value); } }
        public bool IsSearchSystemFiles { get { return Flag(); } set { Flag(value); } }
        public bool IsSearchZippedFolders { get { return Flag(); } set { Flag(value); } }
        public SearchFileSize SearchFileSize { get; set; }
        public SearchFileKind SearchFileKind { get; set; }
        public SearchFileDateModified SearchFileDateModified { get; set; }

        public void OpenSearchExecuteAction()
        {
            OpenOrCloseSearchTools(false);
            SearchBox?.Focus();
        }

        public void OpenOrCloseSearchTools(bool isHideFilePane)
        {
            IsShowSearchTools = !isHideFilePane;
            SendSearchMsg(new SearchMsgData { msgType = SearchMsgType.OpenOrCloseSearch, isOpenSearch = IsShowSearchTools });
        }

        /// <summary>
        /// Searches the folder shown for the text with the page's options; the search and the
        /// folder go into the recent searches.
        /// </summary>
        public void ClickSearchExecuteAction(string searchText, bool isSearchAgainIn = false)
        {
            if (string.IsNullOrEmpty(searchText) || CurrentFolder == null)
                return;
            var options = new SearchOptions
            {
                IsAllSubfolders = IsSearchAllSubFolders,
                IsSearchContent = IsSearchFileContents,
                IsSearchSystemFiles = IsSearchSystemFiles,
                IsSearchZippedFolders = IsSearchZippedFolders,
                SearchFileSize = SearchFileSize,
                SearchFileKind = SearchFileKind,
                SearchFileDateModified = SearchFileDateModified,
            };
            var searched = WpfNavigator.SearchFolder ?? CurrentFolder;
            SearchManager.UpdateSearchTextList(searchText, options, true);
            SearchManager.UpdateSearchLocationList(searched.Entry, searched.Picker, true);
            _searchTooltip = searchText;
            Notify("SearchTooltip");
            WpfNavigator.Search(searchText, options, isSearchAgainIn);
            SendSearchMsg(new SearchMsgData { msgType = SearchMsgType.SearchText, data = searchText, isOpenSearch = true });
        }

        public void SearchActionFromRibbon(string recentSearchText = null, bool isSearchAgainIn = false)
        {
            ClickSearchExecuteAction(recentSearchText ?? (SearchBox == null ? null : SearchBox.Text), isSearchAgainIn);
        }

        public void ClickSearchCloseExecuteAction()
        {
            WpfNavigator.CancelListExecuteAction();
            IsShowProgressBar = false;
        }

        public void ExitSearchExecuteAction(bool isFromRibbon = false)
        {
            WpfNavigator.OnExitSearch(false);
            IsShowSearchTools = false;
            if (!isFromRibbon)
                SendSearchMsg(new SearchMsgData { msgType = SearchMsgType.OpenOrCloseSearch, isOpenSearch = false });
        }

        /// <summary>
        /// Searches again, in a folder searched before.
        /// </summary>
        public void SearchAgainAction(SearchLocation searchLocation)
        {
            var picker = string.IsNullOrEmpty(searchLocation.PickerAuthId) ? WpfNavigator.Picker : PickerManager.Instance.GetPicker(searchLocation.PickerAuthId);
            var cloudFolder = picker == null ? null : picker.ServiceInternal.GetFolderById(searchLocation.FolderId, null);
            if (cloudFolder == null)
                return;
            string text = SearchBox == null ? _searchTooltip : SearchBox.Text;
            WpfNavigator.OnExitSearch(true);
            WpfNavigator.FolderListAndFocus(new WpfCloudFolder(picker.CreatePickerFolder(cloudFolder, null, RootContext.IconImages)), null, true, true, null, FolderListActionEnum.GotoFolder);
            ClickSearchExecuteAction(text, true);
        }

        public void RefreshSearchAction(string searchText)
        {
            ClickSearchExecuteAction(searchText, true);
        }

        public void SendSearchMsg(SearchMsgData searchMsgData)
        {
            RootContext.Callback.SetSearhOptions(searchMsgData);
        }

        /// <summary>
        /// Tells the host the search options now set (its ribbon shows them).
        /// </summary>
        public void UpdateSearchToolsOptions(bool firstUpdate = false)
        {
            SendSearchMsg(new SearchMsgData
            {
                msgType = SearchMsgType.AdvancedOptions,
                isOpenSearch = IsShowSearchTools,
                isAllSubfolders = IsSearchAllSubFolders,
            });
        }

        public void UpdateSearchStatus(WpfCloudFolder folder)
        {
            if (folder == CurrentFolder)
                IsShowProgressBar = false;
            Notify("EnableOpenSearchButton");
            Notify("EnableSearchTextBox");
        }

        #endregion
    }
}
