/*
 * Integer message IDs passed between the WPF panes and their host, plus a small set of parameter
 * codes. The IDs come in blocks with explicit starting values. A member without an initializer
 * takes the previous value plus one, and numbers in the gaps between blocks stay unassigned.
 */
namespace CloudStoragePicker.V215.WPFUI
{
    /// <summary>
    /// -------------------------------------    
    /// MessageID to build the WPF with these enums instead of WM_USER + num
    /// -------------------------------------
    /// </summary>
    public enum MessageId : int
    {
        /// <summary>
        /// ID_FILESPANE_REFRESH_CLOUD_PROVIDER follows at 9897. Inserting a member without a value
        /// inside a run renumbers every implicit member after it.
        /// </summary>
        ID_PREVIEWHANDLER_PATH = 9896,
        ID_FILESPANE_REFRESH_CLOUD_PROVIDER,

        ID_ACTIONPANE_SET_NOTIFICATION = 9899,       
        
        /// <summary>
        /// GET_ORIENTATION becomes 9924 and SET_ORIENTATION 9925, and then SET_ANIMATION is pinned
        /// at 9927.
        /// </summary>
        ID_WPFPANE_UPDATE_CLOUD_STATES = 9923,
        ID_WPFPANE_GET_ORIENTATION,
        ID_WPFPANE_SET_ORIENTATION,
        ID_WPFPANE_SET_ANIMATION = 9927,

        ID_ACTIONPANE_CLEAR_PREVIEW = 9932,
        ID_FILESPANE_GET_FOLDER_LOGICALPATH,

        ID_FILEPANE_ORIGINAL_ARCHIVE_PATH = 9939,
        ID_FILESPANE_MAXIMIZE_BTN = 9942,
        ID_FILESPANE_ADD_BTN,
        ID_FILESPANE_GET_FOLDER,
        ID_FILESPANE_EXPANDED_SIZE = 9946,
        /// <summary>
        /// From 9948 the run counts up to ID_WPFPANE_BEGIN_TABSTOP at 9952, so the explicit 9954
        /// leaves 9953 unassigned.
        /// </summary>
        ID_FILESPANE_REFRESH_RECENT_ZIP_FILES = 9948,
        ID_FILESPANE_OPEN_RECENT_ZIP_FILE,
        ID_FILESPANE_SET_MAXIMIZE,
        ID_WPFPANE_CHANGE_TABSTOP,
        ID_WPFPANE_BEGIN_TABSTOP,
        ID_FILESPANE_SELECTION_CHANGED = 9954,
        /// <summary>
        /// The run continues with ID_FILESPANE_NAVIGATE_TO_PATH at 9958 and ends at
        /// ID_WPFPANE_UPDATE_RIBBON_IM_STATES at 9961.
        /// </summary>
        ID_FILEPANE_REFRESH_CLOUD_FILES_LIST = 9957,
        ID_FILESPANE_NAVIGATE_TO_PATH,
        ID_FILESPANE_NAVIGATE_TO_PATH_BY_PIDL_AND_SELECT_ITEMS,
        ID_WPFPANE_UPDATE_RIBBON_SM_STATES,
        ID_WPFPANE_UPDATE_RIBBON_IM_STATES,

        ID_ACTIONPANE_ZIPSELECTION_CHANGE = 9964,
        ID_ACTIONPANE_LOCK_QUAVOTOR = 9966,
        ID_ACTIONPANE_GET_PROVIDER_ID,
        ID_ACTIONPANE_GET_DOWNLOAD_LIST,
        ID_ACTIONPANE_SET_STATE = 9972,
        ID_ACTIONPANE_SET_CONTEXT_MODE = 9975,
        ID_ACTIONPANE_SET_CONTEXT_UNZIP_PATH,
        /// <summary>
        /// These three IDs have the same numbers, 9990, 9992 and 9993, as CopyMovetoButton,
        /// RenameButton and DeleteButton in the V220 ActionPaneButtonID enum.
        /// </summary>
        ID_ACTIONPANE_BUTTON_10 = 9990,
        ID_ACTIONPANE_BUTTON_12 = 9992,
        ID_ACTIONPANE_BUTTON_13,

        /// <summary>
        /// The second block starts at 12001, and ID_FILESPANE_GET_FOLDER_ID lands on 12006, just
        /// before the explicit 12007.
        /// </summary>
        ID_FILEPANE_EXECUTE_UNDO = 12001,
        ID_FILEPANE_CAN_UNDO,
        ID_FILEPANE_ADD_RECENTFOLDER,
        ID_FILEPANE_GET_RECENTFOLDERLIST,
        ID_FILEPANE_CAN_NEW_FOLDER,
		ID_FILESPANE_GET_FOLDER_ID,

