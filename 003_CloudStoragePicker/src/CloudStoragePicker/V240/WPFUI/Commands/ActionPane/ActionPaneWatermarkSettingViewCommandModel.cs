/*
 * Exposes three button commands for the watermark settings pane (back, save and font), each always
 * executable and each forwarding to the matching action method on the view model. The commands are
 * built once in the constructor and handed out through read-only properties, so bindings see the
 * same ModelCommand instances for the object's whole lifetime.
 */
using CloudStoragePicker.V240.WPFUI.ViewModel;
using CloudStoragePicker.V240.WPFUI.ViewModel.ActionPane;
using System.Reflection;

namespace CloudStoragePicker.V240.WPFUI.Commands.ActionPane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneWatermarkSettingViewCommandModel : CommandModelBase
    {
        private ModelCommand _clickBackButtonCommand;
        private ModelCommand _clickSaveButtonCommand;
        private ModelCommand _clickFontButtonCommand;


        /// <summary>
        /// The view model must be an ActionPaneWatermarkSettingViewModel, because the execute
        /// methods cast it with as and call into the result.
        /// </summary>
        public ActionPaneWatermarkSettingViewCommandModel(ViewModelBase viewModel)
            : base(viewModel)
        {
            _clickBackButtonCommand = new ModelCommand(ExecuteClickBackButton, CanExecuteClickBackButton);
            _clickSaveButtonCommand = new ModelCommand(ExecuteClickSaveButton, CanExecuteClickSaveButton);
            _clickFontButtonCommand = new ModelCommand(ExecuteClickFontButton, CanExecuteClickFontButton);
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickBackButtonCommand
        {
            get { return _clickBackButtonCommand; }
        }

        /// <summary>
        /// All three CanExecute methods return true, so these commands never disable their buttons.
        /// </summary>
        private bool CanExecuteClickBackButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// If the view model is of another type, the as cast yields null and executing the command
        /// throws NullReferenceException.
        /// </summary>
        private void ExecuteClickBackButton(object parameter)
        {
            (this._viewModel as ActionPaneWatermarkSettingViewModel).ClickBackButtonAction();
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
            (this._viewModel as ActionPaneWatermarkSettingViewModel).ClickSaveButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickFontButtonCommand
        {
            get { return _clickFontButtonCommand; }
        }

        private bool CanExecuteClickFontButton(object parameter)
        {
            return true;
        }

        private void ExecuteClickFontButton(object parameter)
        {
            (this._viewModel as ActionPaneWatermarkSettingViewModel).ClickFontButtonAction();
        }
    }
}
