/*
 * Most buttons come down to one ActionPaneButtonID. Each Click…Action passes its id to
 * OnActionButtonClick, which forwards it unchanged to the host callback's OnActionButtonClick, so
 * adding such a button takes a new id and a one-line action. The preview and hide buttons skip the
 * id and call their own callback methods directly. ViewModelCommands builds its command model over
 * this instance on first read and returns that same object afterwards.
 */
using System;
using CloudStoragePickerPaneUI.V260.WPFUI.Commands.ActionPane;

namespace CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.ActionPane
{
    /// <summary>
    /// The action pane's root page (see ActionPaneRootViewModelCore) with this version's buttons
    /// (share, new and open an archive, a PDF, an image...), each handing its job to the host by
    /// its wire id; the preview buttons and the pane's hide button use their own callbacks.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneRootViewModel : ActionPaneRootViewModelCore<IWpfCallback, IWpfNotificationManager, ActionPaneButtonID>
    {
        /// <summary>
        /// Stays null until ViewModelCommands is first read.
        /// </summary>
        private ActionPaneRootViewCommandModel _viewModelCommands;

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
        /// The base's button clicks land here, so this is the only place that hands an id to the
        /// host.
        /// </summary>
        protected override void OnActionButtonClick(ActionPaneButtonID id)
        {
            _callback.OnActionButtonClick(id);
        }

        public void ClickInstantMessageButtonAction(object parameter) { OnActionButtonClick(ActionPaneButtonID.InstantMessageButton); }

        public void ClickSocialMediaButtonAction(object parameter) { OnActionButtonClick(ActionPaneButtonID.SocialMediaButton); }

        public void ClickWindowsCharmsButtonAction() { OnActionButtonClick(ActionPaneButtonID.WindowsCharmsButton); }

        public void ClickNewZipButtonAction() { OnActionButtonClick(ActionPaneButtonID.NewZipButton); }

        public void ClickNewZipXButtonAction() { OnActionButtonClick(ActionPaneButtonID.NewZipXButton); }

        public void ClickNewLHAButtonAction() { OnActionButtonClick(ActionPaneButtonID.NewLHAButton); }

        public void ClickNewBackupButtonAction() { OnActionButtonClick(ActionPaneButtonID.NewBackupButton); }

        public void ClickNewPDFButtonAction() { OnActionButtonClick(ActionPaneButtonID.NewPdfButton); }

        /// <summary>
        /// Every Click…ButtonAction that follows differs only in the id it sends; the host decides
        /// what each id does.
        /// </summary>
        public void ClickOpenQuavotorFileButtonAction() { OnActionButtonClick(ActionPaneButtonID.OpenQuavotorFileButton); }

        public void ClickOpenFavoritesButtonAction() { OnActionButtonClick(ActionPaneButtonID.OpenFavorites); }

        public void ClickOpenBackupButtonAction() { OnActionButtonClick(ActionPaneButtonID.OpenBackupButton); }

        /// <summary>
        /// Note that the action is named for PDF but sends OpenPdfExpressButton.
        /// </summary>
        public void ClickOpenPDFButtonAction() { OnActionButtonClick(ActionPaneButtonID.OpenPdfExpressButton); }

        /// <summary>
        /// Note that the action is named for images but sends OpenImageManagerButton.
        /// </summary>
        public void ClickOpenImageButtonAction() { OnActionButtonClick(ActionPaneButtonID.OpenImageManagerButton); }

        /// <summary>
        /// Shows the next (true) or previous (false) file in the preview.
        /// </summary>
        public void ClickPreviewChangeButtonAction(bool next)
        {
            // The host takes an int: next sends 1 and previous sends 0, so
            // ClickPreviewChangeButtonAction(true) calls OnActionPanePreviewSelectChange(1).
            _callback.OnActionPanePreviewSelectChange(next ? 1 : 0);
        }

        /// <summary>
        /// The expand flag is passed through unchanged, as it is in ClickExpandPreviewButtonAction
        /// below.
        /// </summary>
        public void ClickMaximizePreviewButtonAction(bool expand)
        {
            _callback.OnActionPreviewButton(expand);
        }

        public void ClickExpandPreviewButtonAction(bool expand)
        {
            _callback.OnExpandPreviewButton(expand);
        }

        /// <summary>
        /// Hiding the pane is left entirely to the host; the view model keeps no state about it.
        /// </summary>
        public void ClickHideActionPaneExecuteAction()
        {
            _callback.OnActionPaneHideButton();
        }
    }
}
