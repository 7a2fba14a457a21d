/*
 * Binds the remove-personal-data settings page to this version's command model; this constructor
 * takes no host callback.
 */
using System;
using System.Collections.Generic;
using CloudStoragePicker.V230.WPFUI.Commands;
using CloudStoragePickerPaneUI;

namespace CloudStoragePicker.V230.WPFUI.ViewModel
{
    /// <summary>
    /// The remove-personal-data settings page (ActionPaneRemoveSettingViewModelCore) with this version's commands.
    /// </summary>
    class ActionPaneRemoveSettingViewModel : ActionPaneRemoveSettingViewModelCore<ActionPaneRemoveSettingViewCommandModel>
    {
        /// <summary>
        /// The list of name and number pairs is passed straight to the base. The factory builds the
        /// command model from the view model it is given.
        /// </summary>
        public ActionPaneRemoveSettingViewModel(IntPtr owner, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, List<KeyValuePair<string, int>> properties)
            : base(owner, adjustPaneCursor, isAnimation, slideAnimation, properties, viewModel => new ActionPaneRemoveSettingViewCommandModel(viewModel))
        {
        }
    }
}
