using System;
using System.IO;
using System.Linq;
using System.Windows;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using CloudStoragePickerPaneUI.V250.WPFUI.View.FilePane;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls.FilePaneCloudControls
{
    /// <summary>
    /// Drops on a cloud page (its list, or a tab showing it): files (from other programs, or
    /// entries a pane list hands on as files) go into a folder, onto an archive (added to it) or
    /// onto a shortcut to a folder; the page's model does the work.
    /// </summary>
    public class CloudDragDropListBoxHelper
    {
        public CloudDragDropListBoxHelper(IFilePaneCloudViewModel viewModel, FilePaneCloudView view)
        {
            ViewModel = viewModel;
            View = view;
        }

        public IFilePaneCloudViewModel ViewModel { get; private set; }

        public FilePaneCloudView View { get; private set; }

        public void HandleDrop(WpfCloudEntry targetEntry, DragEventArgs e)
        {
            e.Effects = Dispatch(targetEntry, e, true);
            e.Handled = true;
        }

        public void SetDragOverEffects(WpfCloudEntry targetEntry, DragEventArgs e)
        {
            e.Effects = Dispatch(targetEntry, e, false);
            e.Handled = true;
        }

        /// <summary>
        /// What a drop of files on the entry would do (drop: does it); none for a folder that
        /// takes no new entries, or where the files are already.
        /// </summary>
        private DragDropEffects Dispatch(WpfCloudEntry targetEntry, DragEventArgs e, bool drop)
        {
            var paths = e.Data.GetDataPresent(DataFormats.FileDrop) ? e.Data.GetData(DataFormats.FileDrop) as string[] : null;
            if (paths == null || paths.Length == 0)
                return DragDropEffects.None;
            var folder = targetEntry as WpfCloudFolder;
            if (folder != null)
            {
                if (folder.PickerFolder == null || !folder.PickerFolder.SupportCreateFolder
                    || paths.Any(path => string.Equals(Path.GetDirectoryName(path), folder.PickerFolder.SystemPath, StringComparison.OrdinalIgnoreCase)))
                    return DragDropEffects.None;
                return drop ? ViewModel.ExternalDropToTargetFolder(folder, e.Data, e) : FilePaneDropTarget.Effects(e, folder.PickerFolder);
            }
            var file = targetEntry as WpfCloudFile;
            var pickerFile = file == null ? null : file.Entry as IPickerFile;
            if (file == null || paths.Contains(file.Entry.SystemPath))
                return DragDropEffects.None;
            if (FilesOpUtils.ValidateZipFile(file.Name))
                return drop ? ViewModel.DropToZipFile(file, e.Data, e) : DragDropEffects.Copy;
            if (pickerFile != null && pickerFile.TargetIsFileSystemFolder)
                return drop ? ViewModel.DropToLinkFile(file, e.Data, e) : DragDropEffects.Copy;
            return DragDropEffects.None;
        }
    }
}
