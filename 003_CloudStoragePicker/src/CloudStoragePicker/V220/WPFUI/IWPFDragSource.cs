/*
 * Read-only access to the dragged items, their parent folder, a Dispatcher, and whether the items
 * were dropped.
 */
using CloudStoragePicker.V220.WPFUI.Model;
using System.Windows.Threading;

namespace CloudStoragePicker.V220.WPFUI
{
    public interface IWPFDragSource
    {
        DownloadList DragItems { get; }
        WpfCloudFolder DragItemsParent { get; }
        Dispatcher Dispatcher { get; }
        bool Dropped { get; }
    }
}
