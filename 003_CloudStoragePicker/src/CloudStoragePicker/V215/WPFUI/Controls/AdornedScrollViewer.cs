using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using FlatHiddenHorizontalScrollBarScrollViewer = CloudStoragePickerPaneUI.FlatHiddenHorizontalScrollBarScrollViewer<CloudStoragePicker.V215.WPFUI.ISlideScrollBarNotifier>;

namespace CloudStoragePicker.V215.WPFUI.Controls
{
    /// <summary>
    /// Extend scrollViewer with adorned
    /// </summary>
    public class AdornedScrollViewer : FlatHiddenHorizontalScrollBarScrollViewer
    {
        // margin left
        private const double MaskLeftMargin = 0d;
        // mask height
        private const double MaskHeight = 48;
        // page object
        private Page _page; 
        // file pane cloud adorner
        protected FilePaneCloudScrollAdorner _filePanelAdorner;
        // mask size
        private Size _maskSize;
        // mask x
        private double _rectX;

        /// <summary>
        ///  Override result FilePaneCloudStorage will scroll the content in containner otherwise the containner
        /// </summary>
        static AdornedScrollViewer()
        {
            // A class handler runs for every AdornedScrollViewer and before instance handlers, so
            // bring-into-view requests from descendants are answered here and reach the base
            // ScrollViewer only if the request is not a descendant case.
            EventManager.RegisterClassHandler(typeof(AdornedScrollViewer), FrameworkElement.RequestBringIntoViewEvent, new RequestBringIntoViewEventHandler(OnRequestBringIntoView));
        }

        private static void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            var element = sender as AdornedScrollViewer;
            var targetVisual = e.TargetObject as Visual;

            // Only real descendants are handled; a request raised by the viewer itself, or by an
            // element outside it, passes on unchanged.
            if (targetVisual != null && element != null && targetVisual != element && targetVisual.IsDescendantOf(element))
            {
                var scrollInfo = element.ScrollInfo;

                if (scrollInfo == null)
                {
                    return;
                }

                Rect rectangle = e.TargetRect;

                // An empty target rect means "the whole element"; its render size stands in, but
                // only once measured, since an unmeasured element has no size to show.
                if (rectangle.IsEmpty == true)
                {
                    var targetElement = targetVisual as UIElement;
                    if (targetElement != null)
                    {
                        if (!targetElement.IsMeasureValid)
                        {
                            return;
                        }

                        rectangle = new Rect(targetElement.RenderSize);
                    }
                    else
                    {
                        rectangle = new Rect();
                    }
                }

                Rect result;

                // Exact type checks, not "is": a subclass of either panel goes through its own
                // MakeVisible and ignores the masks.
                if (scrollInfo.GetType() == typeof(ScrollContentPresenter) ||
                    scrollInfo.GetType() == typeof(VirtualizingStackPanel))
                {
                    result = element.MakeMaskVisible(targetVisual, rectangle);
                }
                else
                {
                    result = scrollInfo.MakeVisible(targetVisual, rectangle);
                }

                if (!result.IsEmpty)
                {
                    // The result is in scrollInfo coordinates; BringIntoView on the viewer needs
                    // it in the viewer's own space. An empty rect is passed through untransformed.
                    result = ((Visual)scrollInfo).TransformToAncestor(element).TransformBounds(result);
                }

                // Marking handled stops the base ScrollViewer from scrolling a second time without
                // the mask offsets.
                element.BringIntoView(result);
                e.Handled = true;
            }
        }

