/*
 * Draws fading top and bottom masks over a scrolling list and scrolls items so they are not left
 * under a mask. On load, a FilePaneCloudScrollAdorner is attached to the template's scroll content
 * presenter. OnRenderSizeChanged and OnScrollChanged then resize its two mask rectangles from the
 * scroll position and redraw it. A class handler for RequestBringIntoView sends requests on
 * ScrollContentPresenter or VirtualizingStackPanel hosts through MakeMaskVisible. That method
 * picks item-based or pixel-based scrolling, sets the new offset, and returns the target's visible
 * part for BringIntoView.
 */
using CloudStoragePicker;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
    /// <summary>
    /// 针对云盘头部列表设置滚轮动画
    /// </summary>
    public class AdornedScrollViewer : FlatScrollViewer
    {
        /// <summary>
        /// X position of both mask rectangles inside the presenter; SetMaskSize copies it into
        /// _rectX.
        /// </summary>
        private const double MaskLeftMargin = 0.0; // scroll content presenter left margin

        /// <summary>
        /// Full mask height; OnScrollChanged gives the top mask half of this (48).
        /// </summary>
        private const double MaskHeight = 96.0; // top or bottom mask height
        /// <summary>
        /// Only items at most this tall are scrolled clear of a mask; taller partly hidden items
        /// leave the offset unchanged.
        /// </summary>
        private const double MaxSingleHeight = 50;

        /// <summary>
        /// Given to the adorner, which takes the mask colour from this page's background.
        /// </summary>
        private Page _page;
        protected FilePaneCloudScrollAdorner _filePanelAdorner;

        /// <summary>
        /// Returns the new scroll offset along one axis so the child clears the masks, moving only
        /// as far as needed. Example: view 100..400 with 48 px masks gives a clear band of
        /// 148..352. A child at 120..160 is "above" and 40 px tall, so the result is 120 − 48 = 72
        /// and its top lands on the new band's top. A child at 340..380 is "below", so the result
        /// is 380 − 300 + 48 = 128 and its bottom meets the new band's bottom at 380.
        /// </summary>
        internal static double ComputeScrollOffsetWithMinimalScroll(
            double topView, double bottomView, double topChild, double bottomChild, double topMaskHeight, double bottomMaskHeight)
        {
            double topOffsetView = topView + topMaskHeight;
            double bottomOffsetView = bottomView - bottomMaskHeight;

            bool above = UIUtils.LessThan(topChild, topOffsetView) && UIUtils.LessThan(bottomChild, bottomOffsetView);
            bool below = UIUtils.GreaterThan(bottomChild, bottomOffsetView) && UIUtils.GreaterThan(topChild, topOffsetView);
            // True when the child is taller than the clear band between the masks.
            bool tooBig = ((bottomChild - topChild) > (bottomOffsetView - topOffsetView));

            if (above && !tooBig)
            {
                if ((topChild <= topOffsetView) && ((bottomChild - topChild) <= MaxSingleHeight))
                    return topChild - topMaskHeight;

                return topView;
            }
            else if (below & tooBig)
            {
                // The horizontal call passes zero masks, so here it scrolls to the start; the
                // vertical call keeps the current offset.
                if (topMaskHeight == 0)
                    return 0;
                else
                    return topView;
            }
            else if (above)
            {
                return topView;
            }
            else if (below)
            {
                if ((bottomChild > bottomOffsetView) && ((bottomChild - topChild) <= MaxSingleHeight))
                {
                    return ((bottomChild - (bottomView - topView)) + bottomMaskHeight);
                }
                else
                {
                    return topView;
                }
            }

            return topView;
        }

        /// <summary>
        /// Logical-scrolling path, where offsets and viewport count items rather than pixels. The
        /// viewport passed in is rebuilt from the current offsets and ends up holding the new
        /// vertical offset.
        /// </summary>
        private void MakeIndexMaskVisible(Visual visual, Visual child, ref Rect viewport)
        {
            viewport = new Rect(HorizontalOffset, VerticalOffset, (ViewportWidth) < 0.0 ? 0.0 : ViewportWidth,
                     (ViewportHeight - 1.0) < 0.0 ? 0.0 : (ViewportHeight - 1.0));

            VirtualizingStackPanel itemsHost = (VirtualizingStackPanel)visual;
            FilePaneListViewItem filePaneListViewItem = child as FilePaneListViewItem;
            if (filePaneListViewItem == null)
                filePaneListViewItem = VisualTreeHelperUtils.FindAncestor<FilePaneListViewItem>(child);
            FilePaneListView filePaneListView = VisualTreeHelperUtils.FindAncestor<FilePaneListView>(filePaneListViewItem);
            // The item's position in the list is its index in the items collection, found through
            // its data item.
            int itemsHostIndexOfItem = filePaneListView.Items.IndexOf(filePaneListViewItem.DataContext);
            double newValue = viewport.Top;
            // Mask heights are turned into whole rows by truncation, e.g. a 96 px mask over 32 px
            // rows covers 3 rows.
            int topMaskRows = (int)((_filePanelAdorner.TopMaskRect.Bottom - _filePanelAdorner.TopMaskRect.Top) / filePaneListViewItem.RenderSize.Height);
            int bottomMaskRows = (int)((_filePanelAdorner.BottomMaskRect.Bottom - _filePanelAdorner.BottomMaskRect.Top) / filePaneListViewItem.RenderSize.Height);
            if (itemsHostIndexOfItem < viewport.Top + topMaskRows)
            {
                newValue = itemsHostIndexOfItem - topMaskRows;
            }
            // Example: top 0 and height 10 become Bottom 9 after the −1 above; with 3 bottom rows,
            // index 8 is past 6, so the offset becomes 8 − 9 + 3 = 2.
            if (itemsHostIndexOfItem > (viewport.Bottom - bottomMaskRows))
            {
                newValue = itemsHostIndexOfItem - (viewport.Bottom - viewport.Top) + bottomMaskRows;
            }
            itemsHost.SetVerticalOffset(newValue);
            viewport.Y = newValue;
        }

        /// <summary>
        /// Pixel-scrolling path: the host is cast to ScrollContentPresenter and both offsets are
        /// computed with ComputeScrollOffsetWithMinimalScroll.
        /// </summary>
        private void MakePixelMaskVisible(Visual visual, Visual child, Rect rectangle, ref Rect viewport)
        {
            System.Windows.Controls.ScrollContentPresenter scrollContentPresenter = (System.Windows.Controls.ScrollContentPresenter)visual;

            if (scrollContentPresenter == null)
                return;

            // The target rectangle goes into presenter coordinates, then adding the current
            // offsets turns it into content coordinates, the same space as the viewport.
            rectangle = child.TransformToAncestor(scrollContentPresenter).TransformBounds(rectangle);
            rectangle.X += viewport.X;
            rectangle.Y += viewport.Y;

            // Horizontally no masks apply, so both mask heights are zero.
            double newX = ComputeScrollOffsetWithMinimalScroll(viewport.Left, viewport.Right, rectangle.Left, rectangle.Right, 0, 0);

            double topMaskHeight = _filePanelAdorner.TopMaskRect.Bottom - _filePanelAdorner.TopMaskRect.Top;
            double bottomMaskHeight = _filePanelAdorner.BottomMaskRect.Bottom - _filePanelAdorner.BottomMaskRect.Top;
            double newY = ComputeScrollOffsetWithMinimalScroll(viewport.Top, viewport.Bottom, rectangle.Top, rectangle.Bottom, topMaskHeight, bottomMaskHeight);

            scrollContentPresenter.SetHorizontalOffset(newX);
            scrollContentPresenter.SetVerticalOffset(newY);

            viewport.X = newX;
            viewport.Y = newY;
        }

        /// <summary>
        /// Scrolls the child clear of the masks and returns its visible part relative to the new
        /// viewport origin, or Rect.Empty when there is no adorner or scroll info, or the child is
        /// not inside the items host.
        /// </summary>
        private Rect MakeMaskVisible(Visual child, Rect rectangle)
        {
            if (ScrollInfo == null || rectangle.IsEmpty || child == null ||
                _filePanelAdorner == null)
            {
                return Rect.Empty;
            }

            Visual itemsHost = ScrollInfo as Visual;
            if (((itemsHost == null) || (child == itemsHost)) || (!itemsHost.IsAncestorOf(child)))
            {
                return Rect.Empty;
            }

            Rect viewport = new Rect(HorizontalOffset, VerticalOffset, ViewportWidth, ViewportHeight);

            // An exact type match is checked, so subclasses of VirtualizingStackPanel take the
            // pixel path.
            if (CanContentScroll && itemsHost.GetType() == typeof(VirtualizingStackPanel))
            {
                MakeIndexMaskVisible(itemsHost, child, ref viewport);
            }
            else
            {
                MakePixelMaskVisible(itemsHost, child, rectangle, ref viewport);
            }

            // Clips to the updated viewport, then moves the result into viewport-relative
            // coordinates.
            rectangle.Intersect(viewport);
            if (!rectangle.IsEmpty)
            {
                rectangle.X -= viewport.X;
                rectangle.Y -= viewport.Y;
            }
            return rectangle;
        }

        /// <summary>
        /// Must run before the control loads, because the Loaded handler that creates the adorner
        /// is attached here. The ModeChanged subscription is dropped again on Unloaded.
        /// </summary>
        public void Init(Page page, ISlideScrollBarNotifier notifier)
        {
            Loaded += AdornedScrollViewer_Loaded;
            _page = page;
            _notifier = notifier;
            EnableSlide(PickerRegeditOperationForWPF.IsSlideScroll());
            _notifier.ModeChanged += ScrollBarModeChanged;
            Unloaded += AdornedScrollViewer_Unloaded;
        }

        private void AdornedScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            var sc = (System.Windows.Controls.ScrollContentPresenter)GetTemplateChild("PART_ScrollContentPresenter");
            // The null check keeps repeated Loaded events from adding a second adorner.
            if (sc != null && _filePanelAdorner == null)
            {
                _filePanelAdorner = new FilePaneCloudScrollAdorner(_page, sc);
                sc.AdornerLayer.Add(_filePanelAdorner);

                // Replays a height change at the current size, so the bottom mask is sized at once
                // if content already overflows.
                SizeChangedInfo sizeInfo = new SizeChangedInfo(sc, sc.RenderSize, false, true);
                OnRenderSizeChanged(sizeInfo);
            }
        }

        private void AdornedScrollViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            _notifier.ModeChanged -= ScrollBarModeChanged;
        }


        /// <summary>
        /// On a width change both masks take the new width but keep their heights. On a height
        /// change the bottom mask is shown at full height only if content overflows.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            if (_filePanelAdorner != null)
            {
                SetMaskSize();
                if (sizeInfo.WidthChanged)
                {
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

        protected override void OnScrollChanged(System.Windows.Controls.ScrollChangedEventArgs e)
        {
            if (_filePanelAdorner != null)
            {
                SetMaskSize();
                // At the very top no top mask is drawn; at other offsets the top mask keeps its
                // last rectangle unless a branch below sets it.
                if (e.VerticalOffset == 0)
                {
                    _filePanelAdorner.TopMaskRect = new Rect();
                }
                // The bottom mask is cleared first and only restored when content overflows and
                // the end has not been reached.
                _filePanelAdorner.BottomMaskRect = new Rect();
                if (IsBottomControlCovered())
                {
                    if (e.VerticalOffset == 0)
                    {
                        _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height,
                                                    _maskSize.Width, _maskSize.Height);
                    }
                    else if (e.VerticalOffset == this.ScrollableHeight)
                    {
                        _filePanelAdorner.TopMaskRect = new Rect(_rectX, 0, _maskSize.Width, _maskSize.Height / 2);
                    }
                    else
                    {
                        _filePanelAdorner.TopMaskRect = new Rect(_rectX, 0, _maskSize.Width, _maskSize.Height / 2);
                        _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height,
                                                    _maskSize.Width, _maskSize.Height);
                    }
                }
                _filePanelAdorner.InvalidateVisual();
            }
            base.OnScrollChanged(e);
        }
        private double _rectX = 0;
        private Size _maskSize;

        /// <summary>
        /// CS的宽度可能会变，需要动态设置Mask的尺寸
        /// </summary>
        private void SetMaskSize()
        {
            _rectX = MaskLeftMargin;
            _maskSize = new Size(this.RenderSize.Width, MaskHeight);
        }

        /// <summary>
        /// True only when the extent is taller than the viewport, i.e. content overflows.
        /// </summary>
        private bool IsBottomControlCovered()
        {
            if (ExtentHeight < ViewportHeight)
                return false;
            return (ExtentHeight > ViewportHeight);
        }


        /// <summary>
        /// A class handler makes every instance use the mask-aware bring-into-view logic below.
        /// </summary>
        static AdornedScrollViewer()
        {
            EventManager.RegisterClassHandler(typeof(AdornedScrollViewer), FrameworkElement.RequestBringIntoViewEvent,
                new RequestBringIntoViewEventHandler(OnRequestBringIntoView));
        }

        private static void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            AdornedScrollViewer adornedScrollViewer = sender as AdornedScrollViewer;
            Visual visual = e.TargetObject as Visual;
            // Only requests from real descendants are taken; others pass on unhandled.
            if (visual != null && adornedScrollViewer != null && visual != adornedScrollViewer &&
                visual.IsDescendantOf(adornedScrollViewer))
            {
                var scrollInfo = adornedScrollViewer.ScrollInfo;
                if (scrollInfo == null)
                {
                    return;
                }

                Rect targetRect = e.TargetRect;
                // With no target rectangle the element's render size is used, and the request is
                // dropped until the element has been measured.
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
                        targetRect = new Rect();
                    }
                }

                Rect visibleRect = Rect.Empty;
                // Only these two exact host types get the mask-aware path; any other IScrollInfo
                // uses its own MakeVisible.
                if (scrollInfo.GetType() == typeof(ScrollContentPresenter) || scrollInfo.GetType() == typeof(VirtualizingStackPanel))
                {
                    visibleRect = adornedScrollViewer.MakeMaskVisible(visual, targetRect);
                }
                else
                {
                    visibleRect = scrollInfo.MakeVisible(visual, targetRect);
                }
                if (!visibleRect.IsEmpty)
                {
                    visibleRect = (scrollInfo as Visual).TransformToAncestor(adornedScrollViewer).TransformBounds(visibleRect);
                }
                // The visible part, in viewer coordinates, is passed on through BringIntoView so
                // outer scrollers can follow; marking the event handled keeps later handlers that
                // skip handled events from scrolling again.
                adornedScrollViewer.BringIntoView(visibleRect);
                e.Handled = true;
            }
        }
    }
}
