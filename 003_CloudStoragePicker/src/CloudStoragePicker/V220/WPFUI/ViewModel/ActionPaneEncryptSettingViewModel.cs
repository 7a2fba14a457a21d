/*
 * Ties the Encrypt setting page's view model to its command model through the base core's factory.
 */
using System;
using CloudStoragePicker.V220.WPFUI.Commands;
using CloudStoragePicker.V220.WPFUI.Controls;
using CloudStoragePickerPaneUI;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    /// <summary>
    /// The action pane's Encrypt settings page (ActionPaneSettingViewModelCore) with this version's commands.
    /// </summary>
    internal class ActionPaneEncryptSettingViewModel : ActionPaneSettingViewModelCore<ActionPaneEncryptSettingViewCommandModel>
    {
        /// <summary>
        /// Unlike the PDF, Resize and Convert pages, this one hands the host callback to the core
        /// along with the page's switch.
        /// </summary>
        public ActionPaneEncryptSettingViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, ToggleSlider toggleButton)
            : base(owner, callback, adjustPaneCursor, isAnimation, slideAnimation, toggleButton, viewModel => new ActionPaneEncryptSettingViewCommandModel(viewModel))
        {
        }
    }
}
