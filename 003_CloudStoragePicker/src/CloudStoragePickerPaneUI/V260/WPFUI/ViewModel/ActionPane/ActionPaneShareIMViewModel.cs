/*
 * Only the command model is added to V250's share-by-instant-message page. The constructor passes
 * all its arguments on unchanged.
 */
using System;
using CloudStoragePickerPaneUI.V260.WPFUI.Commands.ActionPane;

namespace CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.ActionPane
{
    /// <summary>
    /// The share-by-instant-message page: V250's (its notification manager is V250's, which this
    /// version's extends), with this version's commands.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneShareIMViewModel : V250.WPFUI.ViewModel.ActionPane.ActionPaneShareIMViewModel
    {
        private ActionPaneShareIMViewCommandModel _viewModelCommands;

        public ActionPaneShareIMViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr, string shareFilePath)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr, shareFilePath)
        {
        }

        /// <summary>
        /// Because this property is declared new, code holding the object through a V250-typed
        /// reference still gets the base's commands.
        /// </summary>
        public new ActionPaneShareIMViewCommandModel ViewModelCommands
        {
            get { return _viewModelCommands ?? (_viewModelCommands = new ActionPaneShareIMViewCommandModel(this)); }
        }
    }
}
