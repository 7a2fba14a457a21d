/*
 * A file-pane list that always returns an empty download list. Its ScrollViewer is the nearest
 * ancestor ScrollViewer, looked up on first use and cached in _scrollViewer.
 */
using CloudStoragePicker;
using System.Windows.Controls;
using System.Windows;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    public class RootPinFolderListView:FilePaneListView
    {
        public override CloudStoragePicker.DownloadList CreateDownloadListForSelectedEntries(bool sharedFileLoadRealFullPath = false)
        {
            return new DownloadList(new DownloadItem[]{});
        }

        protected override ScrollViewer ScrollViewer
        {
            get
            {
                if (_scrollViewer == null)
                {
                    _scrollViewer =
                        VisualTreeHelperUtils.FindAncestor<ScrollViewer>(this);
                }
                return _scrollViewer;
            }
        }
    }
}
