using System;
using CloudStoragePickerPaneUI;

namespace CloudStoragePicker.V225.WPFUI.ViewModel
{
    /// <summary>
    /// The settings page of the Resize switch (ActionPaneSettingViewModelCore) with the shared Cancel and Save commands.
    /// </summary>
    class ActionPaneResizeSettingViewModel : ActionPaneSettingViewModelCore<ActionPaneSettingViewCommandModel>
    {
        public ActionPaneResizeSettingViewModel(IntPtr owner, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, object resizeButton)
            : base(owner, null, adjustPaneCursor, isAnimation, slideAnimation, resizeButton, viewModel => new ActionPaneSettingViewCommandModel(viewModel))
        {
        }
    }
}
