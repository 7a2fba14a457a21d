using System;
using CloudStoragePickerPaneUI.WPFUI.Commands.ActionPane;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane
{
    /// <summary>
    /// The share-to-IM page: V250's (its callback and notification manager are what this
    /// version's extend), with this version's commands.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneShareIMViewModel : V250.WPFUI.ViewModel.ActionPane.ActionPaneShareIMViewModel
    {
        private ActionPaneShareIMViewCommandModel _viewModelCommands;

        public ActionPaneShareIMViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr, string shareFilePath)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr, shareFilePath)
        {
        }

        public new ActionPaneShareIMViewCommandModel ViewModelCommands
        {
            get { return _viewModelCommands ?? (_viewModelCommands = new ActionPaneShareIMViewCommandModel(this)); }
        }
    }
}
