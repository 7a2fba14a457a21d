/*
 * Gives the cloud page's folder tree its actions and drives the page's search. Tree commands
 * arrive with a TreeViewItem or its UIObject. FolderOf turns either a folder row or a place's root
 * into a TFolder, and each action checks that folder's Support flags before calling the navigator
 * or the shared operations (Delete, Rename, Pin, CreateFolder). Search gathers the page's option
 * switches into SearchOptions, records the text and location in SearchManager, asks WpfNavigator
 * to search, and reports to the host through SendSearchMsg. InitCloudTreeViewModel, which Open
 * calls, must run before any tree action, since those actions use WpfNavigator and FilesTreeView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePicker;
using CloudStorageService;
using FilePaneEditManager = CloudStoragePicker.V240.WPFUI.FilePaneEditManager;
using FolderListActionEnum = CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane.FolderListActionEnum;
using SearchLocation = CloudStoragePicker.SearchLocation;
using SearchMsgType = CloudStoragePickerPaneUI.V250.WPFUI.SearchMsgType;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// The cloud page's folder tree (the pane's tree of places, WpfDataManager's) and its search.
    /// </summary>
    public abstract partial class FilePaneCloudViewModelCore<TFilePaneViewModel, TRootContext, TCallback, TEntry, TFolder, TFile, TNavigator, TBreadcrumb, TList, TSortProperty, TViewProperty, TColumns>
    {
        /// <summary>
        /// Created on first use by TreeViewCommands.
        /// </summary>
        private FilePaneTreeViewCommandModel _treeViewCommands;
        private string _searchTooltip;

        #region tree

        public FilePaneTreeViewCommandModel TreeViewCommands
        {
            // The first read creates the command model with this page as its owner; later reads
            // return that same instance.
            get { return _treeViewCommands ?? (_treeViewCommands = new FilePaneTreeViewCommandModel(this)); }
        }

        public bool IsMouseOn { get; set; }

        public bool IsLoseFocus { get; set; }

        /// <summary>
        /// Stores the navigator, tree control and edit manager, and gives the tree the test it uses
        /// to mark the current folder's row.
        /// </summary>
        public void InitCloudTreeViewModel(TNavigator wpfNavigator, CloudTreeViewControl filesTreeView, FilePaneEditManager editManager)
        {
            WpfNavigator = wpfNavigator;
            FilesTreeView = filesTreeView;
            EditManager = editManager;
            filesTreeView.IsCurrentFolder = item =>
            {
                var entry = item as ICloudTreeEntry;
                // Rows match by ID, not by instance; when no folder is shown, no row is current.
                return entry != null && CurrentFolder != null && entry.InnerUIObject.ID == CurrentFolder.ID;
            };
        }

        /// <summary>
        /// The folder a tree row stands for: a place's root or a folder under it.
        /// </summary>
        private TFolder FolderOf(UIObject item)
        {
            // Rows for folders under a place already hold a TFolder.
            var folder = item as TFolder;
            if (folder != null)
                return folder;
            // A place's root row wraps its picker entry; only a picker folder gives a TFolder,
            // built anew by NewFolder on each call, and any other root gives null.
            var root = item as ICloudPageRootEntry;
            var pickerFolder = root == null ? null : root.PickerEntry as IPickerFolder;
            return pickerFolder == null ? null : NewFolder(pickerFolder);
        }

        private TFolder FolderOf(TreeViewItem item)
        {
            // Rows whose DataContext isn't an ICloudTreeEntry give null, and every tree action
            // then does nothing.
            var entry = item == null ? null : item.DataContext as ICloudTreeEntry;
            return entry == null ? null : FolderOf(entry.InnerUIObject);
        }

        public void EnterExecuteActionWithTreeView(TreeViewItem treeviewItem)
        {
            // A row without a cloud tree entry passes null; FolderOf returns null for it, so the
            // click is ignored.
            ClickTreeViewItemExecuteAction((treeviewItem.DataContext as ICloudTreeEntry)?.InnerUIObject, null);
        }

        public void ClickTreeViewItemExecuteAction(UIObject folder, Action reSetTreeViewFocusAction)
        {
            var target = FolderOf(folder);
            // Rows with no folder or no entry are skipped, and so is the folder already shown, so
            // clicking it does not list it again.
            if (target == null || target.Entry == null || (CurrentFolder != null && target.IsSameFolder(CurrentFolder)))
                return;
            // Any search is left before navigating, so the list shows the folder rather than
            // results.
            WpfNavigator.OnExitSearch(true);
            WpfNavigator.NavigateToFolder(target, null, null, FolderListActionEnum.GotoFolder);
            // The focus reset runs only after the navigation has been requested.
            reSetTreeViewFocusAction?.Invoke();
        }

        /// <summary>
        /// Lists the folder so the tree shows its sub-folders.
        /// </summary>
        public void ExpandTreeViewItemExecuteAction(UIObject folder, Action preSetSelectedItem)
        {
            // Only TFolder rows not yet listed are listed; root rows and listed folders are
            // skipped.
            var cloudFolder = folder as TFolder;
            if (cloudFolder == null || cloudFolder.IsListed)
                return;
            // Runs on the page's job runner with no retries, under the navigator's linked token.
            // The continuation runs on the UI context and updates the tree and the selection even
            // when listing failed or was canceled. GetResult then rethrows that failure to the
            // runner.
            _executor(() => ListTreeFolder(cloudFolder, WpfNavigator.LinkedCts.Token).ContinueWith(task =>
            {
                UpdateTree(cloudFolder);
                preSetSelectedItem?.Invoke();
                task.GetAwaiter().GetResult();
            }, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 0, 0));
        }

        public void ExpandExecuteActionWithTreeView(TreeViewItem treeViewItem)
        {
            treeViewItem.IsExpanded = !treeViewItem.IsExpanded;
        }

        public void SelectAllTreeItem(List<TFolder> parents)
        {
            // Nothing happens until InitCloudTreeViewModel has set the tree; the control finds the
            // current folder's row itself.
            if (FilesTreeView != null)
                FilesTreeView.SelectCurrentFolderInTreeView(true);
        }

        public bool CanExecuteDeleteActionWithTreeView(TreeViewItem treeviewItem)
        {
            var folder = FolderOf(treeviewItem);
            // A root whose folder has no Entry can't be deleted.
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
            // The rule is checked again, so a direct call keeps it too.
            if (folder == null || !CanExecuteDeleteActionWithTreeView(treeviewItem))
                return;
            // Deleting the folder shown first goes back, or to the pane's root page when there is
            // no history, so the list doesn't stay on a removed folder.
            if (CurrentFolder != null && folder.IsSameFolder(CurrentFolder))
                BackExecuteAction();
            // The same Delete the list uses; permanently picks which of the two commands ran.
            Delete(new List<TEntry> { folder }, permanently);
        }

        public bool CanExecuteRenameActionWithTreeView(TreeViewItem treeviewItem)
        {
            var folder = FolderOf(treeviewItem);
            return folder != null && folder.Entry != null && folder.SupportRename;
        }

        public void RenameExecuteActionWithTreeView(TreeViewItem treeViewItem)
        {
            var entry = treeViewItem.DataContext as ICloudTreeEntry;
            // Only puts the row into edit mode; the new name is applied later through RenameEntry.
            if (entry == null || !CanExecuteRenameActionWithTreeView(treeViewItem))
                return;
            // The row being edited and its name before the edit are kept on the model for the rest
            // of the edit.
            FilesTreeViewItem = treeViewItem;
            _nameBeforeEdit = entry.InnerUIObject.Name;
            entry.IsEditingNameMode = true;
        }

        public void RenameEntry(TEntry entry, TextBox element, TFolder folder)
        {
            // The text box's current text is taken as the new name.
            Rename(entry, element.Text, folder);
        }

        public void PinToQuickAccessExecuteActionWithTreeView(TreeViewItem treeViewItem)
        {
            var folder = FolderOf(treeViewItem);
            // Folders whose entry can't be pinned are ignored silently.
            if (folder != null && folder.Entry != null && folder.Entry.CanbePin)
                Pin(folder);
        }

        public void ExecuteNewFolder(TreeViewItem treeViewItem)
        {
            var folder = FolderOf(treeViewItem);
            if (folder == null || !folder.SupportNewFolder)
                return;
            // The name is derived from the names of the folder's entries as loaded now.
            string name = FilePaneCloudOperations.NewFolderName(folder.Entries.Select(e => e.Name));
            // No retries. GetResult comes first, so a failed create throws to the runner and the
            // tree is not updated.
            _executor(() => folder.CreateFolder(name).ContinueWith(task =>
            {
                task.GetAwaiter().GetResult();
                UpdateTree(folder);
            }, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 0, 0));
        }

        public void ExecuteProperties(TreeViewItem treeViewItem)
        {
            // FolderOf may give null; PropertiesExecuteAction receives it as is.
            PropertiesExecuteAction(FolderOf(treeViewItem));
        }

        public void CreateFolder(object fakeFolder, ListBox filesSortListBox, TextBox element)
        {
            // The list box plays no part here.
            CreateFolder(fakeFolder, element);
        }

        #endregion

        #region search

        public TextBox SearchBox { get; set; }

        /// <summary>
        /// Search needs a folder shown, and a search-results folder can't open a new search.
        /// </summary>
        public bool EnableSearchTextBox { get { return CurrentFolder != null; } }
        public bool EnableOpenSearchButton { get { return CurrentFolder != null && !CurrentFolder.IsSearchFolder; } }
        public bool IsShowOpenSearchButton { get { return !IsShowSearchTools; } }
        public string SearchButtonToolTip
        {
            get { return EnableOpenSearchButton ? Properties.Resources.SUPPORT_SEARCH_BUTTON_TOOLTIP : Properties.Resources.CURRENT_FOLDER_NOT_SUPPORT_SEARCH_BUTTON_TOOLTIP; }
        }
        public bool IsShowSearchButton { get { return !IsShowProgressBar; } }
        /// <summary>
        /// IsShowSearchButton derives from this flag, so it is notified on every set. Flag itself
        /// notifies only when the value changes.
        /// </summary>
        public bool IsShowProgressBar { get { return Flag(); } private set { Flag(value); Notify("IsShowSearchButton"); } }
        /// <summary>
        /// IsShowOpenSearchButton is its inverse, notified the same way.
        /// </summary>
        public bool IsShowSearchTools { get { return Flag(); } set { Flag(value); Notify("IsShowOpenSearchButton"); } }
        /// <summary>
        /// The tooltip is the last text searched, set by ClickSearchExecuteAction.
        /// </summary>
        public bool IsShowSearchTooltip { get { return !string.IsNullOrEmpty(_searchTooltip); } }
        public string SearchTooltip { get { return _searchTooltip; } }
        public bool IsSearchAllSubFolders { get { return Flag(); } set { Flag(value); } }
        public bool IsSearchFileContents { get { return Flag(); } set { Flag(value); } }
        public bool IsSearchSystemFiles { get { return Flag(); } set { Flag(value); } }
        public bool IsSearchZippedFolders { get { return Flag(); } set { Flag(value); } }
        /// <summary>
        /// Plain properties: setting them raises no change notice.
        /// </summary>
        public SearchFileSize SearchFileSize { get; set; }
        public SearchFileKind SearchFileKind { get; set; }
        public SearchFileDateModified SearchFileDateModified { get; set; }

        public void OpenSearchExecuteAction()
        {
            // Passing false shows the tools, and the search box then takes focus.
            OpenOrCloseSearchTools(false);
            SearchBox?.Focus();
        }

        public void OpenOrCloseSearchTools(bool isHideFilePane)
        {
            // True hides the tools; the host is told the resulting state.
            IsShowSearchTools = !isHideFilePane;
            SendSearchMsg(SearchMsgType.OpenOrCloseSearch, null, IsShowSearchTools, false);
        }

        /// <summary>
        /// Searches the folder shown for the text with the page's options; the search and the
        /// folder go into the recent searches.
        /// </summary>
        public void ClickSearchExecuteAction(string searchText, bool isSearchAgainIn = false)
        {
            // Empty text or no folder: nothing is recorded and no message is sent.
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
            // The location recorded is the navigator's SearchFolder when it has one, else the
            // folder shown.
            var searched = WpfNavigator.SearchFolder ?? CurrentFolder;
            SearchManager.UpdateSearchTextList(searchText, options, true);
            SearchManager.UpdateSearchLocationList(searched.Entry, searched.Picker, true);
            // Also kept as the text for SearchAgainAction when there is no search box.
            _searchTooltip = searchText;
            Notify("SearchTooltip");
            WpfNavigator.Search(searchText, options, isSearchAgainIn);
            // The host hears of the search only after it has been started.
            SendSearchMsg(SearchMsgType.SearchText, searchText, true, false);
        }

        public void SearchActionFromRibbon(string recentSearchText = null, bool isSearchAgainIn = false)
        {
            // A recent search's text wins over the box. With neither, null reaches
            // ClickSearchExecuteAction, which returns.
            ClickSearchExecuteAction(recentSearchText ?? (SearchBox == null ? null : SearchBox.Text), isSearchAgainIn);
        }

        public void ClickSearchCloseExecuteAction()
        {
            // Stops the listing and hides the progress bar; the search tools stay open.
            WpfNavigator.CancelListExecuteAction();
            IsShowProgressBar = false;
        }

        public void ExitSearchExecuteAction(bool isFromRibbon = false)
        {
            WpfNavigator.OnExitSearch(false);
            IsShowSearchTools = false;
            // An exit that came from the ribbon sends no close message back.
            if (!isFromRibbon)
                SendSearchMsg(SearchMsgType.OpenOrCloseSearch, null, false, false);
        }

        /// <summary>
        /// Searches again, in a folder searched before.
        /// </summary>
        public void SearchAgainAction(SearchLocation searchLocation)
        {
            // An empty account id means the page's own account.
            var picker = string.IsNullOrEmpty(searchLocation.PickerAuthId) ? WpfNavigator.Picker : PickerManager.Instance.GetPicker(searchLocation.PickerAuthId);
            // An unknown account or folder returns before search is left.
            var cloudFolder = picker == null ? null : picker.ServiceInternal.GetFolderById(searchLocation.FolderId, null);
            if (cloudFolder == null)
                return;
            // Read before navigating, from the box or else from the last search.
            string text = SearchBox == null ? _searchTooltip : SearchBox.Text;
            WpfNavigator.OnExitSearch(true);
            // Opens that folder, then searches it again with the same text.
            WpfNavigator.FolderListAndFocus(NewFolder(picker.CreatePickerFolder(cloudFolder, null, RootContext.IconImages)), null, true, true, null, FolderListActionEnum.GotoFolder);
            ClickSearchExecuteAction(text, true);
        }

        public void RefreshSearchAction(string searchText)
        {
            // Repeats the search with isSearchAgainIn set.
            ClickSearchExecuteAction(searchText, true);
        }

        /// <summary>
        /// Hands the host the search state (the version's SearchMsgData, of SearchMsgType's number).
        /// </summary>
        protected abstract void SendSearchMsg(SearchMsgType msgType, string data, bool isOpenSearch, bool isAllSubfolders);

        /// <summary>
        /// Tells the host the search options now set (its ribbon shows them).
        /// </summary>
        public void UpdateSearchToolsOptions(bool firstUpdate = false)
        {
            // Sends the tools' visibility and the all-subfolders option.
            SendSearchMsg(SearchMsgType.AdvancedOptions, null, IsShowSearchTools, IsSearchAllSubFolders);
        }

        public void UpdateSearchStatus(TFolder folder)
        {
            // Compared by reference, so only an update for the folder shown hides the progress
            // bar. The two button states are refreshed for any folder.
            if (folder == CurrentFolder)
                IsShowProgressBar = false;
            Notify("EnableOpenSearchButton");
            Notify("EnableSearchTextBox");
        }

        #endregion
    }
}
