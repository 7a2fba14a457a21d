/*
 * Describes a drag in progress: the dragged items, the cloud folder they came from, the dispatcher
 * for reaching the source's UI thread, and whether a drop has happened.
 */
using CloudStoragePicker.V215.WPFUI.Model;
using System.Windows.Threading;

namespace CloudStoragePicker.V215.WPFUI
{
    /// <summary>
    /// Wpf drag source
    /// </summary>
    public interface IWPFDragSource
    {
        DownloadList DragItems { get; }
        WpfCloudFolder DragItemsParent { get; }
        Dispatcher Dispatcher { get; }
        bool Dropped { get; }
    }
}
