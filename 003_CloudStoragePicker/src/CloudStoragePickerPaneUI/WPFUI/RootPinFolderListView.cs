/*
 * Lists pinned root folders and never produces downloads: CreateDownloadListForSelectedEntries
 * always returns an empty list, whatever is selected.
 */
using CloudStoragePicker;
using CloudStorageService;
using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane;
using System.Windows;
using System.Windows.Controls;

using CloudStoragePickerPaneUI.WPFUI.View.FilePane;

namespace CloudStoragePickerPaneUI.WPFUI
{
    public class RootPinFolderListView : FilePaneListView
    {
        public override DownloadList CreateDownloadListForSelectedEntries(bool sharedFileLoadRealFullPath = false)
        {
            return new DownloadList(new DownloadItem[0]);
        }

        /// <summary>
        /// Looks up and caches the nearest ancestor ScrollViewer, searching again on each access
        /// while none exists.
        /// </summary>
        protected override ScrollViewer ScrollViewer
        {
            get
            {
                if (_scrollViewer == null)
                {
                    _scrollViewer = VisualTreeHelperUtils.FindAncestor<ScrollViewer>(this);
                }
                return _scrollViewer;
            }
        }
    }
}
