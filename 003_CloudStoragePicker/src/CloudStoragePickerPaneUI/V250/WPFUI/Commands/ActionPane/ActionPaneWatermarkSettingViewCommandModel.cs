/*
 * Wires the watermark settings view's back, save and font buttons to
 * ActionPaneWatermarkSettingViewModel. Each ModelCommand is built once in the constructor from an
 * Execute and CanExecute pair, and the getter-only properties return those instances. Every
 * CanExecute returns true. The parameter is never read, so each command reduces to a cast of the
 * stored view model followed by one action call.
 */
using System.Reflection;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Commands.ActionPane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneWatermarkSettingViewCommandModel : CommandModelBase
    {
        #region Attribute
        private ModelCommand _clickBackButtonCommand;
        private ModelCommand _clickSaveButtonCommand;
        private ModelCommand _clickFontButtonCommand;

        #endregion Attribute

        #region Constructor
        /// <summary>
        /// Requires an ActionPaneWatermarkSettingViewModel, because every Execute method casts
        /// _viewModel to that type with as before calling it.
        /// </summary>
        public ActionPaneWatermarkSettingViewCommandModel(ViewModel.ViewModelBase viewModel) : base(viewModel)
        {
            _clickBackButtonCommand = new ModelCommand(ExecuteClickBackButton, CanExecuteClickBackButton);
            _clickSaveButtonCommand = new ModelCommand(ExecuteClickSaveButton, CanExecuteClickSaveButton);
            _clickFontButtonCommand = new ModelCommand(ExecuteClickFontButton, CanExecuteClickFontButton);
        }
        #endregion Constructor

        #region Public Properties
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickBackButtonCommand
        {
            get
            {
                return _clickBackButtonCommand;
            }
        }

        private bool CanExecuteClickBackButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Back goes straight to the view model's back action, with no save step before it.
        /// </summary>
        private void ExecuteClickBackButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPane.ActionPaneWatermarkSettingViewModel).ClickBackButtonAction();
        }
        //save button
        #region ClickSaveButtonCommand
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSaveButtonCommand
        {
            get
            {
                return _clickSaveButtonCommand;
            }
        }

        private bool CanExecuteClickSaveButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Saving is left to ClickSaveButtonAction; this method adds no checks of its own.
        /// </summary>
        private void ExecuteClickSaveButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPane.ActionPaneWatermarkSettingViewModel).ClickSaveButtonAction();
        }
        #endregion ClickSaveButtonCommand

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickFontButtonCommand
        {
            get
            {
                return _clickFontButtonCommand;
            }
        }

        private bool CanExecuteClickFontButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Font selection is forwarded without a parameter, so the view model decides how the font
        /// is chosen and stored.
        /// </summary>
        private void ExecuteClickFontButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPane.ActionPaneWatermarkSettingViewModel).ClickFontButtonAction();
        }
        #endregion Command

    }
}
