using System;
using CloudStoragePicker.V225.WPFUI.Commands;
using CloudStoragePickerPaneUI;

namespace CloudStoragePicker.V225.WPFUI.ViewModel
{
    /// <summary>
    /// The settings page of the Convert to PDF switch (ActionPaneSettingViewModelCore) with this version's commands.
    /// </summary>
    class ActionPanePDFSettingViewModel : ActionPaneSettingViewModelCore<ActionPanePDFSettingViewCommandModel>
    {
        public ActionPanePDFSettingViewModel(IntPtr owner, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, object pdfButton)
            : base(owner, null, adjustPaneCursor, isAnimation, slideAnimation, pdfButton, viewModel => new ActionPanePDFSettingViewCommandModel(viewModel))
        {
        }
    }
}
