using System.Windows;

namespace CloudStoragePicker.V220.WPFUI.Commands
{
    /// <summary>
    /// Binds the social-media share view to ActionPaneShareSMViewModel. Unlike the instant-message
    /// view, its service checkbox command takes the CheckBox alone, not an array.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneShareSMViewCommandModel : CommandModelBase
    {
        /// <summary>
        /// Command to Handle Click Cancel Button
        /// </summary>
        private ModelCommand _clickCancelButtonCommand;

        /// <summary>
        /// Command to Handle Click Share Button
        /// </summary>
        private ModelCommand _clickShareButtonCommand;

        /// <summary>
        /// Command to Handle Changing Service CheckBox
        /// </summary>
        private ModelCommand _changeServiceCheckBoxCommand;

        /// <summary>
        /// Command to Handle Click ComboBox
        /// </summary>
        private ModelCommand _clickComboBoxCommand;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel"></param>
        public ActionPaneShareSMViewCommandModel(ViewModel.ViewModelBase viewModel)
            : base(viewModel)
        {
            // As in the instant-message view, cancel calls ClickBackButtonAction.
            _clickCancelButtonCommand = new ModelCommand(ExecuteClickCancelButton, CanExecuteClickCancelButton);
            _clickShareButtonCommand = new ModelCommand(ExecuteClickShareButton, CanExecuteClickShareButton);
            _changeServiceCheckBoxCommand = new ModelCommand(ExecuteChangeServiceCheckBox, CanExecuteChangeServiceCheckBox);
            _clickComboBoxCommand = new ModelCommand(ExecuteClickComboBox, CanExecuteClickComboBox);
        }

        /// <summary>
        /// Click Cancel Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickCancelButtonCommand
        {
            // Returns the cancel command instance.
            get
            {
                return _clickCancelButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click Cancel Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickCancelButton(object parameter)
        {
            // Cancel is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Cancel Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickCancelButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneShareSMViewModel).ClickBackButtonAction();
        }

        /// <summary>
        /// Click Share Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickShareButtonCommand
        {
            // Returns the share command instance.
            get
            {
                return _clickShareButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click Share Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickShareButton(object parameter)
        {
            // Share is always enabled. Selection checks are left to the view model.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Share Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickShareButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneShareSMViewModel).ClickShareButtonAction();
        }

        /// <summary>
        /// Changing Service Check Box Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ChangeServiceCheckBoxCommand
        {
            // Returns the service checkbox command instance.
            get
            {
                return _changeServiceCheckBoxCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command Changing Service Check Box.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteChangeServiceCheckBox(object parameter)
        {
            // Always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Changing Service Check Box
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteChangeServiceCheckBox(object parameter)
        {
            // Binding an array here, as the instant-message view does, yields null, and the click
            // is ignored.
            var changedButton = parameter as System.Windows.Controls.CheckBox;
            // A null or non-CheckBox parameter is ignored without an exception.
            if (changedButton != null)
            {
                (_viewModel as ViewModel.ActionPaneShareSMViewModel).ChangeServiceCheckBoxAction(changedButton);
            }
        }

        /// <summary>
        /// Click ComboBox Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickComboBoxCommand
        {
            // Returns the combo box command instance.
            get
            {
                return _clickComboBoxCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click ComboBox.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickComboBox(object parameter)
        {
            // Always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click ComboBox
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickComboBox(object parameter)
        {
            // The parameter must be the ComboBox itself. Anything else is ignored without an
            // exception.
            var comboBox = parameter as System.Windows.Controls.ComboBox;
            // The call to the view model is skipped when the cast fails.
            if (comboBox != null)
            {
                (_viewModel as ViewModel.ActionPaneShareSMViewModel).ClickComboBoxExecuteAction(comboBox);
            }
        }
    }

}
