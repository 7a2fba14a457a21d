using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using CloudStorageService;
using CloudStoragePicker.V220.WPFUI.Model;
using CloudStoragePicker.V220.WPFUI.ViewModel;
using WpfRecentEntry = CloudStoragePicker.V215.WPFUI.Model.WpfRecentEntry;

namespace CloudStoragePicker.V220.WPFUI
{
    /// <summary>
    /// Implements a list box used for showing determined folder contents.
    /// </summary>
    public class RootPaneListView : FilePaneListView
    {
        /// <summary>
        /// Create download list.
        /// </summary>
        /// <returns>Returns the download list.</returns>
        public override DownloadList CreateDownloadListForSelectedEntries()
        {
            object[] recentEntries = this.GetSelectedEntries();
            List<DownloadItem> downloads = new List<DownloadItem>();
            for (int i = 0; i < recentEntries.Length; i++)
            {
                // A selected item that is not a WpfRecentEntry becomes null here and throws on the
                // next line.
                WpfRecentEntry recentEntry = recentEntries[i] as WpfRecentEntry;
                // Entries with a live cloud object use the picker constructor; the others are
                // rebuilt from stored picker and auth identifiers.
                if (recentEntry.Entry != null)
                {
                    downloads.Add(new DownloadItem(recentEntry.Picker, recentEntry.Entry, string.Empty, false));
                }
                else
                {
                    downloads.Add(new DownloadItem(recentEntry.PickerCreatorId, recentEntry.PickerAuthId, recentEntry.AuthNickName, recentEntry.UserCloudEntry, string.Empty, string.Empty, false));
                }
            }
            return new DownloadList(downloads.ToArray());
        }

        /// <summary>
        /// Override OnStylusButtonDown method to change editing mode in root view.
        /// </summary>
        /// <param name="e">Arguments of StylusButtonDown event.</param>
        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            // Change editing mode state
            object[] obj = GetSelectedEntries();
            if (obj != null && obj.Length != 0)
            {
                // Only the last selected entry leaves name editing before the touch is processed.
                if (obj[obj.Length - 1] is WpfRecentEntry)
                {
                    WpfRecentEntry recentEntry = obj[obj.Length - 1] as WpfRecentEntry;
                    if (recentEntry.IsEditingNameMode)
                    {
                        recentEntry.IsEditingNameMode = false;
                    }
                }
            }

            base.OnStylusButtonDown(e);
        }

        /// <summary>
        /// Override the OnPreviewMouseLeftButtonUp to handle mouse events when expanding and scrolling happen.
        /// </summary>
        /// <param name="e">Event arguments of MouseLeftButtonUp event.</param>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Swallowing the button-up after an expand or scroll keeps the release from changing
            // the selection.
            if (this._expandingMode || this._scrollingMode)
            {
                e.Handled = true;
            }
            else
            {
                base.OnPreviewMouseLeftButtonUp(e);
            }
        }

        /// <summary>
        /// Override OnStylusSystemGesture method to prevent the selection change caused by touch gesture.
        /// </summary>
        /// <param name="e">Arguments of e.SystemGesture event.</param>
        protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            if (_mp == null)
            {
                base.OnStylusSystemGesture(e);
                return;
            }

            Point touchCurrentPos = e.GetPosition(this.ScrollViewer);
            Double deltaX = _touchStartPos.X - touchCurrentPos.X;
            Double deltaY = _touchStartPos.Y - touchCurrentPos.Y;

            #region Flick
            if (e.SystemGesture == SystemGesture.Flick)
            {
                if (this.PageViewModel != null && Math.Abs(deltaX) > Math.Abs(deltaY))
                {
                    _expandingMode = true;
                    // On RevHequest page, the left is the backward, so change the boolean value.
                    this.PageViewModel.ExpandFilePaneExecuteAction(deltaX > 0 ? true : false);
                    e.Handled = true;
                    return;
                }
                else if (deltaX == 0 && deltaY == 0) //Do not handle static flick
                {
                    e.Handled = true;
                    // Reset this parameter
                    _isHandled = false;
                    return;
                }
            }
            #endregion

            FilePaneListViewItem item = this.TouchItemRecord;
            #region Drag From Scroll
            // A vertical drag over a scrollable list with a touched item goes to the default
            // handling so the list scrolls.
            if (e.SystemGesture == SystemGesture.Drag && Math.Abs(deltaY) > Math.Abs(deltaX) && this.ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible && item != null)
            {
                base.OnStylusSystemGesture(e);
            }
            #endregion
            #region Do Dragdrop
            else if (e.SystemGesture == SystemGesture.Drag)
            {
                //if there is no move action there is no drag.
                if (Math.Abs(deltaY) == 0 && Math.Abs(deltaX) == 0)
                {
                    e.Handled = true;
                    // Reset this parameter
                    _isHandled = false;
                    return;
                }
                if (this.PageViewModel != null && _expandingMode && Math.Abs(deltaX) > Math.Abs(deltaY))
                {
                    // On RevHequest page, the left is the backward, so change the boolean value.
                    this.PageViewModel.ExpandFilePaneExecuteAction(deltaX > 0 ? true : false);
                    e.Handled = true;
                    return;
                }
                if (item == null)
                {
                    return;
                }
                if (!item.IsSelected)
                {
                    this.UnselectAll();
                    item.IsSelected = true;
                }
                // The base DoDragDrop is bypassed here and the internal drag is called directly.
                this.DoDragDropInternal();
                e.Handled = true;
            }
            #endregion
            else
            {
                base.OnStylusSystemGesture(e);
            }

        }

        /// <summary>
        /// Override virtual PageViewModel property of filePaneListView
        /// </summary>
        protected override FilePaneViewModelBase PageViewModel
        {
            get
            {
                // Only a root view model counts here; any other DataContext disables expanding.
                return this.DataContext as FilePaneRootViewModel;
            }
        }

        /// <summary>
        /// Override ScrollViewer property of filePaneListView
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
