/*
 * Binds the social share view's cancel and share buttons, its service check boxes and its combo
 * box to ActionPaneShareSMViewModel through ModelCommand objects. The constructor builds each
 * command once from a pair of Execute and CanExecute methods, and the read-only properties return
 * those same instances to bindings. Every CanExecute returns true, so the commands are never
 * disabled. Each Execute casts the base view model with as and forwards to the matching action
 * method.
 */
using System.Reflection;
using CloudStoragePicker;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Commands.ActionPane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneShareSMViewCommandModel : CommandModelBase
    {
        #region Attribute
        private ModelCommand _clickCancelButtonCommand;
        private ModelCommand _clickShareButtonCommand;
        private ModelCommand _changeServiceCheckBoxCommand;
        private ModelCommand _clickComboBoxCommand;

        #endregion Attribute

        #region Constructor
        /// <summary>
        /// The view model must be an ActionPaneShareSMViewModel, because each Execute method casts
        /// _viewModel to that type with as and calls it without a null check.
        /// </summary>
        public ActionPaneShareSMViewCommandModel(ViewModel.ViewModelBase viewModel) : base(viewModel)
        {
            _clickCancelButtonCommand = new ModelCommand(ExecuteClickCancelButton, CanExecuteClickCancelButton);
            _clickShareButtonCommand = new ModelCommand(ExecuteClickShareButton, CanExecuteClickShareButton);
            _changeServiceCheckBoxCommand = new ModelCommand(ExecuteChangeServiceCheckBox, CanExecuteChangeServiceCheckBox);
            _clickComboBoxCommand = new ModelCommand(ExecuteClickComboBox, CanExecuteClickComboBox);
        }
        #endregion Constructor

        #region Public Properties
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickCancelButtonCommand
        {
            get
            {
                return _clickCancelButtonCommand;
            }
        }

        private bool CanExecuteClickCancelButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Cancel is routed to the view model's back action, so cancelling here and going back do
        /// the same thing.
        /// </summary>
        private void ExecuteClickCancelButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPane.ActionPaneShareSMViewModel).ClickBackButtonAction();
        }
        #region ClickShareButtonCommand
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickShareButtonCommand
        {
            get
            {
                return _clickShareButtonCommand;
            }
        }

        private bool CanExecuteClickShareButton(object parameter)
        {
            return true;
        }

        private void ExecuteClickShareButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPane.ActionPaneShareSMViewModel).ClickShareButtonAction();
        }
        #endregion ClickShareButtonCommand

        [Obfuscation(Exclude = true)]
        public ModelCommand ChangeServiceCheckBoxCommand
        {
            get
            {
                return _changeServiceCheckBoxCommand;
            }
        }

        private bool CanExecuteChangeServiceCheckBox(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Acts only when the command parameter is the CheckBox control itself. Any other value,
        /// including null or the check box's bool state, is ignored and nothing happens.
        /// </summary>
        private void ExecuteChangeServiceCheckBox(object parameter)
        {
            CheckBox param = parameter as CheckBox;
            if (param != null)
                (_viewModel as ViewModel.ActionPane.ActionPaneShareSMViewModel).ChangeServiceCheckBoxAction(param);
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickComboBoxCommand
        {
            get
            {
                return _clickComboBoxCommand;
            }
        }

        private bool CanExecuteClickComboBox(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same pattern as the check box command: the parameter must be the ComboBox control, and
        /// anything else is silently ignored, so the action receives the whole control rather than
        /// its selected value.
        /// </summary>
        private void ExecuteClickComboBox(object parameter)
        {
            ComboBox param = parameter as ComboBox;
            if (param != null)
                (_viewModel as ViewModel.ActionPane.ActionPaneShareSMViewModel).ClickComboBoxExecuteAction(param);
        }
        #endregion Command

    }
}
