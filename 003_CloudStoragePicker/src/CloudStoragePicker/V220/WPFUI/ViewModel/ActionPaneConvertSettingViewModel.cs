using System;
using CloudStoragePicker.V220.WPFUI.Commands;
using CloudStoragePicker.V220.WPFUI.Controls;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    /// <summary>
    /// The action pane's Convert settings page.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneConvertSettingViewModel : ActionPaneSettingViewModelBase
    {
        private ActionPaneConvertSettingViewCommandModel _viewModelCommands;

        /// <summary>
        /// The page's commands (Back, Save...) its buttons bind.
        /// </summary>
        public ActionPaneConvertSettingViewCommandModel ViewModelCommands
        {
            get
            {
                if (_viewModelCommands == null)
                    _viewModelCommands = new ActionPaneConvertSettingViewCommandModel(this);
                return _viewModelCommands;
            }
        }

        public ActionPaneConvertSettingViewModel(IntPtr owner, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, ToggleSlider toggleButton)
            : base(owner, null, adjustPaneCursor, isAnimation, slideAnimation, toggleButton)
        {
        }
    }
}
