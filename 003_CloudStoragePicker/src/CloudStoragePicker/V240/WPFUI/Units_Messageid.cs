/*
 * Declares fixed integer ids for messages to and from the WPF panes, bit values that qualify a
 * message by pane and by shift state, the message numbers the shell extension helper uses, and bit
 * flags for table-view columns. Every member has an explicit value, so reordering members changes
 * no number, but editing a value changes what any code comparing against it sees. MessageId values
 * sit in three separate ranges, with gaps between and inside them.
 */
namespace CloudStoragePicker.V240.WPFUI
{
    /// <summary>
    /// Master message id for WPFPane
    /// </summary>
    public enum MessageId
    {
        /// <summary>
        /// Action Pane: Gets the file path for the Preview Handler
        /// </summary>
        ID_PREVIEWHANDLER_PATH = 0x26A8, // 9896
        /// <summary>
        /// Refresh Clouds providers
        /// </summary>
        ID_FILESPANE_REFRESH_CLOUD_PROVIDER = 0x26A9, // 9897
        /// <summary>
        /// Action Pane: Enable / Disable Notification
        /// </summary>
        ID_ACTIONPANE_SET_NOTIFICATION = 0x26AB, // 9899
        /// <summary>
        /// Members without a summary work the same as documented ones. The compiler accepts two
        /// members with one value, so check the whole list before adding or editing an id: a
        /// repeated value makes both names compare equal, and Enum.ToString could return either.
        /// </summary>
        ID_WPFPANE_UPDATE_CLOUD_STATES = 0x26C3, // 9923
        /// <summary>
        /// Gets orientation
        /// </summary>
        ID_WPFPANE_GET_ORIENTATION = 0x26C4, // 9924
        /// <summary>
        /// Sets orientation
        /// </summary>
        ID_WPFPANE_SET_ORIENTATION = 0x26C5, // 9925
        ID_WPFPANE_SET_ANIMATION = 0x26C7, // 9927
        /// <summary>
        /// Show or hide buttons
        /// </summary>
        ID_ACTIONPANE_BUTTONS_SHOWORNOT = 0x26C9, // 9929
        ID_ACTIONPANE_CLEAR_PREVIEW = 0x26CC, // 9932
        ID_FILESPANE_GET_FOLDER_LOGICALPATH = 0x26CD, // 9933
        ID_FILEPANE_ORIGINAL_ARCHIVE_PATH = 0x26D3, // 9939
        ID_FILESPANE_MAXIMIZE_BTN = 0x26D6, // 9942
        ID_FILESPANE_ADD_BTN = 0x26D7, // 9943
        ID_FILESPANE_GET_FOLDER = 0x26D8, // 9944
        ID_FILESPANE_EXPANDED_SIZE = 0x26DA, // 9946
        ID_FILESPANE_REFRESH_RECENT_ZIP_FILES = 0x26DC, // 9948
        ID_FILESPANE_OPEN_RECENT_ZIP_FILE = 0x26DD, // 9949
        ID_FILESPANE_SET_MAXIMIZE = 0x26DE, // 9950
        ID_WPFPANE_CHANGE_TABSTOP = 0x26DF, // 9951
        ID_WPFPANE_BEGIN_TABSTOP = 0x26E0, // 9952
        ID_FILESPANE_SELECTION_CHANGED = 0x26E2, // 9954
        /// <summary>
        /// Casting an int that matches no member still yields a MessageId, so a switch over
        /// received ids needs a default branch; Enum.IsDefined tells whether a number is one of
        /// these ids.
        /// </summary>
        ID_FILEPANE_REFRESH_CLOUD_FILES_LIST = 0x26E5, // 9957
        ID_FILESPANE_NAVIGATE_TO_PATH = 0x26E6, // 9958
        ID_FILESPANE_NAVIGATE_TO_PATH_BY_PIDL_AND_SELECT_ITEMS = 0x26E7, // 9959
        ID_WPFPANE_UPDATE_RIBBON_SM_STATES = 0x26E8, // 9960
        ID_WPFPANE_UPDATE_RIBBON_IM_STATES = 0x26E9, // 9961
        ID_ACTIONPANE_ZIPSELECTION_CHANGE = 0x26EC, // 9964
        /// <summary>
        /// Action Pane: Check Box: Lock QuavoTor
        /// </summary>
        ID_ACTIONPANE_LOCK_QUAVOTOR = 0x26EE, // 9966
        ID_ACTIONPANE_GET_PROVIDER_ID = 0x26EF, // 9967
        ID_ACTIONPANE_GET_DOWNLOAD_LIST = 0x26F0, // 9968
        ID_ACTIONPANE_SET_STATE = 0x26F4, // 9972
        ID_ACTIONPANE_SET_CONTEXT_MODE = 0x26F7, // 9975
        ID_ACTIONPANE_SET_CONTEXT_UNZIP_PATH = 0x26F8, // 9976
        ID_ACTIONPANE_BUTTON_10 = 0x2706, // 9990
        ID_ACTIONPANE_BUTTON_12 = 0x2708, // 9992
        ID_ACTIONPANE_BUTTON_13 = 0x2709, // 9993
        /// <summary>
        /// Ids from here on lie in a second range starting at 12001, well above the first range's
        /// highest value, 9993.
        /// </summary>
        ID_FILEPANE_EXECUTE_UNDO = 0x2EE1, // 12001
        ID_FILEPANE_CAN_UNDO = 0x2EE2, // 12002
        ID_FILEPANE_ADD_RECENTFOLDER = 0x2EE3, // 12003
        ID_FILEPANE_GET_RECENTFOLDERLIST = 0x2EE4, // 12004
        ID_FILEPANE_CAN_NEW_FOLDER = 0x2EE5, // 12005
        ID_FILESPANE_GET_FOLDER_ID = 0x2EE6, // 12006
        ID_ACTIONPANE_INSTANTMESSAGING = 0x2EE7, // 12007
        ID_ACTIONPANE_SOCIALMEDIA = 0x2EE8, // 12008
        ID_FILEPANE_NEW_FOLDER = 0x2EE9, // 12009
        ID_FILEPANE_NEW_ITEM = 0x2EEA, // 12010
        ID_FILEPANE_MAP_AS_DRIVE = 0x2EEB, // 12011
        ID_FILESPANE_NAVIGATE_TO_PATH_BY_NAME = 0x2EEC, // 12012
        ID_FILEPANE_PROPERTIES = 0x2EED, // 12013
        ID_FILEPANE_EDIT = 0x2EEE, // 12014
        ID_FILEPANE_REFRESH_CLOUD_FOLDER = 0x2EEF, // 12015
        ID_FILEPANE_GET_SORT_COLUMN = 0x2EF0, // 12016
        ID_FILEPANE_SET_SORT_COLUMN = 0x2EF1, // 12017
        ID_FILEPANE_GET_SORT_ASCENDING = 0x2EF2, // 12018
        ID_FILEPANE_SET_SORT_ASCENDING = 0x2EF3, // 12019
        ID_FILEPANE_OPEN_WITH = 0x2EF4, // 12020
        ID_FILEPANE_UNMAP_AS_DRIVE = 0x2EF7, // 12023
        ID_FILEPANE_COPY_PATH_TO_CLIPBOARD = 0x2EF8, // 12024
        ID_FILEPANE_PASTE_SHORTCUT_FROM_CLIPBOARD = 0x2EF9, // 12025
        ID_FILEPANE_CAN_SHOW_PROPERTIES = 0x2EFB, // 12027
        ID_ACTIONPANE_IN_SHARE = 0x2EFC, // 12028
        ID_FILEPANE_GET_SORT_STATES = 0x2EFD, // 12029
        ID_FILEPANE_CAN_WIPE = 0x2EFE, // 12030
        ID_FILEPANE_UPDATE_RECENTFOLDERLIST = 0x2EFF, // 12031
        ID_FILEPANE_TRY_FINISH_EDIT = 0x2F02, // 12034
        ID_FILEPANE_ENABLE_SYSTEMWATCHER = 0x2F03, // 12035
        ID_FILEPANE_SET_VIEWMODE = 0x2F04, // 12036
        ID_FILEPANE_GET_VIEWMODE = 0x2F05, // 12037
        ID_FILEPANE_GET_VIEW_STATES = 0x2F06, // 12038
        ID_ACTIONPANE_PREVIEW_SELECT_CHANGE = 0x2F07, // 12039
        ID_FILESPANE_SET_COLUMN_STATE = 0x2F08, // 12040
        ID_FILESPANE_GET_COLUMN_STATE = 0x2F09, // 12041
        ID_FILESPANE_GO_FOLDER = 0x2F0C, // 12044
        ID_FILEPANE_ANL_OPEN = 0x2F0E, // 12046
        ID_FILEPANE_SET_REFRESHCLOUDFILESLIST = 0x2F0F, // 12047
        ID_FILEPANE_GET_DOWNLOAD_LIST_EXPAND = 0x2F10, // 12048
        ID_FILEPANE_SET_SHOW_TREE_VIEW = 0x2F11, // 12049
        ID_FILEPANE_SF_DIALOG = 0x2F12, // 12050
        ID_GET_FILE_MANAGE_TOOLS_RIBBON_BUTTON_STATUS = 0x2F34, // 12084
        ID_ACTIONPANE_SET_WZADDRBOOK = 0x2F35, // 12085
        ID_ACTIONPANE_SET_WZADDRBOOK_HINST = 0x2F36, // 12086
        ID_ACCOUNT_CHANGES = 0x2F37, // 12087
        ID_GET_FILE_MANAGE_RIBBON_BUTTON_STATUS = 0x2F38, // 12088
        ID_SET_SCROLLBAR_MODE = 0x2F39, // 12089
        ID_SCROLLBAR_MODE_CHANGED = 0x2F3A, // 12090
        ID_VALIDATE_QUAVOTOR_VERSION_FOR_PREVIEW = 0x2F3B, // 12091
        /// <summary>
        /// Manage preview feeds in on action pane close
        /// </summary>
        ID_ACTIONPANE_CLOSE = 0x2F3C, // 12092
        ID_IGNORE_PREVIEW_CHANGES = 0x2F3D, // 12093
        ID_ACTIONPANE_OPEN = 0x2F3E, // 12094
        ID_SAVE_PREVIEW_CHANGES = 0x2F3F, // 12095
        ID_PREPARE_PREVIEW_FULL_DATA = 0x2F40, // 12096
        ID_ENABLE_PREVIEW = 0x2F41, // 12097
        ID_ACTIONPANE_PREVIEW_MAXIMIZE_BTN = 0x2F42, // 12098
        /// <summary>
        /// Values are not contiguous here, since 12099 to 12108 are skipped, so a member's number
        /// cannot be worked out from its neighbour's.
        /// </summary>
        ID_FILESPANE_CANCEL_COPY_MOVE_TO_ZIP_FILE = 0x2F4D, // 12109
        ID_ACTIONPANE_PREVIEW_EXPAND_BTN = 0x2F4E, // 12110
        ID_ACTIONPANE_PREVIEW_MAXIMIZE = 0x2F4F, // 12111
        ID_ACTIONPANE_SET_FLOAT = 0x2F50, // 12112
        ID_ACTIONPANE_PREVIEW_CANCELED = 0x2F51, // 12113
        ID_ACTIONPANE_SET_PREVIEW_FILE_VISIBLE = 0x2F53, // 12115
        ID_ZIPPANE_GET_CURRENT_FOLDER = 0x2F6D, // 12141
        ID_ACTIONPANE_SET_MANAGE_FILES_OPTIONS = 0x2F6E, // 12142
        ID_ACTIONPANE_OPEN_IN_FILEPANE = 0x2F6F, // 12143
        ID_START_SHIDESHOW = 0x2F70, // 12144
        ID_CHANGE_FILESYSTEMWATCH = 0x2F71, // 12145
        ID_CLOUD_IS_SUPPORT_SHARE_FILES = 0x2F74, // 12148
        ID_DISPLAY_SHARED_FOLERS = 0x2F75, // 12149
        ID_FILESPANE_CANNOT_FIND_PINNED_ITEM = 0x2F76, // 12150
        /// <summary>
        /// Used for search pane
        /// </summary>
        ID_SEARCH_OPTIONS = 0x2F77, // 12151
        /// <summary>
        /// A third range starts at 13106; ID_FILESPANE_CURSOR_STATUS, at 13112, is the largest id
        /// in the enum.
        /// </summary>
        ID_FILESPANE_REFRESH_QUICK_ACCESS_FILES = 0x3332, // 13106
        ID_FILESPANE_CURSOR_STATUS = 0x3338, // 13112
    };

