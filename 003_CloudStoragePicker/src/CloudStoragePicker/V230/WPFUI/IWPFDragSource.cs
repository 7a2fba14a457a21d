/*
 * Declares, in V230 and V240 copies, what a drag source exposes: the dragged items and entries,
 * their parent folder, a Dropped flag, and the Dispatcher of the source's UI thread. Each copy
 * binds to the Model types in its own namespace.
 */
using System.Windows.Threading;

namespace CloudStoragePicker.V230.WPFUI
{
    using CloudStoragePicker.V230.WPFUI.Model;

    public interface IWPFDragSource
    {
        DownloadList DragItems { get; }
        WpfCloudFolder DragItemsParent { get; }
        WpfCloudEntry[] DragEntries { get; }
        Dispatcher Dispatcher { get; }
        bool Dropped { get; }
    }
}

namespace CloudStoragePicker.V240.WPFUI
{
    using CloudStoragePicker.V240.WPFUI.Model;

    public interface IWPFDragSource
    {
        DownloadList DragItems { get; }
        WpfCloudFolder DragItemsParent { get; }
        WpfCloudEntry[] DragEntries { get; }
        Dispatcher Dispatcher { get; }
        bool Dropped { get; }
    }
}
