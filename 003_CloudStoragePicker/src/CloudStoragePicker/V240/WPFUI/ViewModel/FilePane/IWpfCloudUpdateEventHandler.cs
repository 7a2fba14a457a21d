namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Interface, Create event handler when file/folder expanding
    /// </summary>
    internal interface IWpfCloudUpdateEventHandler
    {
        /// <summary>
        /// Handler paired with WpfCloudUpdateEvent; the signature matches EventHandler of
        /// WpfCloudUpdateEventArgs.
        /// </summary>
        void WpfCloudUpdateEventHandlHandler(object sender, WpfCloudUpdateEventArgs arg);
    }
}
