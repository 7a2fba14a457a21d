/*
 * Exposes a search event carrying WpfCloudSearchEventArgs to its subscribers.
 */
using System;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    internal interface IWpfCloudSearchEvent
    {
        event EventHandler<WpfCloudSearchEventArgs> WpfCloudSearchEvent;
    }
}
