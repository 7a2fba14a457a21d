using System.Drawing;
using System.Globalization;
using System.Resources;

namespace GalroVel.Properties
{
    /// <summary>
    /// Strongly typed access to Properties/Resources.resx (the UI strings) and the embedded icon.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("GalroVel.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// The icon shown in the clean-file task dialog (Resources/CleanFile.ico).
        /// </summary>
        internal static Icon CleanFile
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("GalroVel.Resources.CleanFile.ico"))
                {
                    return new Icon(stream);
                }
            }
        }

        internal static string ACTIONS_PRIMARY_MESSAGE => ResourceManager.GetString("ACTIONS_PRIMARY_MESSAGE", Culture);

        internal static string ACTIONS_SECONDARY_MESSAGE => ResourceManager.GetString("ACTIONS_SECONDARY_MESSAGE", Culture);

        internal static string ACTION_ORGANIZE_PHOTOS_PRIMARY_MESSAGE => ResourceManager.GetString("ACTION_ORGANIZE_PHOTOS_PRIMARY_MESSAGE", Culture);

        internal static string AT_LEAST_ONE_REMAIN => ResourceManager.GetString("AT_LEAST_ONE_REMAIN", Culture);

        internal static string AUTO_SELECT => ResourceManager.GetString("AUTO_SELECT", Culture);

        internal static string CK_ENCRYPT => ResourceManager.GetString("CK_ENCRYPT", Culture);

        internal static string CK_LOCAL_NETWORK_ONLY => ResourceManager.GetString("CK_LOCAL_NETWORK_ONLY", Culture);

        internal static string CK_NOT_COMBINE => ResourceManager.GetString("CK_NOT_COMBINE", Culture);

        internal static string CK_REPLACE_FILES_WITH_SHORTCUTS_MOVING_FILES => ResourceManager.GetString("CK_REPLACE_FILES_WITH_SHORTCUTS_MOVING_FILES", Culture);

        internal static string CK_USE_WIPE_DELETE_FILES => ResourceManager.GetString("CK_USE_WIPE_DELETE_FILES", Culture);

        internal static string CMD_CLEAN_SELECTED_FILES_CONTENT => ResourceManager.GetString("CMD_CLEAN_SELECTED_FILES_CONTENT", Culture);

        internal static string CMD_CLEAN_SELECTED_FILES_DESCRIPTION => ResourceManager.GetString("CMD_CLEAN_SELECTED_FILES_DESCRIPTION", Culture);

        internal static string CMD_DELETE_CONTENT => ResourceManager.GetString("CMD_DELETE_CONTENT", Culture);

        internal static string CMD_DELETE_DESCRIPTION => ResourceManager.GetString("CMD_DELETE_DESCRIPTION", Culture);

        internal static string CMD_DELETE_SELECTED_FILES_CONTENT => ResourceManager.GetString("CMD_DELETE_SELECTED_FILES_CONTENT", Culture);

        internal static string CMD_DELETE_SELECTED_FILES_DESCRIPTION => ResourceManager.GetString("CMD_DELETE_SELECTED_FILES_DESCRIPTION", Culture);

        internal static string CMD_DELETE_TEMP_FILES_CONTENT => ResourceManager.GetString("CMD_DELETE_TEMP_FILES_CONTENT", Culture);

        internal static string CMD_DELETE_TEMP_FILES_DESCRIPTION => ResourceManager.GetString("CMD_DELETE_TEMP_FILES_DESCRIPTION", Culture);

        internal static string CMD_DELETE_ZENLARO_FILES_CONTENT => ResourceManager.GetString("CMD_DELETE_ZENLARO_FILES_CONTENT", Culture);

        internal static string CMD_DELETE_ZENLARO_FILES_DESCRIPTION => ResourceManager.GetString("CMD_DELETE_ZENLARO_FILES_DESCRIPTION", Culture);

        internal static string CMD_ORGANIZE_SELECTED_FILES_CONTENT => ResourceManager.GetString("CMD_ORGANIZE_SELECTED_FILES_CONTENT", Culture);

        internal static string CMD_ORGANIZE_SELECTED_FILES_DESCRIPTION => ResourceManager.GetString("CMD_ORGANIZE_SELECTED_FILES_DESCRIPTION", Culture);

        internal static string CMD_RECYCLE_TEMP_FILES_CONTENT => ResourceManager.GetString("CMD_RECYCLE_TEMP_FILES_CONTENT", Culture);

        internal static string CMD_RECYCLE_TEMP_FILES_DESCRIPTION => ResourceManager.GetString("CMD_RECYCLE_TEMP_FILES_DESCRIPTION", Culture);

        internal static string CMD_RESTORE_CONTENT => ResourceManager.GetString("CMD_RESTORE_CONTENT", Culture);

        internal static string CMD_RESTORE_DESCRIPTION => ResourceManager.GetString("CMD_RESTORE_DESCRIPTION", Culture);

        internal static string CMD_RESUME_SHOW_SELECTED_FILES_CONTENT => ResourceManager.GetString("CMD_RESUME_SHOW_SELECTED_FILES_CONTENT", Culture);

        internal static string CMD_RESUME_SHOW_SELECTED_FILES_DESCRIPTION => ResourceManager.GetString("CMD_RESUME_SHOW_SELECTED_FILES_DESCRIPTION", Culture);

        internal static string CMD_STOP_SHOW_SELECTED_DUPLICATE_FILES_DESCRIPTION => ResourceManager.GetString("CMD_STOP_SHOW_SELECTED_DUPLICATE_FILES_DESCRIPTION", Culture);

        internal static string CMD_STOP_SHOW_SELECTED_FILES_CONTENT => ResourceManager.GetString("CMD_STOP_SHOW_SELECTED_FILES_CONTENT", Culture);

        internal static string CMD_STOP_SHOW_SELECTED_FILES_DESCRIPTION => ResourceManager.GetString("CMD_STOP_SHOW_SELECTED_FILES_DESCRIPTION", Culture);

        internal static string CMD_WIPE_CONTENT => ResourceManager.GetString("CMD_WIPE_CONTENT", Culture);

        internal static string CMD_WIPE_DESCRIPTION => ResourceManager.GetString("CMD_WIPE_DESCRIPTION", Culture);

        internal static string CMD_WIPE_SELECTED_FILES_CONTENT => ResourceManager.GetString("CMD_WIPE_SELECTED_FILES_CONTENT", Culture);

        internal static string CMD_WIPE_SELECTED_FILES_DESCRIPTION => ResourceManager.GetString("CMD_WIPE_SELECTED_FILES_DESCRIPTION", Culture);

        internal static string CMD_WIPE_TEMP_FILES_CONTENT => ResourceManager.GetString("CMD_WIPE_TEMP_FILES_CONTENT", Culture);

        internal static string CMD_WIPE_TEMP_FILES_DESCRIPTION => ResourceManager.GetString("CMD_WIPE_TEMP_FILES_DESCRIPTION", Culture);

        internal static string DIALOG_NOT_DISPLAY => ResourceManager.GetString("DIALOG_NOT_DISPLAY", Culture);

        internal static string DIALOG_SURE_DELETE => ResourceManager.GetString("DIALOG_SURE_DELETE", Culture);

        internal static string DIALOG_SURE_DELETE_AND_RECYCLE_BIN => ResourceManager.GetString("DIALOG_SURE_DELETE_AND_RECYCLE_BIN", Culture);

        internal static string ENTERPRISE_RESTRICTED_FEATURE => ResourceManager.GetString("ENTERPRISE_RESTRICTED_FEATURE", Culture);

        internal static string FILES_SELECTED => ResourceManager.GetString("FILES_SELECTED", Culture);

        internal static string FILE_SIZE_FILTER_ALL => ResourceManager.GetString("FILE_SIZE_FILTER_ALL", Culture);

        internal static string FILE_SIZE_FILTER_GIGANTIC => ResourceManager.GetString("FILE_SIZE_FILTER_GIGANTIC", Culture);

        internal static string FILE_SIZE_FILTER_HUGE => ResourceManager.GetString("FILE_SIZE_FILTER_HUGE", Culture);

        internal static string FILE_SIZE_FILTER_LARGE => ResourceManager.GetString("FILE_SIZE_FILTER_LARGE", Culture);

        internal static string FILE_SIZE_FILTER_MEDIUM => ResourceManager.GetString("FILE_SIZE_FILTER_MEDIUM", Culture);

        internal static string FILE_SIZE_FILTER_SMALL => ResourceManager.GetString("FILE_SIZE_FILTER_SMALL", Culture);

        internal static string FILE_SIZE_FILTER_TINY => ResourceManager.GetString("FILE_SIZE_FILTER_TINY", Culture);

        internal static string GROUP_NAME_DAYS => ResourceManager.GetString("GROUP_NAME_DAYS", Culture);

        internal static string LIST_HEADER => ResourceManager.GetString("LIST_HEADER", Culture);

        internal static string MESSAGE_NOT_SELECT_FILE => ResourceManager.GetString("MESSAGE_NOT_SELECT_FILE", Culture);

        internal static string NEWER__FILES => ResourceManager.GetString("NEWER__FILES", Culture);

        internal static string NONE => ResourceManager.GetString("NONE", Culture);

        internal static string NONOTIFICATION_LOGIN_SPECIFIC_ACCOUNT_DETAIL => ResourceManager.GetString("NONOTIFICATION_LOGIN_SPECIFIC_ACCOUNT_DETAIL", Culture);

        internal static string NONOTIFICATION_SELECT_LOCATION_DETAIL => ResourceManager.GetString("NONOTIFICATION_SELECT_LOCATION_DETAIL", Culture);

        internal static string NOTIFICATION_AUTO_FINISH => ResourceManager.GetString("NOTIFICATION_AUTO_FINISH", Culture);

        internal static string NOTIFICATION_AUTO_FINISH_DETAIL => ResourceManager.GetString("NOTIFICATION_AUTO_FINISH_DETAIL", Culture);

        internal static string NOTIFICATION_AUTO_FINISH_SHORT_DETAIL => ResourceManager.GetString("NOTIFICATION_AUTO_FINISH_SHORT_DETAIL", Culture);

        internal static string NOTIFICATION_DEST_NOT_FOUND => ResourceManager.GetString("NOTIFICATION_DEST_NOT_FOUND", Culture);

        internal static string NOTIFICATION_DETAIL_MESSAGE => ResourceManager.GetString("NOTIFICATION_DETAIL_MESSAGE", Culture);

        internal static string NOTIFICATION_FILECLEANER_NO_FILE_DETAIL => ResourceManager.GetString("NOTIFICATION_FILECLEANER_NO_FILE_DETAIL", Culture);

        internal static string NOTIFICATION_NO_FILES_FOUND => ResourceManager.GetString("NOTIFICATION_NO_FILES_FOUND", Culture);

        internal static string NOTIFICATION_OK => ResourceManager.GetString("NOTIFICATION_OK", Culture);

        internal static string NOTIFICATION_QACU_DETAIL_MESSAGE => ResourceManager.GetString("NOTIFICATION_QACU_DETAIL_MESSAGE", Culture);

        internal static string NOTIFICATION_QACU_NO_FILE_DETAIL => ResourceManager.GetString("NOTIFICATION_QACU_NO_FILE_DETAIL", Culture);

        internal static string NOTIFICATION_QACU_SUMMARY_MESSAGE => ResourceManager.GetString("NOTIFICATION_QACU_SUMMARY_MESSAGE", Culture);

        internal static string NOTIFICATION_SUMMARY_MESSAGE => ResourceManager.GetString("NOTIFICATION_SUMMARY_MESSAGE", Culture);

        internal static string NUMERICUPDOWN_INPUT_ALL => ResourceManager.GetString("NUMERICUPDOWN_INPUT_ALL", Culture);

        internal static string OLDER_FILES => ResourceManager.GetString("OLDER_FILES", Culture);

        internal static string RB_DELETE_FILES => ResourceManager.GetString("RB_DELETE_FILES", Culture);

        internal static string RB_LOCAL_ONLY => ResourceManager.GetString("RB_LOCAL_ONLY", Culture);

        internal static string RB_MOVE_FILES => ResourceManager.GetString("RB_MOVE_FILES", Culture);

        internal static string RB_RECYCLE_FILES => ResourceManager.GetString("RB_RECYCLE_FILES", Culture);

        internal static string RB_ZIP_DELETE_USE_ZIP => ResourceManager.GetString("RB_ZIP_DELETE_USE_ZIP", Culture);

        internal static string RB_ZIP_DELETE_USE_ZIPX => ResourceManager.GetString("RB_ZIP_DELETE_USE_ZIPX", Culture);

        internal static string SHOWING_DUPLICATES_IGNORED => ResourceManager.GetString("SHOWING_DUPLICATES_IGNORED", Culture);

        internal static string SHOWING_DUPLICATES_OCCUPYING => ResourceManager.GetString("SHOWING_DUPLICATES_OCCUPYING", Culture);

        internal static string SHOWING_FILES_COUNT => ResourceManager.GetString("SHOWING_FILES_COUNT", Culture);

        internal static string TEXT_PREVIEW => ResourceManager.GetString("TEXT_PREVIEW", Culture);

        internal static string TEXT_RECYCLEBIN => ResourceManager.GetString("TEXT_RECYCLEBIN", Culture);

        internal static string TOOL_ACTION_EXPIRE_FILE_DAYS => ResourceManager.GetString("TOOL_ACTION_EXPIRE_FILE_DAYS", Culture);

        internal static string TOOL_ACTION_ORGANIZE_TITLE => ResourceManager.GetString("TOOL_ACTION_ORGANIZE_TITLE", Culture);

        internal static string TOOL_ACTION_SYSTEMTEMP_DESCRIPTION => ResourceManager.GetString("TOOL_ACTION_SYSTEMTEMP_DESCRIPTION", Culture);

        internal static string TOOL_ACTION_TEMP_DESCRIPTION => ResourceManager.GetString("TOOL_ACTION_TEMP_DESCRIPTION", Culture);

        internal static string TOOL_CLEAN_FILE_CANCEL => ResourceManager.GetString("TOOL_CLEAN_FILE_CANCEL", Culture);

        internal static string TOOL_CLEAN_FILE_CONTENT_ACCESS => ResourceManager.GetString("TOOL_CLEAN_FILE_CONTENT_ACCESS", Culture);

        internal static string TOOL_CLEAN_FILE_CONTENT_INUSE_LOCKED => ResourceManager.GetString("TOOL_CLEAN_FILE_CONTENT_INUSE_LOCKED", Culture);

        internal static string TOOL_CLEAN_FILE_CONTENT_OTHER => ResourceManager.GetString("TOOL_CLEAN_FILE_CONTENT_OTHER", Culture);

        internal static string TOOL_CLEAN_FILE_INSTRUCTION => ResourceManager.GetString("TOOL_CLEAN_FILE_INSTRUCTION", Culture);

        internal static string TOOL_CLEAN_FILE_SKIP => ResourceManager.GetString("TOOL_CLEAN_FILE_SKIP", Culture);

        internal static string TOOL_CLEAN_FILE_TITLE => ResourceManager.GetString("TOOL_CLEAN_FILE_TITLE", Culture);

        internal static string TOOL_CLEAN_FILE_VERIFICATIONTEXT => ResourceManager.GetString("TOOL_CLEAN_FILE_VERIFICATIONTEXT", Culture);

        internal static string TOOL_PREVIEW_DOWNLOAD_BUTTON => ResourceManager.GetString("TOOL_PREVIEW_DOWNLOAD_BUTTON", Culture);

        internal static string TOOL_PREVIEW_DOWNLOAD_TITLE => ResourceManager.GetString("TOOL_PREVIEW_DOWNLOAD_TITLE", Culture);

        internal static string UPGRADE_WINDOW_PREVIEW_SUMMARY => ResourceManager.GetString("UPGRADE_WINDOW_PREVIEW_SUMMARY", Culture);

        internal static string UPGRADE_WINDOW_SCHEDULE_AUMMARY => ResourceManager.GetString("UPGRADE_WINDOW_SCHEDULE_AUMMARY", Culture);
    }
}
