/*
 * Gives a ListView rubber-band selection: a left press on its empty space starts a drag, each
 * mouse move redraws the band in an adorner and selects the realized items it touches, and the
 * release ends it. The list's mouse capture holds the drag together: the press takes it, the
 * release gives it up, and losing capture for any reason removes the band.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace CloudStoragePicker
{
    /// <summary>
    /// Rubber-band selection on a list: a press on the list's empty space and a drag draw a
    /// rectangle, and the items it touches become the selection (added to it with Ctrl held).
    /// A press on an item is left to the list (select, drag out).
    /// </summary>
    public class ListViewSelector
    {
        private readonly ListView _listView;
        /// <summary>
        /// Set only while a drag is under way; the move and end handlers test it to tell a drag
        /// from an ordinary move.
        /// </summary>
        private SelectionAdorner _adorner;
        private Point _start;

        public ListViewSelector(ListView listView)
        {
            _listView = listView;
            _listView.PreviewMouseLeftButtonDown += OnMouseDown;
            _listView.MouseMove += OnMouseMove;
            _listView.MouseLeftButtonUp += OnMouseUp;
            _listView.LostMouseCapture += (sender, e) => End();
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            var source = e.OriginalSource as DependencyObject;
            // Presses on a scroll bar are let through as well, so the list still scrolls.
            if (source == null || source.FindSelfOrAncestor<ListViewItem>() != null || source.FindSelfOrAncestor<System.Windows.Controls.Primitives.ScrollBar>() != null)
                return;
            var layer = AdornerLayer.GetAdornerLayer(_listView);
            // Without an adorner layer there is nowhere to draw the band, and a single-selection
            // list can't hold several items.
            if (layer == null || _listView.SelectionMode == SelectionMode.Single)
                return;
            _start = e.GetPosition(_listView);
            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
                _listView.UnselectAll();
            _adorner = new SelectionAdorner(_listView);
            layer.Add(_adorner);
            // Capture keeps moves and the release coming while the pointer is outside the list;
            // Handled stops the list acting on the press itself.
            _listView.CaptureMouse();
            e.Handled = true;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_adorner == null)
                return;
            // A Rect built from two points spans them in either order: start (10,10) dragged to
            // (5,40) gives x 5 to 10 and y 10 to 40.
            var rect = new Rect(_start, e.GetPosition(_listView));
            _adorner.Area = rect;
            foreach (var item in _listView.Items)
            {
                var container = _listView.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;
                // Items with no generated container (virtualized) or a hidden one are skipped and
                // left as they are.
                if (container == null || !container.IsVisible)
                    continue;
                var bounds = container.TransformToAncestor(_listView).TransformBounds(new Rect(container.RenderSize));
                // With Ctrl held, items the band has left keep their selection; without it they
                // lose it.
                if (bounds.IntersectsWith(rect))
                    container.IsSelected = true;
                else if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
                    container.IsSelected = false;
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing capture raises LostMouseCapture, whose handler ends the drag.
            if (_adorner != null)
                _listView.ReleaseMouseCapture();
        }

        private void End()
        {
            if (_adorner == null)
                return;
            var layer = AdornerLayer.GetAdornerLayer(_listView);
            if (layer != null)
                layer.Remove(_adorner);
            _adorner = null;
        }

        private sealed class SelectionAdorner : Adorner
        {
            private static readonly Brush Fill = new SolidColorBrush(Color.FromArgb(0x40, 0x33, 0x99, 0xFF));
            private static readonly Pen Border = new Pen(new SolidColorBrush(Color.FromRgb(0x33, 0x99, 0xFF)), 1);
            private Rect _area;

            public SelectionAdorner(UIElement adornedElement) : base(adornedElement)
            {
                IsHitTestVisible = false;
            }

            public Rect Area
            {
                get { return _area; }
                set { _area = value; InvalidateVisual(); }
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                drawingContext.DrawRectangle(Fill, Border, _area);
            }
        }
    }
}
