using CloudStoragePicker;
using System.Windows.Threading;
using System.Windows;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// Supplies the data for a drag that starts in the pane; Dispatcher lets a drop target reach
    /// the source's UI thread.
    /// </summary>
    public interface IWPFDragSource
    {
        /// <summary>
        /// Gets the drag items.
        /// </summary>
        DownloadList DragItems { get; }

        /// <summary>
        /// Gets the parent of the Drag Items, in an IWPFDragSource with single container (folder)
        /// </summary>
        WpfCloudFolder DragItemsParent { get; }

        /// <summary>
        /// Gets the drag entries, in an IWPFDragSource with a flat entry list. 
        /// </summary>
        WpfCloudEntry[] DragEntries { get; }
       
        /// <summary>
        /// Gets the dispatcher.
        /// </summary>
        Dispatcher Dispatcher { get; }

        /// <summary>
        /// Gets a value indicating whether [dropped].
        /// </summary>
        bool Dropped { get; }
    }
 }
