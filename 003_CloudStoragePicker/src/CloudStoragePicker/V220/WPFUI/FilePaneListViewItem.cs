using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePicker.V220.WPFUI.Model;
using WpfRecentEntry = CloudStoragePicker.V215.WPFUI.Model.WpfRecentEntry;

namespace CloudStoragePicker.V220.WPFUI
{
    /// <summary>
    /// A row of a file pane list: a mouse drag that leaves the drag distance starts the list's
    /// drag-out; a click on a selected row keeps the selection until the button is released (so a
    /// multi-selection can be dragged); a pen touch is recorded for the list's touch scrolling.
    /// </summary>
    class FilePaneListViewItem : ListViewItem
    {
        private Point _dragStartPoint;
        private bool _validStartPoint;
        private bool _mouseLeftButtonDownWithCtrl;
        private bool _mouseLeftButtonDownAndSelected;
        private readonly FilePaneListView _parentListBox;

        public FilePaneListViewItem(FilePaneListView parentListBox)
        {
            _parentListBox = parentListBox;

            // A capture taken by another element is released, so a button released outside does
            // not leave the row captured.
            Mouse.AddPreviewMouseUpOutsideCapturedElementHandler(this, (sender, e) =>
            {
                _validStartPoint = false;
                if (Mouse.Captured == this)
                    Mouse.Capture(null);
            });
        }

        public bool ValidStartPoint
        {
            get { return _validStartPoint; }
            set { _validStartPoint = value; }
        }

        /// <summary>
        /// Whether the selected row's name is being edited (no drag starts then).
        /// </summary>
        private bool IsSelectedItemEditing()
        {
            var cloudEntry = _parentListBox.SelectedItem as WpfCloudEntry;
            if (cloudEntry != null)
                return cloudEntry.IsEditingNameMode;
            var recentEntry = _parentListBox.SelectedItem as WpfRecentEntry;
            return recentEntry != null && recentEntry.IsEditingNameMode;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                base.OnPreviewMouseLeftButtonDown(e);
                return;
            }
            _dragStartPoint = e.GetPosition(this);
            _validStartPoint = Mouse.Capture(this, CaptureMode.SubTree) && !IsSelectedItemEditing();
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                base.OnPreviewMouseLeftButtonUp(e);
                return;
            }
            _validStartPoint = false;
            if (Mouse.Captured == this)
                Mouse.Capture(null);
            base.OnPreviewMouseLeftButtonUp(e);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (e.StylusDevice == null)
            {
                Vector diff = _dragStartPoint - e.GetPosition(this);
                if ((Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                     Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance) && _validStartPoint)
                {
                    _validStartPoint = false;
                    _parentListBox.DoDragDropInternal();
                }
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
            if (!IsSelected || (Keyboard.Modifiers & ModifierKeys.Shift) > 0)
            {
                base.OnMouseLeftButtonDown(e);
                return;
            }
            Focus();
            _mouseLeftButtonDownAndSelected = true;
            _mouseLeftButtonDownWithCtrl = (Keyboard.Modifiers & ModifierKeys.Control) > 0;
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                base.OnMouseLeftButtonUp(e);
                return;
            }
            if (IsSelected && _mouseLeftButtonDownAndSelected)
            {
                _mouseLeftButtonDownAndSelected = false;
                if (_mouseLeftButtonDownWithCtrl)
                {
                    IsSelected = false;
                }
                else
                {
                    _parentListBox.NeedFireSelectedChangedEvent = false;
                    _parentListBox.UnselectAll();
                    _parentListBox.NeedFireSelectedChangedEvent = true;
                    IsSelected = true;
                }
            }
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            _parentListBox.TouchItemRecord = this;
            base.OnStylusButtonDown(e);
        }
    }
}