        ID_ACTIONPANE_INSTANTMESSAGING = 12007,
        ID_ACTIONPANE_SOCIALMEDIA,
        ID_FILEPANE_NEW_FOLDER,
        ID_FILEPANE_NEW_ITEM,
        ID_FILEPANE_MAP_AS_DRIVE,
        ID_FILESPANE_NAVIGATE_TO_PATH_BY_NAME,
        ID_FILEPANE_PROPERTIES,
        ID_FILEPANE_EDIT,
        ID_FILEPANE_REFRESH_CLOUD_FOLDER,
        ID_FILEPANE_GET_SORT_COLUMN,
        ID_FILEPANE_SET_SORT_COLUMN,
        ID_FILEPANE_GET_SORT_ASCENDING,
        ID_FILEPANE_SET_SORT_ASCENDING,
        
        /// <summary>
        /// This is 12020, one more than SET_SORT_ASCENDING at 12019, and UNMAP_AS_DRIVE is then
        /// pinned at 12023.
        /// </summary>
        ID_FILEPANE_OPEN_WITH,
        ID_FILEPANE_UNMAP_AS_DRIVE = 12023,

        ID_FILEPANE_COPY_PATH_TO_CLIPBOARD,
        ID_FILEPANE_PASTE_SHORTCUT_FROM_CLIPBOARD,
        ID_FILEPANE_CAN_SHOW_PROPERTIES = 12027,
        ID_ACTIONPANE_IN_SHARE,
        ID_FILEPANE_GET_SORT_STATES,
        ID_FILEPANE_CAN_WIPE,
        ID_FILEPANE_UPDATE_RECENTFOLDERLIST,
        ID_FILEPANE_TRY_FINISH_EDIT = 12034,
        ID_FILEPANE_ENABLE_SYSTEMWATCHER,
        ID_FILEPANE_SET_VIEWMODE,
        ID_FILEPANE_GET_VIEWMODE,
        ID_FILEPANE_GET_VIEW_STATES,

        /// <summary>
        /// Counting on from GET_VIEW_STATES at 12038, this member is 12039 and GET_COLUMN_STATE is
        /// 12041.
        /// </summary>
        ID_ACTIONPANE_PREVIEW_SELECT_CHANGE,
        ID_FILESPANE_SET_COLUMN_STATE,
        ID_FILESPANE_GET_COLUMN_STATE,
        ID_FILESPANE_GO_FOLDER = 12044,
        ID_FILEPANE_ANL_OPEN = 12046,
        ID_FILEPANE_SET_REFRESHCLOUDFILESLIST,
        ID_FILEPANE_GET_DOWNLOAD_LIST_EXPAND,
        ID_FILEPANE_SET_SHOW_TREE_VIEW,
        ID_FILEPANE_SF_DIALOG,

        /// <summary>
        /// In the last block each member adds one from 12084, ending with
        /// ID_ACTIONPANE_PREVIEW_MAXIMIZE_BTN at 12098.
        /// </summary>
        ID_GET_FILE_MANAGE_TOOLS_RIBBON_BUTTON_STATUS = 12084,
        ID_ACTIONPANE_SET_WZADDRBOOK,
        ID_ACTIONPANE_SET_WZADDRBOOK_HINST,
        ID_ACCOUNT_CHANGES,
        ID_GET_FILE_MANAGE_RIBBON_BUTTON_STATUS,
        ID_SET_SCROLLBAR_MODE,
        ID_SCROLLBAR_MODE_CHANGED,
        ID_VALIDATE_QUAVOTOR_VERSION_FOR_PREVIEW,
        ID_ACTIONPANE_CLOSE,
        ID_IGNORE_PREVIEW_CHANGES,
        ID_ACTIONPANE_OPEN,
        ID_SAVE_PREVIEW_CHANGES,
        ID_PREPARE_PREVIEW_FULL_DATA,

        ID_ENABLE_PREVIEW,
        ID_ACTIONPANE_PREVIEW_MAXIMIZE_BTN,
    }

    /// <summary>
    /// The values 1, 2 and 4 use distinct bits, so any OR of them, such as 2 | 4 = 6, stays
    /// unambiguous.
    /// </summary>
    public enum MessageParamId : int
    {
        ID_WPFPANE_WITHOUTSHIFT_LPATAM = 0,
        ID_WPFPANE_WITHSHIFT_LPATAM = 1,
        ID_WPFACTIONPANE = 2,
        ID_WPFFILEPANE = 4,
    }
}