        internal static double ComputeScrollOffsetWithMinimalScroll(
            double topView, double bottomView, double topChild, double bottomChild, double topMaskHeight, double bottomMaskHeight)
        {
            // Scrolling down may happen if the bottom of the child is lower than the end of the viewport
            // and that the height of the child is smaller than the height of the viewport.
            // It will be minimal scroll as long as the height of the child is less than the height of the viewport.

            // Case where we need to scroll down to see the bottom of the child.
            // To be the minimal scroll, we scroll such that the bottom of the child is aligned with the bottom of the viewport.
            // To do so, we need to offset the top coordinate by the height difference between the top and the bottom of the viewport.
            // Symmetrically, we apply the same logic for moving up.

            // Determine if there is any scrolling to perform
            double topViewMask = topView + topMaskHeight;
            // The usable band is the viewport minus both fades, e.g. view 0..400 with 48 px masks
            // gives 48..352.
            double bottomViewMask = bottomView - bottomMaskHeight;
            // Despite the names, scrollDown means the child sits above the band and the offset
            // must drop; scrollUp means it sits below and the offset must grow.
            bool scrollDown = UIUtils.LessThan(topChild, topViewMask) && UIUtils.LessThan(bottomChild, bottomViewMask);
            bool scrollUp = UIUtils.GreaterThan(bottomChild, bottomViewMask) && UIUtils.GreaterThan(topChild, topViewMask);

            // Among those two, determine if we want to keep the top of the child anchored.
            // We want to keep the top visible if the upper part of the first line always starts on the screen, even if the lower part goes out
            bool keepChildTopAnchored = (bottomChild - topChild) > (bottomView - topViewMask);

            // With view 0..400, masks 48, a 30 px child at 20..50 is above the band and returns
            // -28, putting its top at the top mask's lower edge; a child taller than the band
            // keeps its top anchored instead.
            if ((scrollDown && !keepChildTopAnchored) || (scrollUp && keepChildTopAnchored))
            {
                return topChild - topMaskHeight;
            }
            else if (scrollDown || scrollUp)
            {
                // Aligns the child bottom to the bottom mask's upper edge: child 380..410 in view
                // 0..400 gives 410 - 400 + 48 = 58.
                return bottomChild - (bottomView - topView) + bottomMaskHeight;
            }
            else
            {
                // Child already inside the band, or larger than it on both sides: the offset stays
                // where it is.
                return topView;
            }
        }

        //check whether is visible in the view
        private void MakeIndexMaskVisible(Visual visual, Visual child, ref Rect viewport)
        {
            // With content scrolling the offsets and viewport are counted in items, not pixels;
            // one is taken off the height so a partly shown last item does not count as visible.
            viewport = new Rect(
                 HorizontalOffset,
                 VerticalOffset,
                 (ViewportWidth < 0) ? 0 : ViewportWidth,
                 (ViewportHeight - 1 < 0) ? 0 : ViewportHeight - 1);

            var scrollInfo = (VirtualizingStackPanel)visual;
            var item = child as FilePaneListViewItem;

            if (item == null)
            {
                // The child may be any element inside a list item; the item row is found to get
                // its index.
                item = VisualTreeHelperUtils.FindAncestor<FilePaneListViewItem>(child);
            }

            var container = VisualTreeHelperUtils.FindAncestor<FilePaneListView>(item);
            var index = container.Items.IndexOf(item.DataContext);

            double newOffset = viewport.Top;

            // Mask heights are turned into whole item counts by the row's render height, e.g. 48
            // px over 30 px rows gives 1 item; a zero-height row gives a division by zero before
            // the cast.
            var topMaskItems = (int)((_filePanelAdorner.TopMaskRect.Bottom - _filePanelAdorner.TopMaskRect.Top) / item.RenderSize.Height);
            var bottomMaskItems = (int)((_filePanelAdorner.BottomMaskRect.Bottom - _filePanelAdorner.BottomMaskRect.Top) / item.RenderSize.Height);

            //scroll to current mask top position
            if (index < viewport.Top + topMaskItems)
            {
                // Item-unit counterpart of the pixel rule: put the item just below the top mask,
                // or below, just above the bottom mask.
                newOffset = index - topMaskItems;
            }

            //scroll to current mask bottom position
            if (index > viewport.Bottom - bottomMaskItems)
            {
                newOffset = index - (viewport.Bottom - viewport.Top) + bottomMaskItems;
            }

            scrollInfo.SetVerticalOffset(newOffset);
            // The caller's viewport is moved to the new offset so the later intersection uses the
            // scrolled position.
            viewport.Y = newOffset;
        }

