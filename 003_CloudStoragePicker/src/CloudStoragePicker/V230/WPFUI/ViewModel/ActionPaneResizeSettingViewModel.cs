using System;
using System.Reflection;
using CloudStoragePicker.V230.WPFUI.Commands;
using CloudStoragePicker.V230.WPFUI.Controls;

namespace CloudStoragePicker.V230.WPFUI.ViewModel
{
    /// <summary>
    /// The settings page of the Resize switch: it slides in when made; Save turns the switch on and Back leaves
    /// it as it was, both sliding back to the page the pane came from.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneResizeSettingViewModel : ActionPaneViewModelBase
    {
        private ActionPaneResizeSettingViewCommandModel _viewModelCommands;
        private readonly Action<bool, EventHandler, bool> _slideAnimation;
        // The page's switch, kept untyped so the view model loads where WPF is absent (tests).
        private readonly object _resizeButton;

        public ActionPaneResizeSettingViewModel(IntPtr owner, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, object resizeButton)
            : base(owner, null, adjustPaneCursor, isAnimation, null)
        {
            _slideAnimation = slideAnimation;
            _resizeButton = resizeButton;
            _slideAnimation(isAnimation, null, true);
        }

        [Obfuscation(Exclude = true)]
        public ActionPaneResizeSettingViewCommandModel ViewModelCommands
        {
            get
            {
                if (_viewModelCommands == null)
                    _viewModelCommands = new ActionPaneResizeSettingViewCommandModel(this);
                return _viewModelCommands;
            }
        }

        public override void ClickBackButtonAction()
        {
            BackToRoot();
        }

        public void ClickSaveButtonAction()
        {
            if (_resizeButton != null)
                TurnOn(_resizeButton);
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
