using System;
using System.Reflection;
using CloudStoragePicker.V225.WPFUI.Commands;
using CloudStoragePicker.V225.WPFUI.Controls;

namespace CloudStoragePicker.V225.WPFUI.ViewModel
{
    /// <summary>
    /// The settings page of the Convert to PDF switch: it slides in when made; Save turns the switch on and Back leaves
    /// it as it was, both sliding back to the page the pane came from.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPanePDFSettingViewModel : ActionPaneViewModelBase
    {
        private ActionPanePDFSettingViewCommandModel _viewModelCommands;
        private readonly Action<bool, EventHandler, bool> _slideAnimation;
        private readonly ToggleSlider _pdfButton;

        public ActionPanePDFSettingViewModel(IntPtr owner, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, ToggleSlider pdfButton)
            : base(owner, null, adjustPaneCursor, isAnimation, null)
        {
            _slideAnimation = slideAnimation;
            _pdfButton = pdfButton;
            _slideAnimation(isAnimation, null, true);
        }

        [Obfuscation(Exclude = true)]
        public ActionPanePDFSettingViewCommandModel ViewModelCommands
        {
            get
            {
                if (_viewModelCommands == null)
                    _viewModelCommands = new ActionPanePDFSettingViewCommandModel(this);
                return _viewModelCommands;
            }
        }

        public override void ClickBackButtonAction()
        {
            BackToRoot();
        }

        public void ClickSaveButtonAction()
        {
            if (_pdfButton != null)
                _pdfButton.IsChecked = true;
            BackToRoot();
        }

        private void BackToRoot()
        {
            if (NavigationService != null)
            {
                _slideAnimation(IsAnimated, delegate (object sender, EventArgs e)
                {
                    if (NavigationService.CanGoBack)
                        NavigationService.GoBack();
                }, false);
            }
        }
    }
}
