/*
 * Exposes a navigation event carrying WpfCloudNavigateEventArgs to its subscribers.
 */
using System;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    internal interface IWpfCloudNavigateEvent
    {
        event EventHandler<WpfCloudNavigateEventArgs> WpfCloudNavigateEvent;
    }
}
