using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using CloudStorageService;
using CloudStoragePicker.V240.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.WPFUI;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The file list of a folder page: what its selection means for the host (the selection count,
    /// the manage-files panel and its options), and the in-place editing of a name (a new folder,
    /// a new file, a rename), which ends on the list's Return key.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
#pragma warning disable 0618
    public class FilePaneCloudListViewModel : FilePaneViewModelBase, IFilePaneCloudListViewModel
#pragma warning restore 0618
    {
        public FilePaneCloudListViewModel(WpfCloudNavigator wpfNavigator, FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
#pragma warning disable 0618
            : base(filePaneViewModel, adjustPaneCursor)
#pragma warning restore 0618
        {
            WpfNavigator = wpfNavigator;
        }

        public WpfCloudNavigator WpfNavigator { get; private set; }

        public CloudListViewControl FilesSortListBox { get; set; }

        public FilePaneEditManager EditManager { get; set; }

        public bool IsSingleSelected { get; set; }

        public bool IsSingleZipSelected { get; set; }

        public IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; set; }

        private WpfCloudEntry[] SelectedEntries
        {
            get { return FilesSortListBox.SelectedItems.OfType<WpfCloudEntry>().ToArray(); }
        }

        /// <summary>
        /// Names the new folder standing in the list (fakeFolder) after what was typed: the folder
        /// is made in the current folder, takes the stand-in's place and stays selected. An
        /// empty name drops the stand-in.
        /// </summary>
        public void CreateFolder(object fakeFolder, TextBox element)
        {
            var standIn = fakeFolder as WpfCloudFolder;
            WpfCloudFolder parent = WpfNavigator.CurrentFolder;
            EndEdit(standIn);
            if (standIn == null || string.IsNullOrWhiteSpace(element.Text))
            {
                parent.Entries.Remove(standIn);
                return;
            }
            _executor(() => parent.CreateFolder(element.Text.Trim()).ContinueWith(created =>
            {
                parent.Entries.Remove(standIn);
                if (created.Status == TaskStatus.RanToCompletion)
                    WpfNavigator.FolderListAndFocus(parent, new[] { created.Result.ID }, false, true, null, FolderListActionEnum.Refresh);
                return created;
            }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap(), RetryStrategy.Create(true)).IgnoreExceptions();
        }

        /// <summary>
        /// Names the new file standing in the list (made from the New menu's item): an empty file
        /// of that name is made in the current folder.
        /// </summary>
        public void CreateFile(object fakeFile, TextBox element)
        {
            var standIn = fakeFile as WpfCloudEntry;
            WpfCloudFolder parent = WpfNavigator.CurrentFolder;
            EndEdit(standIn);
            parent.Entries.Remove(standIn);
            var folder = parent.Entry.Entry as ICloudFolder;
            if (standIn == null || folder == null || string.IsNullOrWhiteSpace(element.Text))
                return;
            string name = element.Text.Trim();
            _executor(() => folder.CreateFile(name, WpfNavigator.LinkedCts.Token).ContinueWith(created =>
            {
                if (created.Status == TaskStatus.RanToCompletion)
                    WpfNavigator.FolderListAndFocus(parent, new[] { created.Result.Id }, false, true, null, FolderListActionEnum.Refresh);
                return created;
            }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap(), RetryStrategy.Create(true)).IgnoreExceptions();
        }

        /// <summary>
        /// Renames the entry to what was typed; the pane's parts hear of it (FilePaneNotifier) and
        /// the rename can be undone.
        /// </summary>
        public void RenameEntry(WpfCloudEntry entry, TextBox element)
        {
            EndEdit(entry);
            string newName = element.Text.Trim();
            if (entry == null || newName.Length == 0 || newName == entry.Entry.Name)
                return;
            string oldId = entry.ID, oldName = entry.Entry.Name;
            WpfCloudFolder parent = WpfNavigator.CurrentFolder;
            _executor(() => entry.Rename(newName).ContinueWith(renamed =>
            {
                if (renamed.Status != TaskStatus.RanToCompletion)
                    return renamed;
                var undo = new UndoContext(CloudStoragePicker.Properties.Resources.ACTION_NAME_RENAME);
                undo.AddUndoAction(replaceList => entry.Rename(oldName).ContinueWith(t => replaceList));
                UndoContext.AddUndo(undo);
                FilePaneNotifier.Instance.Renamed(new WpfRenamedEventArgs(parent, oldId, entry));
                return WpfNavigator.FolderListAndFocus(parent, new[] { entry.ID }, false, false, null, FolderListActionEnum.Refresh);
            }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap(), RetryStrategy.Create(true)).IgnoreExceptions();
        }

        /// <summary>
        /// The list's selection changed: the host hears the count; the context menu and the
        /// add-to-zip button follow it (one zip chosen opens it instead of adding to it).
        /// </summary>
        public void FilesSortListBoxSelectionChanged()
        {
            WpfCloudEntry[] selected = SelectedEntries;
            IsSingleSelected = selected.Length == 1;
            IsSingleZipSelected = IsSingleSelected && selected[0] is WpfCloudFile
                && FilesOpUtils.ValidateZipFile(selected[0].Entry.Name);
            ContextMenuViewModel.SelectedItemsCount = selected.Length;
            ContextMenuViewModel.HasItemSelected = selected.Length > 0;
            RootContext.Callback.OnFilePaneSelectionChanged(selected.Length);
        }

        /// <summary>
        /// A double click opens a folder in the pane, a zip in the host, and any other file with
        /// the program it belongs to.
        /// </summary>
        public void DoubleClickCloudItem(WpfCloudEntry entry)
        {
            if (entry == null || entry.IsEditingNameMode)
                return;
            var folder = entry as WpfCloudFolder;
            if (folder != null)
            {
                WpfNavigator.NavigateToFolder(folder, null, null, FolderListActionEnum.GotoFolder);
                return;
            }
            if (FilesOpUtils.ValidateZipFile(entry.Entry.Name))
            {
                FilesSortListBox.AddCurrentFolderToRecent();
                RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.OpenZipFile, ContextMenuViewModel.CreateSingleDownloadList(entry));
                return;
            }
            ContextMenuViewModel.OpenExecuteAction(new System.Collections.Generic.List<WpfCloudEntry> { entry });
        }

        public void PreparePreviewFullData()
        {
            RootContext.Callback.OnPreparePreviewFullData();
        }

        public void SavePreviewChanges(PreviewSaveData data)
        {
            RootContext.Callback.OnSavePreviewChanges(data);
        }

        /// <summary>
        /// The host's manage-files panel is off while nothing is chosen.
        /// </summary>
        public void SetManageFilePanel()
        {
            _filePaneViewModel.SetManageFilePanel(FilesSortListBox == null || FilesSortListBox.SelectedItems.Count == 0);
        }

        /// <summary>
        /// Tells the host which of its manage-files actions the chosen entries allow.
        /// </summary>
        public void SetManageFilesOptions()
        {
            WpfCloudEntry[] selected = FilesSortListBox == null ? new WpfCloudEntry[0] : SelectedEntries;
            ManageFilesOptions options = 0;
            if (selected.Length > 0)
            {
                options |= ManageFilesOptions.Open;
                if (selected.All(entry => entry.SupportCopy || entry.SupportMove))
                    options |= ManageFilesOptions.CopyMoveto;
                if (selected.Length == 1 && selected[0].SupportRename)
                    options |= ManageFilesOptions.Rename;
                if (selected.All(entry => entry.SupportDelete))
                    options |= ManageFilesOptions.Delete;
            }
            RootContext.Callback.SetManageFilesOptions((int)options);
        }

        private void EndEdit(WpfCloudEntry entry)
        {
            if (entry != null)
                entry.IsEditingNameMode = false;
            EditManager.Stop();
        }
    }
}
