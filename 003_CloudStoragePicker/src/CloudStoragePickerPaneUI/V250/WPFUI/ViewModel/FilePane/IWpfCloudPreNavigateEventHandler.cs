/*
 * Handler shape for the pre-navigate event, usable directly as a method group.
 */
namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    internal interface IWpfCloudPreNavigateEventHandler
    {
        void WpfCloudPreNavigateEventHandler(object sender, WpfCloudNavigateEventArgs arg);
    }
}
