/*
 * Texts the panes show, each returned as a fixed English literal from a get-only property of this
 * part of the partial Resources class. Nothing is read from a resource file or localized here.
 * Most are warnings or prompts that a pane shows the user.
 */
namespace CloudStoragePicker.Properties
{
    /// <summary>
    /// Texts of the picker library that the WPF panes (CloudStoragePickerPaneUI) show (code-behind data).
    /// </summary>
    internal static partial class Resources
    {
        internal static string IDENTIFYKEY_OK
        {
            get { return "OK"; }
        }

        internal static string NONE_MAP_DRIVE
        {
            get { return "(None)"; }
        }

        internal static string WARNING_MAP_AS_DRIVE_FAULT
        {
            get { return "The folder could not be mapped as a drive."; }
        }

        internal static string WARNING_NO_FILE_NAME
        {
            get { return "Please enter a file name."; }
        }

        internal static string WARNING_BAD_FILENAME
        {
            // The escapes give the shown text one backslash and one double quote, so the user
            // reads the list as \ / : * ? " < > |.
            get { return "A file name can't contain any of the following characters: \\ / : * ? \" < > |"; }
        }

        internal static string WARING_CHANGE_FILE_EXTENSION
        {
            get { return "If you change a file name extension, the file might become unusable. Are you sure you want to change it?"; }
        }

        internal static string WARNING_NO_SM_SERVICE_SELECTED
        {
            get { return "Please select at least one social media service."; }
        }

        internal static string WARNING_NO_SM_SERVICE_MESSAGE
        {
            get { return "Please enter a message to share."; }
        }
    }
}
