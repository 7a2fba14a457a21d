/*
 * Builds the folder tree's commands from one view model. Each command is typed on TreeViewItem, so
 * it runs only when the parameter is a tree row and does nothing otherwise.
 */
using System.Windows.Controls;
using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;

namespace CloudStoragePicker.V240.WPFUI.Commands.FilePane
{
    /// <summary>
    /// The folder tree's commands; each takes the tree row it acts on.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneTreeViewCommandModel
    {
        public FilePaneTreeViewCommandModel(IFilePaneCloudTreeViewModel viewModel)
        {
            EnterCommand = CommandOf.Run<TreeViewItem>(viewModel.EnterExecuteActionWithTreeView);
            // Delete and Permanently delete share one can-execute check, which also receives the
            // TreeViewItem. With any other parameter the check is false, so both commands show as
            // disabled.
            DeleteCommand = CommandOf.Run<TreeViewItem>(viewModel.DeleteExecuteActionWithTreeView, viewModel.CanExecuteDeleteActionWithTreeView);
            PermanentlyDeleteCommand = CommandOf.Run<TreeViewItem>(viewModel.PermanentlyDeleteExecuteActionWithTreeView, viewModel.CanExecuteDeleteActionWithTreeView);
            // Rename follows the same rule: it is enabled only for a TreeViewItem that
            // CanExecuteRenameActionWithTreeView accepts.
            RenameCommand = CommandOf.Run<TreeViewItem>(viewModel.RenameExecuteActionWithTreeView, viewModel.CanExecuteRenameActionWithTreeView);
            PinCommand = CommandOf.Run<TreeViewItem>(viewModel.PinToQuickAccessExecuteActionWithTreeView);
            ExpandCommand = CommandOf.Run<TreeViewItem>(viewModel.ExpandExecuteActionWithTreeView);
            // New folder and Properties take the row too, but have no can-execute check.
            NewFolderCommand = CommandOf.Run<TreeViewItem>(viewModel.ExecuteNewFolder);
            PropertiesCommand = CommandOf.Run<TreeViewItem>(viewModel.ExecuteProperties);
        }

        public ModelCommand EnterCommand { get; private set; }
        public ModelCommand DeleteCommand { get; private set; }
        public ModelCommand PermanentlyDeleteCommand { get; private set; }
        public ModelCommand RenameCommand { get; private set; }
        public ModelCommand PinCommand { get; private set; }
        public ModelCommand ExpandCommand { get; private set; }
        public ModelCommand NewFolderCommand { get; private set; }
        public ModelCommand PropertiesCommand { get; private set; }
    }
}
