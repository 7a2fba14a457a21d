using SearchLocation = CloudStoragePicker.SearchLocation;
using System;
using System.Linq;
using System.Windows.Controls;
using CloudStoragePickerPaneUI.V250.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.V250.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using System.Windows.Threading;
using CloudStoragePicker.WPFUI;
using CloudStorageService;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Search interface
    /// </summary>
    public interface IFilePaneCloudSearchViewModel
    {
        /// <summary>
        /// Contract for search; the get-only flags reflect the current search state for bindings.
        /// </summary>
        CloudListViewControl FilesSortListBox { get; set; }

        IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; set; }

        FilePaneSearchViewCommandModel ViewModelCommands { get; }

        /// <summary>
        /// Get if Enable search textbox
        /// </summary>
        bool EnableSearchTextBox { get; }

        /// <summary>
        /// Get if Enable open search button
        /// </summary>
        bool EnableOpenSearchButton { get; }

        /// <summary>
        /// Get if show open search button
        /// </summary>
        bool IsShowOpenSearchButton { get; }

        /// <summary>
        /// Get the tool tip for Search Button
        /// </summary>
        string SearchButtonToolTip { get; }

        /// <summary>
        /// Get if show search button
        /// </summary>
        bool IsShowSearchButton { get; }

        /// <summary>
        /// Get if show progress bar
        /// </summary>
        bool IsShowProgressBar { get; }

        /// <summary>
        /// Gets or sets if show search tools
        /// </summary>
        bool IsShowSearchTools { get; set; }

        /// <summary>
        /// Gets or sets the source for the Search TextBox
        /// </summary>
        TextBox SearchBox { get; set; }

        /// <summary>
        /// The get-only tooltip flag and its text are read together.
        /// </summary>
        bool IsShowSearchTooltip { get;}

        string SearchTooltip { get; }

        /// <summary>
        /// Get or set if search in all subfolders
        /// </summary>
        bool IsSearchAllSubFolders { get; set; }

        /// <summary>
        /// Get or set if search file contents
        /// </summary>
        bool IsSearchFileContents { get; set; }

        /// <summary>
        /// Get or set if search system files
        /// </summary>
        bool IsSearchSystemFiles { get; set; }

        /// <summary>
        /// Get or set if search zipped folders
        /// </summary>
        bool IsSearchZippedFolders { get; set; }

        /// <summary>
        /// Get or set search file size value
        /// </summary>
        SearchFileSize SearchFileSize { get; set; }

        /// <summary>
        /// Get or set search file kind
        /// </summary>
        SearchFileKind SearchFileKind { get; set; }

        /// <summary>
        /// Get or set seach file date modified
        /// </summary>        
        SearchFileDateModified SearchFileDateModified { get; set; }

        /// <summary>
        /// Action to open search text box
        /// </summary>
        void OpenSearchExecuteAction();

        /// <summary>
        /// Action on click search button
        /// </summary>
        /// <param name="searchText">Search text</param>
        /// <param name="isSearchAgainIn">Mark if search again in search</param>
        void ClickSearchExecuteAction(string searchText, bool isSearchAgainIn = false);

        /// <summary>
        /// Action to click clear search button
        /// </summary>
        void ClickSearchCloseExecuteAction();

        /// <summary>
        /// Action to exit the search page
        /// </summary>
        /// <param name="isFromRibbon">Invoke from ribbon or not.</param>
        void ExitSearchExecuteAction(bool isFromRibbon = false);

        /// <summary>
        /// Send a search message
        /// </summary>
        /// <param name="searchMsgData">the search message data</param>
        void SendSearchMsg(SearchMsgData searchMsgData);

        /// <summary>
        /// Open or close the search tools
        /// </summary>
        /// <param name="isHideFilePane">whether the file pane is hidden</param>
        void OpenOrCloseSearchTools(bool isHideFilePane);

        /// <summary>
        /// Invoke a search task from external parameters
        /// </summary>
        /// <param name="recentSearchText">ommitted, just for interface compatibility</param>
        void SearchActionFromRibbon(string recentSearchText = null,bool isSearchAgainIn = false);

        /// <summary>
        /// Action to search again
        /// </summary>
        /// <param name="searchLocation">the location type to search</param>
        void SearchAgainAction(SearchLocation searchLocation);

        /// <summary>
        /// firstUpdate defaults to false and marks the initial fill of the search tool options.
        /// </summary>
        void UpdateSearchToolsOptions(bool firstUpdate = false);

        /// <summary>
        /// Search again
        /// </summary>
        /// <param name="searchText">Search Again</param>
        void RefreshSearchAction(string searchText);

        /// <summary>
        /// Product title need to use search path.
        /// </summary>
        /// <param name="folder">the select folder.</param>
        void UpdateSearchStatus(WpfCloudFolder folder);
    }
}
