using CloudStoragePickerPaneUI.WPFUI.Commands;
using System;

namespace CloudStoragePickerPaneUI.WPFUI.Commands.ActionPane
{
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneShareSMViewCommandModel : CommandModelBase
    {
        #region Private Field Definitions

        /// <summary>
        /// Command for ClickCancelButton
        /// </summary>
        private ModelCommand _clickCancelButtonCommand;

        /// <summary>
        /// Command for ClickShareButton
        /// </summary>
        private ModelCommand _clickShareButtonCommand;

        /// <summary>
        /// Command for Change ServiceCheckbox
        /// </summary>
        private ModelCommand _changeServiceCheckBoxCommand;

        /// <summary>
        /// Commang for Clicking ComboBox
        /// </summary>
        private ModelCommand _clickComboBoxCommand;

        #endregion


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel">ViewModel to be connected</param>
        public ActionPaneShareSMViewCommandModel(ViewModel.ViewModelBase viewModel) : base(viewModel)
        {
            // Same wiring as the instant message dialog, but the executors cast to
            // ActionPaneShareSMViewModel. Binding this command model to the other share dialog's
            // view model would throw on the first click.
            this._clickCancelButtonCommand = new ModelCommand(new Action<object>(this.ExecuteClickCancelButton), new Func<object, bool>(this.CanExecuteClickCancelButton));
            this._clickShareButtonCommand = new ModelCommand(new Action<object>(this.ExecuteClickShareButton), new Func<object, bool>(this.CanExecuteClickShareButton));
            this._changeServiceCheckBoxCommand = new ModelCommand(new Action<object>(this.ExecuteChangeServiceCheckBox), new Func<object, bool>(this.CanExecuteChangeServiceCheckBox));
            this._clickComboBoxCommand = new ModelCommand(new Action<object>(this.ExecuteClickComboBox), new Func<object, bool>(this.CanExecuteClickComboBox));
        }

        #region Command


        /// <summary>
        /// Command for Click CancelButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickCancelButtonCommand
        {
            get
            {
                return this._clickCancelButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For CancelButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickCancelButton(object parameter)
        {
            // Always true, so Cancel can always return to the previous step.
            return true;
        }

        /// <summary>
        /// Execute Function For CancelButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickCancelButton(object parameter)
        {
            //To return to the immediately preceding process. 
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneShareSMViewModel).ClickBackButtonAction();
        }

        /// <summary>
        /// Command for Click ShareButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickShareButtonCommand
        {
            get
            {
                return this._clickShareButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For ShareButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickShareButton(object parameter)
        {
            // Always true. An empty service selection must be handled inside
            // ClickShareButtonAction.
            return true;
        }

        /// <summary>
        /// Execute Function For ShareButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickShareButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneShareSMViewModel).ClickShareButtonAction();
        }

        /// <summary>
        /// Command for Change ServiceCheckbox
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ChangeServiceCheckBoxCommand
        {
            get
            {
                return this._changeServiceCheckBoxCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For ServiceCheckbox
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteChangeServiceCheckBox(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For ServiceCheckbox
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteChangeServiceCheckBox(object parameter)
        {
            // This dialog expects the CheckBox itself as the parameter. That differs from the
            // instant message dialog, which expects a [CheckBox, ListBox] array.
            System.Windows.Controls.CheckBox button = parameter as System.Windows.Controls.CheckBox;
            // A null parameter, or one that is not a CheckBox, is ignored instead of throwing.
            if (button != null)
            {
                (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneShareSMViewModel).ChangeServiceCheckBoxAction(button);
            }
        }

        /// <summary>
        /// Command for Clicking ComboBox
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickComboBoxCommand
        {
            get
            {
                return this._clickComboBoxCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For ComboBox
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickComboBox(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For ComboBox
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickComboBox(object parameter)
        {
            // The ComboBox itself must be bound as the parameter. Binding its selected value
            // instead makes the cast yield null.
            System.Windows.Controls.ComboBox combobox = parameter as System.Windows.Controls.ComboBox;
            // A missing or wrongly typed parameter makes the click a silent no-op.
            if (combobox != null)
            {
                (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneShareSMViewModel).ClickComboBoxExecuteAction(combobox);
            }
        }

        #endregion

    }
}
