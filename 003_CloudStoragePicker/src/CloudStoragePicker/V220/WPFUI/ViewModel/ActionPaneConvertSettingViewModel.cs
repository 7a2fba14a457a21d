using System;
using CloudStoragePicker.V220.WPFUI.Controls;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    /// <summary>
    /// The action pane's Convert settings page.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ActionPaneConvertSettingViewModel : ActionPaneSettingViewModelBase
    {
        public ActionPaneConvertSettingViewModel(IntPtr owner, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, ToggleSlider toggleButton)
            : base(owner, null, adjustPaneCursor, isAnimation, slideAnimation, toggleButton)
        {
        }
    }
}
