namespace CloudStoragePicker.V215.WPFUI.Controls
{
    using System.Windows;
    /// <summary>
    /// Flat scroll viewer that wires up and animates only the vertical bar, leaving the horizontal
    /// bar hidden.
    /// </summary>
    public class FlatHiddenHorizontalScrollBarScrollViewer : FlatScrollViewer
    {
        protected override void FlatScrollViewerLoaded(object sender, RoutedEventArgs e)
        {
            if (IsSlideScroll)
            {
                // Hover handlers are attached only in slide mode. The bar starts out collapsed.
                VerticalScrollBar.MouseEnter += new System.Windows.Input.MouseEventHandler(ScrollBarMouseEnter);
                VerticalScrollBar.MouseLeave += new System.Windows.Input.MouseEventHandler(ScrollBarMouseLeave);
                ScrollBarWidthHeightAnimation(VerticalScrollBar, false);
            }
        }
        protected override void EnableScrollBar()
        {
            // The guard keeps the show animation from restarting while the bar is already visible.
            if (!_isScrollBarAppear)
            {
                IsScrollBarAppear = true;
                ScrollBarWidthHeightAnimation(VerticalScrollBar, true);
            }
        }
        protected override void HiddenScrollBar()
        {
            if (_isScrollBarAppear)
            {
                IsScrollBarAppear = false;
                ScrollBarWidthHeightAnimation(VerticalScrollBar, false);
            }
        }
    }
}
