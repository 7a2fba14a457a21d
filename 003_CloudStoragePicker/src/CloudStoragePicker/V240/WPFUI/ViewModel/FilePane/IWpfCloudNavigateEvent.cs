using System;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Interface, Create an event when file/folder expanding
    /// </summary>
    internal interface IWpfCloudNavigateEvent
    {
        /// <summary>
        /// Raised when a file or folder navigation completes; handlers receive the navigation
        /// arguments and may run asynchronously.
        /// </summary>
        event EventHandler<WpfCloudNavigateEventArgs> WpfCloudNavigateEvent; //Asynchronous file/folder delegation
    }
}
