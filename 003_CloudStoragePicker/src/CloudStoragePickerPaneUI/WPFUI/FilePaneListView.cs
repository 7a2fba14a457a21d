using System;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane;
using FilePaneViewModelBase = CloudStoragePickerPaneUI.FilePanePageViewModelCore<CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane.FilePaneViewModel, CloudStoragePickerPaneUI.WPFUI.Model.WpfFileRootContext>;

namespace CloudStoragePickerPaneUI.WPFUI
{
    /// <summary>
    /// The WPFUI file pane's lists (FilePaneListViewCore: drag out, pen gestures) with this
    /// version's host callback and the page model a sideways flick expands the pane through.
    /// </summary>
    public abstract class FilePaneListView : FilePaneListViewCore
    {
        protected IWpfCallback _callback;

        public void Init(Action refreshContents, Action deleteContents, Action<string[], string[]> filterDelete, IWpfCallback callback)
        {
            _callback = callback;
            Init(refreshContents, deleteContents, filterDelete);
        }

        protected virtual FilePaneViewModelBase PageViewModel => DataContext as FilePaneViewModelBase;

        protected override void ExpandFilePane(bool expand) => PageViewModel?.ExpandFilePaneExecuteAction(expand);
    }
}
