/*
 * Shows the root pane's recent entries as a list. It converts the selection into download items
 * and handles pen gestures for pane expansion, scroll hand-off and drag-and-drop. Its view model
 * is its own DataContext, taken as a FilePaneRootViewModel. Its ScrollViewer is the nearest
 * ancestor ScrollViewer rather than one inside its template. A mouse left-button release is
 * swallowed while an expand or scroll gesture is in progress.
 */
using CloudStoragePicker;
using CloudStorageService;
using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using CloudStoragePickerPaneUI.WPFUI.View.FilePane;
using FilePaneViewModelBase = CloudStoragePickerPaneUI.FilePanePageViewModelCore<CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane.FilePaneViewModel, CloudStoragePickerPaneUI.WPFUI.Model.WpfFileRootContext>;

namespace CloudStoragePickerPaneUI.WPFUI
{
    public class RootPaneListView : FilePaneListView
    {
        protected override FilePaneViewModelBase PageViewModel
        {
            // Null when the DataContext is not a FilePaneRootViewModel, which makes the gesture
            // code skip pane expansion.
            get { return DataContext as FilePaneRootViewModel; }
        }

        /// <summary>
        /// A selected WpfRecentEntry with a live Entry becomes an item built from its picker and
        /// entry. One without an Entry is built from the creator id, auth id, nickname and cloud
        /// entry stored on the recent entry. Both kinds get empty destination paths.
        /// </summary>
        public override DownloadList CreateDownloadListForSelectedEntries(bool sharedFileLoadRealFullPath = false)
        {
            object[] entries = this.GetSelectedEntries();

            List<DownloadItem> items = new List<DownloadItem>();

            for (int i = 0; i < entries.Length; i++)
            {
                WpfRecentEntry recentEntry = entries[i] as WpfRecentEntry;
                if(recentEntry.Entry != null)
                {
                    items.Add(new DownloadItem(recentEntry.Picker, recentEntry.Entry, string.Empty, false));
                }
                else
                {
                    items.Add(new DownloadItem(recentEntry.PickerCreatorId, recentEntry.PickerAuthId, recentEntry.AuthNickName, recentEntry.UserCloudEntry, string.Empty, string.Empty, false, 0));
                }
            }

            return new DownloadList(items.ToArray());
        }

        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            object[] entries = this.GetSelectedEntries();
            if (entries != null && entries.Length != 0)
            {
                WpfRecentEntry recentEntry = entries[entries.Length - 1] as WpfRecentEntry;
                if (recentEntry != null && recentEntry.IsEditingNameMode)
                {
                    recentEntry.IsEditingNameMode = false;
                }
            }
            base.OnStylusButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Swallows the release while _expandingMode or _scrollingMode is set, keeping the base
            // class from processing it.
            if (_expandingMode || _scrollingMode)
            {
                e.Handled = true;
                return;
            }
            base.OnPreviewMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Follows the same flick and drag rules as CloudPaneListView, with three differences: taps
        /// go to the base class, a vertical scroll drag is handed to the base class, and
        /// drag-and-drop calls DoDragDropInternal without recording a recent folder.
        /// </summary>
        protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            if (_mp == null)
            {
                base.OnStylusSystemGesture(e);
                return;
            }

            Point currentPos = e.GetPosition(ScrollViewer);
            double diffX = _touchStartPos.X - currentPos.X;
            double diffY = _touchStartPos.Y - currentPos.Y;
            if (e.SystemGesture == SystemGesture.Flick)
            {
                if (PageViewModel != null && Math.Abs(diffX) > Math.Abs(diffY))
                {
                    _expandingMode = true;
                    PageViewModel.ExpandFilePaneExecuteAction(diffX > 0 ? true : false);
                    e.Handled = true;
                    return;
                }
                else if (Math.Abs(diffX) == 0 && Math.Abs(diffY) == 0)
                {
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }
            }

            // Read after the flick checks; a null value blocks both scrolling and drag-and-drop.
            FilePaneListViewItem listViewOriginalItem = TouchItemRecord as FilePaneListViewItem;
            if (e.SystemGesture == SystemGesture.Drag &&
                Math.Abs(diffY) > Math.Abs(diffX) &&
                ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible &&
                listViewOriginalItem != null)
            {
                //do scroll
                base.OnStylusSystemGesture(e);
            }
            else if (e.SystemGesture == SystemGesture.Drag)
            {
                if (Math.Abs(diffY) == 0 && Math.Abs(diffX) == 0)
                {
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }

                if (PageViewModel != null && _expandingMode && Math.Abs(diffX) > Math.Abs(diffY))
                {
                    PageViewModel.ExpandFilePaneExecuteAction(diffX > 0 ? true : false);
                    e.Handled = true;
                    return;
                }

                if (listViewOriginalItem == null)
                {
                    return;
                }
                if (listViewOriginalItem.IsSelected != true)
                {
                    this.UnselectAll();
                    listViewOriginalItem.IsSelected = true;
                }
                this.DoDragDropInternal();
                e.Handled = true;
            }
            else
            {
                base.OnStylusSystemGesture(e);
            }
        }

        /// <summary>
        /// Cached on first use as the nearest ancestor ScrollViewer; while none is found it stays
        /// null and is searched again on each access.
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
