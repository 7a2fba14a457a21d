namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Interface, Create event handler when file/folder expanding
    /// </summary>
    internal interface IWpfCloudNavigateEventHandler
    {
        /// <summary>
        /// Handler paired with WpfCloudNavigateEvent; the signature matches EventHandler of
        /// WpfCloudNavigateEventArgs.
        /// </summary>
        void WpfCloudNavigateEventHandlHandler(object sender, WpfCloudNavigateEventArgs arg);
    }
}
