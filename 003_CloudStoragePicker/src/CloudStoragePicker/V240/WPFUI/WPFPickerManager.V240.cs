using System.Linq;
using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;

namespace CloudStoragePicker
{
    public partial class WPFPickerManager
    {
        /// <summary>
        /// Adds the list to the zip file through the folder page (the host opens the zip and adds
        /// the items); on a move the dragged entries are then deleted from their folder. False when
        /// cancelled or failed.
        /// </summary>
        public bool MoveCopyToZipFile(DownloadList downloadList, IPickerEntry zipFile, bool isMove, WpfCloudEntry[] dragEntries,
            WpfCloudFolder sourceFolder, FilePaneCloudViewModel viewModel)
        {
            if (!viewModel.DoMoveCopyToZipFileExecuteAction(FilePaneCloudOperations.DownloadListOf(new[] { zipFile }), downloadList))
                return false;
            if (isMove && sourceFolder != null && dragEntries != null)
            {
                IPickerEntry[] moved = dragEntries.Where(entry => entry != null).Select(entry => entry.Entry).ToArray();
                FilePaneCloudOperations.Delete(moved, viewModel.Owner, false).WaitWithMsgPump();
            }
            return true;
        }
    }
}
