using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePicker;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// Drops on a V250/WPFUI cloud page (its list, or a tab showing it): files (from other
    /// programs, or entries a pane list hands on as files) go into a folder, onto an archive
    /// (added to it) or onto a shortcut to a folder; the page's model does the work. The
    /// version's CloudDragDropListBoxHelper hands in its page model's drops.
    /// </summary>
    public class CloudPageDrops<TEntry, TFolder, TFile>
        where TEntry : UIObject, ICloudPageEntry
        where TFolder : class, TEntry, ICloudPageFolder<TFolder>
        where TFile : class, TEntry
    {
        private readonly Func<TFolder, IDataObject, DragEventArgs, DragDropEffects> _dropToFolder;
        private readonly Func<TFile, IDataObject, DragEventArgs, DragDropEffects> _dropToZipFile;
        private readonly Func<TFile, IDataObject, DragEventArgs, DragDropEffects> _dropToLinkFile;

        protected CloudPageDrops(Func<TFolder, IDataObject, DragEventArgs, DragDropEffects> dropToFolder,
            Func<TFile, IDataObject, DragEventArgs, DragDropEffects> dropToZipFile, Func<TFile, IDataObject, DragEventArgs, DragDropEffects> dropToLinkFile)
        {
            _dropToFolder = dropToFolder;
            _dropToZipFile = dropToZipFile;
            _dropToLinkFile = dropToLinkFile;
        }

        /// <summary>
        /// Takes the drops on the page's list: on a row to that entry (a folder, a zip, a link),
        /// elsewhere to the folder shown.
        /// </summary>
        public void Attach(ListView filesSortListBox)
        {
            filesSortListBox.AllowDrop = true;
            filesSortListBox.DragOver += (sender, args) => SetDragOverEffects(DropTarget(filesSortListBox, args), args);
            filesSortListBox.Drop += (sender, args) => HandleDrop(DropTarget(filesSortListBox, args), args);
        }

        private static TEntry DropTarget(ListView filesSortListBox, DragEventArgs e)
        {
            var row = VisualTreeHelperUtils.FindSelfOrAncestor<ListViewItem>(e.OriginalSource as DependencyObject);
            return (row == null ? null : row.DataContext as TEntry) ?? filesSortListBox.DataContext as TFolder;
        }

        public void HandleDrop(TEntry targetEntry, DragEventArgs e)
        {
            e.Effects = Dispatch(targetEntry, e, true);
            e.Handled = true;
        }

        public void SetDragOverEffects(TEntry targetEntry, DragEventArgs e)
        {
            e.Effects = Dispatch(targetEntry, e, false);
            e.Handled = true;
        }

        /// <summary>
        /// What a drop of files on the entry would do (drop: does it); none for a folder that
        /// takes no new entries, or where the files are already.
        /// </summary>
        private DragDropEffects Dispatch(TEntry targetEntry, DragEventArgs e, bool drop)
        {
            var paths = e.Data.GetDataPresent(DataFormats.FileDrop) ? e.Data.GetData(DataFormats.FileDrop) as string[] : null;
            if (paths == null || paths.Length == 0)
                return DragDropEffects.None;
            var folder = targetEntry as TFolder;
            if (folder != null)
            {
                if (folder.PickerFolder == null || !folder.PickerFolder.SupportCreateFolder
                    || paths.Any(path => string.Equals(Path.GetDirectoryName(path), folder.PickerFolder.SystemPath, StringComparison.OrdinalIgnoreCase)))
                    return DragDropEffects.None;
                return drop ? _dropToFolder(folder, e.Data, e) : FilePaneDropTarget.Effects(e, folder.PickerFolder);
            }
            var file = targetEntry as TFile;
            var pickerFile = file == null ? null : file.Entry as IPickerFile;
            if (file == null || paths.Contains(file.Entry.SystemPath))
                return DragDropEffects.None;
            if (FilesOpUtils.ValidateZipFile(file.Name))
                return drop ? _dropToZipFile(file, e.Data, e) : DragDropEffects.Copy;
            if (pickerFile != null && pickerFile.TargetIsFileSystemFolder)
                return drop ? _dropToLinkFile(file, e.Data, e) : DragDropEffects.Copy;
            return DragDropEffects.None;
        }
    }
}
