namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Interface, Create event handler when file/folder expanding
    /// </summary>
    internal interface IWpfCloudSearchEventHandler
    {
        /// <summary>
        /// Handler paired with WpfCloudSearchEvent; the signature matches EventHandler of
        /// WpfCloudSearchEventArgs.
        /// </summary>
        void WpfCloudSearchEventHandlHandler(object sender, WpfCloudSearchEventArgs arg);
    }
}
