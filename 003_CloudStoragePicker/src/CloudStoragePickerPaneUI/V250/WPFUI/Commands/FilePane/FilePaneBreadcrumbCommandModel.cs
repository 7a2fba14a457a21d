/*
 * Exposes four breadcrumb actions as bindable commands, each a thin wrapper that forwards to the
 * view model given to the constructor. The constructor builds every ModelCommand once by pairing a
 * private execute method with a can-execute method, and each property returns that same instance.
 * Every can-execute method returns true, so none of these commands is ever disabled. Only the
 * item-click command reads its parameter: it forwards it only when it is a navigate entry. The
 * enter, left and right commands ignore their parameters and call the view model directly.
 */
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePickerPaneUI.V250.WPFUI.Model.WpfCloudFolder>;
namespace CloudStoragePickerPaneUI.V250.WPFUI.Commands.FilePane
{
    using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;
    using System.Reflection;
    using System.Windows.Input;


    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneBreadcrumbCommandModel
    {
        #region Member Variables
        /// <summary>
        /// This view model receives every action and has no null check, so passing null to the
        /// constructor fails only later, when a command runs.
        /// </summary>
        private IFilePaneBreadcrumbViewModel _viewModel;
        private ICommand _clickNavigateItemCommand;
        private ICommand _navigateListBoxEnterCommand;
        private ICommand _navigateListBoxLeftCommand;
        private ICommand _navigateListBoxRightCommand;
        #endregion

        #region Constructors
        public FilePaneBreadcrumbCommandModel(IFilePaneBreadcrumbViewModel viewModel)
        {
            _viewModel = viewModel;
            // Each command is created once here, so a binding that reads a property repeatedly
            // always gets the same command object.
            _clickNavigateItemCommand = new ModelCommand(ExecuteClickNavigateItemCommand, CanExecuteClickNavigateItemCommand);
            _navigateListBoxEnterCommand = new ModelCommand(ExecuteNavigateListBoxEnterCommand, CanExecuteClickNavigateListBoxEnterCommand);
            _navigateListBoxLeftCommand = new ModelCommand(ExecuteNavigateListBoxLeftCommand, CanExecuteNavigateListBoxLeftCommand);
            _navigateListBoxRightCommand = new ModelCommand(ExecuteNavigateListBoxRightCommand, CanExecuteClickNavigateListBoxRightCommand);
        }
        #endregion

        #region Public Properties -- Bindable Command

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
        #endregion

        #region Command -- ClickNavigateListBoxEnterCommand
        /// <summary>
        /// The result is always true, so the enter command stays enabled whatever the state of the
        /// view model.
        /// </summary>
        private bool CanExecuteClickNavigateListBoxEnterCommand(object arg)
        {
            return true;
        }

        private void ExecuteNavigateListBoxEnterCommand(object obj)
        {
            this._viewModel.NavigateListBoxEnterExecuteAction();
        }
        #endregion

        #region Command -- NavigateListBoxLeftCommand
        private bool CanExecuteNavigateListBoxLeftCommand(object arg)
        {
            return true;
        }

        private void ExecuteNavigateListBoxLeftCommand(object obj)
        {
            this._viewModel.NavigateListBoxLeftExecuteAction();
        }
        #endregion

        #region Command -- NavigateListBoxRightCommand
        private bool CanExecuteClickNavigateListBoxRightCommand(object arg)
        {
            return true;
        }

        private void ExecuteNavigateListBoxRightCommand(object obj)
        {
            this._viewModel.NavigateListBoxRightExecuteAction();
        }
        #endregion

        #region Command -- ClickNavigateItemCommand
        private bool CanExecuteClickNavigateItemCommand(object arg)
        {
            return true;
        }

        private void ExecuteClickNavigateItemCommand(object obj)
        {
            // The 'as' cast yields null for a null parameter or for any other type, so such clicks
            // are ignored instead of throwing.
            var dataPoint = obj as WpfNavigateEntry;
            if (dataPoint != null)
                this._viewModel.ClickNavigateItemExecuteAction(dataPoint);
        }
        #endregion
    }
}
