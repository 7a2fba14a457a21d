/*
 * Declares the contract for the file pane search view model: get-only state for enabling and
 * showing the search controls, settable search options, and actions to open, run, close, repeat
 * and refresh searches. It exposes, as settable properties, the same list view control and context
 * menu view model types that the list view model interface also carries.
 */
using CloudStoragePicker.WPFUI;
using CloudStorageService;
using CloudStoragePickerPaneUI.WPFUI;
using CloudStoragePickerPaneUI.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.WPFUI.Controls;
using CloudStoragePickerPaneUI.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.WPFUI.Model;

using System.Windows.Controls;
using SearchLocation = CloudStoragePicker.SearchLocation;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane
{
    public interface IFilePaneCloudSearchViewModel
    {
        CloudListViewControl FilesSortListBox { get; set; }
        IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; set; }

        FilePaneSearchViewCommandModel ViewModelCommands { get; }
        
        /// <summary>
        /// These state members are get-only, so the implementation derives them and views can only
        /// read them.
        /// </summary>
        bool EnableSearchTextBox { get; }
        
        bool EnableOpenSearchButton { get; }
        bool IsShowOpenSearchButton { get; }
        string SearchButtonToolTip { get; }
        bool IsShowSearchButton { get; }
        bool IsShowProgressBar { get; }
        bool IsShowSearchTools { get; set; }
        
        TextBox SearchBox { get; set; }
        
        bool IsShowSearchTooltip { get; }
        string SearchTooltip { get; }

        //search options
        bool IsSearchAllSubFolders { get; set; }
        bool IsSearchFileContents { get; set; }
        bool IsSearchSystemFiles { get; set; }
        bool IsSearchZippedFolders { get; set; }
        /// <summary>
        /// Each option property shares its name with its type, which C# allows.
        /// </summary>
        SearchFileSize SearchFileSize { get; set; }
        SearchFileKind SearchFileKind { get; set; }
        SearchFileDateModified SearchFileDateModified { get; set; }

        void OpenSearchExecuteAction();
        /// <summary>
        /// isSearchAgainIn is false when omitted; SearchActionFromRibbon below likewise defaults
        /// recentSearchText to null.
        /// </summary>
        void ClickSearchExecuteAction(string searchText, bool isSearchAgainIn = false);
        void ClickSearchCloseExecuteAction();
        void ExitSearchExecuteAction(bool isFromRibbon = false);

        void SendSearchMsg(SearchMsgData searchMsgData);

        void OpenOrCloseSearchTools(bool isHideFilePane);
        void SearchActionFromRibbon(string recentSearchText = null, bool isSearchAgainIn = false);

        void SearchAgainAction(SearchLocation searchLocation);
        void UpdateSearchToolsOptions(bool firstUpdate = false);
        void RefreshSearchAction(string searchText);
        void UpdateSearchStatus(WpfCloudFolder folder);
    }
}
