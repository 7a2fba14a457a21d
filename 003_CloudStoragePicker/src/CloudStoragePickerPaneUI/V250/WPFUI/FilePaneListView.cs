/*
 * Adapts the core file pane list to this version: Init keeps the host callback before running the
 * core Init, the drag source members read the data context and the current selection, and
 * expanding the pane is passed to the page view model when the data context is one.
 */
using System;
using System.Windows.Threading;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;
using FilePaneViewModelBase = CloudStoragePickerPaneUI.FilePanePageViewModelCore<CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane.FilePaneViewModel, CloudStoragePickerPaneUI.V250.WPFUI.WpfFileRootContext>;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// This version's file pane list (see FilePaneListViewCore): its host callback, the page view
    /// model it belongs to, and its drag source members for a drop target in this pane.
    /// </summary>
    public abstract class FilePaneListView : FilePaneListViewCore, IWPFDragSource
    {
        /// <summary>
        /// Set only by the four-argument Init, so it stays null if only the core Init is called.
        /// </summary>
        protected IWpfCallback _callback;

        public void Init(Action refreshContents, Action deleteContents, Action<string[], string[]> filterDelete, IWpfCallback callback)
        {
            _callback = callback;
            Init(refreshContents, deleteContents, filterDelete);
        }

        public WpfCloudFolder DragItemsParent
        {
            // Null whenever the data context is not a WpfCloudFolder.
            get { return DataContext as WpfCloudFolder; }
        }

        public WpfCloudEntry[] DragEntries
        {
            // Null when DragItems is null; otherwise each selected entry that is not a
            // WpfCloudEntry becomes a null slot rather than being dropped.
            get { return DragItems == null ? null : Array.ConvertAll(GetSelectedEntries(), entry => entry as WpfCloudEntry); }
        }

        Dispatcher IWPFDragSource.Dispatcher
        {
            get { return Dispatcher; }
        }

        protected virtual FilePaneViewModelBase PageViewModel
        {
            get { return DataContext as FilePaneViewModelBase; }
        }

        protected override void ExpandFilePane(bool expand)
        {
            // Does nothing when the data context is not this version's page view model.
            if (PageViewModel != null)
                PageViewModel.ExpandFilePaneExecuteAction(expand);
        }
    }
}
