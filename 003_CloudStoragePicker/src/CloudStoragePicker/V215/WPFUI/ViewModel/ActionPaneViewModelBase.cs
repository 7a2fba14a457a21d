using System;
using CloudStoragePickerPaneUI;

namespace CloudStoragePicker.V215.WPFUI.ViewModel
{
    /// <summary>
    /// Base of the action-pane pages' view models (see ActionPaneViewModelCore) over this version's host
    /// callback and notification manager; a page's job runs with the pane's cursor busy and ends a failure in
    /// its message.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ActionPaneViewModelBase : ActionPaneViewModelCore<IWpfCallback, IWpfNotificationManager>
    {
        public ActionPaneViewModelBase(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr, true)
        {
        }
    }
}
