using System.Windows;
using CloudStoragePicker.V225.WPFUI.Model;
using CloudStoragePicker.V225.WPFUI.ViewModel;
using ComIDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace CloudStoragePicker.V225.WPFUI.Controls.FilePaneCloudControls
{
    /// <summary>
    /// Drops on a folder of the cloud page (a folder row, a tab showing the page): entries dragged
    /// from this picker's lists go to the view model's internal drop, files from elsewhere to its
    /// external drop. Only folders take drops.
    /// </summary>
    public class CloudDragDropListBoxHelper
    {
        public CloudDragDropListBoxHelper(FilePaneCloudViewModel viewModel, UIElement view)
        {
            ViewModel = viewModel;
            View = view;
        }

        public FilePaneCloudViewModel ViewModel { get; private set; }

        /// <summary>
        /// Where the drag image is drawn (the page, or its list).
        /// </summary>
        public UIElement View { get; private set; }

        public void HandleDrop(WpfCloudEntry targetEntry, DragEventArgs e)
        {
            var folder = Target(targetEntry, e);
            if (folder == null)
                e.Effects = DragDropEffects.None;
            else if (WpfDragDropHelper.GetDragSource((ComIDataObject)e.Data) != null)
                e.Effects = ViewModel.InternalDropToTargetFolder(folder, e.Data, e);
            else
                e.Effects = ViewModel.ExternalDropToTargetFolder(folder, e.Data, e);
            WpfDragDropHelper.Drop(e, View);
        }

        public void SetDragOverEffects(WpfCloudEntry targetEntry, DragEventArgs e)
        {
            var folder = Target(targetEntry, e);
            // Shift moves, else a drag within the account moves and one across accounts copies
            // (Ctrl copies always), as the drop decides.
            var source = folder == null ? null : WpfDragDropHelper.GetDragSource((ComIDataObject)e.Data);
            if (source != null && source.DragItems != null && source.DragItems.Count > 0)
            {
                bool move = (e.KeyStates & DragDropKeyStates.ControlKey) == 0 && (e.AllowedEffects & DragDropEffects.Move) != 0 &&
                    ((e.KeyStates & DragDropKeyStates.ShiftKey) != 0 || source.DragItems[0].pickerAuthId == folder.Picker.PickerAuthId);
                e.Effects = move ? DragDropEffects.Move : DragDropEffects.Copy;
            }
            else
            {
                e.Effects = folder == null || source != null ? DragDropEffects.None : FilePaneDropTarget.Effects(e, folder.PickerFolder);
            }
            WpfDragDropHelper.DragOver(e, View);
        }

        /// <summary>
        /// The folder dropped on; null when it is not a folder that can take entries, or is the
        /// dragged entries' own folder or one of them.
        /// </summary>
        private static WpfCloudFolder Target(WpfCloudEntry targetEntry, DragEventArgs e)
        {
            var folder = targetEntry as WpfCloudFolder;
            if (folder == null || folder.PickerFolder == null || !folder.PickerFolder.SupportCreateFolder)
                return null;
            var source = WpfDragDropHelper.GetDragSource((ComIDataObject)e.Data);
            if (source == null)
                return folder;
            if (source.DragItemsParent != null && source.DragItemsParent.Entry.Id == folder.Entry.Id)
                return null;
            for (int i = 0; source.DragItems != null && i < source.DragItems.Count; i++)
            {
                if (source.DragItems[i].entry != null && source.DragItems[i].entry.Id == folder.Entry.Id)
                    return null;
            }
            return folder;
        }
    }
}
