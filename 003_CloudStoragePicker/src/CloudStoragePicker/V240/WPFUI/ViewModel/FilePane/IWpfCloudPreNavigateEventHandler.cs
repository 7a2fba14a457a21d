namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Create event handler when file/folder pre-expanding
    /// </summary>
    internal interface IWpfCloudPreNavigateEventHandler
    {
        /// <summary>
        /// Handler paired with WpfCloudPreNavigateEvent; the signature matches EventHandler of
        /// WpfCloudNavigateEventArgs.
        /// </summary>
        void WpfCloudPreNavigateEventHandlHandler(object sender, WpfCloudNavigateEventArgs arg);
    }
}
