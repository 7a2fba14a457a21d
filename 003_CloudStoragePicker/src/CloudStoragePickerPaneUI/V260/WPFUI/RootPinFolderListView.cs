/*
 * A list for root pinned folders that produces no downloads and finds its ScrollViewer among its
 * ancestors.
 */
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    public class RootPinFolderListView : FilePaneListView
    {
        #region DownloadList
        /// <summary>
        /// Returns an empty list whatever is selected.
        /// </summary>
        public override DownloadList CreateDownloadListForSelectedEntries(bool sharedFileLoadRealFullPath = false)
        {
            return new DownloadList(new DownloadItem[0]);
        }
        #endregion

        /// <summary>
        /// Cached after the first successful ancestor lookup; a null result is searched again next
        /// time.
        /// </summary>
        protected override ScrollViewer ScrollViewer
        {
            get
            {
                if (_scrollViewer == null)
                    _scrollViewer = VisualTreeHelperUtils.FindAncestor<ScrollViewer>(this);
                return _scrollViewer;
            }
        }
    }
}
