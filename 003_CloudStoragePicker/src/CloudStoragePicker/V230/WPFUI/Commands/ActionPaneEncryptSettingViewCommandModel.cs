/*
 * Exposes Cancel and Save commands for the encrypt-setting pane, each created once in the
 * constructor from a private execute and can-execute pair. Executing a command calls the matching
 * action on the view model passed in at construction, and Cancel reuses that view model's back
 * action.
 */
using System.Reflection;
using CloudStoragePicker.V230.WPFUI.ViewModel;
using ViewModelBase = CloudStoragePickerPaneUI.ViewModelBase;

namespace CloudStoragePicker.V230.WPFUI.Commands
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneEncryptSettingViewCommandModel : CommandModelBase
    {
        private ModelCommand _clickCancelButtonCommand = null;

        private ModelCommand _clickSaveButtonCommand = null;

        public ActionPaneEncryptSettingViewCommandModel(ViewModelBase viewModel)
            : base(viewModel)
        {
            // Creating both commands up front means each property always returns one stable,
            // non-null instance.
            _clickCancelButtonCommand = new ModelCommand(ExecuteClickCancelButton, CanExecuteClickCancelButton);
            _clickSaveButtonCommand = new ModelCommand(ExecuteClickSaveButton, CanExecuteClickSaveButton);
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickCancelButtonCommand
        {
            get { return _clickCancelButtonCommand; }
        }

        private bool CanExecuteClickCancelButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Cancel has no action of its own and goes back instead; the view model must be an
        /// ActionPaneEncryptSettingViewModel for this call to reach it.
        /// </summary>
        private void ExecuteClickCancelButton(object parameter)
        {
            (_viewModel as ActionPaneEncryptSettingViewModel).ClickBackButtonAction();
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
            (_viewModel as ActionPaneEncryptSettingViewModel).ClickSaveButtonAction();
        }
    }
}
