using System.Windows;
using CloudStoragePicker.V215.WPFUI.Model;
using CloudStoragePicker.V215.WPFUI.View;
using CloudStoragePicker.V215.WPFUI.ViewModel;

namespace CloudStoragePicker.V215.WPFUI.Controls.FilePaneCloudControls
{
    /// <summary>
    /// Drops on the pane's tab that shows a cloud page: the folder given takes the files
    /// (FilePaneDropTarget), and the page shows them.
    /// </summary>
    public class CloudDragDropListBoxHelper
    {
        private readonly FilePaneCloudViewModel _viewModel;

        public CloudDragDropListBoxHelper(FilePaneCloudViewModel viewModel, FilePaneCloudView view)
        {
            _viewModel = viewModel;
        }

        public void SetDragOverEffects(WpfCloudEntry targetEntry, DragEventArgs e)
        {
            e.Effects = FilePaneDropTarget.Effects(e, (targetEntry as WpfCloudFolder)?.PickerFolder);
            e.Handled = true;
        }

        public void HandleDrop(WpfCloudEntry targetEntry, DragEventArgs e)
        {
            _viewModel.DropToFolder(targetEntry as WpfCloudFolder, e);
            e.Handled = true;
        }
    }
}
