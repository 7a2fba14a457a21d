/*
 * A ScrollViewer that, in slide mode, keeps its template's bars at zero thickness and animates
 * them out to 12 units when the pointer moves over the viewer, enters a bar or the content
 * scrolls. After a 1.5 second timer it folds them again; the timer restarts on each activity and
 * waits while the pointer is over a bar. The bars are found in the template on Loaded, and until
 * then EnableSlide only records the mode. _isScrollBarAppear tracks whether the bars are out, so
 * show and hide animations start only on a change. Leaving slide mode removes the animations and
 * clears the thickness so the template's values come back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// Scroll viewer of the panes. In slide mode (the user's slide-scroll setting) its bars stay
    /// folded to zero size and slide out while the pointer moves over the viewer or the content
    /// scrolls, folding back a moment later; otherwise they behave as a plain ScrollViewer's.
    /// </summary>
    public class FlatScrollViewerBase : ScrollViewer
    {
        /// <summary>
        /// Thickness the bars slide out to: the width of the vertical bar and the height of the
        /// horizontal one.
        /// </summary>
        private const double BarSize = 12;
        private static readonly TimeSpan HideDelay = TimeSpan.FromSeconds(1.5);
        private static readonly Duration SlideDuration = new Duration(TimeSpan.FromMilliseconds(150));

        /// <summary>
        /// Each activity restarts this timer, so the fold comes 1.5 s after the last activity. A
        /// tick stops the timer only when the pointer is off the bars; otherwise it ticks again
        /// every 1.5 s until the pointer leaves.
        /// </summary>
        private readonly DispatcherTimer _hideTimer;
        private bool _isSlideScroll;
        private bool _isOverScrollBar;
        /// <summary>
        /// Starts false; derived viewers can read and set it directly.
        /// </summary>
        protected bool _isScrollBarAppear;

        public FlatScrollViewerBase()
        {
            _hideTimer = new DispatcherTimer { Interval = HideDelay };
            _hideTimer.Tick += (s, e) =>
            {
                if (!_isOverScrollBar)
                {
                    _hideTimer.Stop();
                    HiddenScrollBar();
                }
            };
            Loaded += OnFlatScrollViewerLoaded;
        }

        public bool IsSlideScroll
        {
            get { return _isSlideScroll; }
        }

        public bool IsScrollBarAppear
        {
            get { return _isScrollBarAppear; }
            set { _isScrollBarAppear = value; }
        }

        protected ScrollBar VerticalScrollBar { get; private set; }

        protected ScrollBar HorizontalScrollBar { get; private set; }

        /// <summary>
        /// Switches slide mode on or off; the bars fold away or come back at once.
        /// </summary>
        public void EnableSlide(bool isSlide)
        {
            // Before Loaded both bars are still null, so only the mode is stored here, and
            // FlatScrollViewerLoaded applies it once the template is known.
            if (_isSlideScroll == isSlide)
                return;
            _isSlideScroll = isSlide;
            if (VerticalScrollBar == null)
                return;
            if (isSlide)
            {
                AttachBar(VerticalScrollBar);
                AttachBar(HorizontalScrollBar);
                // Set true first so that HiddenScrollBar sees the bars as out and starts the fold;
                // with a false flag it would skip the animation.
                _isScrollBarAppear = true;
                HiddenScrollBar();
            }
            else
            {
                _hideTimer.Stop();
                DetachBar(VerticalScrollBar);
                DetachBar(HorizontalScrollBar);
                // ShowBar restores the bars without going through the flag, so the flag is reset
                // here; a later switch back into slide mode then folds them again.
                _isScrollBarAppear = true;
                ShowBar(VerticalScrollBar);
                ShowBar(HorizontalScrollBar);
            }
        }

        /// <summary>
        /// Handler for the slide-mode notifier: autoHide is the new slide setting.
        /// </summary>
        protected void ScrollBarModeChanged(bool autoHide)
        {
            EnableSlide(autoHide);
        }

        private void OnFlatScrollViewerLoaded(object sender, RoutedEventArgs e)
        {
            // ApplyTemplate makes the template parts exist before GetTemplateChild looks them up.
            // Without a PART_VerticalScrollBar, FlatScrollViewerLoaded is never called.
            ApplyTemplate();
            VerticalScrollBar = GetTemplateChild("PART_VerticalScrollBar") as ScrollBar;
            HorizontalScrollBar = GetTemplateChild("PART_HorizontalScrollBar") as ScrollBar;
            if (VerticalScrollBar == null)
                return;
            FlatScrollViewerLoaded(sender, e);
        }

        /// <summary>
        /// Runs once the template's bars are known; in slide mode both bars fold away.
        /// </summary>
        protected virtual void FlatScrollViewerLoaded(object sender, RoutedEventArgs e)
        {
            // The flag is left false here, so the first EnableScrollBar slides both bars out.
            if (IsSlideScroll)
            {
                AttachBar(VerticalScrollBar);
                AttachBar(HorizontalScrollBar);
                ScrollBarWidthHeightAnimation(VerticalScrollBar, false);
                ScrollBarWidthHeightAnimation(HorizontalScrollBar, false);
            }
        }

        protected virtual void EnableScrollBar()
        {
            if (!_isScrollBarAppear)
            {
                IsScrollBarAppear = true;
                ScrollBarWidthHeightAnimation(VerticalScrollBar, true);
                ScrollBarWidthHeightAnimation(HorizontalScrollBar, true);
            }
        }

        protected virtual void HiddenScrollBar()
        {
            if (_isScrollBarAppear)
            {
                IsScrollBarAppear = false;
                ScrollBarWidthHeightAnimation(VerticalScrollBar, false);
                ScrollBarWidthHeightAnimation(HorizontalScrollBar, false);
            }
        }

        protected void ScrollBarMouseEnter(object sender, MouseEventArgs e)
        {
            // While this flag is set, each timer tick leaves the bars out.
            _isOverScrollBar = true;
            EnableScrollBar();
        }

        protected void ScrollBarMouseLeave(object sender, MouseEventArgs e)
        {
            _isOverScrollBar = false;
            // The countdown starts over, so the bars fold 1.5 s after the pointer leaves a bar.
            RestartHideTimer();
        }

        /// <summary>
        /// Slides the bar's thickness (width of a vertical bar, height of a horizontal one) out to
        /// its size or in to zero.
        /// </summary>
        protected void ScrollBarWidthHeightAnimation(ScrollBar scrollBar, bool show)
        {
            if (scrollBar == null)
                return;
            var property = scrollBar.Orientation == Orientation.Vertical ? WidthProperty : HeightProperty;
            // The animation has only a target value, so it starts from the bar's current
            // thickness. For example, a fold that interrupts a slide-out goes from, say, 7 down to
            // 0 over 150 ms, with no jump back to 12.
            scrollBar.BeginAnimation(property, new DoubleAnimation(show ? BarSize : 0, SlideDuration));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsSlideScroll)
            {
                EnableScrollBar();
                RestartHideTimer();
            }
        }

        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            base.OnScrollChanged(e);
            // ScrollChanged is also raised for extent or viewport size changes; only a real offset
            // change reveals the bars.
            if (IsSlideScroll && (e.VerticalChange != 0 || e.HorizontalChange != 0))
            {
                EnableScrollBar();
                RestartHideTimer();
            }
        }

        private void RestartHideTimer()
        {
            // Stop followed by Start resets the DispatcherTimer's countdown to the full interval.
            _hideTimer.Stop();
            _hideTimer.Start();
        }

        private void AttachBar(ScrollBar bar)
        {
            if (bar == null)
                return;
            // Removing before adding keeps each handler attached once. Both EnableSlide and
            // FlatScrollViewerLoaded attach, and slide mode can be switched on repeatedly.
            bar.MouseEnter -= ScrollBarMouseEnter;
            bar.MouseLeave -= ScrollBarMouseLeave;
            bar.MouseEnter += ScrollBarMouseEnter;
            bar.MouseLeave += ScrollBarMouseLeave;
        }

        private void DetachBar(ScrollBar bar)
        {
            if (bar == null)
                return;
            bar.MouseEnter -= ScrollBarMouseEnter;
            bar.MouseLeave -= ScrollBarMouseLeave;
        }

        private static void ShowBar(ScrollBar bar)
        {
            if (bar == null)
                return;
            var property = bar.Orientation == Orientation.Vertical ? WidthProperty : HeightProperty;
            // Passing null removes the running animation, and ClearValue then drops any local
            // value, so the thickness set by the template applies again.
            bar.BeginAnimation(property, null);
            bar.ClearValue(property);
        }
    }
}
