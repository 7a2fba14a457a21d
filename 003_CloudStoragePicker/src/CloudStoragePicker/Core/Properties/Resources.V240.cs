/*
 * Texts of the 2.40 file pane's menus, new-item names and search messages, each a fixed English
 * literal from a get-only property. {0} marks a placeholder the caller fills.
 */
namespace CloudStoragePicker.Properties
{
    /// <summary>
    /// Texts of the 2.40 file pane (code-behind data).
    /// </summary>
    internal static partial class Resources
    {
        /// <summary>
        /// Formatted with 2, this gives "New folder (2)".
        /// </summary>
        internal static string NEW_FOLDER_ALT_NAME { get { return "New folder ({0})"; } }
        internal static string NEW_FOLDER_MENU { get { return "Folder"; } }
        internal static string NEW_TEXT_DOCUMENT { get { return "New Text Document"; } }
        internal static string MENU_SCHEDULE_DELETION { get { return "Schedule deletion..."; } }
        internal static string MENU_CHANGE_DELETION_SCHEDULE { get { return "Change deletion schedule..."; } }
        /// <summary>
        /// Formatted with a name such as "Rename", this reads "Undo Rename".
        /// </summary>
        internal static string MENU_UNDO { get { return "Undo {0}"; } }
        internal static string FILEPANE_NO_SEARCH_ITEM { get { return "No items match your search."; } }
        internal static string CLOUDME_SEARCH_TOOLTIP { get { return "CloudMe searches file names only."; } }
        internal static string WARNING_FILE_PANE_ADD_TO_ZIP { get { return "Nothing is selected. Add every item of this folder to the zip?"; } }
    }
}