        //check whether is visible in the view
        private void MakePixelMaskVisible(
            Visual visual,
            Visual child,
            Rect rectangle,
            ref Rect viewport)
        {
            var scrollInfo = (ScrollContentPresenter)visual;

            if (scrollInfo == null)
            {
                return;
            }

            // Child bounds go into presenter space and then add the current offset, so they are in
            // the same extent coordinates as the viewport.
            rectangle = child.TransformToAncestor(scrollInfo).TransformBounds(rectangle); //child bounds
            rectangle.X += viewport.X;
            rectangle.Y += viewport.Y;

            // Horizontal scroll uses zero masks because the fades only cover top and bottom.
            double newOffsetX = ComputeScrollOffsetWithMinimalScroll(
                viewport.Left, viewport.Right, rectangle.Left, rectangle.Right, 0, 0);

            double topMaskHeight = _filePanelAdorner.TopMaskRect.Bottom - _filePanelAdorner.TopMaskRect.Top;
            double bottomMaskHeight = _filePanelAdorner.BottomMaskRect.Bottom - _filePanelAdorner.BottomMaskRect.Top;

            double newOffsetY = ComputeScrollOffsetWithMinimalScroll(
                viewport.Top, viewport.Bottom, rectangle.Top, rectangle.Bottom, topMaskHeight, bottomMaskHeight);

            scrollInfo.SetHorizontalOffset(newOffsetX);
            scrollInfo.SetVerticalOffset(newOffsetY);

            viewport.X = newOffsetX;
            viewport.Y = newOffsetY;
        }

        /// <summary>
        /// ensure the outmost row is visible
        /// </summary>
        /// <param name="child">定位的元素</param>
        /// <param name="rectangle">定位的元素所占的坐标区域</param>
        /// <returns>定位的元素所占的坐标区域</returns>
        private Rect MakeMaskVisible(Visual child, Rect rectangle)
        {
            //如果父级的Scroll为空，或者ContainerVisual区域为空
            if (ScrollInfo == null || rectangle.IsEmpty || child == null || _filePanelAdorner == null)
            {
                // Before the adorner exists (Loaded not yet run) no mask data is available, and
                // the empty rect is returned as-is to the handler.
                return Rect.Empty;
            }

            //如果ContainerVisual为空，或者ContainerVisual没有相关可见的子类
            Visual visual = ScrollInfo as Visual;
            if (visual == null || child == visual || !visual.IsAncestorOf(child))
            {
                return Rect.Empty;
            }

            Rect viewportBounds = new Rect(HorizontalOffset, VerticalOffset, ViewportWidth, ViewportHeight);

            if (CanContentScroll && visual.GetType() == typeof(VirtualizingStackPanel))
            {
                MakeIndexMaskVisible(visual, child, ref viewportBounds);
            }
            else
            {
                MakePixelMaskVisible(visual, child, rectangle, ref viewportBounds);
            }

            // Intersect the item bounds with the viewport bounds.  Because the viewport is potentially shifted by
            // the above offsets, we also need to shift the item bounds themselves before comparing.

            rectangle.Intersect(viewportBounds);
            // The visible part is turned back to viewport-relative coordinates, as MakeVisible
            // would return.
            if (!rectangle.IsEmpty == true)
            {
                rectangle.X -= viewportBounds.X;
                rectangle.Y -= viewportBounds.Y;
            }

            return rectangle;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="notifier"></param>
        public void Init(Page page, ISlideScrollBarNotifier notifier)
        {
            this.Loaded += AdornedScrollViewer_Loaded;
            this._page = page;
            _notifier = notifier;
            // Init must run before the viewer is used: the Unloaded handler unsubscribes through
            // _notifier without a null check.
            this.EnableSlide(PickerRegeditOperation.IsSlideScroll());
            _notifier.ModeChanged += new ModeChanged(this.ScrollBarModeChanged);
            this.Unloaded += AdornedScrollViewer_Unloaded;
        }

        //loaded event
        void AdornedScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            var childContain = (ScrollContentPresenter)GetTemplateChild("PART_ScrollContentPresenter");

            if (childContain != null)
            {
                if (_filePanelAdorner == null)
                {
                    _filePanelAdorner = new FilePaneCloudScrollAdorner(_page, childContain);
                    // The adorner is made once and kept across later Loaded events, so reloading
                    // does not stack fade layers.
                    childContain.AdornerLayer.Add(_filePanelAdorner);
                    // Runs the size logic with width changed so the masks get their first
                    // positions without waiting for a real resize.
                    this.OnRenderSizeChanged(new SizeChangedInfo(childContain, childContain.RenderSize, false, true));
                }
            }
        }

