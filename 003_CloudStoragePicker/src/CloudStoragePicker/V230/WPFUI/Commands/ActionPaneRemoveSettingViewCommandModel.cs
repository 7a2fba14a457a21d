/*
 * Exposes four commands for the remove-setting pane: Back, Save, Select All and a check-box click.
 * The constructor creates each once from a private execute and can-execute method. Each execute
 * casts the shared view model to ActionPaneRemoveSettingViewModel and calls its matching action.
 * Only the check-box command passes its command parameter through to the view model; the other
 * three ignore theirs.
 */
using System.Reflection;
using CloudStoragePicker.V230.WPFUI.ViewModel;
using ViewModelBase = CloudStoragePickerPaneUI.ViewModelBase;

namespace CloudStoragePicker.V230.WPFUI.Commands
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneRemoveSettingViewCommandModel : CommandModelBase
    {
        private ModelCommand _clickBackButtonCommand = null;

        private ModelCommand _clickSaveButtonCommand = null;

        private ModelCommand _clickSelectAllButtonCommand = null;

        private ModelCommand _clickCheckBoxCommand = null;

        public ActionPaneRemoveSettingViewCommandModel(ViewModelBase viewModel)
            : base(viewModel)
        {
            // All four commands are built before any property can be read, so each property
            // returns one stable instance.
            _clickBackButtonCommand = new ModelCommand(ExecuteClickBackButton, CanExecuteClickBackButton);
            _clickSaveButtonCommand = new ModelCommand(ExecuteClickSaveButton, CanExecuteClickSaveButton);
            _clickSelectAllButtonCommand = new ModelCommand(ExecuteClickSelecteAllButton, CanExecuteClickSelecteAllButton);
            _clickCheckBoxCommand = new ModelCommand(ExecuteClickCheckBox, CanExecuteClickCheckBox);
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickBackButtonCommand
        {
            get { return _clickBackButtonCommand; }
        }

        private bool CanExecuteClickBackButton(object parameter)
        {
            return true;
        }

        private void ExecuteClickBackButton(object parameter)
        {
            (_viewModel as ActionPaneRemoveSettingViewModel).ClickBackButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSaveButtonCommand
        {
            get { return _clickSaveButtonCommand; }
        }

        private bool CanExecuteClickSaveButton(object parameter)
        {
            return true;
        }

        private void ExecuteClickSaveButton(object parameter)
        {
            (_viewModel as ActionPaneRemoveSettingViewModel).ClickSaveButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSelectAllButtonCommand
        {
            get { return _clickSelectAllButtonCommand; }
        }

        private bool CanExecuteClickSelecteAllButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Selecting all is left wholly to the view model; this command keeps no selection state of
        /// its own.
        /// </summary>
        private void ExecuteClickSelecteAllButton(object parameter)
        {
            (_viewModel as ActionPaneRemoveSettingViewModel).ClickSelecteAllButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickCheckBoxCommand
        {
            get { return _clickCheckBoxCommand; }
        }

        private bool CanExecuteClickCheckBox(object parameter)
        {
            // Returns true for any parameter, including null, so this command never blocks the
            // check box.
            return true;
        }

        /// <summary>
        /// The parameter from the binding goes to ClickCheckBoxAction unchanged and unchecked, so
        /// what it holds is set by the view's binding and interpreted by the view model.
        /// </summary>
        private void ExecuteClickCheckBox(object parameter)
        {
            (_viewModel as ActionPaneRemoveSettingViewModel).ClickCheckBoxAction(parameter);
        }
    }
}
