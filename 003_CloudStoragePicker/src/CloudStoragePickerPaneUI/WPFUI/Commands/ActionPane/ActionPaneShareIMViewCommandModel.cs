using CloudStoragePickerPaneUI.WPFUI.Commands;
using System;

namespace CloudStoragePickerPaneUI.WPFUI.Commands.ActionPane
{
    /// <summary>
    /// The attribute keeps member names as written, because the share dialog's XAML binds these
    /// command properties by name.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneShareIMViewCommandModel : CommandModelBase
    {
        #region Private Field Definitions

        /// <summary>
        /// Command of ClickCancelButton
        /// </summary>
        private ModelCommand _clickCancelButtonCommand;

        /// <summary>
        /// Command of ShareButton
        /// </summary>
        private ModelCommand _clickShareButtonCommand;

        /// <summary>
        /// Command for Change Service Checkbox
        /// </summary>
        private ModelCommand _changeServiceCheckBoxCommand;

        /// <summary>
        /// Command for Change Contact Checkbox
        /// </summary>
        private ModelCommand _changeContactCheckBoxCommand;

        /// <summary>
        /// Command of Space Key Down
        /// </summary>
        private ModelCommand _spaceKeyDownCommand;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel">ViewModel to be connected</param>
        public ActionPaneShareIMViewCommandModel(ViewModel.ViewModelBase viewModel) : base(viewModel)
        {
            // Each command is paired with a CanExecute delegate. The executors cast the view model
            // to ActionPaneShareIMViewModel with "as", so another view model type leads to
            // NullReferenceException on the first click.
            this._clickCancelButtonCommand = new ModelCommand(new Action<object>(this.ExecuteClickCancelButton), new Func<object, bool>(this.CanExecuteClickCancelButton));
            this._clickShareButtonCommand = new ModelCommand(new Action<object>(this.ExecuteClickShareButton), new Func<object, bool>(this.CanExecuteClickShareButton));
            this._changeServiceCheckBoxCommand = new ModelCommand(new Action<object>(this.ExecuteChangeServiceCheckBox), new Func<object, bool>(this.CanExecuteChangeServiceCheckBox));
            this._changeContactCheckBoxCommand = new ModelCommand(new Action<object>(this.ExecuteChangeContactCheckBox), new Func<object, bool>(this.CanExecuteChangeContactCheckBox));
            // The space key has its own command, so keyboard toggling reaches the view model
            // without going through the checkbox commands.
            this._spaceKeyDownCommand = new ModelCommand(new Action<object>(this.ExecuteSpaceKeyDown), new Func<object, bool>(this.CanExecuteSpaceKeyDown));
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
            // Always true. Cancel must stay available even while a share is being prepared, so the
            // user can back out.
            return true;
        }

        /// <summary>
        /// Execute Function For CancelButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickCancelButton(object parameter)
        {
            //To return to the immediately preceding process. 
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneShareIMViewModel).ClickBackButtonAction();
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
            // Always true. The share button does not check that any service or contact is
            // selected, so ClickShareButtonAction has to handle an empty selection.
            return true;
        }

        /// <summary>
        /// Execute Function For ShareButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickShareButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneShareIMViewModel).ClickShareButtonAction();
        }

        /// <summary>
        /// Command for Change Service Checkbox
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
            // The parameter must be an object[]; anything else throws InvalidCastException. A null
            // parameter casts to null and then throws NullReferenceException on Length. Views
            // typically build this array with a multi-binding.
            object[] objectList = (object[])parameter;

            // The array is expected as [CheckBox, ListBox], in that order. Any other length is
            // ignored without notice.
            int parameterCount = 2;
            if (objectList.Length == parameterCount)
            {
                // "as" turns a wrongly typed element into null instead of throwing. For example,
                // swapping the two elements makes both casts fail and the click does nothing.
                System.Windows.Controls.CheckBox button = objectList[0] as System.Windows.Controls.CheckBox;
                System.Windows.Controls.ListBox listBox = objectList[1] as System.Windows.Controls.ListBox;
                // Only a complete pair reaches the view model, so ChangeServiceCheckBoxAction
                // never receives a null checkbox or list box.
                if (button != null && listBox != null)
                {
                    (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneShareIMViewModel).ChangeServiceCheckBoxAction(button, listBox);
                }
            }
        }

        /// <summary>
        /// Command for Change Contact Checkbox
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ChangeContactCheckBoxCommand
        {
            get
            {
                return this._changeContactCheckBoxCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For Contact Checkbox
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteChangeContactCheckBox(object parameter)
        {
            // Always true. Contact checkbox changes are forwarded without the parameter, so the
            // view model must read the contact state itself.
            return true;
        }

        /// <summary>
        /// Execute Function For Contact Checkbox
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteChangeContactCheckBox(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneShareIMViewModel).ChangeContactCheckBoxAction();
        }

        /// <summary>
        /// Command of Space Key Down
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand SpaceKeyDownCommand
        {
            get
            {
                return this._spaceKeyDownCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For Space Key Down
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteSpaceKeyDown(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For Space Key Down
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteSpaceKeyDown(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneShareIMViewModel).SpaceKeyDownAction();
        }

        #endregion

    }
}