        void AdornedScrollViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            _notifier.ModeChanged -= new ModeChanged(this.ScrollBarModeChanged);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // sizeInfo.WidthChanged方法中，参数表示width发生了改变
            if (_filePanelAdorner != null)
            {
                SetMaskSize();

                if (sizeInfo.WidthChanged)
                {
                    // On width change only position and width are updated; the old height is kept
                    // so a hidden mask (height 0) stays hidden.
                    _filePanelAdorner.TopMaskRect = new Rect(_rectX, 0, _maskSize.Width, _filePanelAdorner.TopMaskRect.Height);

                    _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height,
                       _maskSize.Width, _filePanelAdorner.BottomMaskRect.Height);
                }

                if (sizeInfo.HeightChanged && IsBottomControlCovered())
                {
                    _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height,
                       _maskSize.Width, _maskSize.Height);
                }

                _filePanelAdorner.InvalidateVisual();
            }

            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// rewrite on ScrollChanged
        /// </summary>
        /// <param name="e">scrollChangedEventargs</param>
        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            if (_filePanelAdorner != null)
            {
                SetMaskSize();
                // At the top of the list the top fade is cleared; the bottom fade is always
                // cleared and rebuilt below.
                if (e.VerticalOffset == 0)
                {
                    _filePanelAdorner.TopMaskRect = new Rect();
                }

                _filePanelAdorner.BottomMaskRect = new Rect();

                if (IsBottomControlCovered())
                {
                    if (e.VerticalOffset == 0)
                    {
                        _filePanelAdorner.BottomMaskRect = new Rect(_rectX,
                        this.ActualHeight - _maskSize.Height,
                        _maskSize.Width,
                        _maskSize.Height);
                    }
                    else if (e.VerticalOffset == this.ScrollableHeight)
                    {
                        _filePanelAdorner.TopMaskRect = new Rect(_rectX, 0, _maskSize.Width, _maskSize.Height);
                    }
                    else
                    {
                        _filePanelAdorner.TopMaskRect = new Rect(_rectX, 0, _maskSize.Width, _maskSize.Height);

                        _filePanelAdorner.BottomMaskRect = new Rect(_rectX,
                        this.ActualHeight - _maskSize.Height,
                        _maskSize.Width,
                        _maskSize.Height);
                    }
                }

                _filePanelAdorner.InvalidateVisual();
            }

            base.OnScrollChanged(e);
        }

        //set the mask position and size
        private void SetMaskSize()
        {
            _rectX = 0;
            _maskSize = new Size(RenderSize.Width, MaskHeight);
        }

        //judge whether the extent height differs from the viewport height
        private bool IsBottomControlCovered()
        {
            // True only when the content is taller than the view, so the fades are skipped when it fits.
            if (this.ExtentHeight < this.ViewportHeight)
			{
				return false;
			}

			if (this.ExtentHeight > this.ViewportHeight)
			{
				return true;
			}

            return false;
        }

    }
}
