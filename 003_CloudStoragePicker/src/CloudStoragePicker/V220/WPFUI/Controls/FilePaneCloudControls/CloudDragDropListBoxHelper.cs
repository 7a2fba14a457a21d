using System.Windows;
using CloudStoragePicker.V220.WPFUI.Model;
using CloudStoragePicker.V220.WPFUI.View;
using CloudStoragePicker.V220.WPFUI.ViewModel;

namespace CloudStoragePicker.V220.WPFUI.Controls.FilePaneCloudControls
{
    /// <summary>
    /// Drag and drop onto a cloud page (its list, a folder row, the pane's tab showing it): the
    /// folder dropped on takes the files (FilePaneDropTarget), and the page shows them.
    /// </summary>
    public class CloudDragDropListBoxHelper
    {
        public CloudDragDropListBoxHelper(FilePaneCloudViewModel viewModel, FilePaneCloudView view)
        {
            ViewModel = viewModel;
            View = view;
        }

        public FilePaneCloudViewModel ViewModel { get; private set; }

        public FilePaneCloudView View { get; private set; }

        public void All_DragEnter(object sender, DragEventArgs e)
        {
            e.Handled = true;
        }

        public void All_DragLeave(object sender, DragEventArgs e)
        {
            e.Handled = true;
        }

        public void SetDragOverEffects(WpfCloudEntry targetEntry, DragEventArgs e)
        {
            var folder = targetEntry as WpfCloudFolder;
            e.Effects = FilePaneDropTarget.Effects(e, folder == null ? null : folder.PickerFolder);
            e.Handled = true;
        }

        public void HandleDrop(WpfCloudEntry targetEntry, DragEventArgs e)
        {
            ViewModel.DropToFolder(targetEntry as WpfCloudFolder, e);
            e.Handled = true;
        }
    }
}
