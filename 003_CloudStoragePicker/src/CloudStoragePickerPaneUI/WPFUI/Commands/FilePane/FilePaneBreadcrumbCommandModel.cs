/*
 * Exposes four ICommand objects that a breadcrumb view can bind to, and forwards each execution to
 * the breadcrumb view model given to the constructor. Every command reports that it can always
 * run. The three list-box commands ignore their parameter, while the click command forwards only a
 * parameter that is a WpfNavigateEntry of WpfCloudFolder.
 */
using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane;
using System.Reflection;
using System.Windows.Input;
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePickerPaneUI.WPFUI.Model.WpfCloudFolder>;

namespace CloudStoragePickerPaneUI.WPFUI.Commands.FilePane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneBreadcrumbCommandModel
    {
        /// <summary>
        /// No null check is made here, so a null view model fails at the first executed command
        /// rather than at construction.
        /// </summary>
        private IFilePaneBreadcrumbViewModel _viewModel;
        private ICommand _clickNavigateItemCommand;
        private ICommand _navigateListBoxEnterCommand;
        private ICommand _navigateListBoxLeftCommand;
        private ICommand _navigateListBoxRightCommand;

        public FilePaneBreadcrumbCommandModel(IFilePaneBreadcrumbViewModel viewModel)
        {
            _viewModel = viewModel;
            // Each command is built once and stored, so the getters below return the same instance
            // on every read and bindings keep a stable reference.
            _clickNavigateItemCommand = new ModelCommand(ExecuteClickNavigateItemCommand, CanExecuteClickNavigateItemCommand);
            _navigateListBoxEnterCommand = new ModelCommand(ExecuteNavigateListBoxEnterCommand, CanExecuteClickNavigateListBoxEnterCommand);
            _navigateListBoxLeftCommand = new ModelCommand(ExecuteNavigateListBoxLeftCommand, CanExecuteNavigateListBoxLeftCommand);
            _navigateListBoxRightCommand = new ModelCommand(ExecuteNavigateListBoxRightCommand, CanExecuteClickNavigateListBoxRightCommand);
        }

        [Obfuscation(Exclude = true)]
        public ICommand ClickNavigateItemCommand
        {
            get { return _clickNavigateItemCommand; }
        }

        [Obfuscation(Exclude = true)]
        public ICommand NavigateListBoxEnterCommand
        {
            get { return _navigateListBoxEnterCommand; }
        }

        [Obfuscation(Exclude = true)]
        public ICommand NavigateListBoxLeftCommand
        {
            get { return _navigateListBoxLeftCommand; }
        }

        [Obfuscation(Exclude = true)]
        public ICommand NavigateListBoxRightCommand
        {
            get { return _navigateListBoxRightCommand; }
        }

        /// <summary>
        /// Returns true unconditionally, so the Enter command is never disabled; the left, right
        /// and click commands follow the same rule.
        /// </summary>
        private bool CanExecuteClickNavigateListBoxEnterCommand(object arg)
        {
            return true;
        }

        /// <summary>
        /// The command parameter is ignored; the view model decides what Enter means from its own
        /// state.
        /// </summary>
        private void ExecuteNavigateListBoxEnterCommand(object obj)
        {
            _viewModel.NavigateListBoxEnterExecuteAction();
        }
        private bool CanExecuteNavigateListBoxLeftCommand(object arg)
        {
            return true;
        }

        private void ExecuteNavigateListBoxLeftCommand(object obj)
        {
            _viewModel.NavigateListBoxLeftExecuteAction();
        }

        private bool CanExecuteClickNavigateListBoxRightCommand(object arg)
        {
            return true;
        }

        private void ExecuteNavigateListBoxRightCommand(object obj)
        {
            _viewModel.NavigateListBoxRightExecuteAction();
        }

        private bool CanExecuteClickNavigateItemCommand(object arg)
        {
            return true;
        }

        private void ExecuteClickNavigateItemCommand(object obj)
        {
            // The as-cast yields null for a null parameter or any other type, and such clicks are
            // dropped quietly instead of throwing.
            var result = obj as WpfNavigateEntry;
            if(result != null)
            {
                _viewModel.ClickNavigateItemExecuteAction(result);
            }
        }
    }
}
