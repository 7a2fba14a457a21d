/*
 * Exposes Back and Save commands for the convert-setting pane, each built once in the constructor
 * from a private execute method and a private can-execute method. Running either command forwards
 * to the matching action on the view model passed in at construction.
 */
using System.Reflection;
using CloudStoragePicker.V230.WPFUI.ViewModel;
using ViewModelBase = CloudStoragePickerPaneUI.ViewModelBase;

namespace CloudStoragePicker.V230.WPFUI.Commands
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneConvertSettingViewCommandModel : CommandModelBase
    {
        private ModelCommand _clickBackButtonCommand = null;

        private ModelCommand _clickSaveButtonCommand = null;

        public ActionPaneConvertSettingViewCommandModel(ViewModelBase viewModel)
            : base(viewModel)
        {
            // Both commands are created here, so the read-only properties below return the same
            // non-null instance for the object's whole life.
            _clickBackButtonCommand = new ModelCommand(ExecuteClickBackButton, CanExecuteClickBackButton);
            _clickSaveButtonCommand = new ModelCommand(ExecuteClickSaveButton, CanExecuteClickSaveButton);
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickBackButtonCommand
        {
            get { return _clickBackButtonCommand; }
        }

        private bool CanExecuteClickBackButton(object parameter)
        {
            // Returns true whatever the parameter, so this command adds no condition of its own to
            // running.
            return true;
        }

        /// <summary>
        /// This relies on the view model handed to the constructor being an
        /// ActionPaneConvertSettingViewModel.
        /// </summary>
        private void ExecuteClickBackButton(object parameter)
        {
            (_viewModel as ActionPaneConvertSettingViewModel).ClickBackButtonAction();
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
            (_viewModel as ActionPaneConvertSettingViewModel).ClickSaveButtonAction();
        }
    }

}
