/*
 * Adapts V225's list view core to this version's types. The dragged entries' parent folder is the
 * DataContext, and the dragged entries are the current selection. Drag preparation goes to the
 * cloud page view model, and the drag data object is built with this view as its drag source.
 * Expanding the file pane is handed to the page view model, when there is one.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using CloudStoragePicker.V230.WPFUI.Model;
using CloudStoragePicker.V230.WPFUI.ViewModel;

namespace CloudStoragePicker.V230.WPFUI
{
    /// <summary>
    /// This version's base of its list views (RootPaneListView, CloudPaneListView,
    /// RootPinFolderListView): V225's list view over V230's model, page view models and drag source.
    /// </summary>
    public abstract class FilePaneListView : V225.WPFUI.FilePaneListViewCore, IWPFDragSource
    {
        public WpfCloudFolder DragItemsParent => DataContext as WpfCloudFolder;
        /// <summary>
        /// The cast uses "as", so a selected entry that is not a WpfCloudEntry becomes null in the
        /// returned array rather than being dropped.
        /// </summary>
        public WpfCloudEntry[] DragEntries => Array.ConvertAll(GetSelectedEntries(), entry => entry as WpfCloudEntry);
        protected virtual FilePaneViewModelBase PageViewModel => DataContext as FilePaneViewModelBase;
        protected override Task PrepareDragDrop() => (PageViewModel as FilePaneCloudViewModel).PrepareDragDrop();
        protected override WPFDataObject CreateDragDataObject(IntPtr owner, string tempPath) => new WPFDataObject(owner, tempPath, this);
        Dispatcher IWPFDragSource.Dispatcher => Dispatcher;

        /// <summary>
        /// Returns false, and does nothing, when DataContext is not a FilePaneViewModelBase.
        /// Otherwise it returns true after the page runs the expand action.
        /// </summary>
        protected override bool ExpandFilePane(bool expand)
        {
            var page = PageViewModel;
            if (page != null)
                page.ExpandFilePaneExecuteAction(expand);
            return page != null;
        }
    }
}
