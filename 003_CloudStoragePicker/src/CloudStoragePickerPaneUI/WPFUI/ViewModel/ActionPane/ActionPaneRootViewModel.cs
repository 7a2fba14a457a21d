using System;
using CloudStoragePickerPaneUI.WPFUI.Commands.ActionPane;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane
{
    /// <summary>
    /// The action pane's first page. A button hands its job to the host: OnActionButtonClick with
    /// the button's id, or the preview and hide callbacks. The host enables the buttons and, for
    /// a share to IM or social media, answers by opening the share page (PaneHost).
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneRootViewModel : ActionPaneViewModelBase
    {
        private ActionPaneRootViewCommandModel _viewModelCommands;
        private bool _canUnzipToDropdown = true;
        private bool _isScanCommandExecuting;

        public ActionPaneRootViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr)
        {
        }

        public ActionPaneRootViewCommandModel ViewModelCommands
        {
            get { return _viewModelCommands ?? (_viewModelCommands = new ActionPaneRootViewCommandModel(this)); }
        }

        public bool CanExecuteClickUnzipToDropdownAction
        {
            get { return _canUnzipToDropdown; }
            set
            {
                if (_canUnzipToDropdown == value)
                    return;
                _canUnzipToDropdown = value;
                Notify("CanExecuteClickUnzipToDropdownAction");
            }
        }

        /// <summary>
        /// True while a scan started from the pane runs (the host clears it by message); the Scan
        /// button stays disabled meanwhile.
        /// </summary>
        public bool IsScanCommandExecuting
        {
            get { return _isScanCommandExecuting; }
            set
            {
                if (_isScanCommandExecuting == value)
                    return;
                _isScanCommandExecuting = value;
                Notify("IsScanCommandExecuting");
            }
        }

        private void Click(ActionPaneButtonID id) => _callback.OnActionButtonClick(id);

        public void ClickUnzipToButtonAction() => Click(ActionPaneButtonID.UnzipButton);
        public void ClickUnzipToDropdownButtonAction() => Click(ActionPaneButtonID.UnzipToDropdownButton);
        public void ClickOpenButtonAction() => Click(ActionPaneButtonID.OpenButton);
        public void ClickCopyMoveToButtonAction() => Click(ActionPaneButtonID.CopyMovetoButton);
        public void ClickRenameButtonAction() => Click(ActionPaneButtonID.RenameButton);
        public void ClickDeleteButtonAction() => Click(ActionPaneButtonID.DeleteButton);
        public void ClickSaveAsButtonAction() => Click(ActionPaneButtonID.SaveAsButton);
        public void ClickEmailButtonAction() => Click(ActionPaneButtonID.EmailButton);
        public void ClickInstantMessageButtonAction(object parameter) => Click(ActionPaneButtonID.InstantMessageButton);
        public void ClickSocialMediaButtonAction(object parameter) => Click(ActionPaneButtonID.SocialMediaButton);
        public void ClickShareViaClipboardButtonAction() => Click(ActionPaneButtonID.ShareViaClipboardButton);
        public void ClickNewZipButtonAction() => Click(ActionPaneButtonID.NewZipButton);
        public void ClickNewZipXButtonAction() => Click(ActionPaneButtonID.NewZipXButton);
        public void ClickNewLHAButtonAction() => Click(ActionPaneButtonID.NewLHAButton);
        public void ClickNewBackupButtonAction() => Click(ActionPaneButtonID.NewBackupButton);
        public void ClickNewPDFButtonAction() => Click(ActionPaneButtonID.NewPdfButton);
        public void ClickOpenQuavotorFileButtonAction() => Click(ActionPaneButtonID.OpenQuavotorFileButton);
        public void ClickOpenFavoritesButtonAction() => Click(ActionPaneButtonID.OpenFavorites);
        public void ClickOpenBackupButtonAction() => Click(ActionPaneButtonID.OpenBackupButton);
        public void ClickOpenPDFButtonAction() => Click(ActionPaneButtonID.OpenPdfExpressButton);
        public void ClickOpenImageButtonAction() => Click(ActionPaneButtonID.OpenImageManagerButton);

        /// <summary>
        /// Scan, SafeShare, SMS and My Contacts have no button id in this version's host contract
        /// (ActionPaneButtonID) nor a callback, so their clicks reach no host command (as in the
        /// glue, a member with no id sends nothing). The host shows or hides them by message.
        /// </summary>
        public void ClickScanButtonAction() { }
        public void ClickSafeShareButtonAction() { }
        public void ClickSMSButtonAction(object parameter) { }
        public void ClickMyContactsButtonAction() { }

        public void ClickPreviewChangeButtonAction(bool next) => _callback.OnActionPanePreviewSelectChange(next ? 1 : 0);
        public void ClickMaximizePreviewButtonAction(bool expand) => _callback.OnActionPreviewButton(expand);
        public void ClickExpandPreviewButtonAction(bool expand) => _callback.OnExpandPreviewButton(expand);
        public void ClickHideActionPaneExecuteAction() => _callback.OnActionPaneHideButton();
    }
}
