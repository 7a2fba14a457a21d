/*
 * Keeps fading gradient masks over the top and bottom edges of the scrolled content, and scrolls
 * items clear of those masks when they ask to be brought into view. Init wires up the page, the
 * notifier and the Loaded/Unloaded handlers. Loaded then puts a FilePaneCloudScrollAdorner on the
 * template's content presenter. OnRenderSizeChanged and OnScrollChanged size or clear the
 * adorner's two mask rectangles from the extent, viewport and offset, then repaint it. A
 * class-level RequestBringIntoView handler routes requests through MakeMaskVisible, which uses
 * ComputeScrollOffsetWithMinimalScroll so the target lands outside the masks.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using FlatHiddenHorizontalScrollBarScrollViewer = CloudStoragePicker.V230.WPFUI.Controls.FlatHiddenHorizontalScrollBarScrollViewer;
using ISlideScrollBarNotifier = CloudStoragePicker.V230.WPFUI.ISlideScrollBarNotifier;
using FilePaneListViewItem = CloudStoragePicker.V230.WPFUI.FilePaneListViewItem;

namespace CloudStoragePicker.V225.WPFUI.Controls
{
    public class AdornedScrollViewer : FlatHiddenHorizontalScrollBarScrollViewer
    {
        const double MaskLeftMargin = 0.0;
        /// <summary>
        /// Full mask height; at the scroll end the top mask uses half of it (48).
        /// </summary>
        const double MaskHeight = 96.0;

        Page _page;
        /// <summary>
        /// Stays null until the first Loaded finds the content presenter; every mask method checks
        /// it, so nothing is masked before then.
        /// </summary>
        protected FilePaneCloudScrollAdorner _filePanelAdorner;
        private Size _maskSize;
        private double _rectX;

        /// <summary>
        /// Registered once for the class, so every instance intercepts RequestBringIntoView from
        /// its descendants before the event bubbles further.
        /// </summary>
        static AdornedScrollViewer()
        {
            EventManager.RegisterClassHandler(typeof(AdornedScrollViewer), FrameworkElement.RequestBringIntoViewEvent, new RequestBringIntoViewEventHandler(OnRequestBringIntoView));
        }

        /// <summary>
        /// Handles requests only from true descendants. An empty target rectangle falls back to the
        /// element's render size, and the request is dropped while the element is unmeasured.
        /// Exactly ScrollContentPresenter or VirtualizingStackPanel hosts take the mask-aware path;
        /// any other IScrollInfo uses its own MakeVisible. The result is mapped into viewer
        /// coordinates and re-raised with BringIntoView so outer scrollers can react.
        /// </summary>
        private static void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            AdornedScrollViewer viewer = sender as AdornedScrollViewer;
            Visual child = e.TargetObject as Visual;

            if (child != null && viewer != null && child != viewer && child.IsDescendantOf(viewer))
            {
                IScrollInfo scrollInfo = viewer.ScrollInfo;
                if (scrollInfo == null)
                {
                    return;
                }
                Rect rectangle = e.TargetRect;
                if (rectangle.IsEmpty)
                {
                    UIElement elemnt = child as UIElement;
                    if (elemnt != null)
                    {

                        if (!elemnt.IsMeasureValid)
                        {
                            return;
                        }
                        rectangle = new Rect(elemnt.RenderSize);
                    }
                    else
                    {
                        rectangle = new Rect();
                    }
                }
                Rect newRect;
                if (scrollInfo.GetType() == typeof(ScrollContentPresenter) || scrollInfo.GetType() == typeof(VirtualizingStackPanel))
                {
                    newRect = viewer.MakeMaskVisible(child, rectangle);
                }
                else
                {
                    newRect = scrollInfo.MakeVisible(child, rectangle);
                }
                if (!newRect.IsEmpty)
                {
                    newRect = (scrollInfo as Visual).TransformToAncestor(viewer).TransformBounds(newRect);
                }
                viewer.BringIntoView(newRect);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Gives the new offset along one axis that moves the child clear of the masks with the
        /// least movement. The band between the masks is the truly visible area. A child above it
        /// is aligned just under the top mask, and one below it just above the bottom mask. A child
        /// taller than the space under the top mask swaps these two alignments. A child inside or
        /// straddling the band keeps topView. Example: view 200–600, masks 48 and 96, child 220–260
        /// gives 220−48 = 172; child 520–560 gives 560−400+96 = 256.
        /// </summary>
        internal static double ComputeScrollOffsetWithMinimalScroll(double topView, double bottomView, double topChild, double bottomChild, double topMaskHeight, double bottomMaskHeight)
        {
            double realTopView = topView + topMaskHeight;
            double realBottomView = bottomView - bottomMaskHeight;
            bool above = UIUtils.LessThan(topChild, realTopView) && UIUtils.LessThan(bottomChild, realBottomView);
            bool below = UIUtils.GreaterThan(bottomChild, realBottomView) && UIUtils.GreaterThan(topChild, realTopView);
            bool tooBig = (bottomChild - topChild) > bottomView - realTopView;
            if ((above && !tooBig) || (below && tooBig))
            {
                return topChild - topMaskHeight;
            }
            if (above || below)
            {
                return bottomChild - (bottomView - topView) + bottomMaskHeight;
            }
            return topView;
        }

        /// <summary>
        /// Item-scrolling path: offsets count items, so each mask height is turned into whole rows
        /// by dividing by the item's rendered height and truncating. Example: viewport top 10,
        /// height 12, row height 24, masks 48 and 96 (2 and 4 rows). Index 11 scrolls to 9, and
        /// index 20 scrolls to 20−12+4 = 12. The offset is applied to the panel and written back
        /// into viewport.
        /// </summary>
        private void MakeIndexMaskVisible(Visual visual, Visual child, ref Rect viewport)
        {
            //indexScrollingMode
            viewport = new Rect(HorizontalOffset, VerticalOffset, ViewportWidth < 0 ? 0 : ViewportWidth, ViewportHeight - 1 < 0 ? 0 : ViewportHeight - 1);//宽度误差，顶部和底部
            var stackPanel = (VirtualizingStackPanel)visual;
            FilePaneListViewItem item = child as FilePaneListViewItem ?? child.FindAncestor<FilePaneListViewItem>();
            FilePaneListView listView = item.FindAncestor<FilePaneListView>();
            int index = listView.Items.IndexOf(item.DataContext);
            double verticalOffset = viewport.Top;


            int topMaskRows = (int)((this._filePanelAdorner.TopMaskRect.Bottom - this._filePanelAdorner.TopMaskRect.Top) / item.RenderSize.Height);
            int bottomMaskRows = (int)((this._filePanelAdorner.BottomMaskRect.Bottom - this._filePanelAdorner.BottomMaskRect.Top) / item.RenderSize.Height);

            if (index < viewport.Top + topMaskRows)
            {
                verticalOffset = (index - topMaskRows);
            }
            if (index > viewport.Bottom - bottomMaskRows)
            {
                verticalOffset = (index - (viewport.Bottom - viewport.Top) + bottomMaskRows);
            }

            stackPanel.SetVerticalOffset(verticalOffset);
            viewport.Y = verticalOffset;
        }


        /// <summary>
        /// Pixel-scrolling path: maps the child rectangle into presenter coordinates, then shifts
        /// it by the current offsets into extent coordinates. Masks count only vertically. Both
        /// offsets are applied and written back into viewport.
        /// </summary>
        private void MakePixelMaskVisible(Visual visual, Visual child, Rect rectangle, ref Rect viewport)
        {
            //pixelScrollingMode
            var stackPanel = (ScrollContentPresenter)visual;
            if (stackPanel == null)
            {
                return;
            }
            rectangle = child.TransformToAncestor(stackPanel).TransformBounds(rectangle);
            rectangle.X += viewport.X;
            rectangle.Y += viewport.Y;
            double horiOffset = ComputeScrollOffsetWithMinimalScroll(viewport.Left, viewport.Right, rectangle.Left, rectangle.Right, 0, 0);   //水平不计算mask
            double topMaskHeight = this._filePanelAdorner.TopMaskRect.Bottom - this._filePanelAdorner.TopMaskRect.Top;
            double bottomMaskHeight = this._filePanelAdorner.BottomMaskRect.Bottom - this._filePanelAdorner.BottomMaskRect.Top;
            double vertOffsetWithMask = ComputeScrollOffsetWithMinimalScroll(viewport.Top, viewport.Bottom, rectangle.Top, rectangle.Bottom, topMaskHeight, bottomMaskHeight);
            stackPanel.SetHorizontalOffset(horiOffset);
            stackPanel.SetVerticalOffset(vertOffsetWithMask);
            viewport.X = horiOffset;
            viewport.Y = vertOffsetWithMask;

        }

        /// <summary>
        /// Returns Rect.Empty when there is no scroll host, no target or no adorner, or when the
        /// child is outside the host. Otherwise it scrolls by index or by pixels, clips the
        /// rectangle to the updated viewport, and shifts any remaining part by the viewport origin.
        /// </summary>
        private Rect MakeMaskVisible(Visual child, Rect rectangle)
        {
            if (ScrollInfo == null || rectangle.IsEmpty || child == null || _filePanelAdorner == null)
            {
                return Rect.Empty;
            }
            Visual visual = ScrollInfo as Visual;
            if (visual == null || child == visual || !visual.IsAncestorOf(child))
            {
                return Rect.Empty;
            }
            Rect viewport = new Rect(HorizontalOffset, VerticalOffset, ViewportWidth, ViewportHeight);
            if (CanContentScroll && visual.GetType() == typeof(VirtualizingStackPanel))
            {
                MakeIndexMaskVisible(visual, child, ref viewport);
            }
            else
            {
                MakePixelMaskVisible(visual, child, rectangle, ref viewport);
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
        /// Call before the viewer loads, because Loaded builds the adorner from _page. ModeChanged
        /// stays subscribed until Unloaded.
        /// </summary>
        public void Init(Page page, ISlideScrollBarNotifier notifier)
        {
            Loaded += AdornedScrollViewer_Loaded;
            this._page = page;
            _notifier = notifier;
            this.EnableSlide(PickerRegeditOperationForWPF.IsSlideScroll());
            _notifier.ModeChanged += ScrollBarModeChanged;
            Unloaded += AdornedScrollViewer_Unloaded;
        }


        /// <summary>
        /// Creates the adorner only once, so a reload keeps the same one. The synthetic size change
        /// reports height but not width, so only the bottom mask is laid out, and only when content
        /// already overflows.
        /// </summary>
        private void AdornedScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollContentPresenter presenter = (ScrollContentPresenter)this.GetTemplateChild("PART_ScrollContentPresenter");
            if (presenter != null && this._filePanelAdorner == null)
            {
                this._filePanelAdorner = new FilePaneCloudScrollAdorner(_page, presenter);
                presenter.AdornerLayer.Add(this._filePanelAdorner);
                this.OnRenderSizeChanged(new SizeChangedInfo(presenter, presenter.RenderSize, false, true));
            }
        }

        private void AdornedScrollViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            _notifier.ModeChanged -= ScrollBarModeChanged;
        }

        /// <summary>
        /// A width change stretches both masks to the new width but keeps their current heights, so
        /// a cleared mask stays cleared. A height change restores the full bottom mask only when
        /// content overflows.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            if (this._filePanelAdorner != null)
            {
                SetMaskSize();
                if (sizeInfo.WidthChanged)
                {
                    this._filePanelAdorner.TopMaskRect = new Rect(_rectX, 0.0, _maskSize.Width, this._filePanelAdorner.TopMaskRect.Height);
                    this._filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height, _maskSize.Width, this._filePanelAdorner.BottomMaskRect.Height);
                }

                if (sizeInfo.HeightChanged)
                {
                    if (IsBottomControlCovered())
                    {
                        this._filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height, _maskSize.Width, _maskSize.Height);
                    }
                }
                // The mask setters do not repaint, so the adorner is invalidated after each
                // update.
                this._filePanelAdorner.InvalidateVisual();
            }
            base.OnRenderSizeChanged(sizeInfo);
        }
        /// <summary>
        /// The bottom mask is cleared first. If content overflows, then at the top only the bottom
        /// mask shows, at the end only a half-height top mask shows, and in between both show. The
        /// top mask is cleared only at offset 0. Offsets are compared exactly.
        /// </summary>
        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            if (this._filePanelAdorner != null)
            {
                SetMaskSize();
                if (e.VerticalOffset == 0)
                {
                    this._filePanelAdorner.TopMaskRect = new Rect();
                }
                this._filePanelAdorner.BottomMaskRect = new Rect();
                if (IsBottomControlCovered())
                {
                    if (e.VerticalOffset == 0)
                    {
                        this._filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height, _maskSize.Width, _maskSize.Height);
                    }
                    else if (e.VerticalOffset == this.ScrollableHeight)
                    {
                        this._filePanelAdorner.TopMaskRect = new Rect(_rectX, 0.0, _maskSize.Width, _maskSize.Height / 2);
                    }
                    else
                    {
                        this._filePanelAdorner.TopMaskRect = new Rect(_rectX, 0.0, _maskSize.Width, _maskSize.Height / 2);
                        this._filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height, _maskSize.Width, _maskSize.Height);
                    }
                }
                this._filePanelAdorner.InvalidateVisual();
            }
            base.OnScrollChanged(e);
        }

        private void SetMaskSize()
        {
            _rectX = MaskLeftMargin;
            _maskSize = new Size(this.RenderSize.Width, MaskHeight);
        }

        private bool IsBottomControlCovered()
        {
            // Returns true only when the content is taller than the viewport.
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
    /// Does not take hit tests, so clicks pass through the masks to the content beneath.
    /// </summary>
    public class FilePaneCloudScrollAdorner : Adorner
    {
        private Rect _topMaskRect;
        private Rect _bottomMaskRect;
        private Page _page;
        public FilePaneCloudScrollAdorner(Page page, UIElement adornerdElement)
            : base(adornerdElement)
        {
            this.IsHitTestVisible = false;
            this.IsEnabled = true;
            _page = page;
        }

        public Rect TopMaskRect
        {
            get { return _topMaskRect; }
            set { _topMaskRect = value; }
        }

        public Rect BottomMaskRect
        {
            get { return _bottomMaskRect; }
            set { _bottomMaskRect = value; }
        }

        /// <summary>
        /// Both gradients run from the page background colour to the same colour at zero alpha. The
        /// top mask is opaque at its top edge and fades downward; the bottom mask fades upward.
        /// Guideline sets snap the edges to device pixels.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            Color startColor = (Color)_page.Background.GetValue(SolidColorBrush.ColorProperty);
            Color endColor = startColor;
            endColor.A = (byte)0;
            double[] x = { TopMaskRect.Left + 0.5, TopMaskRect.Right + 0.5 };//offset the outside border to the inside 0.5, for the accurate position of border
            double[] openy = { TopMaskRect.Top + 0.5, TopMaskRect.Bottom + 0.5 };

            drawingContext.PushGuidelineSet(new GuidelineSet(x, openy));
            LinearGradientBrush topLinearGradientBrush = new LinearGradientBrush(startColor, endColor, new Point(0, 0), new Point(0, 1));
            drawingContext.DrawRectangle(topLinearGradientBrush, new Pen(topLinearGradientBrush,1), TopMaskRect);



            double[] x1 = { BottomMaskRect.Left + 0.5, BottomMaskRect.Right + 0.5 };//offset the outside border to the inside 0.5, for the accurate position of border.
            double[] openy1 = { BottomMaskRect.Top + 0.5, BottomMaskRect.Bottom + 0.5 };
            drawingContext.PushGuidelineSet(new GuidelineSet(x1, openy1));
            LinearGradientBrush bottomLinearGradientBrush = new LinearGradientBrush(startColor, endColor, new Point(0, 1), new Point(0, 0));
            drawingContext.DrawRectangle(bottomLinearGradientBrush,new Pen(bottomLinearGradientBrush,1), BottomMaskRect);
        }
    }
}
