using System;
using System.Windows.Threading;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    /// <summary>
    /// A file pane list of V260 (see FilePaneListViewCore), which the drop targets of this pane
    /// read as its IWPFDragSource; it keeps the host callback and expands the pane through the
    /// page view model.
    /// </summary>
    public abstract class FilePaneListView : FilePaneListViewCore, IWPFDragSource
    {
        protected IWpfCallback _callback;

        protected virtual FilePaneViewModelBase PageViewModel => DataContext as FilePaneViewModelBase;

        public WpfCloudEntry[] DragEntries => DragItems == null ? null : Array.ConvertAll(GetSelectedEntries(), item => item as WpfCloudEntry);

        public WpfCloudFolder DragItemsParent => DataContext as WpfCloudFolder;

        Dispatcher IWPFDragSource.Dispatcher => Dispatcher;

        public void Init(Action refreshContents, Action deleteContents, Action<string[], string[]> filterDelete, IWpfCallback callback)
        {
            Init(refreshContents, deleteContents, filterDelete);
            _callback = callback;
        }

        protected override void ExpandFilePane(bool expand) => PageViewModel?.ExpandFilePaneExecuteAction(expand);
    }
}
