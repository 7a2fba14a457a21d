/*
 * The method matches EventHandler<WpfCloudSearchEventArgs>, so it can subscribe to search
 * directly.
 */
namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    internal interface IWpfCloudSearchEventHandler
    {
        void WpfCloudSearchEventHandler(object sender, WpfCloudSearchEventArgs arg);
    }
}
