using System;
using System.Windows;
using CloudStoragePicker.V215.WPFUI.Controls;
using CloudStoragePicker.V215.WPFUI.View;

namespace CloudStoragePicker.V215.WPFUI.ViewModel
{
    /// <summary>
    /// The 2.15 action pane's root page: its transform switches (encrypt, resize, PDF, watermark)
    /// open their setting pages, and the host is told when a switch changes; the preview asks its
    /// host to keep or drop changes through OnCheckPreviewChanges.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneRootViewModel : ActionPaneViewModelBase
    {
        private readonly ISlideScrollBarNotifier _slideScrollBarNotifier;
        private ToggleSlider _encryptButton;
        private ToggleSlider _pdfButton;
        private ToggleSlider _resizeButton;
        private ToggleSlider _watermarkButton;
        private bool _isEnableEncrypt = true;

        public ActionPaneRootViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr, ISlideScrollBarNotifier slideScrollBarNotifier)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr)
        {
            _slideScrollBarNotifier = slideScrollBarNotifier;
        }

        /// <summary>
        /// Raised before the preview goes: whether its changes are dropped or kept.
        /// </summary>
        public event CheckPreviewChanges OnCheckPreviewChanges;

        public ToggleSlider EncryptButton
        {
            get { return _encryptButton; }
            set { _encryptButton = Join(value, ActionPaneButtonID.EncryptButton, OpenEncryptSetting); _encryptButton.IsEnabled = _isEnableEncrypt; }
        }

        public ToggleSlider PDFButton
        {
            get { return _pdfButton; }
            set { _pdfButton = Join(value, ActionPaneButtonID.PDFButton, OpenPDFSetting); }
        }

        public ToggleSlider ResizeButton
        {
            get { return _resizeButton; }
            set { _resizeButton = Join(value, ActionPaneButtonID.ResizeButton, OpenResizeSetting); }
        }

        public ToggleSlider WatermarkButton
        {
            get { return _watermarkButton; }
            set { _watermarkButton = Join(value, ActionPaneButtonID.WatermarkButton, null); }
        }

        /// <summary>
        /// Whether the encrypt switch may be used (not when the policy always encrypts).
        /// </summary>
        public bool IsEnableEncrypt
        {
            get { return _isEnableEncrypt; }
            set
            {
                _isEnableEncrypt = value;
                if (_encryptButton != null)
                    _encryptButton.IsEnabled = value;
                Notify("IsEnableEncrypt");
            }
        }

        /// <summary>
        /// Asks the preview to keep (false) or drop (true) its pending changes.
        /// </summary>
        public void CheckPreview(bool ignoreChanges)
        {
            var handler = OnCheckPreviewChanges;
            if (handler != null)
                handler(this, new PreviewChangesEventArgs(ignoreChanges));
        }

        /// <summary>
        /// A switch tells the host its new state; switching one on opens its setting page.
        /// </summary>
        private ToggleSlider Join(ToggleSlider button, ActionPaneButtonID id, Action openSetting)
        {
            return ActionPaneSwitch.Join(button, state => _callback.OnActionButtonStateChange(id, state), () =>
            {
                if (openSetting != null && NavigationService != null)
                    openSetting();
            });
        }

        /// <summary>
        /// A share button: by instant message or to social media the share page opens (its services
        /// and contacts are the notification manager's; the social media page is V220's); the other
        /// ways are the host's.
        /// </summary>
        public void ClickShareButton(ActionPaneButtonID id)
        {
            if (NavigationService == null || (id != ActionPaneButtonID.InstantMessageButton && id != ActionPaneButtonID.SocialMediaButton))
            {
                _callback.OnActionButtonClick(id);
                return;
            }
            if (id == ActionPaneButtonID.SocialMediaButton)
            {
                var socialMediaPage = new V220.WPFUI.View.ActionPaneShareSMView();
                socialMediaPage.InitDataContext(_owner, _callback, IsAnimated, _ntfMgr);
                NavigationService.Navigate(socialMediaPage);
                return;
            }
            var page = new ActionPaneShareIMView();
            page.InitDataContext(_owner, _callback, IsAnimated, _ntfMgr);
            NavigationService.Navigate(page);
        }

        private void OpenEncryptSetting()
        {
            var page = new ActionPaneEncryptSettingView();
            page.InitDataContext(_slideScrollBarNotifier, _owner, _callback, IsAnimated, _encryptButton);
            NavigationService.Navigate(page);
        }

        private void OpenPDFSetting()
        {
            var page = new ActionPanePDFSettingView();
            page.InitDataContext(_slideScrollBarNotifier, _owner, IsAnimated, _pdfButton);
            NavigationService.Navigate(page);
        }

        private void OpenResizeSetting()
        {
            var page = new ActionPaneResizeSettingView();
            page.InitDataContext(_slideScrollBarNotifier, _owner, IsAnimated, _resizeButton);
            NavigationService.Navigate(page);
        }
    }
}
