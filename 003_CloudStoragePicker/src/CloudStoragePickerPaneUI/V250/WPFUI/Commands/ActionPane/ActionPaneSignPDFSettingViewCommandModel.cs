/*
 * Connects the PDF signing settings view's cancel, save and select-certificate buttons to
 * ActionPaneSignPDFSettingViewModel. The constructor creates three ModelCommand instances once
 * from Execute and CanExecute pairs, and the properties expose those same objects. Every
 * CanExecute returns true. No Execute reads its parameter; each one casts the stored view model
 * and calls the matching action.
 */
using System.Reflection;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Commands.ActionPane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneSignPDFSettingViewCommandModel : CommandModelBase
    {
        #region Attribute
        private ModelCommand _clickCancelButtonCommand;
        private ModelCommand _clickSaveButtonCommand;
        private ModelCommand _clickSelectCertificateButtonCommand;

        #endregion Attribute

        #region Constructor
        /// <summary>
        /// The view model passed here must be an ActionPaneSignPDFSettingViewModel, since all three
        /// Execute methods cast _viewModel to it with as and call it directly.
        /// </summary>
        public ActionPaneSignPDFSettingViewCommandModel(ViewModel.ViewModelBase viewModel) : base(viewModel)
        {
            _clickCancelButtonCommand = new ModelCommand(ExecuteClickCancelButton, CanExecuteClickCancelButton);
            _clickSaveButtonCommand = new ModelCommand(ExecuteClickSaveButton, CanExecuteClickSaveButton);
            _clickSelectCertificateButtonCommand = new ModelCommand(ExecuteClickSelectCertificateButton, CanExecuteClickSelectCertificateButton);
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
        /// Cancel maps to the view model's back action, not to a separate cancel method.
        /// </summary>
        private void ExecuteClickCancelButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPane.ActionPaneSignPDFSettingViewModel).ClickBackButtonAction();
        }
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
        /// Save only forwards to the view model. Any validation or persistence happens in
        /// ClickSaveButtonAction, not here.
        /// </summary>
        private void ExecuteClickSaveButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPane.ActionPaneSignPDFSettingViewModel).ClickSaveButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSelectCertificateButtonCommand
        {
            get
            {
                return _clickSelectCertificateButtonCommand;
            }
        }

        private bool CanExecuteClickSelectCertificateButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Certificate selection is delegated entirely to the view model. The command parameter is
        /// ignored, so the binding does not need to supply one.
        /// </summary>
        private void ExecuteClickSelectCertificateButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPane.ActionPaneSignPDFSettingViewModel).ClickSelectCertificateButtonAction();
        }
        #endregion ClickSaveButtonCommand
        #endregion Command

    }
}
