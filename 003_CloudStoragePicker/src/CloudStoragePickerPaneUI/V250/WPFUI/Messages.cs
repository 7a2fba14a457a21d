using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// Values are wire IDs shared with the native host, so changing any number breaks that side;
    /// new members must keep the existing values stable.
    /// </summary>
    public enum MessageId
    {
        /// <summary>
        /// Set Preview handler path
        /// wparam: not used
        /// lparam: Preview handler path (LPCTSTR)
        /// </summary>
        ID_PREVIEWHANDLER_PATH = 9896,
        /// <summary>
        /// wparam and lparam: not used
        /// </summary>
        ID_FILESPANE_REFRESH_CLOUD_PROVIDER = 9897,
        /// <summary>
        /// The value 9898 is skipped here; keep numbers unique because the host dispatches on the
        /// raw integer.
        /// </summary>
        ID_ACTIONPANE_SET_NOTIFICATION = 9899,
        /// <summary>
        /// ID_WPFPANE_UPDATE_CLOUD_STATES,
        /// wparam:0
        /// lparam PickerDialogProvider id(S4PROVIDERID) or S4PROVIDERID_NONE = PPUI_UPDATECLOUDSTATE_ALL
        /// </summary>
        ID_WPFPANE_UPDATE_CLOUD_STATES = 9923,
        /// <summary>
        /// The get and set orientation messages use adjacent values, 9924 and 9925.
        /// </summary>
        ID_WPFPANE_GET_ORIENTATION = 9924,
        ID_WPFPANE_SET_ORIENTATION = 9925,
        /// <summary>
        /// Set Preview animation states 
        /// wparam: animation (if not 0)
        /// lparam: ANIMATION_STATE
        /// returns: none
        /// </summary>
        ID_WPFPANE_SET_ANIMATION = 9927,
        /// <summary>
        /// Set action pane button show states 
        /// wparam: CAPTION_BUTTON_TYPE
        /// lparam: true if button is shown
        /// returns: none
        /// </summary>
        ID_ACTIONPANE_BUTTONS_SHOWORNOT = 9929,
        /// <summary>
        /// wparam: not used
        /// lparam: mode (CLEAR_PREVIEW_MODE):
        /// </summary>
        ID_ACTIONPANE_CLEAR_PREVIEW = 9932,
        /// <summary>
        /// Get current folder logic path  
        /// wparam: 0: path with "\\" as separator; 1: path with "/" as separator
        /// lparam: the current folder logic path (LPCTSTR) string   
        /// </summary>
        ID_FILESPANE_GET_FOLDER_LOGICALPATH = 9933,
        /// <summary>
        /// wparam: not used
        /// lparam: path for archive that contains preview file
        /// </summary>
        ID_FILEPANE_ORIGINAL_ARCHIVE_PATH = 9939,
        /// <summary>
        /// The values 9942 through 9946 are explicit and leave 9945 unused, so inserting a member
        /// here needs its own explicit value.
        /// </summary>
        ID_FILESPANE_MAXIMIZE_BTN = 9942,
        ID_FILESPANE_ADD_BTN = 9943,
        ID_FILESPANE_GET_FOLDER = 9944,
        ID_FILESPANE_EXPANDED_SIZE = 9946,
        /// <summary>
        /// Refresh recent zip files list
        /// No parameters
        /// </summary>
        ID_FILESPANE_REFRESH_RECENT_ZIP_FILES = 9948,
        ID_FILESPANE_OPEN_RECENT_ZIP_FILE = 9949,
        ID_FILESPANE_SET_MAXIMIZE = 9950,
        /// <summary>
        /// change the tab stop numer for the WPF panel
        /// wparam: not used
        /// lparam: the panel whose tab stop number is changed, a MessageParamId value
        /// </summary>
        ID_WPFPANE_CHANGE_TABSTOP = 9951,
        /// <summary>
        /// to try to give focus to the first tab group in the pane
        /// wparam: not used
        /// lparam: not used
        /// </summary>
        ID_WPFPANE_BEGIN_TABSTOP = 9952,
        ID_FILESPANE_SELECTION_CHANGED = 9954,
        /// <summary>
        /// wparam: pointer of provider id (S4PROVIDERID *)
        /// lparam: not used
        /// </summary>
        ID_FILEPANE_REFRESH_CLOUD_FILES_LIST = 9957,
        ID_FILESPANE_NAVIGATE_TO_PATH = 9958,
        ID_FILESPANE_NAVIGATE_TO_PATH_BY_PIDL_AND_SELECT_ITEMS = 9959,
        /// <summary>
        /// Toggle WPF Ribbon Simairlight Mode's state (enabled/disabled)
        /// The parameters are not used, so ignored.
        /// </summary>
        ID_WPFPANE_UPDATE_RIBBON_SM_STATES = 9960,
        /// <summary>
        /// Toggle WPF Ribbon Simairlight Mode's state (enabled/disabled)
        /// The parameters are not used, so ignored.
        /// </summary>
        ID_WPFPANE_UPDATE_RIBBON_IM_STATES = 9961,
        /// <summary>
        /// this command is executed when Action Pane selection changes
        /// wparam: how many items is zipped
        /// lparam: S4PROVIDERID
        /// </summary>
        ID_ACTIONPANE_ZIPSELECTION_CHANGE = 9964,
        /// <summary>
        /// wparam: TRUE: Lock false: unlock
        /// lparam: not used
        /// </summary>
        ID_ACTIONPANE_LOCK_QUAVOTOR = 9966,
        ID_ACTIONPANE_GET_PROVIDER_ID = 9967,
        ID_ACTIONPANE_GET_DOWNLOAD_LIST = 9968,
        /// <summary>
        /// Set state
        /// wparam: ACTIONPANE_MESSAGE_PARAM  - ignored
        /// lparam: wpfCloudFolder
        /// </summary>
        ID_ACTIONPANE_SET_STATE = 9972,
        /// <summary>
        /// wparam: not used
        /// lparam: ActionPaneContextMode
        /// </summary>
        ID_ACTIONPANE_SET_CONTEXT_MODE = 9975,
        /// <summary>
        /// This takes 9976 explicitly; the next member jumps to 9990.
        /// </summary>
        ID_ACTIONPANE_SET_CONTEXT_UNZIP_PATH = 9976,
        /// <summary>
        /// wparam: S4PROVIDERID
        /// lparam: no used
        /// </summary>
        ID_ACTIONPANE_BUTTON_10 = 9990,
        /// <summary>
        /// set value of button 12
        /// 
        /// wparam: int, customized value
        /// lparam: not used
        /// </summary>
        ID_ACTIONPANE_BUTTON_12 = ID_ACTIONPANE_BUTTON_10 + 2,
        /// <summary>
        /// Set Message
        /// 
        /// wparam: int, the message index to use
        /// lparam: not used
        /// </summary>
        ID_ACTIONPANE_BUTTON_13 = ID_ACTIONPANE_BUTTON_12 + 1,
        /// <summary>
        /// wparam: pointer of IInt64 object
        /// lparam: WZARCHIVE_RECENT_FOLDER
        /// </summary>
        ID_FILEPANE_EXECUTE_UNDO = 12001,// (ALLFOLDERSLIST_HINT+(1000))
        /// <summary>
        /// Members without an initializer count up from the previous one, so this is 12002, the
        /// next is 12003, and so on. Inserting a member above shifts every later ID.
        /// </summary>
        ID_FILEPANE_CAN_UNDO,
        ID_FILEPANE_ADD_RECENTFOLDER,
        ID_FILEPANE_GET_RECENTFOLDERLIST,
        ID_FILEPANE_CAN_NEW_FOLDER,
        /// <summary>
        /// Get folder id from selected folder
        /// wparam: recent folder id pointer 
        /// lparam: null
        /// </summary>
        ID_FILESPANE_GET_FOLDER_ID,
        /// <summary>
        /// This implicit run continues 12006, 12007, 12008, 12009 and 12010 up to the map-as-drive
        /// command, ending just below the explicit 12012.
        /// </summary>
        ID_ACTIONPANE_INSTANTMESSAGING,
        ID_ACTIONPANE_SOCIALMEDIA,
        ID_FILEPANE_NEW_FOLDER,
        /// <summary>
        /// Command ID for new item creation (empty case)
        ///
        /// * wparam: None.
        /// * lparam: Informantation about item to be create. Its type is CREATE_NEW_ITEM_INFO.
        /// </summary>
        ID_FILEPANE_NEW_ITEM,
        /// <summary>
        /// Implicitly 12011, one below the explicit 12012 that follows, so one more implicit member
        /// above would collide with it.
        /// </summary>
        ID_FILEPANE_MAP_AS_DRIVE,
        /// <summary>
        /// Command ID for navigating to a path via folder name
        /// wparam: not used
        /// lparam: the folder name to navigate to
        /// </summary>
        ID_FILESPANE_NAVIGATE_TO_PATH_BY_NAME = 12012,
        /// <summary>
        /// The implicit run from 12012 gives 12013 through 12019 for open-with, and it must end
        /// below the explicit 12023.
        /// </summary>
        ID_FILEPANE_PROPERTIES,
        ID_FILEPANE_EDIT,
        ID_FILEPANE_REFRESH_CLOUD_FOLDER,
        ID_FILEPANE_GET_SORT_COLUMN,
        ID_FILEPANE_SET_SORT_COLUMN,
        ID_FILEPANE_GET_SORT_ASCENDING,
        ID_FILEPANE_SET_SORT_ASCENDING,
        ID_FILEPANE_OPEN_WITH,
        /// <summary>
        /// The two members after this are implicit, 12024 and 12025, and the explicit 12027 then
        /// leaves 12026 unused.
        /// </summary>
        ID_FILEPANE_UNMAP_AS_DRIVE = 12023,
        /// <summary>
        /// No Parameters
        /// </summary>
        ID_FILEPANE_COPY_PATH_TO_CLIPBOARD,
        /// <summary>
        /// No Parameters
        /// </summary>
        ID_FILEPANE_PASTE_SHORTCUT_FROM_CLIPBOARD,
        ID_FILEPANE_CAN_SHOW_PROPERTIES = 12027,
        ID_ACTIONPANE_IN_SHARE = 12028,
        /// <summary>
        /// wparam: pointer of array of SORT_STATES  object
        /// lparam: not used
        /// </summary>
        ID_FILEPANE_GET_SORT_STATES = 12029,
        /// <summary>
        /// wparam: pointer of bool object
        /// lparam: not used
        /// </summary>
        ID_FILEPANE_CAN_WIPE = 12030,
        /// <summary>
        /// Implicitly 12031, the value after the explicit 12030.
        /// </summary>
        ID_FILEPANE_UPDATE_RECENTFOLDERLIST,
        ID_FILEPANE_TRY_FINISH_EDIT = 12034,
        ID_FILEPANE_ENABLE_SYSTEMWATCHER = 12035,
        /// <summary>
        /// Implicitly 12036 and 12037, and the view states query below is 12038, one below the
        /// explicit 12039.
        /// </summary>
        ID_FILEPANE_SET_VIEWMODE,
        ID_FILEPANE_GET_VIEWMODE,
        /// <summary>
        /// wparam: VIEW_STATES pointr
        /// lparam: no used
        /// </summary>
        ID_FILEPANE_GET_VIEW_STATES,
        /// <summary>
        /// wparam: not used
        /// lparam: entry count.
        /// </summary>
        ID_ACTIONPANE_PREVIEW_SELECT_CHANGE = 12039,
        ID_FILESPANE_SET_COLUMN_STATE = 12040,
        ID_FILESPANE_GET_COLUMN_STATE = 12041,
        ID_FILESPANE_GO_FOLDER = 12044,
        ID_FILEPANE_ANL_OPEN = 12046,
        ID_FILEPANE_SET_REFRESHCLOUDFILESLIST = 12047,
        /// <summary>
        /// wparam: not used
        /// lparam: pointer to the list
        /// </summary>
        ID_FILEPANE_GET_DOWNLOAD_LIST_EXPAND = 12048,
        /// <summary>
        /// Implicitly 12049, which stays just below the explicit 12050.
        /// </summary>
        ID_FILEPANE_SET_SHOW_TREE_VIEW,
        /// <summary>
        /// wparam: S4PROVIDERID
        /// lparam: not used
        /// </summary>
        ID_FILEPANE_SF_DIALOG = 12050,
        ID_GET_FILE_MANAGE_TOOLS_RIBBON_BUTTON_STATUS = 12084,
        ID_ACTIONPANE_SET_WZADDRBOOK = 12085,
        ID_ACTIONPANE_SET_WZADDRBOOK_HINST = 12086,
        /// <summary>
        ///  Account change; a true parameter hides the item.
        /// </summary>
        ID_ACCOUNT_CHANGES = 12087,
        /// wparam: pointer of IS4WzDialogSettings
        ID_GET_FILE_MANAGE_RIBBON_BUTTON_STATUS = 12088,
        /// <summary>
        /// Set Scroll Bar Visibility Mode
        /// wparam: pointer of enum ScrollingMode
        /// lparam: not used
        /// </summary>
        ID_SET_SCROLLBAR_MODE = 12089,
        ID_SCROLLBAR_MODE_CHANGED = 12090,
        ID_VALIDATE_QUAVOTOR_VERSION_FOR_PREVIEW = 12091,
        ID_ACTIONPANE_CLOSE = 12092,
        /// <summary>
        /// Cancel Preview changes
        /// </summary>
        ID_IGNORE_PREVIEW_CHANGES = 12093,
        /// wparam: pointer of move data
        ID_ACTIONPANE_OPEN = 12094,
        // wparam: the size of the buffer
        // lparam: the buffer contents
        ID_SAVE_PREVIEW_CHANGES = 12095,
        /// wparam: ignore hash flag
        ID_PREPARE_PREVIEW_FULL_DATA = 12096,
        /// wparam: true - enable false - disable
        ID_ENABLE_PREVIEW = 12097,
        ID_ACTIONPANE_PREVIEW_MAXIMIZE_BTN = 12098,
        ///<summary> 
        ///wparam: true - clearing preview 
        ///lparam: S4PROVIDERID* 
        ///</summary> 
        ID_FILESPANE_CANCEL_COPY_MOVE_TO_ZIP_FILE = 12109,
        ID_ACTIONPANE_PREVIEW_EXPAND_BTN = 12110,
        /// <summary>
        /// Set the Right Actionpane Maximize Button
        /// 
        /// wparam: bool
        /// lparam: not used
        /// </summary>
        ID_ACTIONPANE_PREVIEW_MAXIMIZE = 12111,
        /// <summary>
        /// wparam: pointer of SetFloatParam
        /// lparam: 0, SF Float menu, 1, SF More Menu, 2, send to Restore Launch, 3, Protext Menu
        /// </summary>
        ID_ACTIONPANE_SET_FLOAT = 12112,
        /// <summary>
        /// wparam: unused default false
        /// lparam: unused default 0
        /// </summary>
        ID_ACTIONPANE_PREVIEW_CANCELED = 12113,
        /// <summary>
        /// Set preview file visibility
        /// wparam : true - visible; false - not visible
        /// lparam : not used
        /// </summary>
        ID_ACTIONPANE_SET_PREVIEW_FILE_VISIBLE = 12115,//PPUI_SET_PREVIEW_FILE_VISIBLE
        /// <summary>
        /// wparam not used 
        /// lparam for current selected entry
        /// </summary>
        ID_ACTIONPANE_PREVIEW_DELETE = 12116,
        /// <summary>
        /// wparam N/A 
        /// lparam is for returning folder name as WPFUIUtil::BSTRFree() LPTSTR
        /// </summary>
        ID_ZIPPANE_GET_CURRENT_FOLDER = 12141,
        /// wparam(S4PROVIDERID*)
        /// lparam: pointer to Unzip data object
        ID_ACTIONPANE_SET_MANAGE_FILES_OPTIONS = 12142,
        // wparam: S4PROVIDERID*
        // lparam: pointer to BSTR that represents the path we need open, the BSTR may be a NULL or empty string in which case we just open the screen
        ID_ACTIONPANE_OPEN_IN_FILEPANE = 12143,
        // wparam: the buffer size
        // lparam: the parameters for start/pause/stop slideshow, you need include some information about get zoom ratio && send the buffer back
        ID_START_SHIDESHOW = 12144,
        // wparam: S4PROVIDERID*
        // lparam: pointer to 
        ID_CHANGE_FILESYSTEMWATCH = 12145,
        /// <summary>
        /// wparam: bool* whether the provider is support share files or not
        /// lparam: S4PROVIDERID*, which provider to check whether support share files or not
        /// return: S_OK
        /// </summary>
        ID_CLOUD_IS_SUPPORT_SHARE_FILES = 12148,
        // wparam: bool*
        // lparam: S4PROVIDERID*
        ID_DISPLAY_SHARED_FOLERS = 12149,
        // Return true if cannot find item in Pinned Folders, otherwise return false.
        ID_FILESPANE_CANNOT_FIND_PINNED_ITEM = 12150,
        /// <summary>
        /// wparam: null
        /// lparam: LPWSTR
        /// </summary>
        ID_SEARCH_OPTIONS = 12151,
        /// <summary>
        /// wparam: not used
        /// lparam: not used
        /// </summary>
        ID_FILESPANE_REFRESH_QUICK_ACCESS_FILES = 13106,
        /// <summary>
        /// wparam: HCURSOR
        /// lparam: not used
        /// </summary>
        ID_FILESPANE_CURSOR_STATUS = 13112
    }

    /// <summary>
    /// to talk with ShellExtensionHelper
    /// </summary>
    internal enum ShellExtensionHelperMessage
    {
        /// <summary>
        /// Numbering starts at 10000 and later members are implicit, so their order fixes their
        /// IDs: 10001, 10002, 10003 and 10004.
        /// </summary>
        GetMenuItemInfo = 10000,// WM_USER+10000
        ExecuteExplorerCommand,
        ReleaseIContextMenu,
        ReleaseBitMaps,
        /// <summary>
        /// wparam: not used
        /// lparam: process Id (DWORD)
        /// </summary>
        SetQuavoTorProcessId,
    }

    /// <summary>
    /// Values 2 and 4 are distinct bits, while 0 and 1 are plain selectors for the shift state.
    /// </summary>
    public enum MessageParamId
    {
        /// <summary>
        /// refer to tab stop definition in WPFUIDLG.H
        /// </summary>
        ID_WPFPANE_WITHOUTSHIFT_LPATAM = 0,
        /// <summary>
        /// refer to tab stop definition in WPFUIDLG.H
        /// </summary>
        ID_WPFPANE_WITHSHIFT_LPATAM = 1,

        /// <summary>
        /// refer to tab stop definition in WPFUIDLG.H
        /// </summary>
        ID_WPFACTIONPANE = 2,
        /// <summary>
        /// refer to tab stop definition in WPFUIDLG.H
        /// </summary>
        ID_WPFFILEPANE = 4
    }

    public delegate void ModeChanged(bool autoHide);

    /// <summary>
    /// the page that FileCloudViewPage has, page can change to each other
    /// </summary>
    internal enum ViewPage
    {
        FilepaneRootViewPage,
        FilePaneAddCloudViewPage,
        FilepaneCloudViewpage
    }

    public enum ScrollingMode
    {
        None,
        Horizontal,
        Vertical,
    }

    /// <summary>
    /// These are bit flags, and ALL is ADD, REMOVE and UPDATE combined: 2 | 4 | 8 = 14. Bit 1 is
    /// never used.
    /// </summary>
    [Flags]
    public enum S4DELFlag
    {
        NONE = 0,
        ADD = 2,
        REMOVE = 4,
        UPDATE = 8,
        ALL = 14
    }

    public enum PreviewSourceType
    {
        Local,
        Cloud,
        Zip
    }

    internal enum VirtualSpecialFolder
    {
        /// <summary>
        /// not a virtual support special folder
        /// </summary>
        NormalFolder,
        /// <summary>
        /// frequent from apis
        /// </summary>
        VirtualFrequentFolder,
        /// <summary>
        /// Virtual shared special folder
        /// </summary>
        VirtualSharedFolder
    }

    /// <summary>
    /// Defines order by properties type
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum SortPropertyName
    {
        Name,
        Size,
        Type,
        Time,
        Attributes
    }

    /// <summary>
    /// Defines view by properties type
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum ViewPropertyName
    {
        /// <summary>
        /// Explicit values make these safe to persist as integers.
        /// </summary>
        TallRows = 0,
        Table = 1,
        Icon = 2
    }

    [Obfuscation(Exclude = true)]
    public enum TableViewColumnsPropertyName
    {
        /// <summary>
        /// Each column is its own power-of-two bit, so a column set can be held as a single
        /// combined int; for example Name | Size = 10.
        /// </summary>
        Column_CheckBox = 1,
        Column_Name = 2,
        Column_Type = 4,
        Column_Size = 8,
        /// <summary>
        /// The four date entries are separate bits, although the date column methods take them as
        /// one choice.
        /// </summary>
        Column_Date_None = 16,
        Column_Date_Modified = 32,
        Column_Date_Created = 64,
        Column_Date_Taken = 128,
        Column_Attributes = 256
    }

    /// <summary>
    /// Reflect all Search message
    /// </summary>
    public enum SearchMsgType
    {
        /// <summary>
        /// The order of members defines the integer values, so new message types belong at the end.
        /// </summary>
        SearchScope,          // Init the search scope tree view.
        OpenOrCloseSearch,    // Open or close search page.
        SearchText,           // Click Search button in search page.
        OpenFileLocation,     // Open file location menu item.
        SearchAgainIn,        // Search again in menu item.
        RecentSearches,       // Recent searches menu item.
        SearchFileDateModified,
        SearchFileKind,
        SearchFileSize,
        SearchFileContents,
        SearchSystemFiles,
        SearchZippedFolders,
        AdvancedOptions,
        UpdateSearchAgainInAndRecentSeatchs
    }
}
