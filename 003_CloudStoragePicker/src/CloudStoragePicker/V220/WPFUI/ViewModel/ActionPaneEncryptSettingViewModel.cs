using System;
using CloudStoragePicker.V220.WPFUI.Commands;
using CloudStoragePicker.V220.WPFUI.Controls;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    /// <summary>
    /// The action pane's Encrypt settings page.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneEncryptSettingViewModel : ActionPaneSettingViewModelBase
    {
        private ActionPaneEncryptSettingViewCommandModel _viewModelCommands;

        /// <summary>
        /// The page's commands (Back, Save...) its buttons bind.
        /// </summary>
        public ActionPaneEncryptSettingViewCommandModel ViewModelCommands
        {
            get
            {
                if (_viewModelCommands == null)
                    _viewModelCommands = new ActionPaneEncryptSettingViewCommandModel(this);
                return _viewModelCommands;
            }
        }

        public ActionPaneEncryptSettingViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, ToggleSlider toggleButton)
            : base(owner, callback, adjustPaneCursor, isAnimation, slideAnimation, toggleButton)
        {
        }
    }
}
