using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// A row of a V250/V260 file pane list: a mouse press that moves past the drag distance
    /// drags the selection out (not while an entry's name is edited); a press on a selected row
    /// keeps the selection until the release, so a multi-selection can be dragged (Ctrl: the row
    /// leaves it); a pen press marks the row for the list's touch gestures.
    /// </summary>
    public class FilePaneListViewItem : ListViewItem
    {
        private readonly FilePaneListViewCore _list;
        private Point _dragStart;
        private bool _pressedSelected;
        private bool _pressedWithCtrl;

        public FilePaneListViewItem(FilePaneListViewCore list)
        {
            _list = list;
            Mouse.AddPreviewMouseUpOutsideCapturedElementHandler(this, (sender, e) => EndPress());
        }

        public bool ValidStartPoint { get; set; }

        private void EndPress()
        {
            ValidStartPoint = false;
            if (Mouse.Captured == this)
                Mouse.Capture(null);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e.StylusDevice == null)
            {
                _dragStart = e.GetPosition(this);
                var entry = _list.SelectedItem;
                bool editing = (entry is V250.WPFUI.Model.WpfCloudEntry && ((V250.WPFUI.Model.WpfCloudEntry)entry).IsEditingNameMode)
                    || (entry is CloudStoragePicker.V240.WPFUI.Model.WpfRecentEntry && ((CloudStoragePicker.V240.WPFUI.Model.WpfRecentEntry)entry).IsEditingNameMode);
                ValidStartPoint = Mouse.Capture(this, CaptureMode.SubTree) && !editing;
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (e.StylusDevice == null)
                EndPress();
            base.OnPreviewMouseLeftButtonUp(e);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            Vector moved = _dragStart - e.GetPosition(this);
            if (e.StylusDevice == null && ValidStartPoint
                && (Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                ValidStartPoint = false;
                _list.DoDragDropInternal();
            }
            base.OnPreviewMouseMove(e);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                e.Handled = true;
                return;
            }
            if (!IsSelected || (Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                base.OnMouseLeftButtonDown(e);
                return;
            }
            Focus();
            _pressedSelected = true;
            _pressedWithCtrl = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (e.StylusDevice == null && IsSelected && _pressedSelected)
            {
                _pressedSelected = false;
                if (!_pressedWithCtrl)
                {
                    // One selection change: from the selection to this row alone.
                    _list.NeedFireSelectedChangedEvent = false;
                    _list.UnselectAll();
                    _list.NeedFireSelectedChangedEvent = true;
                }
                IsSelected = !_pressedWithCtrl;
            }
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            _list.TouchItemRecord = this;
            base.OnStylusButtonDown(e);
        }
    }
}