    /// <summary>
    /// ID_WPFPANE_WITHSHIFT_LPATAM, ID_WPFACTIONPANE and ID_WPFFILEPANE are the distinct bits 1, 2
    /// and 4, so ORing them loses nothing: ID_WPFFILEPANE | ID_WPFPANE_WITHSHIFT_LPATAM is 5, and 5
    /// AND 4 gives the file-pane bit back.
    /// </summary>
    public enum MessageParamId
    {
        /// <summary>
        /// Being 0, this member carries no bit and cannot be found with a bitwise AND; it is what
        /// remains when the 0x01 bit is clear.
        /// </summary>
        ID_WPFPANE_WITHOUTSHIFT_LPATAM = 0,
        ID_WPFPANE_WITHSHIFT_LPATAM = 0x01,
        ID_WPFACTIONPANE = 0x02,
        ID_WPFFILEPANE = 0x04,
    }

    //Message from WPFpane for ShellExDll, it talks to WPFpane through its window handle
    internal enum ShellExtensionHelperMessage 
    {
        /// <summary>
        /// These run from 10000 to 10004, between MessageId's first range, which ends at 9993, and
        /// its second, which starts at 12001, so none of them equals a MessageId value.
        /// </summary>
        GetMenuItemInfo = 10000,
        ExecuteExplorerCommand = 10001,
        ReleaseIContextMenu = 10002,
        ReleaseBitMaps = 10003,
        SetQuavoTorProcessId = 10004
    };

    [System.Reflection.Obfuscation(Exclude = true)]
    public enum TableViewColumnsPropertyName
    {
        /// <summary>
        /// Each column is its own bit, so several columns fit in one int: Name | Size |
        /// Date_Modified is 2 + 8 + 32 = 42, and 42 AND Column_Size is 8, which is nonzero, so Size
        /// is in that set.
        /// </summary>
        Column_CheckBox = 1,
        Column_Name = 2,
        Column_Type = 4,
        Column_Size = 8,
        /// <summary>
        /// Column_Date_None is the bit 16 rather than zero, so it is set and tested like the other
        /// columns.
        /// </summary>
        Column_Date_None = 16,
        Column_Date_Modified = 32,
        Column_Date_Created = 64,
        /// <summary>
        /// All eight bits together make 255, the largest value any combination of these columns can
        /// take.
        /// </summary>
        Column_Date_Taken = 128
    };


}
