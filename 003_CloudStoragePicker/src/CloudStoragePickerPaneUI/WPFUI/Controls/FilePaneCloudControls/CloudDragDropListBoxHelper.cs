using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStoragePickerPaneUI.WPFUI.View.FilePane;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.WPFUI.Controls.FilePaneCloudControls
{
    /// <summary>
    /// Drops on this version's cloud page (see CloudPageDrops), done by the page's model.
    /// </summary>
    public class CloudDragDropListBoxHelper : CloudPageDrops<WpfCloudEntry, WpfCloudFolder, WpfCloudFile>
    {
        public CloudDragDropListBoxHelper(IFilePaneCloudViewModel viewModel, FilePaneCloudView view)
            : base(viewModel.ExternalDropToTargetFolder, viewModel.DropToZipFile, viewModel.DropToLinkFile)
        {
        }
    }
}
