using System;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Interface, Create an event when file/folder expanding
    /// </summary>
    internal interface IWpfCloudUpdateEvent
    {
        /// <summary>
        /// Raised when pane content needs updating; handlers receive update arguments and may run
        /// asynchronously.
        /// </summary>
        event EventHandler<WpfCloudUpdateEventArgs> WpfCloudUpdateEvent; //Asynchronous file/folder delegation
    }
}
