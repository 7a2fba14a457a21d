using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using CloudStoragePickerPaneUI.V250.WPFUI.View.FilePane;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls.FilePaneCloudControls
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
