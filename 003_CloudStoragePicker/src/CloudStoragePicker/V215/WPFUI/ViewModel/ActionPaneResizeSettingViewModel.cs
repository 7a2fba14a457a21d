/*
 * A thin view model for the action pane's Resize settings page: all its work is the shared
 * settings core's, and the constructor forwards its arguments to it.
 */
using System;
using CloudStoragePicker.V215.WPFUI.Controls;

namespace CloudStoragePicker.V215.WPFUI.ViewModel
{
    /// <summary>
    /// The action pane's Resize settings page.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ActionPaneResizeSettingViewModel : CloudStoragePickerPaneUI.ActionPaneSettingViewModelCore
    {
        /// <summary>
        /// No host callback is taken here; null goes to the core where the Encrypt page passes its
        /// callback, and the toggle is the root page's Resize switch.
        /// </summary>
        public ActionPaneResizeSettingViewModel(IntPtr owner, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, ToggleSlider toggleButton)
            : base(owner, null, adjustPaneCursor, isAnimation, slideAnimation, toggleButton)
        {
        }
    }
}
