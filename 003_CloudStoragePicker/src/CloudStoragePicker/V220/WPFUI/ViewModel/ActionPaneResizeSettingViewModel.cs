using System;
using CloudStoragePicker.V220.WPFUI.Commands;
using CloudStoragePicker.V220.WPFUI.Controls;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    /// <summary>
    /// The action pane's Resize settings page.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneResizeSettingViewModel : ActionPaneSettingViewModelBase
    {
        private ActionPaneResizeSettingViewCommandModel _viewModelCommands;

        /// <summary>
        /// The page's commands (Back, Save...) its buttons bind.
        /// </summary>
        public ActionPaneResizeSettingViewCommandModel ViewModelCommands
        {
            get
            {
                if (_viewModelCommands == null)
                    _viewModelCommands = new ActionPaneResizeSettingViewCommandModel(this);
                return _viewModelCommands;
            }
        }

        public ActionPaneResizeSettingViewModel(IntPtr owner, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, ToggleSlider toggleButton)
            : base(owner, null, adjustPaneCursor, isAnimation, slideAnimation, toggleButton)
        {
        }
    }
}
