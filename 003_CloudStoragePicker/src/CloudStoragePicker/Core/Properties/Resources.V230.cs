namespace CloudStoragePicker.Properties
{
    /// <summary>
    /// Texts of the file pane of pane versions 2.25 and 2.30.
    /// </summary>
    internal static partial class Resources
    {
        internal static string ERROR_NOT_ENOUGH_DISK_SPACE { get { return "There is not enough free space in \"{0}\"."; } }
        internal static string TOOLTIP_BACKTO { get { return "Back to {0}"; } }
        internal static string UPLOAD_TITLE { get { return "Uploading"; } }
    }
}
