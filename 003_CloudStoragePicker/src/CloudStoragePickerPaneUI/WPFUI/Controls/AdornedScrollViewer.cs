using System.Windows.Documents;
using CloudStoragePicker;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace CloudStoragePickerPaneUI.WPFUI.Controls
{
    /// <summary>
    /// Base on FlatScrollViewer for the style of FlatScrollViewer
    /// </summary>
    public class AdornedScrollViewer : FlatScrollViewer
    {
        /// <summary>
        /// The mask spans the full width from the left edge, so its X origin stays at zero.
        /// </summary>
        private const double MaskLeftMargin = 0;

        /// <summary>
        /// Full height of the bottom fade mask in device-independent pixels; the top mask uses half
        /// of it while scrolling.
        /// </summary>
        private const double MaskHeight = 96;

        /// <summary>
        /// An item this tall or shorter is scrolled fully clear of a mask; a taller item is left
        /// where it is.
        /// </summary>
        private const double MaxSingleHeight = 50;

        private Page _page;

        protected FilePaneCloudScrollAdorner _filePanelAdorner;

        Size _maskSize;

        double _rectX;

        /// <summary>
        /// A class handler runs for every instance, ahead of instance handlers, so each
        /// bring-into-view request inside this viewer is routed through the mask logic.
        /// </summary>
        static AdornedScrollViewer()
        {

            EventManager.RegisterClassHandler(typeof(AdornedScrollViewer),
                                              FrameworkElement.RequestBringIntoViewEvent,
                                              new RequestBringIntoViewEventHandler(OnRequestBringIntoView));
        }

        /// <summary>
        /// Check <see cref="FrameworkElement.BringIntoView" /> for detail
        /// bring View adjust Scroll position 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static private void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            AdornedScrollViewer scrollViewer = sender as AdornedScrollViewer;
            Visual targetVisual = e.TargetObject as Visual;
            // Only requests for a strict descendant are handled; anything else falls through to
            // the default ScrollViewer behaviour.
            if (targetVisual != null && scrollViewer != null
            && targetVisual != scrollViewer && targetVisual.IsDescendantOf(scrollViewer))
            {
                IScrollInfo scrollInfo = scrollViewer.ScrollInfo;
                if (scrollInfo == null)
                {
                    return;
                }
                Rect targetRect = e.TargetRect;
                if (targetRect.IsEmpty)
                {
                    UIElement uiElement = targetVisual as UIElement;
                    if (uiElement != null)
                    {
                        // An element that has not been measured has no reliable RenderSize, so the
                        // request is dropped rather than scrolled to a zero-size rect.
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

                Rect maskVisibleRect;
                // Exact type checks: a subclass of either panel takes the plain MakeVisible path
                // and ignores the masks.
                if (scrollInfo.GetType() == typeof(ScrollContentPresenter)
                 || scrollInfo.GetType() == typeof(VirtualizingStackPanel))
                {
                    maskVisibleRect = scrollViewer.MakeMaskVisible(targetVisual, targetRect);
                }
                else
                {
                    maskVisibleRect = scrollInfo.MakeVisible(targetVisual, targetRect);
                }

                // The result is in the scrolling panel's coordinates and must be moved into this
                // viewer's space before the request bubbles on to outer scroll viewers.
                if (!maskVisibleRect.IsEmpty)
                {
                    maskVisibleRect =
                        (scrollInfo as Visual).TransformToAncestor(scrollViewer).TransformBounds(maskVisibleRect);
                }

                scrollViewer.BringIntoView(maskVisibleRect);

                // Marking the event handled stops the base ScrollViewer from scrolling a second
                // time without the mask offsets.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Compute offset when make child visible and scroll minimum
        /// </summary>
        /// <param name="topView"></param>
        /// <param name="bottomView"></param>
        /// <param name="topChild"></param>
        /// <param name="bottomChild"></param>
        /// <returns></returns>
        internal static double ComputeScrollOffsetWithMinimalScroll(double topView, double bottomView,
            double topChild, double bottomChild, double topMaskHeight, double bottomMaskHeight)
        {
            double maskVisibleTop = topView + topMaskHeight;
            double maskVisibleBottom = bottomView - bottomMaskHeight;

            bool above = (UIUtils.LessThan(topChild, maskVisibleTop) && UIUtils.LessThan(bottomChild, maskVisibleBottom));
            bool below = (UIUtils.GreaterThan(bottomChild, maskVisibleBottom) && UIUtils.GreaterThan(topChild, maskVisibleTop));
            // tooBig means the child is taller than the area left between the masks.
            bool tooBig = (bottomChild - topChild) > (maskVisibleBottom - maskVisibleTop);

            if (above && !tooBig)
            {
                // Only short items are scrolled up so their top sits just below the top mask;
                // taller ones keep the current offset.
                if (topChild <= maskVisibleTop && (bottomChild - topChild) <= MaxSingleHeight)
                {
                    return topChild - topMaskHeight;
                }

                return topView;
            }
            else if (below && tooBig)
            {
                /*when child is over screen size, make the first line of child is in scrolled view
                 * only happen when roll up,because over screen size child will display below mask of displayscreen*/
                if (topMaskHeight == 0)
                {
                    return 0;
                }

                return topView;
            }
            else if (above)
            {
                return topView;
            }
            else if (below)
            {
                //want to see full bottomItem which is over display-screen and height  < MaxSingleHeight
                if (bottomChild > maskVisibleBottom && (bottomChild - topChild) <= MaxSingleHeight)
                {
                    // Aligns the child's bottom with the upper edge of the bottom mask:
                    // bottomChild - viewport height + bottomMaskHeight.
                    return bottomChild - (bottomView - topView) + bottomMaskHeight;

                }

                return topView;
            }

            return topView;
        }

        /// <summary>
        /// Compute mask when make child visible every item in listbox must be same height
        /// </summary>
        /// <param name="visual"></param>
        /// <param name="child"></param>
        /// <param name="viewport"></param>
        private void MakeIndexMaskVisible(Visual visual, Visual child,ref Rect viewport)
        {
            // VirtualizingStackPanel is horizontal,it must be itemPanel of ListBox
            viewport = new Rect(this.HorizontalOffset, this.VerticalOffset,
                        this.ViewportWidth < 0 ? 0 : this.ViewportWidth, this.ViewportHeight - 1 < 0 ? 0 : this.ViewportHeight - 1);

            VirtualizingStackPanel topVisual = (VirtualizingStackPanel)visual;

            FilePaneListViewItem container = child as FilePaneListViewItem
                ?? VisualTreeHelperUtils.FindAncestor<FilePaneListViewItem>(child);

            // Throws if the child has no FilePaneListViewItem ancestor or that item is not inside
            // a FilePaneListView.
            int index = VisualTreeHelperUtils.FindAncestor<FilePaneListView>(container).Items.IndexOf(container.DataContext); //index of this data 

            double offset = viewport.Top;
        
            // Mask height divided by the container's rendered height gives how many whole items it
            // covers; with a 96 mask and 32-high items that is 3. A zero item height makes this
            // divide by zero.
            int topMaskItemCount = (int)((_filePanelAdorner.TopMaskRect.Bottom - _filePanelAdorner.TopMaskRect.Top) / container.RenderSize.Height);
            int bottomMaskItemCount = (int)((_filePanelAdorner.BottomMaskRect.Bottom - _filePanelAdorner.BottomMaskRect.Top) / container.RenderSize.Height);
      
            //if show top hide 
            if (index < viewport.Top + topMaskItemCount)
            {
                offset = index - topMaskItemCount;
            }

            //if show bottom hide
            if (index > viewport.Bottom - bottomMaskItemCount)
            {
                // Scrolls just far enough for the item to sit right above the bottom mask.
                offset = index - (viewport.Bottom - viewport.Top) + bottomMaskItemCount;
            }

            topVisual.SetVerticalOffset(offset);

            // The caller intersects the target with this viewport, so it must reflect the new
            // offset.
            viewport.Y = offset;

        }

        /// <summary>
        ///  Compute mask when make child visible and not scrollContent
        ///  Translates rect from child's coordinate space to ScrollPanel
        ///  Get absolute rect distance to horizontal and vertical,
        ///  viewport does not move, rectangle is moving      
        /// </summary>
        /// <param name="visual"></param>
        /// <param name="child"></param>
        /// <param name="rectangle"></param>
        /// <param name="viewport"></param>
        private void MakePixelMaskVisible(Visual visual, Visual child, Rect rectangle, ref Rect viewport)
        {
            //visual is ScrollContentPanel
            ScrollContentPresenter scp = (ScrollContentPresenter)visual;

            if (scp == null)
            {
                return;
            }

            //get window rect info
            rectangle = child.TransformToAncestor(scp).TransformBounds(rectangle); //relative to visual
            // Adding the viewport origin turns the rect into extent coordinates, which are what
            // the offset maths and SetHorizontalOffset expect.
            rectangle.X += viewport.X; //viewport
            rectangle.Y += viewport.Y;

            // The horizontal axis has no masks, so it uses minimal scrolling with zero mask
            // heights.
            double offsetX = ComputeScrollOffsetWithMinimalScroll(viewport.Left, viewport.Right, rectangle.Left, rectangle.Right, 0, 0);
            double topMaskHeight = this._filePanelAdorner.TopMaskRect.Bottom - this._filePanelAdorner.TopMaskRect.Top;
            double bottomMaskHeight = this._filePanelAdorner.BottomMaskRect.Bottom - this._filePanelAdorner.BottomMaskRect.Top;
            double offsetY = ComputeScrollOffsetWithMinimalScroll(viewport.Top, viewport.Bottom, rectangle.Top, rectangle.Bottom, topMaskHeight,
                bottomMaskHeight);

            scp.SetHorizontalOffset(offsetX);
            scp.SetVerticalOffset(offsetY);

            viewport.X = offsetX;
            viewport.Y = offsetY;

        }

        /// <summary>
        /// Compute mask when make child visible
        /// Bring TargetVisual into view at desired position.
        /// <see cref="RequestBringIntoView"/>
        /// set HorizontalOffset and VerticalOffset 
        /// </summary>
        /// <param name="child"></param>
        /// <param name="rectangle"></param>
        /// <returns></returns>
        private Rect MakeMaskVisible(Visual child, Rect rectangle)
        {
            // Rect.Empty tells the caller nothing was scrolled, and it then skips the coordinate
            // transform.
            if (ScrollInfo == null || rectangle.IsEmpty || child == null || _filePanelAdorner == null)
            {
                return Rect.Empty;
            }

            //visual scroll
            Visual visual = ScrollInfo as Visual;

            //when visual = child ,we will never bring child into view ,because it is parent own
            //and child is not visual's child,we can not bring it into view
            if (visual == null || child == visual || !visual.IsAncestorOf(child))
            {
                return Rect.Empty;
            }
            
            //viewport infomation
            var viewport = new Rect(this.HorizontalOffset, this.VerticalOffset,
                                    this.ViewportWidth, this.ViewportHeight);

            // Item-based scrolling applies only when content scrolling is on and the panel is
            // exactly a VirtualizingStackPanel; in every other case offsets are pixels.
            if (this.CanContentScroll && visual.GetType() == typeof(VirtualizingStackPanel)) //listbox
            {
                MakeIndexMaskVisible(visual,child, ref viewport);
            }
            else//other set scrollcontent,we can calculate its viewport and rect
            {
                MakePixelMaskVisible(visual, child, rectangle, ref viewport);
            }

            //intersect show display
            rectangle.Intersect(viewport);

            if (!rectangle.IsEmpty)
            {
                // Converts the visible part back to viewport-relative coordinates for the caller's
                // transform.
                rectangle.X -= viewport.X;
                rectangle.Y -= viewport.Y;
            }

            return rectangle;
        }
                
        public bool Init(Page page, ISlideScrollBarNotifier notifier)
        {
            // A second call is refused so that ModeChanged is never subscribed twice.
            if (_page != null && _notifier != null)
            {
                return false;
            }

            // Removing before adding makes sure the handlers are attached only once, even after
            // repeated Init calls.
            this.Loaded -= AdornedScrollViewer_Loaded;
            this.Loaded += AdornedScrollViewer_Loaded;
            _page = page;
            _notifier = notifier;

            EnableSlide(PickerRegeditOperationForWPF.IsSlideScroll());

            _notifier.ModeChanged += ScrollBarModeChanged;

            this.Unloaded -= AdornedScrollViewer_Unloaded;
            this.Unloaded += AdornedScrollViewer_Unloaded;

            return true;
        }

        private void AdornedScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            _notifier.ModeChanged -= ScrollBarModeChanged;
            _notifier.ModeChanged += ScrollBarModeChanged;

            var presenter = (ScrollContentPresenter)this.GetTemplateChild("PART_ScrollContentPresenter");
            // The adorner is created only once, on the first Load where the template part exists;
            // later reloads reuse it.
            if (presenter != null && _filePanelAdorner == null)
            {
                _filePanelAdorner = new FilePaneCloudScrollAdorner(this._page, presenter);
                presenter.AdornerLayer.Add(_filePanelAdorner);

                // Forces an initial layout of the masks with a width change and no height change,
                // because no real size change may come after the adorner is added.
                this.OnRenderSizeChanged(new SizeChangedInfo(presenter, presenter.RenderSize, false, true));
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
                // The mask rects read _rectX and _maskSize, so these must be refreshed first.
                SetMaskSize(); //must set size before redraw mask rect

                //set top and bottom rect
                if (sizeInfo.WidthChanged)
                {
                    _filePanelAdorner.TopMaskRect = new Rect(_rectX, 0,
                        _maskSize.Width,
                        _filePanelAdorner.TopMaskRect.Height);

                    _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height,
                        _maskSize.Width,
                        _filePanelAdorner.BottomMaskRect.Height);
                }

                //keep mask rect show
                if (sizeInfo.HeightChanged && IsBottomControlCovered())
                {
                    _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height,
                                _maskSize.Width,
                                        _maskSize.Height);
                }

                _filePanelAdorner.InvalidateVisual();
            }

            base.OnRenderSizeChanged(sizeInfo);
        }

        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            if (_filePanelAdorner != null)
            {
                if (e.HorizontalChange != 0 || e.VerticalChange != 0)
                {
                    SetMaskSize();

                    /*when scroll is at postion 0,not display mask rectangle
                    * hideRectangle is rect to being hided
                    * when hide rectangle moving,we can see circle disappear*/
                    if (e.VerticalOffset == 0)
                    {
                        // With no scroll at the top, the top fade would only cover content that is
                        // already fully visible.
                        _filePanelAdorner.TopMaskRect = new Rect();
                    }

                    // The bottom mask is cleared first and rebuilt only in the cases below.
                    _filePanelAdorner.BottomMaskRect = new Rect();

                    //if bottom control cover image,need special handle 
                    if (IsBottomControlCovered())
                    {
                        if (e.VerticalOffset == 0)
                        {
                            _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height,
                                _maskSize.Width,
                                            _maskSize.Height);
                        }
                        //if listbox is on bottom ,show only top mask
                        else if (e.VerticalOffset == this.ScrollableHeight)
                        {
                            // At the bottom only the top fade shows, at half the mask height.
                            _filePanelAdorner.TopMaskRect = new Rect(_rectX, 0,
                                                        _maskSize.Width,
                                                        _maskSize.Height / 2);
                        }
                        //if is in the middle,show both masks
                        else
                        {
                            _filePanelAdorner.TopMaskRect = new Rect(_rectX, 0,
                                                        _maskSize.Width,
                                                        _maskSize.Height / 2);                        
                            _filePanelAdorner.BottomMaskRect = new Rect(_rectX, this.ActualHeight - _maskSize.Height,
                                                _maskSize.Width,
                                                        _maskSize.Height);
                        }
                    }

                    _filePanelAdorner.InvalidateVisual();
                }
            }
            base.OnScrollChanged(e);
        }

        /// <summary>
        /// Set Mask Rect make it always in view with different pane location
        /// </summary>
        private void SetMaskSize()
        {
            _rectX = 0;

            _maskSize = new Size(this.RenderSize.Width, AdornedScrollViewer.MaskHeight);
        }

        private bool IsBottomControlCovered()
        {
            // This returns true only when the content is taller than the viewport.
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
