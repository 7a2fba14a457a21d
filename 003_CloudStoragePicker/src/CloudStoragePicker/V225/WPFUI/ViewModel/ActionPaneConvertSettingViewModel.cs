using System;
using CloudStoragePicker.V225.WPFUI.Commands;
using CloudStoragePickerPaneUI;

namespace CloudStoragePicker.V225.WPFUI.ViewModel
{
    /// <summary>
    /// The settings page of the Convert photos switch (ActionPaneSettingViewModelCore) with this version's commands.
    /// </summary>
    class ActionPaneConvertSettingViewModel : ActionPaneSettingViewModelCore<ActionPaneConvertSettingViewCommandModel>
    {
        public ActionPaneConvertSettingViewModel(IntPtr owner, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, object convertButton)
            : base(owner, null, adjustPaneCursor, isAnimation, slideAnimation, convertButton, viewModel => new ActionPaneConvertSettingViewCommandModel(viewModel))
        {
        }
    }
}
