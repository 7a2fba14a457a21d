using System.Windows;

namespace CloudStoragePicker.V220.WPFUI.Commands
{
    /// <summary>
    /// Binds the resize settings view's back and save buttons to its view model. The view model
    /// must be an ActionPaneResizeSettingViewModel, because every execute method casts to that type
    /// and then calls through the result.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneResizeSettingViewCommandModel : CommandModelBase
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
        /// Constructor
        /// </summary>
        /// <param name="viewModel"></param>
        public ActionPaneResizeSettingViewCommandModel(ViewModel.ViewModelBase viewModel) : base(viewModel)
        {
            // Both commands are created once in the constructor and returned by the getters every
            // time, so a binding always sees the same instance.
            _clickBackButtonCommand = new ModelCommand(ExecuteClickBackButton, CanExecuteClickBackButton);
            _clickSaveButtonCommand = new ModelCommand(ExecuteClickSaveButton, CanExecuteClickSaveButton);
        }

        /// <summary>
        /// Click Back Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickBackButtonCommand
        {
            // The getter only returns the field. The command cannot be replaced after
            // construction.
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
            // Back is always enabled. Any condition added here takes effect only once the command
            // re-queries its can-execute state.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Back Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickBackButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneResizeSettingViewModel).ClickBackButtonAction();
        }

        /// <summary>
        /// Click Save Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickSaveButtonCommand
        {
            // Returns the instance built in the constructor, so the binding stays on one command.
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
            // Save is always enabled. Any check on the resize values happens inside the view model
            // action, not here.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Save Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickSaveButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneResizeSettingViewModel).ClickSaveButtonAction();
        }
    }
}
