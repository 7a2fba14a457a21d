using System;

namespace CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Base of the page view models of this version's file pane (see FilePanePageViewModelCore);
    /// the host is told of the expand and undo changes through this version's callback.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneViewModelBase : FilePanePageViewModelCore<FilePaneViewModel, WpfFileRootContext>
    {
        public FilePaneViewModelBase(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor) : base(filePaneViewModel, adjustPaneCursor) { }

        protected override void OnUndoExecute(bool canUndo) => RootContext.Callback.OnUndoExecute(canUndo);

        protected override void OnFilePaneMaximizeButton(bool expand) => RootContext.Callback.OnFilePaneMaximizeButton(expand);

        protected override void OnFilePaneHideButton() => RootContext.Callback.OnFilePaneHideButton();

        protected override void OnFilePaneMoreOptions() => RootContext.Callback.OnFilePaneMoreFMOptions();
    }

    /// <summary>
    /// A folder the root page loads ahead, with its chain of parents for the tree.
    /// </summary>
    public struct PreLoadingFolderParents
    {
        public Model.WpfCloudFolder folder;
        public System.Collections.Generic.List<Model.WpfCloudFolder> parentsList;
    }
}
