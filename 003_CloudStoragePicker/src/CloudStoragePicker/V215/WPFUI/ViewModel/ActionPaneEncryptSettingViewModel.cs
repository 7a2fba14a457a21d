/*
 * A thin view model for the action pane's Encrypt settings page: all its work is the shared
 * settings core's, and the constructor forwards every argument to it unchanged.
 */
using System;
using CloudStoragePicker.V215.WPFUI.Controls;

namespace CloudStoragePicker.V215.WPFUI.ViewModel
{
    /// <summary>
    /// The action pane's Encrypt settings page.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ActionPaneEncryptSettingViewModel : CloudStoragePickerPaneUI.ActionPaneSettingViewModelCore
    {
        /// <summary>
        /// The toggle passed in is the Encrypt switch of the root page, and this is the only
        /// settings page of the three that hands the core the host callback.
        /// </summary>
        public ActionPaneEncryptSettingViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, ToggleSlider toggleButton)
            : base(owner, callback, adjustPaneCursor, isAnimation, slideAnimation, toggleButton)
        {
        }
    }
}
