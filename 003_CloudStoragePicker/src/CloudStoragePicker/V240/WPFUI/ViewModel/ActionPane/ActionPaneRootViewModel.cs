using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CloudStoragePicker.V240.WPFUI.Commands.ActionPane;
using CloudStoragePicker.V240.WPFUI.View.ActionPane;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.ActionPane
{
    /// <summary>
    /// The 2.40 action pane's root page. Its buttons are the host's jobs (OnActionButtonClick with
    /// the button's id); a transform of the menu is asked of the host as an option click, and when
    /// the host answers that its settings are wanted the pane shows the transform's setting page.
    /// The preview buttons and the pane's hide button have callbacks of their own.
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
            get { return _viewModelCommands ?? (_viewModelCommands = new ActionPaneRootViewCommandModel(this)); }
        }

        /// <summary>
        /// Whether the Unzip To drop-down can be used; the host sets it with the button's state.
        /// </summary>
        public bool CanExecuteClickUnzipToDropdownAction
        {
            get { return _canExecuteClickUnzipToDropdownAction; }
            set
            {
                _canExecuteClickUnzipToDropdownAction = value;
                Notify("CanExecuteClickUnzipToDropdownAction");
            }
        }

        public void ClickUnzipToButtonAction() => _callback.OnActionButtonClick(ActionPaneButtonID.UnzipButton);
        public void ClickUnzipToDropdownButtonAction() => _callback.OnActionButtonClick(ActionPaneButtonID.UnzipToDropdownButton);
        public void ClickOpenButtonAction() => _callback.OnActionButtonClick(ActionPaneButtonID.OpenButton);
        public void ClickCopyMoveToButtonAction() => _callback.OnActionButtonClick(ActionPaneButtonID.CopyMovetoButton);
        public void ClickRenameButtonAction() => _callback.OnActionButtonClick(ActionPaneButtonID.RenameButton);
        public void ClickDeleteButtonAction() => _callback.OnActionButtonClick(ActionPaneButtonID.DeleteButton);
        public void ClickSaveAsButtonAction() => _callback.OnActionButtonClick(ActionPaneButtonID.SaveAsButton);
        public void ClickEmailButtonAction() => _callback.OnActionButtonClick(ActionPaneButtonID.EmailButton);
        public void ClickWindowsCharmsButtonAction() => _callback.OnActionButtonClick(ActionPaneButtonID.WindowsCharmsButton);
        public void ClickShareViaClipboardButtonAction() => _callback.OnActionButtonClick(ActionPaneButtonID.ShareViaClipboardButton);
        public void ClickApplyMenuItemAction() => _callback.OnActionButtonClick(ActionPaneButtonID.ApplyToFilesButton);

        public void ClickEncryptMenuItemAction() => Transform(ActionPaneButtonID.EncryptButton);
        public void ClickPDFMenuItemAction() => Transform(ActionPaneButtonID.PDFButton);
        public void ClickCombinePDFMenuItemAction() => Transform(ActionPaneButtonID.CombinePDFButton);
        public void ClickWatermarkMenuItemAction() => Transform(ActionPaneButtonID.WatermarkButton);
        public void ClickResizeMenuItemAction() => Transform(ActionPaneButtonID.ResizeButton);
        public void ClickConvertMenuItemAction() => Transform(ActionPaneButtonID.ConvertPhotosButton);
        public void ClickRemoveMenuItemAction() => Transform(ActionPaneButtonID.RemovePeronalDataButton);

        public void ClickInstantMessageButtonAction(object parameter) => _callback.OnActionButtonClick(ActionPaneButtonID.InstantMessageButton);
        public void ClickSocialMediaButtonAction(object parameter) => _callback.OnActionButtonClick(ActionPaneButtonID.SocialMediaButton);

        /// <summary>
        /// 2.40 has no SMS share of its own: the host's ids and callbacks name none.
        /// </summary>
        public void ClickSMSButtonAction(object parameter)
        {
        }

        /// <summary>
        /// The contacts button shows its drop-down menu only (the host has no command for it).
        /// </summary>
        public void ClickMyContactsButtonAction()
        {
        }

        /// <summary>
        /// Opens the options menu under its button.
        /// </summary>
        public void ClickOptionsButtonAction(Button button, ContextMenu contextMenu)
        {
            contextMenu.PlacementTarget = button;
            contextMenu.Placement = PlacementMode.Bottom;
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Previews the next (true) or previous (false) item of the file list.
        /// </summary>
        public void ClickPreviewChangeButtonAction(bool next) => _callback.OnActionPanePreviewSelectChange(next ? 1 : -1);
        public void ClickMaximizePreviewButtonAction(bool expand) => _callback.OnActionPreviewButton(expand);
        public void ClickExpandPreviewButtonAction(bool expand) => _callback.OnExpandPreviewButton(expand);
        public void ClickHideActionPaneExecuteAction() => _callback.OnActionPaneHideButton();

        /// <summary>
        /// The host runs the transform; it answers true when the transform's settings are to be
        /// asked first, and the setting page is shown.
        /// </summary>
        private void Transform(ActionPaneButtonID id)
        {
            if (_callback.OnOptionButtonClick(id))
                OpenSetting(id);
        }

        private void OpenSetting(ActionPaneButtonID id)
        {
            var page = ActionPanePageView.Setting(id, _owner, _callback, IsAnimated);
            if (page != null && NavigationService != null)
                NavigationService.Navigate(page);
        }

        /// <summary>
        /// Shows the share page of the host's file (to social media or instant messaging), when
        /// the notification manager is there and enabled.
        /// </summary>
        public void ShowSharePage(bool socialMedia, string shareFilePath)
        {
            if (NavigationService != null && _ntfMgr != null && _ntfMgr.IsEnable())
                NavigationService.Navigate(ActionPanePageView.Share(socialMedia, _owner, _callback, IsAnimated, _ntfMgr, shareFilePath));
        }
    }
}
