/*
 * The method matches EventHandler<WpfCloudNavigateEventArgs>, so it can subscribe to navigation
 * directly.
 */
namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    internal interface IWpfCloudNavigateEventHandler
    {
        void WpfCloudNavigateEventHandler(object sender, WpfCloudNavigateEventArgs arg);
    }
}
