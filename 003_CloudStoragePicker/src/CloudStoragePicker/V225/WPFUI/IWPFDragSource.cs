using System.Windows.Threading;
using CloudStoragePicker.V225.WPFUI.Model;

namespace CloudStoragePicker.V225.WPFUI
{
    /// <summary>
    /// What a drag out of a V225 list is (its items and their folder), for a drop in the same
    /// process.
    /// </summary>
    public interface IWPFDragSource
    {
        DownloadList DragItems { get; }
        WpfCloudFolder DragItemsParent { get; }
        Dispatcher Dispatcher { get; }
        bool Dropped { get; }
    }
}
