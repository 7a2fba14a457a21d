/*
 * Passes the page view model's maximize, undo, hide and more-options hooks from
 * FilePanePageViewModelCore straight to the host callback held by the root context. Pages built on
 * this base reach the V250 host only through these overrides and hold no state of their own.
 */
using System;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Base of this version's file pane page view models (see FilePanePageViewModelCore).
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneViewModelBase : FilePanePageViewModelCore<FilePaneViewModel, WpfFileRootContext>
    {
        /// <summary>
        /// The cursor action goes to the core unchanged.
        /// </summary>
        public FilePaneViewModelBase(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
            : base(filePaneViewModel, adjustPaneCursor)
        {
        }

        protected override void OnFilePaneMaximizeButton(bool expand)
        {
            RootContext.Callback.OnFilePaneMaximizeButton(expand);
        }

        protected override void OnUndoExecute(bool canUndo)
        {
            RootContext.Callback.OnUndoExecute(canUndo);
        }

        protected override void OnFilePaneHideButton()
        {
            RootContext.Callback.OnFilePaneHideButton();
        }

        protected override void OnFilePaneMoreOptions()
        {
            // The host names this call OnFilePaneMoreFMOptions, unlike the hook's name, but it is
            // the same plain pass-through.
            RootContext.Callback.OnFilePaneMoreFMOptions();
        }
    }
}
