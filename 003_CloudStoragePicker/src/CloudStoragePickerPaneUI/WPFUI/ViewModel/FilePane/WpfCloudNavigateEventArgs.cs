/*
 * Closes the generic navigate, update and search argument types over WpfCloudFolder, so handlers
 * can name plain non-generic types.
 */
using CloudStoragePickerPaneUI.WPFUI.Model;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane
{
    // This version's navigator events' arguments (see CloudPageNavigator).
    public class WpfCloudNavigateEventArgs : WpfCloudNavigateEventArgs<WpfCloudFolder> { }

    public class WpfCloudUpdateEventArgs : WpfCloudUpdateEventArgs<WpfCloudFolder> { }

    public class WpfCloudSearchEventArgs : WpfCloudSearchEventArgs<WpfCloudFolder> { }
}
