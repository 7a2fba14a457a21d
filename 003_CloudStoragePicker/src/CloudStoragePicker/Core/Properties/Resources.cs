namespace CloudStoragePicker.Properties
{
    /// <summary>
    /// Texts the picker library shares between the services and the panes (code-behind data).
    /// </summary>
    internal static partial class Resources
    {
        /// <summary>
        /// Name of the virtual folder that holds what others shared with the user.
        /// </summary>
        internal static string CLOUDFOLDER_SHARED
        {
            get { return "Shared with me"; }
        }
    }
}
