using System.Drawing;

namespace CloudStoragePicker.Properties
{
    /// <summary>
    /// Texts and icons of the picker library that the PaneUI panes (WPFUI, V260) show (code-behind
    /// data, as the other parts of this class).
    /// </summary>
    internal static partial class Resources
    {
        /// <summary>
        /// Shown when a trash is being emptied in the background ({0}: the account's name).
        /// </summary>
        internal static string CLOUD_EMPTY_TRASH_BACKGROUND { get { return "The trash of {0} is being emptied. This may take a while."; } }

        /// <summary>
        /// Icon of the Shared with me root.
        /// </summary>
        internal static Icon SharedFolderIcon { get { return SystemIcons.Shield; } }
    }
}
