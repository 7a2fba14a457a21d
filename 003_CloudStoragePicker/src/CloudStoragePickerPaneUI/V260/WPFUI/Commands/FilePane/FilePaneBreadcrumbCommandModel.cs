/*
 * Provides the four commands a breadcrumb navigation view binds to: clicking a breadcrumb item,
 * and pressing Enter, Left or Right in the navigation list box. Each command is built once in the
 * constructor and returned by a read-only property. When executed, it forwards to a single method
 * on the injected IFilePaneBreadcrumbViewModel, and none of them adds logic except the item click,
 * which first checks the type of its parameter. Every can-execute predicate returns true, so these
 * commands never report themselves as disabled.
 */
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePickerPaneUI.V260.WPFUI.Model.WpfCloudFolder>;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane;

using System.Reflection;
using System.Windows.Input;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Commands.FilePane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneBreadcrumbCommandModel 
    {
        /// <summary>
        /// Every command forwards to this view model. It is set only in the constructor and is not
        /// checked for null, so a null argument fails only when a command runs.
        /// </summary>
        IFilePaneBreadcrumbViewModel _viewModel;
        ICommand _clickNavigateItemCommand;
        ICommand _navigateListBoxEnterCommand;
        ICommand _navigateListBoxLeftCommand;
        ICommand _navigateListBoxRightCommand;

        public FilePaneBreadcrumbCommandModel(IFilePaneBreadcrumbViewModel viewModel)
        {
            _viewModel = viewModel;
            // Each command pairs an execute method with a can-execute predicate. Building them
            // once here means every binding gets the same instance.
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
        /// The Enter, Left and Right predicates have no conditions and always return true.
        /// </summary>
        private bool CanExecuteClickNavigateListBoxEnterCommand(object arg)
        {
            return true;
        }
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
            // The `as` cast gives null for a null parameter or for any type other than the
            // navigate entry, for example a bare folder model. In that case the click is ignored
            // without an error.
            var navEntry = obj as WpfNavigateEntry;
            if (navEntry != null)
            {
                _viewModel.ClickNavigateItemExecuteAction(navEntry);   
            }
        }
    }
}
