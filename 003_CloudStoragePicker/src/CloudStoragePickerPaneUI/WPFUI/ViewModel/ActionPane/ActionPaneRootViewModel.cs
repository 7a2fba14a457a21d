using System;
using CloudStoragePickerPaneUI.WPFUI.Commands.ActionPane;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane
{
    /// <summary>
    /// The action pane's first page (see ActionPaneRootViewModelCore). A button hands its job to
    /// the host: OnActionButtonClick with the button's id, or the preview and hide callbacks. The
    /// host enables the buttons and, for a share to IM or social media, answers by opening the
    /// share page (PaneHost).
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneRootViewModel : ActionPaneRootViewModelCore<IWpfCallback, IWpfNotificationManager, ActionPaneButtonID>
    {
        private ActionPaneRootViewCommandModel _viewModelCommands;
        private bool _isScanCommandExecuting;

        public ActionPaneRootViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr)
        {
        }

        public ActionPaneRootViewCommandModel ViewModelCommands
        {
            get { return _viewModelCommands ?? (_viewModelCommands = new ActionPaneRootViewCommandModel(this)); }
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

        protected override void OnActionButtonClick(ActionPaneButtonID id) => _callback.OnActionButtonClick(id);

        public void ClickInstantMessageButtonAction(object parameter) => OnActionButtonClick(ActionPaneButtonID.InstantMessageButton);
        public void ClickSocialMediaButtonAction(object parameter) => OnActionButtonClick(ActionPaneButtonID.SocialMediaButton);
        public void ClickNewZipButtonAction() => OnActionButtonClick(ActionPaneButtonID.NewZipButton);
        public void ClickNewZipXButtonAction() => OnActionButtonClick(ActionPaneButtonID.NewZipXButton);
        public void ClickNewLHAButtonAction() => OnActionButtonClick(ActionPaneButtonID.NewLHAButton);
        public void ClickNewBackupButtonAction() => OnActionButtonClick(ActionPaneButtonID.NewBackupButton);
        public void ClickNewPDFButtonAction() => OnActionButtonClick(ActionPaneButtonID.NewPdfButton);
        public void ClickOpenQuavotorFileButtonAction() => OnActionButtonClick(ActionPaneButtonID.OpenQuavotorFileButton);
        public void ClickOpenFavoritesButtonAction() => OnActionButtonClick(ActionPaneButtonID.OpenFavorites);
        public void ClickOpenBackupButtonAction() => OnActionButtonClick(ActionPaneButtonID.OpenBackupButton);
        public void ClickOpenPDFButtonAction() => OnActionButtonClick(ActionPaneButtonID.OpenPdfExpressButton);
        public void ClickOpenImageButtonAction() => OnActionButtonClick(ActionPaneButtonID.OpenImageManagerButton);

        /// <summary>
        /// Scan and SafeShare (as SMS and My Contacts) have no button id in this version's host
        /// contract (ActionPaneButtonID) nor a callback, so their clicks reach no host command (as
        /// in the glue, a member with no id sends nothing). The host shows or hides them by message.
        /// </summary>
        public void ClickScanButtonAction() { }
        public void ClickSafeShareButtonAction() { }

        public void ClickPreviewChangeButtonAction(bool next) => _callback.OnActionPanePreviewSelectChange(next ? 1 : 0);
        public void ClickMaximizePreviewButtonAction(bool expand) => _callback.OnActionPreviewButton(expand);
        public void ClickExpandPreviewButtonAction(bool expand) => _callback.OnExpandPreviewButton(expand);
        public void ClickHideActionPaneExecuteAction() => _callback.OnActionPaneHideButton();
    }
}
