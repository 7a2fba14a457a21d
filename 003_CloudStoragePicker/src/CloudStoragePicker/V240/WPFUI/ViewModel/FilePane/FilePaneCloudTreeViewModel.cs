using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using CloudStorageService;
using CloudStoragePicker.V240.WPFUI.Commands.FilePane;
using CloudStoragePicker.V240.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePicker.V240.WPFUI.Model;
using UIObject = CloudStoragePickerPaneUI.UIObject;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The folder tree of a folder page (WpfDataManager's tree of the places): a row opens its
    /// folder in the page, expanding a row lists its folder, and the row's menu renames,
    /// deletes, pins, makes a folder in it or shows its properties. The tree marks the row of the
    /// folder the page shows.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
#pragma warning disable 0618
    public class FilePaneCloudTreeViewModel : FilePaneViewModelBase, IFilePaneCloudTreeViewModel
#pragma warning restore 0618
    {
        private FilePaneTreeViewCommandModel _viewModelCommands;

        public FilePaneCloudTreeViewModel(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
#pragma warning disable 0618
            : base(filePaneViewModel, adjustPaneCursor)
#pragma warning restore 0618
        {
        }

        public CloudTreeViewControl FilesTreeView { get; set; }
        public TreeViewItem FilesTreeViewItem { get; set; }
        public FilePaneEditManager EditManager { get; set; }
        public WpfCloudNavigator WpfNavigator { get; set; }
        public IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; set; }
        public bool IsMouseOn { get; set; }
        public bool IsLoseFocus { get; set; }

        public FilePaneTreeViewCommandModel ViewModelCommands
        {
            get { return _viewModelCommands ?? (_viewModelCommands = new FilePaneTreeViewCommandModel(this)); }
        }

        public void InitCloudTreeViewModel(WpfCloudNavigator wpfNavigator, CloudTreeViewControl filesTreeView, FilePaneEditManager editManager)
        {
            WpfNavigator = wpfNavigator;
            FilesTreeView = filesTreeView;
            EditManager = editManager;
            if (filesTreeView != null)
                filesTreeView.IsCurrentFolder = row => wpfNavigator.CurrentFolder != null && FolderOf(row) != null
                    && FolderOf(row).ID == wpfNavigator.CurrentFolder.ID;
        }

        /// <summary>
        /// The folder of a tree row, of its data (a WpfTreeEntry) or of the data's inner object (a
        /// folder, or a signed-in place).
        /// </summary>
        private static WpfCloudFolder FolderOf(object row)
        {
            var item = row as TreeViewItem;
            object data = item != null ? item.DataContext : row;
            var entry = data as WpfTreeEntry;
            UIObject inner = entry != null ? entry.InnerUIObject : data as UIObject;
            var folder = inner as WpfCloudFolder;
            var root = inner as WpfRootPickerEntry;
            if (folder == null && root != null && root.PickerEntry is IPickerFolder && root.IsAuthorized)
                folder = new WpfCloudFolder((IPickerFolder)root.PickerEntry);
            return folder;
        }

        public void EnterExecuteActionWithTreeView(TreeViewItem treeviewItem)
        {
            ClickTreeViewItemExecuteAction((treeviewItem.DataContext as WpfTreeEntry)?.InnerUIObject, null);
        }

        public bool CanExecuteDeleteActionWithTreeView(TreeViewItem treeviewItem)
        {
            WpfCloudFolder folder = FolderOf(treeviewItem);
            return folder != null && folder.SupportDelete && folder.Entry.Parent != null;
        }

        public void DeleteExecuteActionWithTreeView(TreeViewItem treeviewItem)
        {
            Delete(treeviewItem, false);
        }

        public void PermanentlyDeleteExecuteActionWithTreeView(TreeViewItem treeviewItem)
        {
            Delete(treeviewItem, true);
        }

        private void Delete(TreeViewItem treeviewItem, bool permanently)
        {
            if (!CanExecuteDeleteActionWithTreeView(treeviewItem))
                return;
            WpfCloudFolder folder = FolderOf(treeviewItem);
            WpfNavigator.MoveToRecycleBin(new WpfCloudEntry[] { folder }, new WpfCloudFolder(folder.Entry.Parent), permanently).IgnoreExceptions();
        }

        public bool CanExecuteRenameActionWithTreeView(TreeViewItem treeviewItem)
        {
            WpfCloudFolder folder = FolderOf(treeviewItem);
            return folder != null && folder.SupportRename;
        }

        public void RenameExecuteActionWithTreeView(TreeViewItem treeViewItem)
        {
            var entry = treeViewItem.DataContext as WpfTreeEntry;
            if (entry == null || !CanExecuteRenameActionWithTreeView(treeViewItem))
                return;
            FilesTreeViewItem = treeViewItem;
            entry.IsEditingNameMode = true;
            EditManager.Start();
        }

        public void PinToQuickAccessExecuteActionWithTreeView(TreeViewItem treeViewItem)
        {
            WpfCloudFolder folder = FolderOf(treeViewItem);
            if (folder != null && folder.Entry.CanbePin)
                FilePaneCloudOperations.Pin(folder.Entry);
        }

        public void ExpandExecuteActionWithTreeView(TreeViewItem treeViewItem)
        {
            treeViewItem.IsExpanded = !treeViewItem.IsExpanded;
        }

        /// <summary>
        /// Opens the row's folder in the page and starts naming a new folder there.
        /// </summary>
        public void ExecuteNewFolder(TreeViewItem treeViewItem)
        {
            WpfCloudFolder folder = FolderOf(treeViewItem);
            if (folder == null || !folder.SupportNewFolder)
                return;
            WpfNavigator.NavigateToFolder(folder, null, null, FolderListActionEnum.GotoFolder)
                .ContinueWith(_ => ContextMenuViewModel.NewFolderExecuteAction(), TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void ExecuteProperties(TreeViewItem treeViewItem)
        {
            WpfCloudFolder folder = FolderOf(treeViewItem);
            if (folder != null)
                ContextMenuViewModel.PropertiesExecuteAction(folder);
        }

        /// <summary>
        /// Expands the tree down to the last folder of the parents (root first) and marks it.
        /// </summary>
        public void SelectAllTreeItem(List<WpfCloudFolder> parents)
        {
            FilesTreeView.SetAllExpandItems(parents);
        }

        /// <summary>
        /// Makes the folder named in the tree under its row's folder.
        /// </summary>
        public void CreateFolder(object fakeFolder, ListBox filesSortListBox, TextBox element)
        {
            WpfCloudFolder parent = FolderOf(FilesTreeViewItem);
            EditManager.Stop();
            string error = FilePaneCloudOperations.CheckName(element.Text);
            if (parent == null || error != null)
                return;
            _executor(() => FilePaneCloudOperations.CreateFolder(parent.PickerFolder, element.Text.Trim())
                .ContinueWith(created => WpfNavigator.RefreshFolder(parent), TaskScheduler.FromCurrentSynchronizationContext()).Unwrap(),
                RetryStrategy.Create(true)).IgnoreExceptions();
        }

        /// <summary>
        /// Renames the folder of a row (its parent folder given) to what was typed.
        /// </summary>
        public void RenameEntry(WpfCloudEntry entry, TextBox element, WpfCloudFolder folder)
        {
            EditManager.Stop();
            string newName = element.Text.Trim();
            if (entry == null || FilePaneCloudOperations.CheckName(newName) != null || newName == entry.Entry.Name)
                return;
            string oldId = entry.ID;
            _executor(() => FilePaneCloudOperations.Rename(entry.Entry, newName, Owner).ContinueWith(renamed =>
            {
                if (renamed.Status != TaskStatus.RanToCompletion)
                    return renamed;
                var newEntry = new WpfCloudFolder((IPickerFolder)renamed.Result);
                FilePaneNotifier.Instance.Renamed(new WpfRenamedEventArgs(folder, oldId, newEntry));
                return WpfNavigator.RefreshFolder(folder);
            }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap(), RetryStrategy.Create(true)).IgnoreExceptions();
        }

        /// <summary>
        /// Ends the renaming of the row with the name typed (its text box is the row's).
        /// </summary>
        public void EditTextBoxReturnExecuteAction(object entry)
        {
            var row = entry as WpfTreeEntry;
            TreeViewItem item = FilesTreeViewItem;
            var box = item == null ? null : VisualTreeHelperUtils.FindVisualChild<TextBox>(item, text => text.Name == "EditNameTextBox");
            if (row == null || box == null)
                return;
            row.IsEditingNameMode = false;
            var parentRow = ItemsControl.ItemsControlFromItemContainer(item) as TreeViewItem;
            WpfCloudFolder parent = parentRow == null ? null : FolderOf(parentRow);
            if (parent != null)
                RenameEntry(row.InnerUIObject as WpfCloudEntry, box, parent);
        }

        /// <summary>
        /// Drops the name typed in the row's text box: the row's folder keeps its name.
        /// </summary>
        public void EditTextBoxEscapeExecuteAction(TextBox editNameTextBox)
        {
            var row = editNameTextBox.DataContext as WpfTreeEntry;
            var folder = row == null ? null : row.InnerUIObject as WpfCloudEntry;
            if (row != null)
                row.IsEditingNameMode = false;
            if (folder != null)
                folder.Name = folder.Entry.Name;
            EditManager.Stop();
        }

        /// <summary>
        /// Lists the folder of a row that is expanded (its children show in the tree once listed);
        /// preSetSelectedItem runs before.
        /// </summary>
        public void ExpandTreeViewItemExecuteAction(UIObject folder, Action preSetSelectedItem)
        {
            preSetSelectedItem?.Invoke();
            var cloudFolder = folder as WpfCloudFolder;
            if (cloudFolder != null && !cloudFolder.IsListed)
                cloudFolder.ListAsync(Owner, WpfNavigator.LinkedCts.Token).IgnoreExceptions();
        }

        /// <summary>
        /// Opens the folder of a clicked row in the page; the tree keeps the focus
        /// (reSetTreeViewFocusAction).
        /// </summary>
        public void ClickTreeViewItemExecuteAction(UIObject folder, Action reSetTreeViewFocusAction)
        {
            WpfCloudFolder target = FolderOf(folder);
            if (target == null || (WpfNavigator.CurrentFolder != null && target.ID == WpfNavigator.CurrentFolder.ID))
                return;
            WpfNavigator.OnExitSearch(false);
            WpfNavigator.NavigateToFolder(target, null, null, FolderListActionEnum.GotoFolder);
            reSetTreeViewFocusAction?.Invoke();
        }
    }
}
