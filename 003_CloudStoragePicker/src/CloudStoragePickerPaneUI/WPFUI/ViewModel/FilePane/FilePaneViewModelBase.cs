using System;
using CloudStoragePickerPaneUI.WPFUI.Model;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Base of the WPFUI file pane's page models (FilePanePageViewModelCore), telling this
    /// version's host of the pane's maximize and undo state.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneViewModelBase : FilePanePageViewModelCore<FilePaneViewModel, WpfFileRootContext>
    {
        public FilePaneViewModelBase(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
            : base(filePaneViewModel, adjustPaneCursor)
        {
        }

        protected override void OnFilePaneMaximizeButton(bool expand) => RootContext.Callback.OnFilePaneMaximizeButton(expand);

        protected override void OnUndoExecute(bool canUndo) => RootContext.Callback.OnUndoExecute(canUndo);
    }
}
