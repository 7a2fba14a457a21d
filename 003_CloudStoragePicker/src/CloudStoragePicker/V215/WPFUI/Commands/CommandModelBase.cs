using System.Windows;

namespace CloudStoragePicker.V215.WPFUI.Commands
{
    /// <summary>
    /// Base for every command model. It holds the view model and supplies the drop-to-zip command
    /// that every derived pane can bind.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CommandModelBase
    {
        /// <summary>
        /// This command is created in the base constructor, so it exists before any derived
        /// constructor runs.
        /// </summary>
        private ModelCommand _addToZipForDropItemsCommand;

        /// <summary>
        /// Derived classes cast this field to their own view model type. A null value makes every
        /// execute method throw.
        /// </summary>
        protected ViewModel.ViewModelBase _viewModel;

        /// <summary>
        /// Constructor
        /// </summary>
        internal CommandModelBase(ViewModel.ViewModelBase viewModel)
        {
            // This must be assigned before any command can run, because every execute method reads
            // it.
            _viewModel = viewModel;

            // The execute method casts the view model to FilePaneViewModelBase and the parameter
            // to string[]. Any other parameter type throws InvalidCastException.
            _addToZipForDropItemsCommand = new ModelCommand(ExecuteAddToZipForDropItems, CanExecuteAddToZipForDropItems);
        }

        /// <summary>
        /// Add To Zip For Dropped Items Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand AddToZipForDropItemsCommand
        {
            // Returns the drop-to-zip command built in the base constructor.
            get
            {
                return _addToZipForDropItemsCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Add Dropped Items To Zip.
        /// </summary>
        /// <param name="arg">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteAddToZipForDropItems(object arg)
        {
            // Always enabled. Checks on the dropped paths are left to
            // AddToZipForDropItemsExecuteAction.
            return true;
        }

        /// <summary>
        /// Excute Command to Add Dropped Items To Zip
        /// </summary>
        /// <param name="obj">paths of the dropped items</param>
        private void ExecuteAddToZipForDropItems(object obj)
        {
            (_viewModel as ViewModel.FilePaneViewModelBase).AddToZipForDropItemsExecuteAction((string[])obj);
        }
    }
}
