namespace CloudStoragePicker.Properties
{
    /// <summary>
    /// The texts of emptying an account's trash from the PaneUI root pages (WPFUI, V260).
    /// </summary>
    internal static partial class Resources
    {
        /// <summary>
        /// The confirmation ({0}: the account's name).
        /// </summary>
        internal static string CLOUD_EMPTY_TRASH { get { return "Do you want to permanently delete all items in the trash of {0}?"; } }

        internal static string CLOUD_EMPTY_TRASH_FINISHED { get { return "The trash has been emptied."; } }
    }
}
