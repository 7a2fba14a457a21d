using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// A row of a file pane list (V250/V260's, and V215/V220's through their own lists): a mouse
    /// press that moves past the drag distance drags the selection out (not while an entry's name
    /// is edited); a press on a selected row keeps the selection until the release, so a
    /// multi-selection can be dragged (Ctrl: the row leaves it); a pen press marks the row for the
    /// list's touch gestures.
    /// </summary>
    public class FilePaneListViewItem : ListViewItem
    {
        private readonly ListView _list;
        private readonly Func<object, bool> _isEditing;
        private readonly Action _dragOut;
        private readonly Action<bool> _fireSelectionChanged;
        private readonly Action<FilePaneListViewItem> _recordTouch;
        private Point _dragStart;
        private bool _pressedSelected;
        private bool _pressedWithCtrl;

        public FilePaneListViewItem(FilePaneListViewCore list)
            : this(list, entry => (entry is V250.WPFUI.Model.WpfCloudEntry && ((V250.WPFUI.Model.WpfCloudEntry)entry).IsEditingNameMode)
                    || (entry is CloudStoragePicker.V240.WPFUI.Model.WpfRecentEntry && ((CloudStoragePicker.V240.WPFUI.Model.WpfRecentEntry)entry).IsEditingNameMode),
                () => list.DoDragDropInternal(), fire => list.NeedFireSelectedChangedEvent = fire, item => list.TouchItemRecord = item)
        {
        }

        /// <summary>
        /// A row of a list that says whether its selected entry's name is being edited, drags its
        /// selection out, turns its selection-changed event off and on, and records the row a pen
        /// touched.
        /// </summary>
        protected FilePaneListViewItem(ListView list, Func<object, bool> isEditing, Action dragOut, Action<bool> fireSelectionChanged, Action<FilePaneListViewItem> recordTouch)
        {
            _list = list;
            _isEditing = isEditing;
            _dragOut = dragOut;
            _fireSelectionChanged = fireSelectionChanged;
            _recordTouch = recordTouch;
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
                ValidStartPoint = Mouse.Capture(this, CaptureMode.SubTree) && !_isEditing(_list.SelectedItem);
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
                _dragOut();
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
                    _fireSelectionChanged(false);
                    _list.UnselectAll();
                    _fireSelectionChanged(true);
                }
                IsSelected = !_pressedWithCtrl;
            }
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            _recordTouch(this);
            base.OnStylusButtonDown(e);
        }
    }
}
