/*
 * Texts and icons of the file and action panes, each a get-only property of the partial Resources
 * class that returns a fixed English literal or a stock system icon. Texts with {0} are format
 * patterns whose placeholder the caller fills. The others are shown as they are.
 */
using System.Drawing;

namespace CloudStoragePicker.Properties
{
    /// <summary>
    /// Texts and icons of the file pane and the action pane (pane versions 2.15 and 2.20).
    /// </summary>
    internal static partial class Resources
    {
        internal static string ACTION_NAME_DELETE { get { return "Delete"; } }
        internal static string ACTION_NAME_RENAME { get { return "Rename"; } }
        internal static string DELETE_FILE_FOLDER_CONFIRM { get { return "Are you sure you want to delete the selected items?"; } }
        internal static string DRAG_FILE_SOURCE_DESTINATION_ARE_THE_SAME { get { return "The source and the destination are the same."; } }
        internal static string DUPLICATE_FILE_CANCEL { get { return "Cancel"; } }
        /// <summary>
        /// {0} is the only placeholder, and the text already puts quotes around it, so the caller
        /// passes the bare name.
        /// </summary>
        internal static string ERROR_CLOUD_FILE_NOT_FOUND { get { return "\"{0}\" could not be found. It may have been moved, renamed or deleted."; } }
        internal static string ERROR_EMPTY_NAME { get { return "The name cannot be empty."; } }
        internal static string ERROR_NO_CONTACTS { get { return "You have no contacts on {0}."; } }
        /// <summary>
        /// Names of the two root nodes of the pane's tree.
        /// </summary>
        internal static string ROOT_NODE_FILES { get { return "Files"; } }
        internal static string ROOT_NODE_FREQUENTFOLDERS { get { return "Frequent Folders"; } }
        internal static string SHARE_DEFAULT_MESSAGE { get { return "I am sharing a file with you."; } }
        /// <summary>
        /// Starts with a space and a hyphen so it reads right when appended straight after a name:
        /// "Report" becomes "Report - Shortcut".
        /// </summary>
        internal static string SHORTCUT_EXTENSION { get { return " - Shortcut"; } }
        internal static string STOP_SHARING_CONFIRM { get { return "Stop sharing the selected items? They are removed from your shared files."; } }
        internal static string TREENODE_LOADING_TEXT { get { return "Loading..."; } }
        internal static string WARNING_FILE_PANE_NOT_RENAME_OPENED_FILE { get { return "The open file cannot be renamed."; } }
        internal static string WARNING_FILE_PANE_SHORTCUT_CREATE_FAIL { get { return "The shortcut could not be created here. Create it on the Desktop instead?"; } }
        internal static string WARNING_FILE_PANE_SHORTCUT_INVALID_PATH { get { return "A shortcut cannot be created in this location."; } }
        internal static string WARNING_NO_IM_CONTACTLIST_SELECTED { get { return "Select at least one contact."; } }
        /// <summary>
        /// Same text as WARNING_NO_SM_SERVICE_MESSAGE, but a separate property, so changing one
        /// does not change the other.
        /// </summary>
        internal static string WARNING_NO_IM_SERVICE_MESSAGE { get { return "Please enter a message to share."; } }
        internal static string WARNING_NO_IM_SERVICE_SELECTED { get { return "Select an instant messaging service."; } }
        internal static string WARNING_NO_MATCHES_FOUND { get { return "No matches were found."; } }
        internal static string WARNING_TOOLONG_SHARE_MESSAGE { get { return "The message is too long for this service."; } }

        /// <summary>
        /// Icon of a tree node that is still loading.
        /// </summary>
        internal static Icon Loading { get { return SystemIcons.Information; } }

        /// <summary>
        /// Returns a stock system icon, as Loading does; no icon file is read.
        /// </summary>
        internal static Icon FrequentFoldersIco { get { return SystemIcons.Application; } }
    }
}
