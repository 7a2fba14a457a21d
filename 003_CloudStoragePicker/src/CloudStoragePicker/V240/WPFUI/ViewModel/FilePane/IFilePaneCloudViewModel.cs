using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CloudStoragePicker.V240.WPFUI.Commands.FilePane;
using CloudStoragePicker.V240.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePicker.V240.WPFUI.Model;
using CloudStorageService;
using CloudStoragePickerPaneUI.V250.WPFUI;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// the interface of FilePaneCloudViewModel
    /// </summary>
    public interface IFilePaneCloudViewModel
    {
        /// <summary>
        /// WpfCloudNavigator
        /// </summary>
        WpfCloudNavigator WpfNavigator { get; }
        /// <summary>
        /// WpfFileRoot
        /// </summary>
        WpfFileRootContext RootContext { get; }
        /// <summary>
        /// The main window viewmodel of Cloud file pane 
        /// </summary>
        FilePaneViewModel RootViewModel { get; }
        /// <summary>
        /// The Owner handle of main window
        /// </summary>
        IntPtr Owner { get; }
        /// <summary>
        /// The Dispatcher of main window
        /// </summary>
        Dispatcher Dispatcher{ get; set; }
        /// <summary>
        /// File System Watcher
        /// </summary>
        SystemWatcherManager FileSystemWatcher { get; }

        /// <summary>
        /// The control of listview
        /// </summary>
        CloudListViewControl FilesSortListBox { get; set; }
        /// <summary>
        /// The control of treeview
        /// </summary>
        CloudTreeViewControl FilesTreeView { get; set; }
        /// <summary>
        /// The control of view type menu
        /// </summary>
        ListBox NavigateListBox { get; set; }
        /// <summary>
        /// The rename edit manager
        /// </summary>
        FilePaneEditManager EditManager { get; }

        /// <summary>
        /// The interface of FilePaneCloudBreadcrumbViewModel
        /// </summary>
        IFilePaneBreadcrumbViewModel BreadcrumbViewModel { get; }
        /// <summary>
        /// The interface of FilePaneCloudListViewModel
        /// </summary>
        IFilePaneCloudListViewModel ListViewModel { get; }
        /// <summary>
        /// The interface of FilePaneCloudTreeViewModel
        /// </summary>
        IFilePaneCloudTreeViewModel TreeViewModel { get; }
        /// <summary>
        /// FilePaneCloudContextMenuViewModel
        /// </summary>
        IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; }
        /// <summary>
        /// In the path navigator, MainBreadcrumbNavigationControl is enable when there is no progress bar or has been in search mode.
        /// </summary>
        bool EnableSearchTextBox { get; }
        /// <summary>
        /// The search open button on path navigator can be enabled when current mode is normal file pane mode and refresh is complete.
        /// If has been in search mode, enable this button.
        /// </summary>
        bool EnableOpenSearchButton { get; }
        /// <summary>
        /// Whether the search open button is shown at all, separate from EnableOpenSearchButton,
        /// which only decides if a shown button can be clicked.
        /// </summary>
        bool IsShowOpenSearchButton { get; }
        /// <summary>
        /// The tip on search open button
        /// </summary>
        string SearchButtonToolTip { get; }
        /// <summary>
        /// Show search open button or search close button, the Max file pane mode do not show these buttons
        /// </summary>
        bool IsShowSearchButton { get; }
        /// <summary>
        /// Show the search close button in search mode
        /// </summary>
        bool IsShowSearchCloseButton { get; }
        /// <summary>
        /// Indicate whether the search text box and search close button should show or hide
        /// </summary>
        bool IsShowProgressBar { get; }
        /// <summary>
        /// Indicate whether the search text box should show or hide
        /// </summary>
        bool IsShowSearchText { get;}
        /// <summary>
        /// Indicate whether the search tip is showing or hiding
        /// </summary>
        bool IsShowSearching { get; }
        /// <summary>
        /// Indicate whether the search cancel button is showing or hiding
        /// </summary>
        bool IsShowSearchCancel { get; }
        /// <summary>
        /// Indicate whether the search completely tip is showing or hiding 
        /// </summary>
        bool IsShowSearchComplete { get; }
        /// <summary>
        /// Indicate whether the search cancel tip is showing or hiding 
        /// </summary>
        bool IsShowSearchFaulted { get; }
        /// <summary>
        /// Indicate whether the search tools button is showing or hiding 
        /// </summary>
        bool IsShowSearchTools { get; set; }
        /// <summary>
        /// The search box, the content in this search box comes from ribbon search button or search open button
        /// </summary>
        TextBox SearchBox { get; set; }
        /// <summary>
        /// Indicate whether the search tooltip is showing or hiding.
        /// </summary>
        bool IsShowSearchTooltip { get; }
        /// <summary>
        /// Indicate the search tooltip.
        /// </summary>
        string SearchTooltip { get; }
        /// <summary>
        /// FilePane's Commands
        /// </summary>
        FilePaneCloudViewCommandModel ViewModelCommands { get; }
        /// <summary>
        /// Indicate the items in file pane is empty or have item when view type in thumbnail mode
        /// </summary>
        bool FolderSelected { get; set; }
        /// <summary>
        /// Indicate whether the manage files button is showing or hiding
        /// if the manage file menu is  top, the Manage Files button should hide.
        /// </summary>
        bool EnableManageFilesButton { get; set; }
        /// <summary>
        /// history index according to the index in file pane history,
        /// -1 return to the previous folder of selected folder or item
        /// 1 return to the next item in main file pane, if the cureent folder is zip file and click the next button, this folder will jump to its parent folder
        /// </summary>
        int HistoryIndex { get; }
        /// <summary>
        /// Current postion
        /// </summary>
        WpfCloudFolder CurrentFolder { get; }
        /// <summary>
        /// show or hide the Tree view file pane
        /// </summary>
        bool TreeViewVisible { get; set; }
        /// <summary>
        /// TreeViewFile Entries
        /// </summary>
        WpfTreeEntries TreeViewEntries { get; set; }
        /// <summary>   
        /// Back Tool Tip
        /// </summary>
        string BackButtonToolTip { get; set; }
        /// <summary>   
        /// Show ConvertToPdf In Right Click
        /// </summary>
        bool IsShowConvertToPDFMenuItem { get; set; }
        /// <summary>   
        /// Show CombinePDF In Right Click
        /// </summary>
        bool IsShowCombinePDFMenuItem { get; set; }
        /// <summary>   
        /// Show ResizePhotos In Right Click
        /// </summary>
        bool IsShowResizePhotosMenuItem { get; set; }
        /// <summary>   
        /// Show ConvertPhotios In Right Click
        /// </summary>
        bool IsShowConvertPhotosMenuItem { get; set; }
        /// <summary>   
        /// Show Watermark In Right Click
        /// </summary>
        bool IsShowWatermarkMenuItem { get; set; }
        /// <summary>   
        /// Show RemovePersonalData In Right Click
        /// </summary>
        bool IsShowRemovePersonalDataMenuItem { get; set; }
        /// <summary>   
        /// Indicates whether to search all subfolders
        /// </summary>
        bool IsSearchAllSubFolders { get; set; }
        /// <summary>   
        /// Indicates whether to search file contents
        /// </summary>
        bool IsSearchFileContents { get; set; }
        /// <summary>   
        /// Indicates whether to search system directories and files
        /// </summary>
        bool IsSearchSystemFiles { get; set; }
        /// <summary>   
        /// Indicates whether to search zip files and folders
        /// </summary>
        bool IsSearchZippedFolders { get; set; }
        /// <summary>   
        /// Indicates the conditions according to the size of the search file
        /// </summary>
        SearchFileSize SearchFileSize { get; set; }
        /// <summary>   
        /// Indicates the conditions according to the kind of the search file
        /// </summary>
        SearchFileKind SearchFileKind { get; set; }
        /// <summary>   
        /// Indicates the conditions according to the dateModified of the search file
        /// </summary>
        SearchFileDateModified SearchFileDateModified { get; set; }
        /// <summary>
        /// get cloud folderfiles
        /// </summary>
        void FolderList(string pickerAuthId, string folderId);

        /// <summary>
        /// Actions that go back to the main view of the file pane
        /// </summary>
        void BackFilePaneRootViewAction();
        /// <summary>
        /// Opens search button in search toolbar region
        /// </summary>
        void OpenSearchExecuteAction();
        /// <summary>
        /// Clicks search button or Enter in search text box
        /// </summary>
        /// <param name="searchText">Search string</param>
        /// <param name="isSearchAgainIn">Indicates whether current search is search again in current folder</param>
        void ClickSearchExecuteAction(string searchText, bool isSearchAgainIn = false);
        /// <summary>
        /// Clicks search close button in search toolbar region
        /// </summary>
        void ClickSearchCloseExecuteAction();
        /// <summary>
        /// Exits search
        /// </summary>
        /// <param name="isFromRibbon">Indicates whether exit wpf search which start by WinForm or not</param>
        void ExitSearchExecuteAction(bool isFromRibbon = false);
        /// <summary>
        /// Selected Bar Checkbox ExecuteAction
        /// </summary>
        /// <param name="isChecked"></param>
        void SelectedBarCheckboxExecuteAction(bool isChecked);
        /// <summary>
        /// Click Add to zip main button Execute any add to zip main button events need to process
        /// </summary>
        void ClickAddtoZipMainButtonExecuteAction();
        /// <summary>
        /// dd to zip split button Execute any add to zip split button events need to process
        /// </summary>
        void ClickAddtoZipDropButtonExecuteAction();
        /// <summary>
        /// Execute ExpandPane action
        /// </summary>
        /// <param name="collapsedButton"></param>
        /// <param name="expandButton"></param>
        void ExpandPaneExecuteAction(Button collapsedButton, Button expandButton);
        /// <summary>
        /// Execute HideFilePane action
        /// </summary>
        void HideFilePaneExecuteAction();
        /// <summary>
        /// Execute MoreOptions
        /// </summary>
        void MoreOptionsExecuteAction();
        /// <summary>
        /// Switches the file pane to the storage provider identified by spid, the same provider id
        /// that GetCloudProviderId returns and the host receives through OnFilePaneTransform.
        /// </summary>
        void FilePaneTransform(int spid);
        /// <summary>
        /// refresh current folder
        /// </summary>
        /// <returns></returns>
        Action RefreshAction();
        /// <summary>
        /// Delete cloud current folder or Delete folder or files in Cloud current folder
        /// </summary>
        /// <returns></returns>
        Action DeleteAction();
        /// <summary>
        /// move delete action
        /// </summary>
        /// <param name="includeFiles"></param>
        /// <param name="excludeFiles"></param>
        void MoveDeleteAction(string[] includeFiles, string[] excludeFiles);
        /// <summary>
        /// Can execute or unzip action with selected or indicate zip folder
        /// </summary>
        /// <returns></returns>
        bool CanUnzipToCurrentFolder();
        /// <summary>
        /// Dopl internal Cloud file onto cloud folder
        /// </summary>
        /// <param name="targetFolder"></param>
        /// <param name="dataObject"></param>
        /// <param name="dragArgs"></param>
        /// <returns>Drag Drop Effects</returns>
        DragDropEffects InternalDropToTargetFolder(WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs);
        /// <summary>
        /// Dopl external file onto cloud folder
        /// </summary>
        /// <param name="targetFolder"></param>
        /// <param name="dataObject"></param>
        /// <param name="dragArgs"></param>
        /// <returns>Drag Drop Effects</returns>
        DragDropEffects ExternalDropToTargetFolder(WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs);
        /// <summary>
        /// Dopl Cloud file onto cloud linkfile
        /// </summary>
        /// <param name="targetLinkFile"></param>
        /// <param name="dataObject"></param>
        /// <param name="e"></param>
        /// <returns>Drag Drop Effects</returns>
        DragDropEffects DropToLinkFile(WpfCloudFile targetLinkFile, IDataObject dataObject, DragEventArgs e);
        /// <summary>
        /// Dopl Cloud file onto cloud zipfile
        /// </summary>
        /// <param name="zipFile"></param>
        /// <param name="dataObject"></param>
        /// <param name="dragArgs"></param>
        DragDropEffects DropToZipFile(WpfCloudFile zipFile, IDataObject dataObject, DragEventArgs dragArgs);
        /// <summary>
        /// Access file list (cloud) current current folder
        /// </summary>
        /// <returns></returns>
        DownloadList GetCurrentFolderAsDownloadList();
        /// <summary>
        /// get current filed id
        /// </summary>
        /// <returns></returns>
        int GetCloudProviderId();
        /// <summary>
        /// Get selected download list
        /// </summary>
        /// <param name="expandMode"></param>
        /// <param name="canceled"></param>
        /// <param name="sharedFileLoadRealFullPath"></param>
        /// <returns></returns>
        DownloadList GetSelectedDownloadList(ExpandMode expandMode, out bool canceled, bool sharedFileLoadRealFullPath = false);
        /// <summary>
        /// Click NewItem to folder or Drop internal file to the same folder
        /// </summary>
        /// <returns></returns>
        void NewItemExecuteAction();
        /// <summary>
        /// for NewItemExecuteAction CanExecute
        /// </summary>
        /// <returns></returns>
        bool CanExecuteNewFolderAction();
        /// <summary>
        /// Wipe secure delete all selected files
        /// </summary>
        /// <returns></returns>
        bool CanExecuteWipeAction();
        /// <summary>
        /// Execute Properties
        /// </summary>
        /// <returns></returns>
        bool CanExecutePropertiesAction();
        /// <summary>
        /// Execute Rename
        /// </summary>
        /// <returns></returns>
        bool CanExecuteEditAction();
        /// <summary>
        /// Copy path to clipboard
        /// </summary>
        /// <returns></returns>
        bool CopyPathToClipboard();
        /// <summary>
        /// Paste shrotcut from clipboard
        /// </summary>
        /// <returns></returns>
        bool PasteShortcutFromClipboard();
        /// <summary>
        /// Refresh FilePaneCloudForm
        /// </summary>
        void RefreshFilePaneCloudViewSelectedStatus();
        /// <summary>
        /// Enable or disable System FileWatcher
        /// </summary>
        /// <param name="enable"></param>
        void EnableSystemWatcher(bool enable);
        /// <summary>
        /// Set the Hidden items by settings
        /// </summary>
        void UpdateHiddenItems();
        /// <summary>
        /// Select Item
        /// </summary>
        /// <param name="next"></param>
        void SelectNextItemExecuteAction(int next);
        /// <summary>
        /// for IsEnabled
        /// </summary>
        /// <returns></returns>
        bool CheckCurrentFolderAvailable();
        /// <summary>
        /// PrepareDragDrop
        /// </summary>
        /// <returns></returns>
        System.Threading.Tasks.Task PrepareDragDrop();
        /// <summary>
        /// Can UnzipTo or Copyto zip file
        /// </summary>
        /// <param name="destDownloadList"></param>
        /// <param name="downloadList"></param>
        /// <returns></returns>
        bool DoMoveCopyToZipFileExecuteAction(DownloadList destDownloadList, DownloadList downloadList);
        /// <summary>
        /// Can execute undo method
        /// </summary>
        /// <returns></returns>
        bool CanExecuteUndoAction();
        /// <summary>
        /// Execute Properties
        /// </summary>
        /// <returns></returns>
        void UndoExecuteAction();

        /// <summary>
        /// Send search message
        /// </summary>
        /// <param name="searchMsgData">Search message data</param>
        void SendSearchMsg(SearchMsgData searchMsgData);
        /// <summary>
        /// Indicate whether open or close the search tools panel
        /// </summary>
        /// <param name="isHideFilePane">If isHideFilePane is true, connect to the link event from the search tools button of WinForms side.</param>
        void OpenOrCloseSearchTools(bool isHideFilePane);
        /// <summary>
        /// start search according to the searchText
        /// </summary>
        /// <param name="recentSearchText">search text from recent search</param>
        /// <param name="isSearchAgainIn">Indicates whether current search is search again in current folder</param>
        void SearchActionFromRibbon(string recentSearchText = null, bool isSearchAgainIn = false);
        /// <summary>
        /// research in different location
        /// </summary>
        /// <param name="searchLocation">For send the location</param>
        void SearchAgainAction(SearchLocation searchLocation);
        /// <summary>
        /// must call this method first time update search options to update right ribbon button
        /// </summary>
        /// <param name="firstUpdate">update search options before IsShowSearchTools become true</param>
        void UpdateSearchToolsOptions(bool firstUpdate = false);
        /// <summary>
        /// Update the button of right ribbon 
        /// </summary>
        /// <param name="searchText">The search text of previous searching</param>
        void RefreshSearchAction(string searchText);

        /// <summary>
        /// Really adjust the ribbon state
        /// </summary>
        void AdjustRibbonButton();
    }
}
