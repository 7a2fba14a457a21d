using System;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Create an event when file/folder expanding
    /// </summary>
    internal interface IWpfCloudSearchEvent
    {
        /// <summary>
        /// Raised for search activity in the pane; handlers receive search arguments and may run
        /// asynchronously.
        /// </summary>
        event EventHandler<WpfCloudSearchEventArgs> WpfCloudSearchEvent; //Asynchronous file/folder delegation
    }
}
