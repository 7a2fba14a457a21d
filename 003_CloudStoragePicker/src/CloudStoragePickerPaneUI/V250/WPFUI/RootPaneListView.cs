/*
 * A WPF list view for the root of the file pane that holds recent entries. It builds a
 * DownloadList from them, resolving each entry through its picker entry, or through stored account
 * details when no entry is loaded. Its stylus handling matches the cloud list for flicks and
 * horizontal expanding. Vertical drags over an item go to the base class, and drag-and-drop adds
 * no recent folder. Mouse-up is swallowed while expanding or scrolling. The view model is the
 * list's own DataContext, and the scroll viewer is found among the list's ancestors.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;
using FilePaneViewModelBase = CloudStoragePickerPaneUI.FilePanePageViewModelCore<CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane.FilePaneViewModel, CloudStoragePickerPaneUI.V250.WPFUI.WpfFileRootContext>;
namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// This class is our implementation of the ListView
    /// represent root pane list
    /// </summary>
    public class RootPaneListView : FilePaneListView
    {
        #region methods

        /// <summary>
        /// Every selected item is treated as a WpfRecentEntry. An item with a loaded Entry is built
        /// from its picker and entry. Otherwise it is built from the picker creator ID, auth ID,
        /// nickname and user cloud entry. All data source paths are empty.
        /// </summary>
        public override DownloadList CreateDownloadListForSelectedEntries(bool sharedFileLoadRealFullPath = false)
        {
            var entries = GetSelectedEntries();
            List<DownloadItem> list = new List<DownloadItem>();
            for (int i = 0; i < entries.Length; i++)
            {
                var entry = entries[i] as WpfRecentEntry;
                if (entry.Entry != null)
                    list.Add(new DownloadItem(entry.Picker, entry.Entry, String.Empty));
                else
                    list.Add(new DownloadItem(entry.PickerCreatorId, entry.PickerAuthId, entry.AuthNickName, entry.UserCloudEntry, String.Empty, String.Empty));
            }
            return new DownloadList(list.ToArray());
        }

        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            var selectedEntrys = GetSelectedEntries();
            if (selectedEntrys != null && selectedEntrys.Length > 0)
            {
                var item = selectedEntrys[selectedEntrys.Length - 1] as WpfRecentEntry;
                if (item != null && item.IsEditingNameMode)
                {
                    item.IsEditingNameMode = false;
                }
            }
            base.OnStylusButtonDown(e);
        }

        /// <summary>
        /// Once a touch has put the list into expanding or scrolling mode, the mouse-up that
        /// follows is marked handled and does not reach the base handling.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (_expandingMode || _scrollingMode)
            {
                e.Handled = true;
                return;
            }
            base.OnPreviewMouseLeftButtonUp(e);

        }

        protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            if (_mp == null)
            {
                base.OnStylusSystemGesture(e);
                return;
            }

            var touchCurrentPos = e.GetPosition(ScrollViewer);
            var offsetX = _touchStartPos.X - touchCurrentPos.X;
            var offsetY = _touchStartPos.Y - touchCurrentPos.Y;

            if (e.SystemGesture == SystemGesture.Flick)
            {
                if (PageViewModel != null && Math.Abs(offsetX) > Math.Abs(offsetY))
                {
                    _expandingMode = true;
                    PageViewModel.ExpandFilePaneExecuteAction(offsetX > 0);
                    e.Handled = true;
                    return;
                }
                else if (Math.Abs(offsetX) == 0 && Math.Abs(offsetY) == 0)
                {
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }
            }
            // The touched item is read only after the flick checks, since those branches never use
            // it.
            var touchTargetItem = base.TouchItemRecord;
            if (e.SystemGesture == SystemGesture.Drag
                && Math.Abs(offsetY) > Math.Abs(offsetX)
                && ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible
                && touchTargetItem != null)
            {
                // Unlike the cloud list, a vertical drag that could scroll is left entirely to the
                // base class.
                base.OnStylusSystemGesture(e);
                return;
            }
            else if (e.SystemGesture == SystemGesture.Drag)
            {
                if (Math.Abs(offsetY) == 0 && Math.Abs(offsetX) == 0)
                {
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }
                if (PageViewModel != null && _expandingMode && Math.Abs(offsetX) > Math.Abs(offsetY))
                {
                    PageViewModel.ExpandFilePaneExecuteAction(offsetX > 0);
                    e.Handled = true;
                    return;
                }

                if (touchTargetItem == null) return;

                if (!touchTargetItem.IsSelected)
                {
                    this.UnselectAll();
                    touchTargetItem.IsSelected = true;
                }
                // Calls DoDragDropInternal directly, so no folder is added to the recent list.
                DoDragDropInternal();
                e.Handled = true;
            }
            else
            {
                base.OnStylusSystemGesture(e);
                return;
            }
        }

        #endregion

        #region properties
        /// <summary>
        /// The ScrollViewer is found among this list's ancestors on first use and then cached in
        /// _scrollViewer.
        /// </summary>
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

        protected override FilePaneViewModelBase PageViewModel
        {
            get
            {
                // The list's own DataContext is the view model. It is null when that DataContext
                // is not a FilePaneRootViewModel.
                return this.DataContext as FilePaneRootViewModel;
            }
        }
        #endregion
    }
}
