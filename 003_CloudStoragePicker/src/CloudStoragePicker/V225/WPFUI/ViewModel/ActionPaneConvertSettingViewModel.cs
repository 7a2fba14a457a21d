using System;
using System.Reflection;
using CloudStoragePicker.V225.WPFUI.Commands;
using CloudStoragePicker.V225.WPFUI.Controls;

namespace CloudStoragePicker.V225.WPFUI.ViewModel
{
    /// <summary>
    /// The settings page of the Convert photos switch: it slides in when made; Save turns the switch on and Back leaves
    /// it as it was, both sliding back to the page the pane came from.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneConvertSettingViewModel : ActionPaneViewModelBase
    {
        private ActionPaneConvertSettingViewCommandModel _viewModelCommands;
        private readonly Action<bool, EventHandler, bool> _slideAnimation;
        // The page's switch, kept untyped so the view model loads where WPF is absent (tests).
        private readonly object _convertButton;

        public ActionPaneConvertSettingViewModel(IntPtr owner, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, object convertButton)
            : base(owner, null, adjustPaneCursor, isAnimation, null)
        {
            _slideAnimation = slideAnimation;
            _convertButton = convertButton;
            _slideAnimation(isAnimation, null, true);
        }

        [Obfuscation(Exclude = true)]
        public ActionPaneConvertSettingViewCommandModel ViewModelCommands
        {
            get
            {
                if (_viewModelCommands == null)
                    _viewModelCommands = new ActionPaneConvertSettingViewCommandModel(this);
                return _viewModelCommands;
            }
        }

        public override void ClickBackButtonAction()
        {
            BackToRoot();
        }

        public void ClickSaveButtonAction()
        {
            if (_convertButton != null)
                TurnOn(_convertButton);
            BackToRoot();
        }

        private static void TurnOn(object toggle)
        {
            ((ToggleSlider)toggle).IsChecked = true;
        }

        private void BackToRoot()
        {
            if (HasNavigationService)
                _slideAnimation(IsAnimated, GoBack, false);
        }
    }
}
