/*
 * Describes a drag source: its items as a download list, their parent folder and entries, its
 * dispatcher and whether it was dropped.
 */
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using System.Windows.Threading;

namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    public interface IWPFDragSource
    {
        DownloadList DragItems { get; }
        WpfCloudFolder DragItemsParent { get; }
        WpfCloudEntry[] DragEntries { get; }

        Dispatcher Dispatcher { get; }
        bool Dropped { get; }
    }
}
