using FlatHiddenHorizontalScrollBarScrollViewer = CloudStoragePickerPaneUI.FlatHiddenHorizontalScrollBarScrollViewer<CloudStoragePicker.V220.WPFUI.ISlideScrollBarNotifier>;

namespace CloudStoragePicker.V220.WPFUI.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Media;
    using Microsoft.Win32;

    /// <summary>
    /// Register the Request which the children want to bring them into view.
    /// The ScrollContentPresenter or VirtualizingStackPanel will response to the request.
    /// The ScrollContentPresenter will bring the children into the rectangle which will scroll the pixels.
    /// The VirtualizingStackPanel will get the child's index to decide how far it is to the top
    /// and it will scroll the roughly rows.
    /// </summary>
    public class AdornedScrollViewer : FlatHiddenHorizontalScrollBarScrollViewer
    {
        private const double MaskLeftMargin = 0;

        private const double MaskHeight = 48;

        protected FilePaneCloudScrollAdorner _filePanelAdorner;

        private Page _page;

        private Size _maskSize;

        private double _rectX;

        static AdornedScrollViewer()
        {
            // Handle the Request which children send to the root.
            EventManager.RegisterClassHandler(
                typeof(AdornedScrollViewer),
                FrameworkElement.RequestBringIntoViewEvent,
                new RequestBringIntoViewEventHandler(OnRequestBringIntoView));
        }

        /// <summary>
        /// Class handler for every RequestBringIntoView that reaches this viewer. It acts only on
        /// visual targets that are descendants, and never on the viewer itself.
        /// </summary>
        private static void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            AdornedScrollViewer sv = sender as AdornedScrollViewer;
            if ((e.TargetObject is Visual) && sv != null && e.TargetObject != sv && ((Visual)e.TargetObject).IsDescendantOf(sv))
            {
                IScrollInfo isi = sv.ScrollInfo;

                if (isi == null)
                {
                    return;
                }

                Visual target = e.TargetObject as Visual;
                Rect targetRect = e.TargetRect;

                // An empty target rect means the whole element. Use its render size, but drop the
                // request if the element is not yet measured, since RenderSize is not reliable
                // then.
                if (targetRect.IsEmpty)
                {
                    UIElement elt = target as UIElement;
                    if (elt != null)
                    {
                        if (!elt.IsMeasureValid)
                            return;

                        targetRect = new Rect(elt.RenderSize);
                    }
                    else
                    {
                        targetRect = new Rect();
                    }
                }

                Rect newRect;
                // Only the two standard scroll-info types get mask-aware scrolling. Any other
                // IScrollInfo keeps its own MakeVisible, which ignores the fades.
                if (isi.GetType() == typeof(ScrollContentPresenter) || isi.GetType() == typeof(VirtualizingStackPanel))
                {
                    newRect = sv.MakeMaskVisible(target, targetRect);
                }
                else
                {
                    newRect = isi.MakeVisible(target as Visual, targetRect);
                }

                if (!newRect.IsEmpty)
                {
                    // The result is in the scroll info's coordinates. BringIntoView on this viewer
                    // needs it in the viewer's own space.
                    newRect = (isi as Visual).TransformToAncestor(sv).TransformBounds(newRect);
                }

                // Marking the event handled stops it bubbling to outer scroll viewers, which would
                // scroll again without knowing about the masks.
                sv.BringIntoView(newRect);

                // stop the region request
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns the offset that scrolls a child just far enough to clear the masks at both
        /// edges. Example: view 0..300, masks 48, child 280..320. The child is below the masked
        /// area and not too tall, so the offset is 320 - 300 + 48 = 68. That puts the child's
        /// bottom at 252, the top edge of the bottom mask.
        /// </summary>
        internal static double ComputeScrollOffsetWithMinimalScroll(double topView, double bottomView, double topChild, double bottomChild, double topMaskHeight, double bottomMaskHeight)
        {
            double topViewWithMask = topView + topMaskHeight;
            double bottomViewWithMask = bottomView - bottomMaskHeight;

            // whether any part of the child is above / below viewport.
            bool isAboveViewWithMask = UIUtils.LessThan(topChild, topViewWithMask) && UIUtils.LessThan(bottomChild, bottomViewWithMask);
            bool isBelowViewWithMask = UIUtils.GreaterThan(bottomChild, bottomViewWithMask) && UIUtils.GreaterThan(topChild, topViewWithMask);

            // whether the child is too large that cannot fit into the viewport
            bool fitHeightWithMask = bottomChild - topChild > bottomView - topViewWithMask;
            if ((isAboveViewWithMask && !fitHeightWithMask) ||
                (isBelowViewWithMask && fitHeightWithMask))
            {
                // Scroll the top of the child into view.
                // When the child is too large to fit into the viewport,
                // in fact it is supposed to stop scrolling when the child intersects with the viewport,
                // but this will result in creeping and there will be issue when doing height adjustment.
                return topChild - topMaskHeight;
            }
            else if (isAboveViewWithMask || isBelowViewWithMask)
            {
                // Scroll the bottom of the child into view
                // the scrolling is not too much as the IContainItemStorage.MakeVisible is called
                // when the child is just gone outside the viewport.
                return bottomChild - (bottomView - topView) + bottomMaskHeight;
            }

            // The child is within the viewport, don't scroll.
            // topView + topMaskHeight < topChild < bottomChild < bottomView - bottomMaskHeight
            return topView;
        }

        /// <summary>
        /// With content scrolling, offsets count items, not pixels. Mask heights are turned into
        /// whole rows by dividing by this item's height and truncating. Example: a 48 pixel mask
        /// over 32 pixel rows covers 1 row.
        /// </summary>
        private void MakeIndexMaskVisible(Visual visual, Visual child, ref Rect viewport)
        {
            // The given viewport is just the region out of content rather than entire scroll view
            viewport = new Rect(this.HorizontalOffset, this.VerticalOffset, this.ViewportWidth < 0 ? 0 : this.ViewportWidth, this.ViewportHeight - 1 < 0 ? 0 : this.ViewportHeight - 1);
            VirtualizingStackPanel vsp = (VirtualizingStackPanel)visual;
            FilePaneListViewItem fileItem = child as FilePaneListViewItem;
            if (fileItem == null)
            {
                fileItem = VisualTreeHelperUtils.FindAncestor<FilePaneListViewItem>(child);
            }

            FilePaneListView fileListView = VisualTreeHelperUtils.FindAncestor<FilePaneListView>(fileItem);
            int index = fileListView.Items.IndexOf(fileItem.DataContext);

            double verticalOffset = viewport.Top;

            int topRows = (int)((this._filePanelAdorner.TopMaskRect.Bottom - this._filePanelAdorner.TopMaskRect.Top) / fileItem.RenderSize.Height);
            int bottomRows = (int)((this._filePanelAdorner.BottomMaskRect.Bottom - this._filePanelAdorner.BottomMaskRect.Top) / fileItem.RenderSize.Height);

            if (index < viewport.Top + topRows)
            {
                verticalOffset = index - topRows;
            }

            // Tested after the top rule, so when both apply, the bottom alignment wins.
            if (index > viewport.Bottom - bottomRows)
            {
                verticalOffset = index - (viewport.Bottom - viewport.Top) + bottomRows;
            }

            vsp.SetVerticalOffset(verticalOffset);
            viewport.Y = verticalOffset;
        }

        private void MakePixelMaskVisible(Visual visual, Visual child, Rect rectangle, ref Rect viewport)
        {
            // The given viewport is just the region out of content rather than entire scroll view
            ScrollContentPresenter scp = (ScrollContentPresenter)visual;
            if (scp == null)
            {
                return;
            }

            // Transform rectangle into ScrollContentPresenter coordinates.
            rectangle = child.TransformToAncestor(scp).TransformBounds(rectangle);

            // The offset is relative to the content the SCP.
            rectangle.X += viewport.X;
            rectangle.Y += viewport.Y;

            // Because edges of viewport are not limit on x direction, there is no need to add mask on x.
            double horizontalOffset = ComputeScrollOffsetWithMinimalScroll(viewport.Left, viewport.Right, rectangle.Left, rectangle.Right, 0, 0);
            double topMaskHeight = this._filePanelAdorner.TopMaskRect.Bottom - this._filePanelAdorner.TopMaskRect.Top;
            double bottomMaskHeight = this._filePanelAdorner.BottomMaskRect.Bottom - this._filePanelAdorner.BottomMaskRect.Top;
            double verticalOffset = ComputeScrollOffsetWithMinimalScroll(viewport.Top, viewport.Bottom, rectangle.Top, rectangle.Bottom, topMaskHeight, bottomMaskHeight);

            scp.SetHorizontalOffset(horizontalOffset);
            scp.SetVerticalOffset(verticalOffset);
            viewport.X = horizontalOffset;
            viewport.Y = verticalOffset;
        }

        private Rect MakeMaskVisible(Visual child, Rect rectangle)
        {
            // Rect.Empty tells the caller nothing was scrolled, and the caller then skips the
            // coordinate transform.
            if (this.ScrollInfo == null || rectangle.IsEmpty || child == null || this._filePanelAdorner == null)
            {
                return Rect.Empty;
            }

            Visual nested = this.ScrollInfo as Visual;
            if (nested == null ||
                child == nested ||
                !nested.IsAncestorOf(child))
            {
                return Rect.Empty;
            }

            // Set the viewport
            Rect viewport = new Rect(this.HorizontalOffset, this.VerticalOffset, this.ViewportWidth, this.ViewportHeight);

            // Compute the child's location relative to the viewed region
            // in preparation for scrolling to make the child visible.
            if (this.CanContentScroll && nested.GetType() == typeof(VirtualizingStackPanel))
            {
                this.MakeIndexMaskVisible(nested, child, ref viewport);
            }
            else
            {
                this.MakePixelMaskVisible(nested, child, rectangle, ref viewport);
            }

            // Compute the visible rectangle of the child relative to
            // the viewport.
            rectangle.Intersect(viewport);
            if (!rectangle.IsEmpty)
            {
                rectangle.X -= viewport.X;
                rectangle.Y -= viewport.Y;
            }

            return rectangle;
        }

        /// <summary>
        /// Must run before the control loads. The Loaded handler needs the page to build the
        /// adorner.
        /// </summary>
        public void Init(Page page, ISlideScrollBarNotifier notifier)
        {
            this.Loaded += this.AdornedScrollViewer_Loaded;
            this._page = page;
            this._notifier = notifier;
            this.EnableSlide(PickerRegeditOperation.IsSlideScroll());
            this._notifier.ModeChanged += this.ScrollBarModeChanged;
            this.Unloaded += this.AdornedScrollViewer_Unloaded;
        }

        private void AdornedScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollContentPresenter scp = (ScrollContentPresenter)this.GetTemplateChild("PART_ScrollContentPresenter");
            // The adorner is created only once. Later Loaded events reuse it and its mask rects.
            if (scp != null && this._filePanelAdorner == null)
            {
                _filePanelAdorner = new FilePaneCloudScrollAdorner(this._page, scp);
                scp.AdornerLayer.Add(this._filePanelAdorner);

                // Width flag false, height flag true. Only the height branch runs, so only the
                // bottom mask is placed, and only when the content is taller or shorter than the
                // view.
                this.OnRenderSizeChanged(new SizeChangedInfo(scp, scp.RenderSize, false, true));
            }
        }

        private void AdornedScrollViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            this._notifier.ModeChanged -= this.ScrollBarModeChanged;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            if (this._filePanelAdorner != null)
            {
                SetMaskSize();
                if (sizeInfo.WidthChanged)
                {
                    // Keeps the current heights, so a mask hidden with a zero height stays hidden
                    // while following the new width.
                    _filePanelAdorner.TopMaskRect = new Rect(_rectX, 0, _maskSize.Width, this._filePanelAdorner.TopMaskRect.Height);
                    _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height, _maskSize.Width, this._filePanelAdorner.BottomMaskRect.Height);
                }

                if (sizeInfo.HeightChanged && IsBottomControlCovered())
                {
                    _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height, _maskSize.Width, _maskSize.Height);
                }

                _filePanelAdorner.InvalidateVisual();
            }

            base.OnRenderSizeChanged(sizeInfo);
        }

        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            if (this._filePanelAdorner != null)
            {
                SetMaskSize();

                // at the top
                if (e.VerticalOffset == 0)
                {
                    _filePanelAdorner.TopMaskRect = new Rect();
                }

                // The bottom mask is cleared first and restored only when needed. At the bottom
                // end of the content, only the top fade shows.
                _filePanelAdorner.BottomMaskRect = new Rect();
                if (IsBottomControlCovered())
                {
                    if (e.VerticalOffset == 0)
                    {
                        _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height, _maskSize.Width, _maskSize.Height);
                    }
                    else if (e.VerticalOffset == this.ScrollableHeight)
                    {
                        _filePanelAdorner.TopMaskRect = new Rect(_rectX, 0, _maskSize.Width, _maskSize.Height);
                    }
                    else
                    {
                        _filePanelAdorner.TopMaskRect = new Rect(_rectX, 0, _maskSize.Width, _maskSize.Height);
                        _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height, _maskSize.Width, _maskSize.Height);
                    }
                }

                _filePanelAdorner.InvalidateVisual();
            }

            base.OnScrollChanged(e);
        }

        private void SetMaskSize()
        {
            _rectX = MaskLeftMargin;
            this._maskSize = new Size(this.RenderSize.Width, MaskHeight);
        }

        /// <summary>
        /// True whenever the extent differs from the viewport height. Only an exact match shows no
        /// bottom fade.
        /// </summary>
        private bool IsBottomControlCovered()
        {
            if (this.ExtentHeight < this.ViewportHeight)
            {
                return false;
            }

            return this.ExtentHeight > this.ViewportHeight;
        }
    }
}
