using System;
using System.Windows.Controls;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Commands.FilePane
{
    /// <summary>
    /// The cloud page tree's commands; each takes the tree's row (a TreeViewItem) it acts on.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneTreeViewCommandModel
    {
        public FilePaneTreeViewCommandModel(IFilePaneCloudTreeViewModel viewModel)
        {
            EnterCommand = Command(viewModel.EnterExecuteActionWithTreeView);
            DeleteCommand = Command(viewModel.DeleteExecuteActionWithTreeView, viewModel.CanExecuteDeleteActionWithTreeView);
            PermanentlyDeleteCommand = Command(viewModel.PermanentlyDeleteExecuteActionWithTreeView, viewModel.CanExecuteDeleteActionWithTreeView);
            RenameCommand = Command(viewModel.RenameExecuteActionWithTreeView, viewModel.CanExecuteRenameActionWithTreeView);
            PinToQuickAccessCommand = Command(viewModel.PinToQuickAccessExecuteActionWithTreeView);
            ExpandCommand = Command(viewModel.ExpandExecuteActionWithTreeView);
            NewFolderCommand = Command(viewModel.ExecuteNewFolder);
            PropertiesCommand = Command(viewModel.ExecuteProperties);
        }

        public ModelCommand EnterCommand { get; private set; }
        public ModelCommand DeleteCommand { get; private set; }
        public ModelCommand PermanentlyDeleteCommand { get; private set; }
        public ModelCommand RenameCommand { get; private set; }
        public ModelCommand PinToQuickAccessCommand { get; private set; }
        public ModelCommand ExpandCommand { get; private set; }
        public ModelCommand NewFolderCommand { get; private set; }
        public ModelCommand PropertiesCommand { get; private set; }

        /// <summary>
        /// A command of the row; without a row it does nothing and can't run.
        /// </summary>
        private static ModelCommand Command(Action<TreeViewItem> execute, Func<TreeViewItem, bool> canExecute = null)
        {
            return new ModelCommand(item => { if (item is TreeViewItem) execute((TreeViewItem)item); },
                item => item is TreeViewItem && (canExecute == null || canExecute((TreeViewItem)item)));
        }
    }
}
