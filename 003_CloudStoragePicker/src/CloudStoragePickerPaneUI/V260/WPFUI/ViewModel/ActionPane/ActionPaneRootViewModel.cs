using System;
using CloudStoragePickerPaneUI.V260.WPFUI.Commands.ActionPane;

namespace CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.ActionPane
{
    /// <summary>
    /// The action pane's root page: each button hands its job to the host through the callback
    /// (OnActionButtonClick with the button's wire id); the preview buttons and the pane's hide
    /// button use their own callbacks. The host sets which buttons are enabled.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneRootViewModel : ActionPaneViewModelBase
    {
        private ActionPaneRootViewCommandModel _viewModelCommands;
        private bool _canExecuteClickUnzipToDropdownAction = true;

        public ActionPaneRootViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr)
        {
        }

        public ActionPaneRootViewCommandModel ViewModelCommands
        {
            get
            {
                if (_viewModelCommands == null)
                    _viewModelCommands = new ActionPaneRootViewCommandModel(this);
                return _viewModelCommands;
            }
        }

        /// <summary>
        /// Whether the Unzip To drop-down is enabled; the host sets it with the button's state.
        /// </summary>
        public bool CanExecuteClickUnzipToDropdownAction
        {
            get { return _canExecuteClickUnzipToDropdownAction; }
            set
            {
                if (_canExecuteClickUnzipToDropdownAction != value)
                {
                    _canExecuteClickUnzipToDropdownAction = value;
                    Notify("CanExecuteClickUnzipToDropdownAction");
                }
            }
        }

        private void Click(ActionPaneButtonID id)
        {
            _callback.OnActionButtonClick(id);
        }

        public void ClickUnzipToButtonAction() { Click(ActionPaneButtonID.UnzipButton); }

        public void ClickUnzipToDropdownButtonAction() { Click(ActionPaneButtonID.UnzipToDropdownButton); }

        public void ClickOpenButtonAction() { Click(ActionPaneButtonID.OpenButton); }

        public void ClickCopyMoveToButtonAction() { Click(ActionPaneButtonID.CopyMovetoButton); }

        public void ClickRenameButtonAction() { Click(ActionPaneButtonID.RenameButton); }

        public void ClickDeleteButtonAction() { Click(ActionPaneButtonID.DeleteButton); }

        public void ClickSaveAsButtonAction() { Click(ActionPaneButtonID.SaveAsButton); }

        public void ClickEmailButtonAction() { Click(ActionPaneButtonID.EmailButton); }

        public void ClickInstantMessageButtonAction(object parameter) { Click(ActionPaneButtonID.InstantMessageButton); }

        public void ClickSocialMediaButtonAction(object parameter) { Click(ActionPaneButtonID.SocialMediaButton); }

        public void ClickWindowsCharmsButtonAction() { Click(ActionPaneButtonID.WindowsCharmsButton); }

        public void ClickShareViaClipboardButtonAction() { Click(ActionPaneButtonID.ShareViaClipboardButton); }

        public void ClickNewZipButtonAction() { Click(ActionPaneButtonID.NewZipButton); }

        public void ClickNewZipXButtonAction() { Click(ActionPaneButtonID.NewZipXButton); }

        public void ClickNewLHAButtonAction() { Click(ActionPaneButtonID.NewLHAButton); }

        public void ClickNewBackupButtonAction() { Click(ActionPaneButtonID.NewBackupButton); }

        public void ClickNewPDFButtonAction() { Click(ActionPaneButtonID.NewPdfButton); }

        public void ClickOpenQuavotorFileButtonAction() { Click(ActionPaneButtonID.OpenQuavotorFileButton); }

        public void ClickOpenFavoritesButtonAction() { Click(ActionPaneButtonID.OpenFavorites); }

        public void ClickOpenBackupButtonAction() { Click(ActionPaneButtonID.OpenBackupButton); }

        public void ClickOpenPDFButtonAction() { Click(ActionPaneButtonID.OpenPdfExpressButton); }

        public void ClickOpenImageButtonAction() { Click(ActionPaneButtonID.OpenImageManagerButton); }

        /// <summary>
        /// V260's button ids have none for SMS; the host offers no V260 command for it.
        /// </summary>
        public void ClickSMSButtonAction(object parameter)
        {
        }

        /// <summary>
        /// V260's button ids have none for My Contacts; the host offers no V260 command for it.
        /// </summary>
        public void ClickMyContactsButtonAction()
        {
        }

        /// <summary>
        /// Shows the next (true) or previous (false) file in the preview.
        /// </summary>
        public void ClickPreviewChangeButtonAction(bool next)
        {
            _callback.OnActionPanePreviewSelectChange(next ? 1 : 0);
        }

        public void ClickMaximizePreviewButtonAction(bool expand)
        {
            _callback.OnActionPreviewButton(expand);
        }

        public void ClickExpandPreviewButtonAction(bool expand)
        {
            _callback.OnExpandPreviewButton(expand);
        }

        public void ClickHideActionPaneExecuteAction()
        {
            _callback.OnActionPaneHideButton();
        }
    }
}
