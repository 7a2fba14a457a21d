/*
 * Builds the cloud page tree's commands from the page model's actions: each command wraps one
 * IFilePaneCloudTreeActions method in a ModelCommand whose parameter must be a tree row
 * (TreeViewItem). Commands with no can-run test can run whenever they are given a row. Delete,
 * permanently delete and rename also ask the model's can-run tests, and the two deletes share one
 * test. A parameter that is not a row makes every command unable to run, and a no-op if it is
 * executed anyway.
 */
using System;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// The V250 and WPFUI cloud page tree's commands; each takes the tree's row (a TreeViewItem)
    /// it acts on.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneTreeViewCommandModel
    {
        /// <summary>
        /// The model's methods are bound once here, and the commands keep them for the life of this
        /// object, so the model passed in must be the one whose tree these commands act on.
        /// </summary>
        public FilePaneTreeViewCommandModel(IFilePaneCloudTreeActions viewModel)
        {
            EnterCommand = Command(viewModel.EnterExecuteActionWithTreeView);
            DeleteCommand = Command(viewModel.DeleteExecuteActionWithTreeView, viewModel.CanExecuteDeleteActionWithTreeView);
            // Permanent delete reuses the plain delete test, so both deletes are offered or
            // refused together for the same row.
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
            // The type test guards each cast. For example, a null parameter or a ListViewItem
            // makes the command report that it can't run, and executing it anyway does nothing.
            return new ModelCommand(item => { if (item is TreeViewItem) execute((TreeViewItem)item); },
                item => item is TreeViewItem && (canExecute == null || canExecute((TreeViewItem)item)));
        }
    }

    /// <summary>
    /// What the cloud page tree's commands run on the page model (FilePaneCloudViewModelCore).
    /// </summary>
    public interface IFilePaneCloudTreeActions
    {
        void EnterExecuteActionWithTreeView(TreeViewItem treeViewItem);
        void DeleteExecuteActionWithTreeView(TreeViewItem treeViewItem);
        /// <summary>
        /// Both DeleteCommand and PermanentlyDeleteCommand consult this test.
        /// </summary>
        bool CanExecuteDeleteActionWithTreeView(TreeViewItem treeviewItem);
        void PermanentlyDeleteExecuteActionWithTreeView(TreeViewItem treeViewItem);
        void RenameExecuteActionWithTreeView(TreeViewItem treeViewItem);
        bool CanExecuteRenameActionWithTreeView(TreeViewItem treeviewItem);
        void PinToQuickAccessExecuteActionWithTreeView(TreeViewItem treeViewItem);
        void ExpandExecuteActionWithTreeView(TreeViewItem treeViewItem);
        void ExecuteNewFolder(TreeViewItem treeViewItem);
        void ExecuteProperties(TreeViewItem treeViewItem);
    }
}
