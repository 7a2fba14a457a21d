using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace CloudStoragePicker
{
    /// <summary>
    /// Rubber-band selection on a pane's file list: dragging from the list's empty space draws a
    /// rectangle and selects the items it touches (with Ctrl held, in addition to those selected).
    /// </summary>
    public class ListViewSelector
    {
        private readonly ListView _listView;
        private Point _start;
        private bool _selecting;
        private BandAdorner _band;

        public ListViewSelector(ListView listView)
        {
            _listView = listView;
            listView.PreviewMouseLeftButtonDown += ListView_PreviewMouseLeftButtonDown;
            listView.PreviewMouseMove += ListView_PreviewMouseMove;
            listView.PreviewMouseLeftButtonUp += ListView_PreviewMouseLeftButtonUp;
        }

        private void ListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press on an item (or its scroll bar) is the item's: clicks, drags and edits stay theirs.
            var source = e.OriginalSource as DependencyObject;
            if (source == null || ItemsControl.ContainerFromElement(_listView, source) != null || source.FindSelfOrAncestor<System.Windows.Controls.Primitives.ScrollBar>() != null)
                return;
            var layer = AdornerLayer.GetAdornerLayer(_listView);
            if (layer == null)
                return;
            _start = e.GetPosition(_listView);
            _selecting = true;
            _band = new BandAdorner(_listView, new Rect(_start, _start));
            layer.Add(_band);
            _listView.CaptureMouse();
            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
                _listView.UnselectAll();
            e.Handled = true;
        }

        private void ListView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!_selecting)
                return;
            var band = new Rect(_start, e.GetPosition(_listView));
            _band.Band = band;
            foreach (var item in _listView.Items)
            {
                var container = _listView.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;
                if (container == null || !container.IsVisible)
                    continue;
                var bounds = container.TransformToAncestor(_listView).TransformBounds(new Rect(container.RenderSize));
                if (bounds.IntersectsWith(band))
                    container.IsSelected = true;
            }
        }

        private void ListView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_selecting)
                return;
            _selecting = false;
            _listView.ReleaseMouseCapture();
            var layer = AdornerLayer.GetAdornerLayer(_listView);
            if (layer != null)
                layer.Remove(_band);
            _band = null;
        }

        /// <summary>
        /// The selection rectangle over the list.
        /// </summary>
        private sealed class BandAdorner : Adorner
        {
            private Rect _band;

            public BandAdorner(UIElement adornedElement, Rect band) : base(adornedElement)
            {
                _band = band;
                IsHitTestVisible = false;
            }

            public Rect Band
            {
                set
                {
                    _band = value;
                    InvalidateVisual();
                }
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(0x40, 0x33, 0x99, 0xFF)), new Pen(SystemColors.HighlightBrush, 1), _band);
            }
        }
    }
}
