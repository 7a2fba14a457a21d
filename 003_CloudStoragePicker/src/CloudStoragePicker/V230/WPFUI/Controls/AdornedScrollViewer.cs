/*
 * Keeps a file list's first and last visible rows clear of two gradient masks that fade the list
 * into the page background at its top and bottom edges. A class handler catches bring-into-view
 * requests from descendants. For a ScrollContentPresenter or VirtualizingStackPanel host, it
 * scrolls by items or by pixels so the target lands between the masks, then passes the visible
 * part on to BringIntoView. The masks live in a FilePaneCloudScrollAdorner that the viewer creates
 * on Loaded, after Init has supplied the page, and resizes on every scroll and render-size change.
 * The adorner holds only the two rectangles, and the viewer invalidates it after each change so
 * OnRender redraws them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using CloudStoragePicker.V230.WPFUI.Controls;
using Microsoft.Win32;
using CloudStoragePicker.V230.WPFUI;

namespace CloudStoragePicker.V230.WPFUI.Controls
{
    public class AdornedScrollViewer : FlatScrollViewer
    {
        private const double MaskLeftMargin = 0;
        /// <summary>
        /// Full height of each mask in device-independent pixels; once the list is scrolled off the
        /// top, the top mask is shown at half this height (48).
        /// </summary>
        private const double MaskHeight = 96.0;

        /// <summary>
        /// Page whose background colour the adorner's gradients fade from; set by Init and needed
        /// before Loaded creates the adorner.
        /// </summary>
        private Page _page;
        /// <summary>
        /// Null until the first Loaded; every mask-related method checks it and does nothing, or
        /// returns Rect.Empty, while it is null.
        /// </summary>
        protected FilePaneCloudScrollAdorner _filePanelAdorner;
        /// <summary>
        /// Width follows the viewer's RenderSize and height is MaskHeight; refreshed by SetMaskSize
        /// before each use.
        /// </summary>
        private Size _maskSize;
        /// <summary>
        /// Left edge of both masks; SetMaskSize keeps it at 0.
        /// </summary>
        private double _rectX;

        static AdornedScrollViewer()
        {
            // Registered once for the type, so the handler runs for every RequestBringIntoView
            // bubbling through any AdornedScrollViewer; setting Handled at the end keeps handlers
            // that skip handled events from scrolling again.
            EventManager.RegisterClassHandler(typeof(AdornedScrollViewer), FrameworkElement.RequestBringIntoViewEvent, new RequestBringIntoViewEventHandler(OnRequestBringIntoView));
        }

        private static void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            AdornedScrollViewer adornedScrollViewer = sender as AdornedScrollViewer;
            Visual target = e.TargetObject as Visual;
            // Ignores requests the viewer itself raised, including the BringIntoView it calls
            // below, and any target not inside it, leaving those unhandled so they keep bubbling.
            if (target == null || adornedScrollViewer == null || target == adornedScrollViewer || !target.IsDescendantOf(adornedScrollViewer))
            {
                return;
            }

            // ScrollInfo is the template's scrolling host; with none there is nothing to scroll.
            IScrollInfo scrollInfo = adornedScrollViewer.ScrollInfo;
            if (scrollInfo == null)
            {
                return;
            }

            Rect viewRect = e.TargetRect;
            // An empty TargetRect means the whole target, so its rendered size stands in; an
            // element whose measure is not valid has no reliable size yet, so the request is left
            // unhandled.
            if (viewRect.IsEmpty)
            {
                UIElement element = target as UIElement;
                if (element != null)
                {
                    if (!element.IsMeasureValid)
                    {
                        return;
                    }
                    viewRect = new Rect(element.RenderSize);
                }
                else
                {
                    // A Visual that is not a UIElement gets a zero-size rect at its origin, which
                    // is not Rect.Empty and so still goes on to be scrolled to.
                    viewRect = default(Rect);
                }
            }

            Rect result;
            // These are exact type checks, so subclasses of these two hosts take the default
            // MakeVisible path and ignore the masks.
            if (scrollInfo.GetType() == typeof(ScrollContentPresenter) ||
                scrollInfo.GetType() == typeof(VirtualizingStackPanel))
            {
                result = adornedScrollViewer.MakeMaskVisible(target, viewRect);
            }
            else
            {
                result = scrollInfo.MakeVisible(target, viewRect);
            }

            // The non-empty result is mapped from the scrolling host into this viewer's
            // coordinates, so BringIntoView can pass it on to any outer scrollable parent.
            if (!result.IsEmpty)
            {
                result = (scrollInfo as Visual).TransformToAncestor(adornedScrollViewer).TransformBounds(result);
            }

            adornedScrollViewer.BringIntoView(result);
            e.Handled = true;
        }

        /// <summary>
        /// Returns the new top offset for one axis, with all values in content coordinates.
        /// Example: a view of 100..500 with 96-pixel masks gives a clear band of 196..404. A
        /// 40-pixel child at 450..490 is below and not too big, so the result is 490 - 400 + 96 =
        /// 186, which puts its bottom at the band's new lower edge (586 - 96 = 490). A child at
        /// 150..180 is above, giving 150 - 96 = 54. A child inside the band returns topView
        /// unchanged.
        /// </summary>
        internal static double ComputeScrollOffsetWithMinimalScroll(double topView, double bottomView, double topChild, double bottomChild, double topMaskHeight, double bottomMaskHeight)
        {
            // There are five cases for the scroll offset.
            //
            // - Child already fully in view (in the valid range between the masks) => don't scroll.
            //       |-----| top of view
            //       |=====| topMaskHeight
            //       |     |
            //       |  c  |
            //       |     |
            //       |=====| bottomMaskHeight
            //       |-----| bottom of view
            //
            // - Child fully above the valid view range but smaller than visible screen => scroll up just enough to bring entirety into view with 1 mask height spacing
            //       |-----| top of view
            //       |  c  |
            //       |=====| topMaskHeight
            //       |     |
            //       |=====| bottomMaskHeight
            //       |-----| bottom of view
            //
            // - Child fully above the valid view range larger than the visible screen => scroll up until bottom of child lands bottom of mask
            //       |  c  |
            //       |  c  |
            //       |  c  |
            //       |-----| top of view
            //       |=====| topMaskHeight
            //       |     |
            //       |=====| bottomMaskHeight
            //       |-----| bottom of view
            //
            // - Child fully below the valid view range but smaller than screen => scroll down just enough to bring entirety into view with 1 mask height spacing
            //       |-----| top of view
            //       |=====| topMaskHeight
            //       |     |
            //       |=====| bottomMaskHeight
            //       |  c  |
            //       |-----| bottom of view
            //
            //
            // - Child fully below the valid view range larger than screen => scroll down until top of child lands top of mask
            //       |-----| top of view
            //       |=====| topMaskHeight
            //       |     |
            //       |=====| bottomMaskHeight
            //       |  c  |
            //       |  c  |
            //       |  c  |
            //       |-----| bottom of view
            //

            double topOffsetView = topView + topMaskHeight;
            double bottomOffsetView = bottomView - bottomMaskHeight;

            // A child counts as above or below only if it sticks out on that side without also
            // reaching past the other side; one spanning the whole band is neither, so it is not
            // scrolled.
            bool above = UIUtils.LessThan(topChild, topOffsetView) && UIUtils.LessThan(bottomChild, bottomOffsetView);
            bool below = UIUtils.GreaterThan(bottomChild, bottomOffsetView) && UIUtils.GreaterThan(topChild, topOffsetView);
            // Too big means taller than the space from the top mask's lower edge to the bottom of
            // the view, so only the top mask is subtracted here.
            bool tooBig = bottomChild - topChild > bottomView - topOffsetView;

            // Aligns the child's top with the top mask's lower edge: used for a small child above,
            // or for a large child below, whose top edge is then shown first.
            if ((above && !tooBig) || (below && tooBig))
            {
                return topChild - topMaskHeight;
            }

            if (above || below)
            {
                // Aligns the child's bottom with the bottom mask's upper edge: used for a small
                // child below, or for a large child above.
                return bottomChild - (bottomView - topView) + bottomMaskHeight;
            }
            else
            {
                return topView;
            }
        }

        /// <summary>
        /// Scrolls an item-scrolling VirtualizingStackPanel, where offsets and viewport sizes count
        /// items rather than pixels. Dividing each mask's height by the row's rendered height gives
        /// how many rows that mask covers: a 96-pixel mask over 32-pixel rows covers 3. With
        /// VerticalOffset 10 and ViewportHeight 11, the viewport spans rows 10..20. Row 25 is past
        /// 20 - 3, so the offset becomes 25 - 10 + 3 = 18. Row 11 is before 10 + 3, so the offset
        /// becomes 11 - 3 = 8.
        /// </summary>
        private void MakeIndexMaskVisible(Visual visual, Visual child, ref Rect viewport)
        {
            // updateViewport is needed in this case since we won't invoke ScrollOwner.Scroll
            viewport = new Rect(
                 HorizontalOffset,
                 VerticalOffset,
                 ViewportWidth < 0 ? 0 : ViewportWidth,
                ViewportHeight - 1 < 0 ? 0 : ViewportHeight - 1);


            VirtualizingStackPanel categoryList = (VirtualizingStackPanel)visual;
            // The child may be an element inside a row, so the row itself is found by walking up
            // the visual tree.
            FilePaneListViewItem file = child as FilePaneListViewItem;
            if (file == null)
                file = VisualTreeHelperUtils.FindAncestor<FilePaneListViewItem>(child);

            // The row's position is its data item's index in the owning FilePaneListView's Items,
            // and that index is used as the item offset.
            int index = VisualTreeHelperUtils.FindAncestor<FilePaneListView>(file).Items.IndexOf(file.DataContext);

            double scrollOffset = viewport.Top;

            int topMaskIndex = (int)((_filePanelAdorner.TopMaskRect.Bottom - _filePanelAdorner.TopMaskRect.Top) / file.RenderSize.Height);
            int bottomMaskIndex = (int)((_filePanelAdorner.BottomMaskRect.Bottom - _filePanelAdorner.BottomMaskRect.Top) / file.RenderSize.Height);

            if (index < viewport.Top + topMaskIndex)
            {
                scrollOffset = index - topMaskIndex; // move just enough to show the first element, given the masked part 
            }

            // Both checks run in turn, so when the viewport is too short for the two masks
            // together, the bottom adjustment wins.
            if (index > viewport.Bottom - bottomMaskIndex)
            {
                scrollOffset = index - (viewport.Bottom - viewport.Top) + bottomMaskIndex; // move just enough to show the last element, given the masked part
            }

            categoryList.SetVerticalOffset(scrollOffset);
            viewport.Y = scrollOffset;
        }

        /// <summary>
        /// Pixel-scrolling counterpart: both axes use ComputeScrollOffsetWithMinimalScroll. The
        /// horizontal axis passes no masks, and the vertical axis uses the adorner's current mask
        /// heights, so a hidden (zero-height) mask reserves no space.
        /// </summary>
        private void MakePixelMaskVisible(Visual visual, Visual child, Rect rectangle, ref Rect viewport)
        {
            ScrollContentPresenter scrollContentPresenter = (ScrollContentPresenter)visual;
            if (scrollContentPresenter == null)
            {
                return;
            }

            // Maps the target rect into the presenter's visible area, then adds the current
            // offsets to get content coordinates, the frame the offsets are measured in.
            rectangle = child.TransformToAncestor(scrollContentPresenter).TransformBounds(rectangle);
            rectangle.X += viewport.X;
            rectangle.Y += viewport.Y;
            double offsetX = ComputeScrollOffsetWithMinimalScroll(viewport.Left, viewport.Right, rectangle.Left, rectangle.Right, /* top mask */ 0, /* bottom mask */ 0);
            double topRectHeight = _filePanelAdorner.TopMaskRect.Bottom - _filePanelAdorner.TopMaskRect.Top;
            double bottomRectHeight = _filePanelAdorner.BottomMaskRect.Bottom - _filePanelAdorner.BottomMaskRect.Top;
            double offsetY = ComputeScrollOffsetWithMinimalScroll(viewport.Top, viewport.Bottom, rectangle.Top, rectangle.Bottom, /* top mask */ topRectHeight, /* bottom mask */ bottomRectHeight);
            scrollContentPresenter.SetHorizontalOffset(offsetX);
            scrollContentPresenter.SetVerticalOffset(offsetY);
            // The caller intersects the target with this updated viewport to report what became
            // visible.
            viewport.X = offsetX;
            viewport.Y = offsetY;
        }

        /// <summary>
        /// Scrolls so the target clears the masks, then returns rectangle intersected with the
        /// updated viewport and shifted back by its offset. Returns Rect.Empty when there is no
        /// host or adorner, when the child is not inside the host, or when the intersection is
        /// empty.
        /// </summary>
        private Rect MakeMaskVisible(Visual child, Rect rectangle)
        {
            if (ScrollInfo == null || rectangle.IsEmpty ||
                child == null || this._filePanelAdorner == null)
            {
                return Rect.Empty;
            }

            Visual scrollInfoVisual = ScrollInfo as Visual;
            if (scrollInfoVisual == null ||
                child == scrollInfoVisual || !scrollInfoVisual.IsAncestorOf(child))
            {
                return Rect.Empty;
            }

            // Starts from the viewer's current offsets and viewport size; the helpers below move
            // it to the new offsets.
            Rect viewport = new Rect(
                this.HorizontalOffset,
                this.VerticalOffset,
                this.ViewportWidth,
                this.ViewportHeight);

            // If scroll content is a VirtualizingStackPanel and CanContentScroll is true, we should scroll panel by item instead of by offset.
            if (CanContentScroll && scrollInfoVisual.GetType() == typeof(VirtualizingStackPanel))
            {
                MakeIndexMaskVisible(scrollInfoVisual, child, ref viewport);
            }
            else
            {
                MakePixelMaskVisible(scrollInfoVisual, child, rectangle, ref viewport);
            }

            rectangle.Intersect(viewport);
            if (!rectangle.IsEmpty)
            {
                rectangle.X -= viewport.X;
                rectangle.Y -= viewport.Y;
            }

            return rectangle;
        }

        /// <summary>
        /// Must be called before the viewer loads: the adorner created in the Loaded handler needs
        /// the page, and the notifier subscription made here is removed on Unloaded. Slide mode
        /// starts from PickerRegeditOperationForWPF.IsSlideScroll().
        /// </summary>
        public void Init(Page page, ISlideScrollBarNotifier notifier)
        {
            Loaded += AdornedScrollViewer_Loaded;
            _page = page;
            _notifier = notifier;
            EnableSlide(PickerRegeditOperationForWPF.IsSlideScroll());
            _notifier.ModeChanged += new ModeChanged(ScrollBarModeChanged);
            Unloaded += AdornedScrollViewer_Unloaded;
        }

        private void AdornedScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // The adorner goes into the presenter's own adorner layer, so it draws over the
            // content inside the presenter.
            ScrollContentPresenter border = (ScrollContentPresenter)this.GetTemplateChild("PART_ScrollContentPresenter");
            // The null check keeps a second Loaded from adding another adorner.
            if (border != null && _filePanelAdorner == null)
            {
                _filePanelAdorner = new FilePaneCloudScrollAdorner(_page, border);
                border.AdornerLayer.Add(_filePanelAdorner);
                // This synthetic size change flags only the height, which lays out the bottom mask
                // right away when content already overflows; the width branch is skipped, so the
                // top mask stays empty.
                OnRenderSizeChanged(new SizeChangedInfo(border, border.RenderSize, false, true));
            }
        }

        private void AdornedScrollViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate for the same instance method compares equal to the one added in Init,
            // so this removes that subscription.
            _notifier.ModeChanged -= new ModeChanged(ScrollBarModeChanged);
        }

        /// <summary>
        /// On a width change, both masks are stretched to the new width at their current heights,
        /// so a hidden mask stays hidden. On a height change with overflowing content, the bottom
        /// mask is restored to full height at the bottom edge.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            if (_filePanelAdorner != null)
            {
                SetMaskSize();

                if (sizeInfo.WidthChanged)
                {
                    _filePanelAdorner.TopMaskRect = new Rect(_rectX, 0, _maskSize.Width, _filePanelAdorner.TopMaskRect.Height);
                    _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height, _maskSize.Width, _filePanelAdorner.BottomMaskRect.Height);
                }

                if (sizeInfo.HeightChanged && IsBottomControlCovered())
                {
                    _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height, _maskSize.Width, _maskSize.Height);
                }

                _filePanelAdorner.InvalidateVisual();
            }

            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// Rebuilds the masks from the new offset. With overflowing content: at offset 0 only the
        /// bottom mask shows, at ScrollableHeight only a half-height top mask shows, and anywhere
        /// between both show. Without overflow, the bottom mask is hidden and the top mask is
        /// cleared only at offset 0, otherwise keeping its previous rect.
        /// </summary>
        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            if (_filePanelAdorner != null)
            {
                SetMaskSize();

                if (e.VerticalOffset == 0)
                {
                    _filePanelAdorner.TopMaskRect = default(Rect);
                }
                // Cleared first so each branch below only turns on the masks it needs.
                _filePanelAdorner.BottomMaskRect = default(Rect);

                if (IsBottomControlCovered())
                {
                    if (e.VerticalOffset == 0)
                    {
                        _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height, _maskSize.Width, _maskSize.Height);
                    }
                    else if (e.VerticalOffset == ScrollableHeight)
                    {
                        _filePanelAdorner.TopMaskRect = new Rect(_rectX, 0, _maskSize.Width, _maskSize.Height / 2);
                    }
                    else
                    {
                        _filePanelAdorner.TopMaskRect = new Rect(_rectX, 0, _maskSize.Width, _maskSize.Height / 2);
                        _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height, _maskSize.Width, _maskSize.Height);
                    }
                }

                _filePanelAdorner.InvalidateVisual();
            }

            base.OnScrollChanged(e);
        }

        private void SetMaskSize()
        {
            _rectX = 0;
            _maskSize = new Size(this.RenderSize.Width, MaskHeight);
        }

        /// <summary>
        /// True only when the extent is strictly taller than the viewport, that is, when there is
        /// something to scroll; equal heights count as not covered.
        /// </summary>
        private bool IsBottomControlCovered()
        {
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

    /// <summary>
    /// Non-interactive overlay that paints the two fade masks over the list.
    /// </summary>
    public class FilePaneCloudScrollAdorner : Adorner
    {
        private Rect _topMaskRect;
        private Rect _bottomMaskRect;
        private Page _page;

        public FilePaneCloudScrollAdorner(Page page, UIElement adornerdElement)
            : base(adornerdElement)
        {
            // Hit testing is off so clicks and the mouse wheel reach the list rows under the
            // masks.
            this.IsHitTestVisible = false;
            this.IsEnabled = true;
            _page = page;
        }

        /// <summary>
        /// Plain storage: changing either rect does not repaint; the owner calls InvalidateVisual
        /// afterwards.
        /// </summary>
        public Rect TopMaskRect
        {
            set
            {
                _topMaskRect = value;
            }
            get
            {
                return _topMaskRect;
            }
        }

        public Rect BottomMaskRect
        {
            set
            {
                _bottomMaskRect = value;
            }
            get
            {
                return _bottomMaskRect;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Both gradients run from the page's solid background colour to the same colour with
            // zero alpha, so the list appears to fade into the page.
            Color pageBackgroundColor = (Color)(_page.Background.GetValue(SolidColorBrush.ColorProperty));
            Color pageTransparentColor = pageBackgroundColor;
            pageTransparentColor.A = 0;

            // Guidelines half a pixel off each edge snap the mask edges to device pixels, so the
            // 1-pixel pen does not blur.
            double[] xTop = { TopMaskRect.Left + 0.5, TopMaskRect.Right + 0.5 };
            double[] yTop = { TopMaskRect.Top + 0.5, TopMaskRect.Bottom + 0.5 };
            drawingContext.PushGuidelineSet(new GuidelineSet(xTop, yTop));

            // Top mask: opaque at its upper edge and transparent at its lower edge, in the brush's
            // relative coordinates; a zero-size default rect draws nothing visible.
            LinearGradientBrush topFileAreaBodyBrush = new LinearGradientBrush(pageBackgroundColor, pageTransparentColor, new Point(0, 0), new Point(0, 1));
            drawingContext.DrawRectangle(topFileAreaBodyBrush, new Pen(topFileAreaBodyBrush, 1), TopMaskRect);

            double[] xBot = { BottomMaskRect.Left + 0.5, BottomMaskRect.Right + 0.5 };
            double[] yBot = { BottomMaskRect.Top + 0.5, BottomMaskRect.Bottom + 0.5 };
            drawingContext.PushGuidelineSet(new GuidelineSet(xBot, yBot));

            // The bottom mask runs the other way, opaque at its lower edge.
            LinearGradientBrush bottomFileAreaBodyBrush = new LinearGradientBrush(pageBackgroundColor, pageTransparentColor, new Point(0, 1), new Point(0, 0));
            drawingContext.DrawRectangle(bottomFileAreaBodyBrush, new Pen(bottomFileAreaBodyBrush, 1), BottomMaskRect);
        }
    }
}
