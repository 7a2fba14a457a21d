/*
 * Adds fade masks at the top and bottom edges of a scroll viewer and makes bring-into-view
 * requests scroll items clear of those masks rather than just to the viewport edge. Init must run
 * first: it hooks Loaded, which creates one FilePaneCloudScrollAdorner on the template's content
 * presenter. OnRenderSizeChanged and OnScrollChanged then resize that adorner's two rectangles and
 * redraw it. A static class handler for RequestBringIntoView sends plain and virtualizing content
 * through MakeMaskVisible, which picks item-index or pixel scrolling. Both modes compute the new
 * offset from the current adorner mask heights.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V250.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.V250.WPFUI.View.FilePane;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using Rect = System.Windows.Rect;
using TextBlock = System.Windows.Controls.TextBlock;
using System.Windows.Documents;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    public class AdornedScrollViewer: FlatScrollViewer
    {
        /// <summary>
        /// Page handed to the adorner, which reads its background colour for the mask gradient.
        /// </summary>
        private Page _page;
        /// <summary>
        /// Created once on first Loaded; while it is null, every mask update and MakeMaskVisible
        /// does nothing.
        /// </summary>
        protected FilePaneCloudScrollAdorner _filePanelAdorner;
        private const double MaskLeftMargin = 0.0;
        /// <summary>
        /// Full mask height in pixels; the top mask uses half of it (48) once content has been
        /// scrolled.
        /// </summary>
        private const double MaskHeight = 96.0;
        /// <summary>
        /// Only children at most this tall are scrolled into view past a mask; taller ones leave
        /// the offset unchanged.
        /// </summary>
        private const double MaxSingleHeight = 50;
        /// <summary>
        /// Refreshed by SetMaskSize before each mask update, so the width always follows the
        /// current render width.
        /// </summary>
        private Size _maskSize;
        private double _rectX;

        static AdornedScrollViewer()
        {
            // A class handler runs for every instance, ahead of instance handlers, so this logic
            // takes over bring-into-view for the whole type.
            EventManager.RegisterClassHandler(typeof(AdornedScrollViewer), FrameworkElement.RequestBringIntoViewEvent, new RequestBringIntoViewEventHandler(OnRequestBringIntoView));
        }

        private static void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            AdornedScrollViewer scrollViewer = sender as AdornedScrollViewer;
            Visual visual = e.TargetObject as Visual;
            // Only descendants are handled; requests for the viewer itself or for outside elements
            // fall through to default routing.
            if (visual != null && scrollViewer != null && visual != scrollViewer && visual.IsDescendantOf(scrollViewer))
            {
                IScrollInfo scrollInfo = scrollViewer.ScrollInfo;
                if (scrollInfo == null)
                {
                    return;
                }
                Rect targetRect = e.TargetRect;
                // An empty target means the whole element, so its render size is used; an element
                // not yet measured is left unhandled for now.
                if (targetRect.IsEmpty)
                {
                    UIElement uiElement = visual as UIElement;
                    if (uiElement != null)
                    {
                        if (!uiElement.IsMeasureValid)
                        {
                            return;
                        }
                        targetRect = new Rect(uiElement.RenderSize);
                    }
                    else
                    {
                        // A non-UIElement visual gets a zero-size rectangle at the origin, which
                        // is not Rect.Empty and so still goes through the scroll code.
                        targetRect = default(Rect);
                    }
                }
                Rect visibleRect;
                // Exact type checks, so subclasses of these panels keep their own MakeVisible
                // behaviour.
                if (scrollInfo.GetType() == typeof(ScrollContentPresenter) || scrollInfo.GetType() == typeof(VirtualizingStackPanel))
                {
                    visibleRect = scrollViewer.MakeMaskVisible(visual, targetRect);
                }
                else
                {
                    visibleRect = scrollInfo.MakeVisible(visual, targetRect);
                }
                if (!visibleRect.IsEmpty)
                {
                    // The result is relative to the scroll content; it is mapped to this viewer's
                    // space so that BringIntoView lets outer scroll viewers follow.
                    visibleRect = (scrollInfo as Visual).TransformToAncestor(scrollViewer).TransformBounds(visibleRect);
                }
                scrollViewer.BringIntoView(visibleRect);
                // Marking it handled keeps the base ScrollViewer from scrolling a second time
                // without the masks.
                e.Handled = true;
            }
        }

        /// <summary>
        /// To support bottom button
        /// </summary>
        internal static double ComputeScrollOffsetWithMinimalScroll(double topView, double bottomView, double topChild, double bottomChild, double topMaskHeight, double bottomMaskHeight)
        {
            double mainTopView = topView + topMaskHeight;
            double mainBottomView = bottomView - bottomMaskHeight;
            bool above = UIUtils.LessThan(topChild, mainTopView) && UIUtils.LessThan(bottomChild, mainBottomView);
            bool below = UIUtils.GreaterThan(bottomChild, mainBottomView) && UIUtils.GreaterThan(topChild, mainTopView);
            // True when the child cannot fit between the masks at all.
            bool tooBig = bottomChild - topChild > mainBottomView - mainTopView;
            if (above && !tooBig)
            {
                if (topChild <= mainTopView && bottomChild - topChild <= AdornedScrollViewer.MaxSingleHeight)
                {
                    return topChild - topMaskHeight;
                }
                return topView;
            }
            else
            {
                if (below && tooBig)
                {
                    // Zero top mask, as in the horizontal call, resets the offset to the start.
                    if (topMaskHeight == 0)
                    {
                        return 0.0;
                    }
                    return topView;
                }
                else if (above)
                {
                    return topView;
                }
                else
                {
                    if (below)
                    {
                        if (bottomChild > mainBottomView && bottomChild - topChild <= AdornedScrollViewer.MaxSingleHeight)
                        {
                            return bottomChild - (bottomView - topView) + bottomMaskHeight;
                        }
                        return topView;
                    }
                    return topView;
                }
            }
        }

        private void MakeIndexMaskVisible(Visual visual, Visual child, ref Rect viewport)
        {
            // In item scrolling, offsets and viewport extents count items, not pixels; one is
            // taken off the height and negatives clamp to zero.
            viewport = new Rect(HorizontalOffset, VerticalOffset, ViewportWidth < 0 ? 0 : ViewportWidth, ViewportHeight - 1 < 0 ? 0 : ViewportHeight - 1);
            var virtualizingStackPanel = (VirtualizingStackPanel)visual;
            var childItem = child as FilePaneListViewItem ?? VisualTreeHelperUtils.FindAncestor<FilePaneListViewItem>(child);
            var listView = VisualTreeHelperUtils.FindAncestor<FilePaneListView>(childItem);

            // The position of the item's data in the list view doubles as its scroll offset in
            // item units.
            var index = listView.Items.IndexOf(childItem.DataContext);

            var targetOffset = viewport.Top;
            // Mask heights become whole rows by truncation, e.g. a 48-pixel mask over 24-pixel
            // rows hides 2 rows.
            var topRow = (int)((_filePanelAdorner.TopMaskRect.Bottom - _filePanelAdorner.TopMaskRect.Top) / childItem.RenderSize.Height);
            var bottomRow = (int)((_filePanelAdorner.BottomMaskRect.Bottom - _filePanelAdorner.BottomMaskRect.Top) / childItem.RenderSize.Height);

            if (index < viewport.Top + topRow)
            {
                // Example: top 4, 2 hidden rows, index 5 is under the mask (5 < 6), so the offset
                // goes to 3.
                targetOffset = index - topRow;
            }
            if (index > viewport.Bottom - bottomRow)
            {
                // Example: viewport 4..14, 4 hidden bottom rows, index 12 > 10, so the offset is
                // 12 - 10 + 4 = 6 and the new bottom limit is 12.
                targetOffset = index - (viewport.Bottom - viewport.Top) + bottomRow;
            }

            childItem.ValidStartPoint = false;
            virtualizingStackPanel.SetVerticalOffset(targetOffset);
            // Caller intersects with this viewport, so it must reflect the new offset.
            viewport.Y = targetOffset;
        }

        private void MakePixelMaskVisible(Visual visual, Visual child, Rect rectangle, ref Rect viewport)
        {
            ScrollContentPresenter scrollContentPresenter = (ScrollContentPresenter)(visual);
            if (scrollContentPresenter == null)
            {
                return;
            }
            // Moves the target into presenter space, then adds the current offsets so it shares
            // extent coordinates with the viewport.
            rectangle = child.TransformToAncestor(scrollContentPresenter).TransformBounds(rectangle);
            rectangle.X += viewport.X;
            rectangle.Y += viewport.Y;

            // Horizontal scrolling uses no masks.
            double offsetX = ComputeScrollOffsetWithMinimalScroll(viewport.Left, viewport.Right, rectangle.Left, rectangle.Right, 0, 0);
            double topMaskHeight = (_filePanelAdorner.TopMaskRect.Bottom - _filePanelAdorner.TopMaskRect.Top);
            double bottomMaskHeight = (_filePanelAdorner.BottomMaskRect.Bottom - _filePanelAdorner.BottomMaskRect.Top);
            double offsetY = ComputeScrollOffsetWithMinimalScroll(viewport.Top, viewport.Bottom, rectangle.Top, rectangle.Bottom, topMaskHeight, bottomMaskHeight);

            scrollContentPresenter.SetHorizontalOffset(offsetX);
            scrollContentPresenter.SetVerticalOffset(offsetY);

            viewport.X = offsetX;
            viewport.Y = offsetY;
        }

        /// <summary>
        /// Scrolls so the child lies outside the masks and returns the part of the target visible
        /// afterwards, relative to the new viewport, or Rect.Empty when nothing could be done.
        /// </summary>
        private Rect MakeMaskVisible(Visual child, Rect rectangle)
        {
            if (ScrollInfo == null || rectangle.IsEmpty || child == null)
            {
                return Rect.Empty;
            }
            Visual visual = (ScrollInfo as Visual);
            // Visual not ready or not descendant.
            if (visual == null || child == visual || !visual.IsAncestorOf(child) || _filePanelAdorner == null)
            {
                return Rect.Empty;
            }

            Rect viewport = new Rect(HorizontalOffset, VerticalOffset, ViewportWidth, ViewportHeight);

            // Index-based scrolling applies only when item scrolling is on and the panel is
            // exactly a VirtualizingStackPanel.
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
                // Shifts back from extent coordinates to viewport-relative ones for the caller.
                rectangle.X -= viewport.X;
                rectangle.Y -= viewport.Y;
            }
            return rectangle;
        }

        /// <summary>
        /// Must be called before the control loads; the Loaded and Unloaded handlers depend on the
        /// page and notifier stored here.
        /// </summary>
        public void Init(Page page, ISlideScrollBarNotifier notifier)
        {
            this.Loaded += new RoutedEventHandler(AdornedScrollViewer_Loaded);
            this._page = page;
            _notifier = notifier;
            EnableSlide(PickerRegeditOperationForWPF.IsSlideScroll());
            _notifier.ModeChanged += ScrollBarModeChanged;
            // Unloaded removes the ModeChanged subscription added above, so the notifier does not
            // keep the handler attached after unload.
            this.Unloaded += new RoutedEventHandler(AdornedScrollViewer_Unloaded);
        }

        private void AdornedScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // Relies on the template naming its presenter PART_ScrollContentPresenter; without it
            // no adorner and no masks are created.
            var scrollContentPresenter = (ScrollContentPresenter)this.GetTemplateChild("PART_ScrollContentPresenter");
            if (scrollContentPresenter != null && _filePanelAdorner == null)
            {
                _filePanelAdorner = new FilePaneCloudScrollAdorner(_page, scrollContentPresenter);
                scrollContentPresenter.AdornerLayer.Add(_filePanelAdorner);

                //init
                OnRenderSizeChanged(new SizeChangedInfo(scrollContentPresenter, scrollContentPresenter.RenderSize, false, true));
            }
        }

        private void AdornedScrollViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            _notifier.ModeChanged -= ScrollBarModeChanged;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            if (_filePanelAdorner != null)
            {
                SetMaskSize();
                if (sizeInfo.WidthChanged)
                {
                    // On width change both masks take the new width and keep their current
                    // heights.
                    _filePanelAdorner.TopMaskRect = new Rect(_rectX, 0, _maskSize.Width, _filePanelAdorner.TopMaskRect.Height);
                    _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height, _maskSize.Width, _filePanelAdorner.BottomMaskRect.Height);
                }
                if (sizeInfo.HeightChanged)
                {
                    if (IsBottomControlCovered())
                    {
                        _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height, _maskSize.Width, _maskSize.Height);
                    }
                }
                // The mask rectangles are plain properties, so the adorner must be redrawn
                // explicitly.
                _filePanelAdorner.InvalidateVisual();
            }
            base.OnRenderSizeChanged(sizeInfo);
        }

        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            if (_filePanelAdorner != null)
            {
                SetMaskSize();
                // At the top only the bottom mask may show; the bottom mask is cleared each time
                // and rebuilt below.
                if (e.VerticalOffset == 0)
                {
                    _filePanelAdorner.TopMaskRect = default(Rect);
                }
                _filePanelAdorner.BottomMaskRect = default(Rect);

                if (IsBottomControlCovered())
                {
                    if (e.VerticalOffset == 0)
                    {
                        _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height, _maskSize.Width, _maskSize.Height);
                    }
                    else if (e.VerticalOffset == ScrollableHeight)
                    {
                        // At the end of the scroll range only the top mask shows, at half height.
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
            // Masks span the full width starting at x = 0, with the fixed MaskHeight.
            _maskSize = new Size(this.RenderSize.Width, MaskHeight);
        }

        private bool IsBottomControlCovered()
        {
            // True only when the content is taller than the viewport.
            if (ExtentHeight < ViewportHeight)
            {
                return false;
            }
            else
            {
                return ExtentHeight > ViewportHeight;
            }
        }
    }
}
