using System;
using CloudStoragePicker.V220.WPFUI.Controls;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    /// <summary>
    /// Base of the action pane's setting pages (encrypt, PDF, resize...): the page slides in when
    /// made; Back slides it out to the root page, Save also switches the action's toggle on.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ActionPaneSettingViewModelBase : ActionPaneViewModelBase
    {
        private readonly Action<bool, EventHandler, bool> _slideAnimation;
        private readonly ToggleSlider _toggleButton;

        protected ActionPaneSettingViewModelBase(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, ToggleSlider toggleButton)
            : base(owner, callback, adjustPaneCursor, isAnimation, null)
        {
            _slideAnimation = slideAnimation;
            _toggleButton = toggleButton;
            _slideAnimation(isAnimation, null, true);
        }

        public override void ClickBackButtonAction()
        {
            _slideAnimation(IsAnimated, (sender, e) => base.ClickBackButtonAction(), false);
        }

        public virtual void ClickSaveButtonAction()
        {
            if (_toggleButton != null)
                _toggleButton.IsChecked = true;
            ClickBackButtonAction();
        }
    }
}
