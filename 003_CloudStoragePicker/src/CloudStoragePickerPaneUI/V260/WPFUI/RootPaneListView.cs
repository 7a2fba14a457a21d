/*
 * A root pane list of recent entries: it builds download items from the selected WpfRecentEntry
 * objects and routes stylus gestures to pane resizing and drag-and-drop. Unlike the cloud list, it
 * takes its view model from its own DataContext and finds its ScrollViewer among its ancestors. It
 * leaves vertical drags over a visible scrollbar to the base class, and it records no recent
 * folder after a drag.
 */
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    public class RootPaneListView : FilePaneListView
    {
        #region DownloadList
        /// <summary>
        /// An entry with a loaded Entry is built from its picker. Otherwise the item is built from
        /// the stored creator id, auth id, nickname and user cloud entry. Every item gets an empty
        /// target folder, and the order of the selection is kept.
        /// </summary>
        public override DownloadList CreateDownloadListForSelectedEntries(bool sharedFileLoadRealFullPath = false)
        {
            var entries = GetSelectedEntries();
            List<DownloadItem> downloadItems = new List<DownloadItem>();
            for (int i = 0; i < entries.Length; i++)
            {
                WpfRecentEntry entry = entries[i] as WpfRecentEntry;
                if (entry.Entry != null)
                {
                    downloadItems.Add(new DownloadItem(entry.Picker, entry.Entry as ICloudEntry, string.Empty));
                }
                else
                {
                    downloadItems.Add(new DownloadItem(entry.PickerCreatorId, entry.PickerAuthId, entry.AuthNickName, entry.UserCloudEntry as ICloudEntry, string.Empty, string.Empty, false, 0, -1, null));
                }
            }
            return new DownloadList(downloadItems.ToArray());
        }
        #endregion

        #region Gesture
        /// <summary>
        /// Ends rename mode on the last selected entry before the base class handles the stylus
        /// button.
        /// </summary>
        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            object[] entries = GetSelectedEntries();
            if (entries != null && entries.Length > 0 && entries[entries.Length - 1] is WpfRecentEntry)
            {
                WpfRecentEntry entry = entries[entries.Length - 1] as WpfRecentEntry;
                if (entry != null && entry.IsEditingNameMode)
                {
                    entry.IsEditingNameMode = false;
                }
            }
            base.OnStylusButtonDown(e);
        }

        /// <summary>
        /// Swallows the left button release after a touch scroll or pane resize, so that gesture is
        /// not also handled as a click.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Stop mouse event if scrolling or expanding finger a little for Touch
            if (_expandingMode || _scrollingMode)
            {
                e.Handled = true;
                return;
            }
            base.OnPreviewMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Same routing as the cloud list, with three differences: taps are not handled here, the
        /// touched item is read only after the flick checks, and vertical drags over a visible
        /// scrollbar go to the base class.
        /// </summary>
        protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            if (_mp == null)
            {
                base.OnStylusSystemGesture(e);
                return;
            }

            var current = e.GetPosition(ScrollViewer);
            var hor = _touchStartPos.X - current.X;
            var ver = _touchStartPos.Y - current.Y;

            if (e.SystemGesture == SystemGesture.Flick)
            {
                // Left or right is winning 
                if (PageViewModel != null && Math.Abs(hor) > Math.Abs(ver))
                {
                    _expandingMode = true;
                    // positive : left to right, schrink File Pane
                    PageViewModel.ExpandFilePaneExecuteAction(hor > 0 ? true : false);
                    e.Handled = true;
                    return;
                }

                // if click too fast, the current position is not on Element, so hor and ver are 0. we should stop mouse event
                if (Math.Abs(hor) == 0 && Math.Abs(ver) == 0)
                {
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }
            }

            var item = this.TouchItemRecord;
            if (e.SystemGesture == SystemGesture.Drag && Math.Abs(ver) > Math.Abs(hor)
                && ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible && item != null)
            {
                base.OnStylusSystemGesture(e);
                return;
            }

            if (e.SystemGesture == SystemGesture.Drag)
            {
                // if click too fast, the current position is not on Element, so hor and ver are 0. we should stop mouse event
                if (Math.Abs(ver) == 0 && Math.Abs(hor) == 0)
                {
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }

                if (PageViewModel != null && _expandingMode && Math.Abs(hor) > Math.Abs(ver))
                {
                    // positive : left to right, schrink File Pane
                    PageViewModel.ExpandFilePaneExecuteAction(hor > 0 ? true : false);
                    e.Handled = true;
                    return;
                }

                if (item == null)
                    return;

                if (!item.IsSelected)
                {
                    this.UnselectAll();
                    item.IsSelected = true;
                }

                // Calls DoDragDropInternal directly, so no folder is added to the recent list.
                DoDragDropInternal();
                e.Handled = true;
                return;
            }
            base.OnStylusSystemGesture(e);
        }

        protected override FilePaneViewModelBase PageViewModel
        {
            get
            {
                // Reads this control's DataContext; when it is not a FilePaneRootViewModel the
                // result is null, which skips the flick and resize branches.
                return this.DataContext as FilePaneRootViewModel;
            }
        }

        /// <summary>
        /// Found among the ancestors once and cached in _scrollViewer; if the lookup returns null,
        /// it is tried again on the next access.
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
        #endregion
    }
}
