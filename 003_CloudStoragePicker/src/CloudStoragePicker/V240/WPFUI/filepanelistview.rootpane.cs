/*
 * A root-pane list view over recent entries that handles stylus system gestures itself. Its
 * download list is built from WpfRecentEntry items, whether or not they hold a live cloud entry.
 * Horizontal flicks and drags expand the pane through the root view model, and horizontal drags on
 * an item drag the selection. Gestures with no movement clear _isHandled so the inherited
 * OnStylusMove can run DoGesture. Vertical drags over a visible scroll bar keep the default
 * handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using CloudStorageService;
using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;

namespace CloudStoragePicker.V240.WPFUI
{
    public class RootPaneListView : FilePaneListView
    {
        public override DownloadList CreateDownloadListForSelectedEntries(bool sharedFileLoadRealFullPath = false)
        {
            object[] selectedItem = GetSelectedEntries();

            List<DownloadItem> selectedEntries = new List<DownloadItem>();
            for (int i = 0; i < selectedItem.Length; i++)
            {
                // An entry with a live cloud entry is downloaded through its picker. Otherwise the
                // item is built from the stored creator id, auth id, nickname and user entry.
                WpfRecentEntry entry = selectedItem[i] as WpfRecentEntry;
                if (entry.Entry != null)
                {
                    selectedEntries.Add(new DownloadItem(entry.Picker, entry.Entry));
                }
                else
                {
                    selectedEntries.Add(new DownloadItem(entry.PickerCreatorId,
                                                        entry.PickerAuthId,
                                                        entry.AuthNickName,
                                                        entry.UserCloudEntry));
                }
            }

            return new DownloadList(selectedEntries.ToArray());
        }

        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            object[] selectedItem = GetSelectedEntries();
            if (selectedItem != null && selectedItem.Length > 0)
            {
                // Ends name editing on the last selected entry before the touch is processed, so a
                // new touch closes a rename in progress.
                WpfRecentEntry entry = selectedItem[selectedItem.Length - 1] as WpfRecentEntry;
                if (entry != null && entry.IsEditingNameMode == true)
                {
                    entry.IsEditingNameMode = false;
                }
            }

            base.OnStylusButtonDown(e);            
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // A touch that expanded the pane or scrolled swallows the following left-button-up, so
            // it does not also act as a click.
            if (_expandingMode || _scrollingMode)
            {
                e.Handled = true;
                return;
            }

            base.OnPreviewMouseLeftButtonUp(e);
        }

        protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            // Without the manipulation processor, every system gesture keeps the default handling.
            if (_mp == null)
            {
                base.OnStylusSystemGesture(e);
                return;
            }

            Point touchCurrentPos = e.GetPosition(ScrollViewer);

            double xOffset = _touchStartPos.X - touchCurrentPos.X;
            double yOffset = _touchStartPos.Y - touchCurrentPos.Y;

            if (e.SystemGesture == SystemGesture.Flick)
            {
                if (PageViewModel != null && Math.Abs(xOffset) > Math.Abs(yOffset))
                {
                    // Expand
                    _expandingMode = true;
                    PageViewModel.ExpandFilePaneExecuteAction(xOffset > 0);
                    e.Handled = true;
                    return;
                }
                else if (Math.Abs(xOffset) == 0 && Math.Abs(yOffset) == 0)
                {
                    // IsLegacy
                    e.Handled = true;
                    // A flick with no movement is consumed but clears _isHandled, leaving later
                    // stylus moves to decide through DoGesture.
                    _isHandled = false;
                    return;
                }
            }

            FilePaneListViewItem item = TouchItemRecord;
            // Vertical drags over an item with a visible scroll bar are left to the default
            // gesture handling.
            if (e.SystemGesture == SystemGesture.Drag &&
                Math.Abs(yOffset) > Math.Abs(xOffset) &&
                ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible &&
                item != null)
            {
                base.OnStylusSystemGesture(e);
                return;
            }
            else if (e.SystemGesture == SystemGesture.Drag)
            {
                if (Math.Abs(yOffset) == 0 && Math.Abs(xOffset) == 0)
                {
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }
                else if (PageViewModel != null && _expandingMode && Math.Abs(xOffset) > Math.Abs(yOffset))
                {
                    // Expand
                    PageViewModel.ExpandFilePaneExecuteAction(xOffset > 0);
                    e.Handled = true;
                    return;
                }
                else if (item == null)
                {
                    // A drag with no touched item returns without handling the event and without
                    // calling the base handler.
                    return;
                }
                else
                {
                    // As in DoGesture, an unselected item becomes the only selection before the
                    // drag starts.
                    if (!item.IsSelected)
                    {
                        UnselectAll();
                        item.IsSelected = true;
                    }

                    // Drag
                    DoDragDropInternal();
                    e.Handled = true;
                    return;
                }
            }

            base.OnStylusSystemGesture(e);
        }

        #region File Pane ViewModel

        protected override FilePaneViewModelBase PageViewModel
        {
            get
            {
                // Only a FilePaneRootViewModel DataContext counts; anything else yields null and
                // turns expansion off.
                return DataContext as FilePaneRootViewModel;
            }
        }

        #endregion

        protected override ScrollViewer ScrollViewer
        {
            get
            {
                if (_scrollViewer == null)
                {
                    // Unlike the base class, the ScrollViewer is searched for among ancestors, so
                    // scrolling acts on the viewer that hosts this list.
                    _scrollViewer = VisualTreeHelperUtils.FindAncestor<ScrollViewer>(this);
                }

                return _scrollViewer;
            }
        }
    }
}
