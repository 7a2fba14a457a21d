using System.Windows;

namespace CloudStoragePicker.V220.WPFUI.Commands
{
    /// <summary>
    /// Binds the watermark settings view's back, save and font buttons to
    /// ActionPaneWatermarkSettingViewModel. Each execute method casts with "as" and calls through
    /// the result at once.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneWatermarkSettingViewCommandModel : CommandModelBase
    {
        /// <summary>
        /// Command to Handle Click Back Button
        /// </summary>
        private ModelCommand _clickBackButtonCommand;

        /// <summary>
        /// Command to Handle Click Save Button
        /// </summary>
        private ModelCommand _clickSaveButtonCommand;

        /// <summary>
        /// Command to Handle Click Font Button
        /// </summary>
        private ModelCommand _clickFontButtonCommand;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel"></param>
        public ActionPaneWatermarkSettingViewCommandModel(ViewModel.ViewModelBase viewModel) : base(viewModel)
        {
            // All three commands are built once here, and the getters always return the same
            // instances.
            _clickBackButtonCommand = new ModelCommand(ExecuteClickBackButton, CanExecuteClickBackButton);
            _clickSaveButtonCommand = new ModelCommand(ExecuteClickSaveButton, CanExecuteClickSaveButton);
            _clickFontButtonCommand = new ModelCommand(ExecuteClickFontButton, CanExecuteClickFontButton);
        }

        /// <summary>
        /// Click Back Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickBackButtonCommand
        {
            // Returns the back command instance.
            get
            {
                return _clickBackButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click Back Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickBackButton(object parameter)
        {
            // Back is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Back Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickBackButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneWatermarkSettingViewModel).ClickBackButtonAction();
        }

        /// <summary>
        /// Click Save Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickSaveButtonCommand
        {
            // Returns the save command instance.
            get
            {
                return _clickSaveButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click Save Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickSaveButton(object parameter)
        {
            // Save is always enabled. The watermark settings are checked, if at all, in the view
            // model.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Save Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickSaveButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneWatermarkSettingViewModel).ClickSaveButtonAction();
        }

        /// <summary>
        /// Click Font Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickFontButtonCommand
        {
            // Returns the font command instance.
            get
            {
                return _clickFontButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click Font Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickFontButton(object parameter)
        {
            // Font selection is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Font Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickFontButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneWatermarkSettingViewModel).ClickFontButtonAction();
        }
    }


}
