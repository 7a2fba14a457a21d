/*
 * The root pane's list of recent entries, which builds drag download items from WpfRecentEntry
 * rows and handles touch system gestures itself. Mostly horizontal flicks and horizontal drags in
 * expanding mode resize the pane, vertical drags over a row scroll, and other drags from a touched
 * row start a drag-out. It looks up its view model as FilePaneRootViewModel and takes its scroll
 * viewer from its ancestors.
 */
using WpfRecentEntry = CloudStoragePicker.V230.WPFUI.Model.WpfRecentEntry;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
#pragma warning disable 618

using CloudStorageService;
using CloudStoragePicker;
using CloudStoragePicker.V225.WPFUI.Model;
using CloudStoragePicker.V225.WPFUI.ViewModel;

namespace CloudStoragePicker.V225.WPFUI
{
    public class RootPaneListView : FilePaneListView
    {
        /// <summary>
        /// False rather than null when no item is selected or the selected item is not a
        /// WpfRecentEntry.
        /// </summary>
        internal override bool? SelectedItemEditing => (SelectedItem as WpfRecentEntry)?.IsEditingNameMode ?? false;

        public override DownloadList CreateDownloadListForSelectedEntries()
        {
            object[] items = GetSelectedEntries();

            List<DownloadItem> downloadIems = new List<DownloadItem>();
            // Each selected row gives one download item, in selection order: by picker and entry
            // when the entry is present, and otherwise by creator id, auth id, nickname and user
            // cloud entry.
            for (int i = 0; i < items.Length; i++)
            {
                WpfRecentEntry item = items[i] as WpfRecentEntry;
                if (item.Entry != null)
                {
                    downloadIems.Add(new DownloadItem(item.Picker, item.Entry, string.Empty, false));
                }
                else
                {
                    downloadIems.Add(new DownloadItem(item.PickerCreatorId, item.PickerAuthId, item.AuthNickName, item.UserCloudEntry, string.Empty, string.Empty, false));
                }
            }
            return new DownloadList(downloadIems.ToArray());
        }

        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            // Before the base records the touch, the last selected recent entry leaves
            // name-editing mode.
            object[] entries = GetSelectedEntries();
            if (entries != null && entries.Length > 0)
            {
                WpfRecentEntry lastEntry = entries[entries.Length - 1] as WpfRecentEntry;
                if (lastEntry != null && lastEntry.IsEditingNameMode)
                {
                    lastEntry.IsEditingNameMode = false;
                }
            }

            base.OnStylusButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // A mouse-up that ends an expanding or scrolling touch is swallowed, so the ListView
            // does not treat it as a click.
            if (_expandingMode || _scrollingMode)
            {
                e.Handled = true;
                return;
            }
            base.OnPreviewMouseLeftButtonUp(e);
        }

        protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            // Without processors, every system gesture is left to the base.
            if (_mp == null)
            {
                base.OnStylusSystemGesture(e);
                return;
            }
            Point touchCurrentPos = e.GetPosition(ScrollViewer);
            double deltaX = _touchStartPos.X - touchCurrentPos.X;
            double deltaY = _touchStartPos.Y - touchCurrentPos.Y;
            // A mostly horizontal flick calls ExpandFilePaneExecuteAction with true for a leftward
            // move and false otherwise, and sets expanding mode. A flick with no movement only
            // clears _isHandled, which lets DoGesture in OnStylusMove run for the rest of the
            // touch.
            if (e.SystemGesture == SystemGesture.Flick)
            {
                if (PageViewModel != null && Math.Abs(deltaX) > Math.Abs(deltaY))
                {
                    _expandingMode = true;
                    PageViewModel.ExpandFilePaneExecuteAction(deltaX > 0);
                    e.Handled = true;
                    return;
                }
                else if (Math.Abs(deltaX) == 0 && Math.Abs(deltaY) == 0)
                {
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }
            }
            var item = TouchItemRecord;
            // A vertical drag over a touched row while the vertical bar is shown goes to the base
            // ListView for scrolling.
            if (e.SystemGesture == SystemGesture.Drag
                && Math.Abs(deltaY) > Math.Abs(deltaX)
                && ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible
                && item != null)
            {
                base.OnStylusSystemGesture(e);
                return;
            }
            else if (e.SystemGesture == SystemGesture.Drag)
            {
                // A drag with no movement clears _isHandled, as a flick does. A horizontal drag
                // already in expanding mode resizes the pane, and otherwise a drag from a touched
                // row selects that row if needed and calls DoDragDropInternal directly. A drag
                // with no touched row is dropped without reaching the base.
                if (Math.Abs(deltaY) == 0 && Math.Abs(deltaX) == 0)
                {
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }
                else if (PageViewModel != null && _expandingMode && Math.Abs(deltaX) > Math.Abs(deltaY))
                {
                    PageViewModel.ExpandFilePaneExecuteAction(deltaX > 0);
                    e.Handled = true;
                    return;
                }

                else if (item != null)
                {
                    if (!item.IsSelected)
                    {
                        UnselectAll();
                        item.IsSelected = true;
                    }

                    DoDragDropInternal();
                    e.Handled = true;
                    return;
                }
                return;
            }

            base.OnStylusSystemGesture(e);
        }

        protected override FilePaneViewModelBase PageViewModel
        {
            get
            {
                return this.DataContext as FilePaneRootViewModel;
            }
        }

        /// <summary>
        /// Searches up the visual tree instead of down, so this list scrolls with the scroll viewer
        /// that contains it.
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
