/*
 * The method matches EventHandler<WpfCloudUpdateEventArgs>, so it can subscribe to updates
 * directly.
 */
namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    internal interface IWpfCloudUpdateEventHandler
    {
        void WpfCloudUpdateEventHandler(object sender, WpfCloudUpdateEventArgs arg);
    }
}
