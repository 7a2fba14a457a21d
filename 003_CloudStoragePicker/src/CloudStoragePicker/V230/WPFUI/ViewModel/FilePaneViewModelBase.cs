using System;

namespace CloudStoragePicker.V230.WPFUI.ViewModel
{
    /// <summary>
    /// Base of the file pane's page view models (the shared page base over this version's pane
    /// and context); the host hears of the pane's size and of what can be undone.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneViewModelBase : CloudStoragePickerPaneUI.FilePanePageViewModelCore<FilePaneViewModel, WpfFileRootContext>, IFilePanePageMessages
    {
        public FilePaneViewModelBase(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
            : base(filePaneViewModel, adjustPaneCursor)
        {
        }

        protected override void OnFilePaneMaximizeButton(bool expand) => RootContext.Callback.OnFilePaneMaximizeButton(expand);

        protected override void OnUndoExecute(bool canUndo) => RootContext.Callback.OnUndoExecute(canUndo);
    }
}
