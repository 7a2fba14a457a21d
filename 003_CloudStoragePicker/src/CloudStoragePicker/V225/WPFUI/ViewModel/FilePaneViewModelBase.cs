using System;

namespace CloudStoragePicker.V225.WPFUI.ViewModel
{
    /// <summary>
    /// Base of V225's page view models: the shared page base over this version's pane and
    /// context, telling this version's host.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneViewModelBase : CloudStoragePickerPaneUI.FilePanePageViewModelCore<FilePaneViewModel, WpfFileRootContext>, V230.WPFUI.IFilePanePageMessages
    {
        public FilePaneViewModelBase(FilePaneViewModel pane, Action<bool> adjustPaneCursor)
            : base(pane, adjustPaneCursor)
        {
        }

        protected override void OnFilePaneMaximizeButton(bool expand) => RootContext.Callback.OnFilePaneMaximizeButton(expand);

        protected override void OnUndoExecute(bool canUndo) => RootContext.Callback.OnUndoExecute(canUndo);
    }
}
