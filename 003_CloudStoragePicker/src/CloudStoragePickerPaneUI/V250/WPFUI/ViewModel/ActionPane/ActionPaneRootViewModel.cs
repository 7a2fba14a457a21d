using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CloudStoragePickerPaneUI.V250.WPFUI.Commands.ActionPane;
using CloudStoragePickerPaneUI.V250.WPFUI.View.ActionPane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.ActionPane
{
    /// <summary>
    /// The action pane's root page (see ActionPaneRootOptionsViewModelCore): its share buttons open
    /// the share pages, its Sign PDF and Watermark items their setting pages; the preview buttons
    /// and the pane's hide button use their own callbacks.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneRootViewModel : ActionPaneRootOptionsViewModelCore<IWpfCallback, IWpfNotificationManager, ActionPaneButtonID>
    {
        private ActionPaneRootViewCommandModel _viewModelCommands;
        private bool _showAllConvert;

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

        protected override void OnActionButtonClick(ActionPaneButtonID id)
        {
            _callback.OnActionButtonClick(id);
        }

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

        public void ClickCombinePDFMenuItemAction() { Click(ActionPaneButtonID.CombinePDFButton); }

        public void ClickSignPDFMenuItemAction() { Click(ActionPaneButtonID.SignPDFButton); }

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
