/*
 * Ties the Convert setting page's view model to its command model through the base core's factory.
 */
using System;
using CloudStoragePicker.V220.WPFUI.Commands;
using CloudStoragePicker.V220.WPFUI.Controls;
using CloudStoragePickerPaneUI;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    /// <summary>
    /// The action pane's Convert settings page (ActionPaneSettingViewModelCore) with this version's commands.
    /// </summary>
    internal class ActionPaneConvertSettingViewModel : ActionPaneSettingViewModelCore<ActionPaneConvertSettingViewCommandModel>
    {
        /// <summary>
        /// No host callback is passed, so the core gets null; the factory builds the command model
        /// from this view model.
        /// </summary>
        public ActionPaneConvertSettingViewModel(IntPtr owner, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, ToggleSlider toggleButton)
            : base(owner, null, adjustPaneCursor, isAnimation, slideAnimation, toggleButton, viewModel => new ActionPaneConvertSettingViewCommandModel(viewModel))
        {
        }
    }
}
