using System;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Create an event when file/folder pre-expanding
    /// </summary>
    internal interface IWpfCloudPreNavigateEvent
    {
        /// <summary>
        /// Raised before a file or folder navigation starts, ahead of WpfCloudNavigateEvent, with
        /// the same argument type.
        /// </summary>
        event EventHandler<WpfCloudNavigateEventArgs> WpfCloudPreNavigateEvent; //asynchronous file/folderDelegation
    }
}
