/*
 * Exposes an update event carrying WpfCloudUpdateEventArgs to its subscribers.
 */
using System;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    internal interface IWpfCloudUpdateEvent
    {
        event EventHandler<WpfCloudUpdateEventArgs> WpfCloudUpdateEvent;
    }
}
