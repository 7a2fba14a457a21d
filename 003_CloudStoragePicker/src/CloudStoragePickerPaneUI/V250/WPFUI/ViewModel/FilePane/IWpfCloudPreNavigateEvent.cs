/*
 * Exposes a pre-navigation event that reuses the WpfCloudNavigateEventArgs type.
 */
using System;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    internal interface IWpfCloudPreNavigateEvent
    {
        event EventHandler<WpfCloudNavigateEventArgs> WpfCloudPreNavigateEvent;
    }
}
