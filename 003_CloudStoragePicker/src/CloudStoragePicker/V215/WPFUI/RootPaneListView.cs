/*
 * Root pane list of recent entries, built on FilePaneListView. It turns the selected
 * WpfRecentEntry items into download items and ends rename mode on a new stylus press. It also
 * swallows the mouse-up that ends an expand or scroll. It handles system flick and drag gestures
 * itself: horizontal flicks expand the pane, motionless gestures re-enable DoGesture, and drags
 * scroll, expand or start a drag-and-drop. Scrolling uses a ScrollViewer found among the
 * ancestors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using CloudStoragePicker.V215.WPFUI.Model;
using CloudStorageService;
using CloudStoragePicker.V215.WPFUI;
using CloudStoragePicker.V215.WPFUI.ViewModel;

namespace CloudStoragePicker.V215.WPFUI
{
    public class RootPaneListView : FilePaneListView
    {
        /// <summary>
        /// Every selected item is read as a WpfRecentEntry. Items with an Entry become picker-based
        /// download items; the rest are described by creator id, auth id, nickname and user cloud
        /// entry.
        /// </summary>
        public override DownloadList CreateDownloadListForSelectedEntries()
        {
            object[] picked = GetSelectedEntries();
            List<DownloadItem> downloadItems = new List<DownloadItem>();
            for (int i = 0; i < picked.Length; i++)
            {
                WpfRecentEntry item = picked[i] as WpfRecentEntry;
                if(item.Entry != null)
                    downloadItems.Add(new DownloadItem(item.Picker, item.Entry, string.Empty, false));
                else
                    downloadItems.Add(new DownloadItem(item.PickerCreatorId, item.PickerAuthId, item.AuthNickName, item.UserCloudEntry, string.Empty, string.Empty, false, 0, -1, null));
            }
            return new DownloadList(downloadItems.ToArray());
        }

        /// <summary>
        /// A press ends name editing on the last selected entry before the base records the touch
        /// start.
        /// </summary>
        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            object[] picked = GetSelectedEntries();
            if (picked != null && picked.Length != 0)
            {
                WpfRecentEntry item = picked[picked.Length - 1] as WpfRecentEntry;
                if (item != null && item.IsEditingNameMode)
                {
                    item.IsEditingNameMode = false;
                }
            }
            base.OnStylusButtonDown(e);
        }

        /// <summary>
        /// Marking the release handled keeps the end of an expand or scroll from acting as a click.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (_expandingMode || _scrollingMode)
            {
                e.Handled = true;
            }
            else
            {
                base.OnPreviewMouseLeftButtonUp(e);
            }
        }

        /// <summary>
        /// Without a manipulation processor, the base handles every system gesture. Deltas are
        /// taken as the start point minus the current point.
        /// </summary>
        protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            if (_mp == null)
            {
                base.OnStylusSystemGesture(e);
            }
            else
            {
                Point cp = e.GetPosition(this.ScrollViewer);

                double x = _touchStartPos.X - cp.X;
                double y = _touchStartPos.Y - cp.Y;
                if (e.SystemGesture == SystemGesture.Flick)
                {
                    if (PageViewModel != null && Math.Abs(x) > Math.Abs(y))
                    {
                        _expandingMode = true;
                        PageViewModel.ExpandFilePaneExecuteAction(x > 0);
                        e.Handled = true;
                        return;
                    }
                    else if (Math.Abs(x) == 0 && Math.Abs(y) == 0)
                    {
                        // A flick with no movement is consumed, and clearing _isHandled lets
                        // DoGesture in OnStylusMove classify the following moves.
                        e.Handled = true;
                        _isHandled = false;
                        return;
                    }
                }

                FilePaneListViewItem item = TouchItemRecord;

                // A vertical drag with a visible scrollbar over a touched row is left to the base
                // scrolling.
                if (e.SystemGesture == SystemGesture.Drag &&
                    Math.Abs(y) > Math.Abs(x) &&
                    this.ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible &&
                    item != null)
                {
                    base.OnStylusSystemGesture(e);
                }
                else if (e.SystemGesture == SystemGesture.Drag)
                {
                    if (Math.Abs(y) == 0 && Math.Abs(x) == 0)
                    {
                        // A motionless drag re-enables DoGesture in the same way as a motionless
                        // flick.
                        e.Handled = true;
                        _isHandled = false;
                        return;
                    }

                    if (PageViewModel != null && _expandingMode && Math.Abs(x) > Math.Abs(y))
                    {
                        PageViewModel.ExpandFilePaneExecuteAction(x > 0);
                        e.Handled = true;
                        return;
                    }
                    else if (item == null)
                    {
                        // With no touched row the gesture returns unhandled and no drag starts.
                        return;
                    }

                    // The touched row becomes the only selection unless it was already selected;
                    // the whole selection is then dragged.
                    if (!item.IsSelected)
                    {
                        UnselectAll();
                        item.IsSelected = true;
                    }
                    DoDragDropInternal();
                    e.Handled = true;
                }
                else
                {
                    base.OnStylusSystemGesture(e);
                }
            }
        }

        protected override FilePaneViewModelBase PageViewModel
        {
            get
            {
                FilePaneRootViewModel viewModel = this.DataContext as FilePaneRootViewModel;
                return viewModel;
            }
        }

        /// <summary>
        /// Uses the nearest ScrollViewer up the tree, cached after the first lookup.
        /// </summary>
        protected override ScrollViewer ScrollViewer
        {
            get
            {
                if (_scrollViewer == null)
                {
                    _scrollViewer = this.FindAncestor<ScrollViewer>();
                }
                return _scrollViewer;
            }
        }


    }
}
