/*
 * Builds the encryption settings view model on its core class and wires the method to this
 * version's host. The starting method comes from OnActionEncryptionMethodEnable, and a chosen
 * method goes to OnActionEncryptionMethodChange.
 */
using System;
using CloudStoragePicker.V225.WPFUI.Commands;
using CloudStoragePickerPaneUI;

namespace CloudStoragePicker.V225.WPFUI.ViewModel
{
    /// <summary>
    /// The encryption settings page (ActionPaneEncryptSettingViewModelCore): the method comes from and goes to this version's host.
    /// </summary>
    class ActionPaneEncryptSettingViewModel : ActionPaneEncryptSettingViewModelCore<ActionPaneEncryptSettingViewCommandModel>
    {
        /// <summary>
        /// With a null callback the starting method is 0, and the null-conditional call drops any
        /// change.
        /// </summary>
        public ActionPaneEncryptSettingViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, object encryptButton)
            : base(owner, callback, adjustPaneCursor, isAnimation, slideAnimation, encryptButton, callback == null ? 0 : callback.OnActionEncryptionMethodEnable(),
                  method => callback?.OnActionEncryptionMethodChange(ActionPaneButtonID.EncryptionMethodSaveButton, method),
                  viewModel => new ActionPaneEncryptSettingViewCommandModel(viewModel))
        {
        }
    }
}
