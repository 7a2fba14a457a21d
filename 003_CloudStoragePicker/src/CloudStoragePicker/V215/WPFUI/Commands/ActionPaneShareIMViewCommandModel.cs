using System.Windows;

namespace CloudStoragePicker.V215.WPFUI.Commands
{
    /// <summary>
    /// Binds the instant-message share view to ActionPaneShareIMViewModel. Each execute method
    /// casts with "as", so any other view model type fails with a null reference on first use.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneShareIMViewCommandModel : CommandModelBase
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
        /// Command to Handle Changing Contact CheckBox
        /// </summary>
        private ModelCommand _changeContactCheckBoxCommand;

        /// <summary>
        /// Command to Handle Space Key Down
        /// </summary>
        private ModelCommand _spaceKeyDownCommand;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel"></param>
        public ActionPaneShareIMViewCommandModel(ViewModel.ViewModelBase viewModel)
            : base(viewModel)
        {
            // Cancel is wired to the view model's ClickBackButtonAction, so cancelling and going
            // back share one path.
            _clickCancelButtonCommand = new ModelCommand(ExecuteClickCancelButton, CanExecuteClickCancelButton);
            _clickShareButtonCommand = new ModelCommand(ExecuteClickShareButton, CanExecuteClickShareButton);
            _changeServiceCheckBoxCommand = new ModelCommand(ExecuteChangeServiceCheckBox, CanExecuteChangeServiceCheckBox);
            _changeContactCheckBoxCommand = new ModelCommand(ExecuteChangeContactCheckBox, CanExecuteChangeContactCheckBox);
            _spaceKeyDownCommand = new ModelCommand(ExecuteSpaceKeyDown, CanExecuteSpaceKeyDown);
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
            (_viewModel as ViewModel.ActionPaneShareIMViewModel).ClickBackButtonAction();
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
            // Share is always enabled, even with nothing checked. Any check on the selection
            // happens in the view model.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Share Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickShareButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneShareIMViewModel).ClickShareButtonAction();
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
            // Always enabled. Parameter checks are done in the execute method.
            return true;
        }

        /// <summary>
        /// Excute Command to Changing Service Check Box
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteChangeServiceCheckBox(object parameter)
        {
            // The parameter must be an object array. Null or any other type throws before the
            // length check is reached.
            var parameterList = (object[])parameter;
            // Any length other than 2 is ignored.
            if (parameterList.Length == 2)
            {
                // Element order is fixed: the changed CheckBox first, then the service ListBox.
                var changedButton = parameterList[0] as System.Windows.Controls.CheckBox;
                var serviceListBox = parameterList[1] as System.Windows.Controls.ListBox;
                // If either element is missing or of the wrong type, the change is dropped without
                // any call to the view model.
                if (changedButton != null && serviceListBox != null)
                {
                    (_viewModel as ViewModel.ActionPaneShareIMViewModel).ChangeServiceCheckBoxAction(changedButton, serviceListBox);
                }
            }
        }

        /// <summary>
        /// Changing Contact Check Box Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ChangeContactCheckBoxCommand
        {
            // Returns the contact checkbox command instance. Its execute method ignores the
            // parameter.
            get
            {
                return _changeContactCheckBoxCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command Changing Contact Check Box.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteChangeContactCheckBox(object parameter)
        {
            // Always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Changing Contact Check Box
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteChangeContactCheckBox(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneShareIMViewModel).ChangeContactCheckBoxAction();
        }

        /// <summary>
        /// Space Key Down Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand SpaceKeyDownCommand
        {
            // Returns the space-key command instance.
            get
            {
                return _spaceKeyDownCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command Space Key Down.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteSpaceKeyDown(object parameter)
        {
            // Always enabled. Space presses are forwarded without checking which element has
            // focus.
            return true;
        }

        /// <summary>
        /// Excute Command to Space Key Down
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteSpaceKeyDown(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneShareIMViewModel).SpaceKeyDownAction();
        }
    }

}
