using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CloudStoragePickerPaneUI.V250.WPFUI.Commands.ActionPane;
using CloudStoragePickerPaneUI.V250.WPFUI.View.ActionPane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.ActionPane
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
        private bool _showAllConvert;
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
        /// Whether the convert group shows all its buttons (the More button toggles it).
        /// </summary>
        public bool ShowAllConvert
        {
            get { return _showAllConvert; }
            set
            {
                if (_showAllConvert != value)
                {
                    _showAllConvert = value;
                    Notify("ShowAllConvert");
                }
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

        /// <summary>
        /// Sharing by instant message and to social media opens their pages (the providers are the
        /// host's notification manager's); without the pane's navigation the host is asked.
        /// </summary>
        public void ClickInstantMessageButtonAction(object parameter)
        {
            var page = new ActionPaneShareIMView();
            page.DataContext = new ActionPaneShareIMViewModel(_owner, _callback, _adjustPaneCursor, IsAnimated, _ntfMgr, null) { Dispatcher = Dispatcher };
            Open(page, ActionPaneButtonID.InstantMessageButton);
        }

        public void ClickSocialMediaButtonAction(object parameter)
        {
            var page = new ActionPaneShareSMView();
            page.DataContext = new ActionPaneShareSMViewModel(_owner, _callback, _adjustPaneCursor, IsAnimated, _ntfMgr, NoAnimation, false, null) { Dispatcher = Dispatcher };
            Open(page, ActionPaneButtonID.SocialMediaButton);
        }

        /// <summary>
        /// The settings pages of Sign PDF and Watermark (opened from the options menu).
        /// </summary>
        public void OpenSignPDFSettingAction()
        {
            var page = new ActionPaneSignPDFSettingView();
            page.DataContext = new ActionPaneSignPDFSettingViewModel(_owner, _adjustPaneCursor, IsAnimated, NoAnimation, null, page) { Dispatcher = Dispatcher };
            page.Loaded += (sender, e) => ((ActionPaneViewModelCore)page.DataContext).NavigationService = page.NavigationService;
            Open(page, ActionPaneButtonID.SignPDFButton);
        }

        public void OpenWatermarkSettingAction()
        {
            var page = new ActionPaneWatermarkSettingView();
            page.DataContext = new ActionPaneWatermarkSettingViewModel(_owner, _adjustPaneCursor, IsAnimated) { Dispatcher = Dispatcher };
            Open(page, ActionPaneButtonID.WatermarkButton);
        }

        private void Open(Page page, ActionPaneButtonID id)
        {
            if (NavigationService != null)
                NavigationService.Navigate(page);
            else
                Click(id);
        }

        public void ClickWindowsCharmsButtonAction() { Click(ActionPaneButtonID.WindowsCharmsButton); }

        public void ClickShareViaClipboardButtonAction() { Click(ActionPaneButtonID.ShareViaClipboardButton); }

        public void ClickEncryptMenuItemAction() { Click(ActionPaneButtonID.EncryptButton); }

        public void ClickPDFMenuItemAction() { Click(ActionPaneButtonID.PDFButton); }

        public void ClickCombinePDFMenuItemAction() { Click(ActionPaneButtonID.CombinePDFButton); }

        public void ClickSignPDFMenuItemAction() { Click(ActionPaneButtonID.SignPDFButton); }

        public void ClickWatermarkMenuItemAction() { Click(ActionPaneButtonID.WatermarkButton); }

        public void ClickResizeMenuItemAction() { Click(ActionPaneButtonID.ResizeButton); }

        public void ClickConvertMenuItemAction() { Click(ActionPaneButtonID.ConvertPhotosButton); }

        public void ClickRemoveMenuItemAction() { Click(ActionPaneButtonID.RemovePeronalDataButton); }

        public void ClickApplyMenuItemAction() { Click(ActionPaneButtonID.ApplyToFilesButton); }

        /// <summary>
        /// V250's button ids have none for SMS; the host offers no V250 command for it.
        /// </summary>
        public void ClickSMSButtonAction(object parameter)
        {
        }

        /// <summary>
        /// V250's button ids have none for My Contacts; the host offers no V250 command for it.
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
