using System;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel
{
    /// <summary>
    /// Base of the action pane's page models (see ActionPaneViewModelCore) over this version's
    /// callback and share providers.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ActionPaneViewModelBase : ActionPaneViewModelCore<IWpfCallback, IWpfNotificationManager>
    {
        public ActionPaneViewModelBase(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr)
        {
        }
    }
}
