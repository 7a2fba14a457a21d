/*
 * Scroll viewer whose load, show and hide overrides act only on the vertical scroll bar, through
 * the base class's width/height animation.
 */
using System.Windows;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
    public class FlatHiddenHorizontalScrollBarScrollViewer : FlatScrollViewer
    {
        protected override void FlatScrollViewerLoaded(object sender, RoutedEventArgs e)
        {
            // The mouse handlers are attached only in slide-scroll mode, and the bar starts hidden
            // by passing false to the animation.
            if (IsSlideScroll)
            {
                VerticalScrollBar.MouseEnter += ScrollBarMouseEnter;
                VerticalScrollBar.MouseLeave += ScrollBarMouseLeave;
                ScrollBarWidthHeightAnimation(VerticalScrollBar, false);
            }
        }

        protected override void EnableScrollBar()
        {
            // Checking the current state first means repeated calls start the animation only when
            // visibility actually changes.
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
