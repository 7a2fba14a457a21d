using System.Windows;

namespace CloudStoragePicker.V225.WPFUI.Controls
{
    /// <summary>
    /// Only the vertical bar is wired up and animated here; the horizontal bar gets no handlers.
    /// </summary>
    public class FlatHiddenHorizontalScrollBarScrollViewer : FlatScrollViewer
    {
        protected override void FlatScrollViewerLoaded(object sender, RoutedEventArgs e)
        {
            if (IsSlideScroll)
            {
                VerticalScrollBar.MouseEnter += ScrollBarMouseEnter;
                VerticalScrollBar.MouseLeave += ScrollBarMouseLeave;
                ScrollBarWidthHeightAnimation(VerticalScrollBar, false);
            }
        }

        protected override void EnableScrollBar()
        {
            // _isAppear keeps the grow animation from replaying while the bar is already shown.
            if (!_isAppear)
            {
                _isAppear = true;
                ScrollBarWidthHeightAnimation(VerticalScrollBar, true);
            }

            // In slide-scroll mode every show restarts the timer.
            if (IsSlideScroll)
                StartOrResetDispearTimer();
        }

        protected override void HiddenScrollBar()
        {
            if (_isAppear)
            {
                _isAppear = false;
                ScrollBarWidthHeightAnimation(VerticalScrollBar, false);
            }
        }
    }
}
