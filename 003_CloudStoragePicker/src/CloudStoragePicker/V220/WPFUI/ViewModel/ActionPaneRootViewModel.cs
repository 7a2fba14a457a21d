using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CloudStoragePicker.V220.WPFUI.Commands;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    /// <summary>
    /// The action pane's root page: each button and each item of the options menu hands its job to
    /// the host (OnActionButtonClick with the button's id); the preview buttons use their own
    /// callbacks. The host sets whether the Unzip To drop-down is enabled.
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

        public void ClickShareViaClipboardButtonAction() { Click(ActionPaneButtonID.ShareViaClipboardButton); }

        public void ClickEncryptMenuItemAction() { Click(ActionPaneButtonID.EncryptButton); }

        public void ClickPDFMenuItemAction() { Click(ActionPaneButtonID.PDFButton); }

        public void ClickWatermarkMenuItemAction() { Click(ActionPaneButtonID.WatermarkButton); }

        public void ClickResizeMenuItemAction() { Click(ActionPaneButtonID.ResizeButton); }

        public void ClickConvertMenuItemAction() { Click(ActionPaneButtonID.ConvertPhotosButton); }

        public void ClickRemoveMenuItemAction() { Click(ActionPaneButtonID.RemovePeronalDataButton); }

        public void ClickApplyMenuItemAction() { Click(ActionPaneButtonID.ApplyToFilesButton); }

        /// <summary>
        /// The 2.20 button ids have none for SMS; the host offers no 2.20 command for it.
        /// </summary>
        public void ClickSMSButtonAction(object parameter)
        {
        }

        /// <summary>
        /// The 2.20 button ids have none for My Contacts; the host offers no 2.20 command for it.
        /// </summary>
        public void ClickMyContactsButtonAction()
        {
        }

        /// <summary>
        /// Opens the options menu (encrypt, PDF, watermark...) under its button.
        /// </summary>
        public void ClickOptionsButtonAction(Button button, ContextMenu contextMenu)
        {
            contextMenu.PlacementTarget = button;
            contextMenu.Placement = PlacementMode.Bottom;
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Shows the next (true) or previous (false) file in the preview.
        /// </summary>
        public void ClickPreviewChangeButtonAction(bool next)
        {
            _callback.OnActionPanePreviewSelectChange(next);
        }

        public void ClickMaximizePreiviewButtonAction(bool expand)
        {
            _callback.OnActionPreviewButton(expand);
        }
    }
}
