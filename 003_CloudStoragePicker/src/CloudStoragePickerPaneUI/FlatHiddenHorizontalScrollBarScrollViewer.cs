namespace CloudStoragePickerPaneUI
{
    using System.Windows;

    /// <summary>
    /// Flat scroll viewer that wires up and animates only the vertical bar, leaving the horizontal
    /// bar hidden (V250's first-commit viewer), holding the version's slide-mode notifier: V215's and
    /// V220's adorned scroll viewers derive from it over their own notifier.
    /// </summary>
    public class FlatHiddenHorizontalScrollBarScrollViewer<TNotifier> : FlatScrollViewerBase
    {
        protected TNotifier _notifier;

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
