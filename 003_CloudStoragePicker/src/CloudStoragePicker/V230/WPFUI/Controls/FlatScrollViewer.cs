using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace CloudStoragePicker.V230.WPFUI.Controls
{
    /// <summary>
    /// Scroll viewer of the panes. In slide mode (the user's slide-scroll setting) its bars stay
    /// folded to zero size, slide out while the pointer moves over the viewer or the content
    /// scrolls, and fold back when the disappear timer runs out; otherwise they are a plain
    /// ScrollViewer's bars.
    /// </summary>
    public class FlatScrollViewer : ScrollViewer
    {
        private const double BarSize = 12;
        private static readonly TimeSpan DispearDelay = TimeSpan.FromSeconds(1.5);
        private static readonly Duration SlideDuration = new Duration(TimeSpan.FromMilliseconds(150));

        private readonly DispatcherTimer _dispearTimer;
        private bool _isSlideScroll;
        private bool _isOverScrollBar;
        protected bool _isAppear;
        protected ISlideScrollBarNotifier _notifier;

        public FlatScrollViewer()
        {
            _dispearTimer = new DispatcherTimer { Interval = DispearDelay };
            _dispearTimer.Tick += (s, e) =>
            {
                if (!_isOverScrollBar)
                {
                    _dispearTimer.Stop();
                    HiddenScrollBar();
                }
            };
            Loaded += OnLoaded;
        }

        public bool IsSlideScroll
        {
            get { return _isSlideScroll; }
        }

        protected ScrollBar VerticalScrollBar { get; private set; }

        protected ScrollBar HorizontalScrollBar { get; private set; }

        /// <summary>
        /// Switches slide mode on or off; the bars fold away or come back at once.
        /// </summary>
        public void EnableSlide(bool isSlide)
        {
            if (_isSlideScroll == isSlide)
                return;
            _isSlideScroll = isSlide;
            if (VerticalScrollBar == null)
                return;
            if (isSlide)
            {
                FlatScrollViewerLoaded(this, null);
                _isAppear = false;
            }
            else
            {
                _dispearTimer.Stop();
                foreach (var bar in new[] { VerticalScrollBar, HorizontalScrollBar })
                {
                    if (bar == null)
                        continue;
                    bar.MouseEnter -= ScrollBarMouseEnter;
                    bar.MouseLeave -= ScrollBarMouseLeave;
                    var property = bar.Orientation == Orientation.Vertical ? WidthProperty : HeightProperty;
                    bar.BeginAnimation(property, null);
                    bar.ClearValue(property);
                }
                _isAppear = true;
            }
        }

        /// <summary>
        /// Handler for the slide-mode notifier: autoHide is the new slide setting.
        /// </summary>
        protected void ScrollBarModeChanged(bool autoHide)
        {
            EnableSlide(autoHide);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ApplyTemplate();
            VerticalScrollBar = GetTemplateChild("PART_VerticalScrollBar") as ScrollBar;
            HorizontalScrollBar = GetTemplateChild("PART_HorizontalScrollBar") as ScrollBar;
            if (VerticalScrollBar != null)
                FlatScrollViewerLoaded(sender, e);
        }

        /// <summary>
        /// Runs once the template's bars are known; in slide mode both bars fold away.
        /// </summary>
        protected virtual void FlatScrollViewerLoaded(object sender, RoutedEventArgs e)
        {
            if (IsSlideScroll)
            {
                foreach (var bar in new[] { VerticalScrollBar, HorizontalScrollBar })
                {
                    if (bar == null)
                        continue;
                    bar.MouseEnter += ScrollBarMouseEnter;
                    bar.MouseLeave += ScrollBarMouseLeave;
                    ScrollBarWidthHeightAnimation(bar, false);
                }
            }
        }

        protected virtual void EnableScrollBar()
        {
            if (!_isAppear)
            {
                _isAppear = true;
                ScrollBarWidthHeightAnimation(VerticalScrollBar, true);
                ScrollBarWidthHeightAnimation(HorizontalScrollBar, true);
            }
            if (IsSlideScroll)
                StartOrResetDispearTimer();
        }

        protected virtual void HiddenScrollBar()
        {
            if (_isAppear)
            {
                _isAppear = false;
                ScrollBarWidthHeightAnimation(VerticalScrollBar, false);
                ScrollBarWidthHeightAnimation(HorizontalScrollBar, false);
            }
        }

        protected void StartOrResetDispearTimer()
        {
            _dispearTimer.Stop();
            _dispearTimer.Start();
        }

        protected void ScrollBarMouseEnter(object sender, MouseEventArgs e)
        {
            _isOverScrollBar = true;
            EnableScrollBar();
        }

        protected void ScrollBarMouseLeave(object sender, MouseEventArgs e)
        {
            _isOverScrollBar = false;
            StartOrResetDispearTimer();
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
            scrollBar.BeginAnimation(property, new DoubleAnimation(show ? BarSize : 0, SlideDuration));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsSlideScroll)
                EnableScrollBar();
        }

        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            base.OnScrollChanged(e);
            if (IsSlideScroll && (e.VerticalChange != 0 || e.HorizontalChange != 0))
                EnableScrollBar();
        }
    }
}
