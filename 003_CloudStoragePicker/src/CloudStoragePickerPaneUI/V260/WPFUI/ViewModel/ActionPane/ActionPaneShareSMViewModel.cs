using System;
using CloudStoragePickerPaneUI.V260.WPFUI.Commands.ActionPane;

namespace CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.ActionPane
{
    /// <summary>
    /// The share-to-social-media page: V250's (its notification manager is V250's, which this
    /// version's extends), with this version's commands; the page slides without an animation.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneShareSMViewModel : V250.WPFUI.ViewModel.ActionPane.ActionPaneShareSMViewModel
    {
        private ActionPaneShareSMViewCommandModel _viewModelCommands;

        public ActionPaneShareSMViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr, string shareFilePath)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr, NoAnimation, false, shareFilePath)
        {
        }

        public new ActionPaneShareSMViewCommandModel ViewModelCommands
        {
            get { return _viewModelCommands ?? (_viewModelCommands = new ActionPaneShareSMViewCommandModel(this)); }
        }
    }
}
