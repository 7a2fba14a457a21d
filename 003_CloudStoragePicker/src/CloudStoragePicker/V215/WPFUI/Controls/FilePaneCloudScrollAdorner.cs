/*
 * Draws two fades over the adorned element: the top one runs from the page's background colour to
 * transparent going down, and the bottom one does the same going up. It does not choose where the
 * fades go. AdornedScrollViewer sets TopMaskRect and BottomMaskRect whenever it scrolls or
 * resizes, then calls InvalidateVisual, and OnRender paints whatever rectangles are set at that
 * moment.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace CloudStoragePicker.V215.WPFUI.Controls
{
    /// <summary>
    /// file pane cloud adorner
    /// </summary>
    public class FilePaneCloudScrollAdorner : Adorner
    {
        //top mask rect instance
        private Rect _topMaskRect;
        //bottom mask rect instance.
        private Rect _bottomMaskRect;

        private Page _page; 
 

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="adornerdElement">element to be adorned</param>
        public FilePaneCloudScrollAdorner(Page page, UIElement adornerdElement)
            : base(adornerdElement)
        {
            // Makes clicks and drags pass through the fades to the list underneath.
            this.IsHitTestVisible = false;
            this.IsEnabled = true;
            this._page = page;
        }

        //top rect
        public Rect TopMaskRect
        {
            get
            {
                return _topMaskRect;
            }

            set
            {
                _topMaskRect = value;
            }
        }

        //bottom rect
        public Rect BottomMaskRect
        {
            get
            {
                return _bottomMaskRect;
            }

            set
            {
                _bottomMaskRect = value;
            }
        }

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

            // Takes the fade colour from the page background so the fade's opaque edge blends into
            // the page.
            Color color = (Color)this._page.Background.GetValue(SolidColorBrush.ColorProperty);
			// transparent
			Color transparentColor = color;
			// Color is a struct, so this changes only the copy. It gives a fully transparent
			// version of the same hue, so the gradient fades out without drifting toward another
			// colour.
			transparentColor.A = 0;

			// top
			double[] topsnapValues =
				  {
					  TopMaskRect.Left + 0.5,
					  TopMaskRect.Right + 0.5,
				  };

			// Guideline values at each edge plus 0.5 snap the mask edges to device pixels.
			double[] toplaneValues =
				  {
					  TopMaskRect.Top + 0.5,
					  TopMaskRect.Bottom + 0.5,
				  };
			drawingContext.PushGuidelineSet(new GuidelineSet(topsnapValues, toplaneValues));


			// The gradient runs from the top to the bottom of the box it fills: opaque at the top
			// edge of the top mask and transparent at its lower edge.
			LinearGradientBrush topBrush = new LinearGradientBrush(color,
																transparentColor,
																new Point(0, 0),
																new Point(0, 1));

			// The pen uses the same brush, so the one-pixel border blends into the fill.
			drawingContext.DrawRectangle(topBrush, new Pen(topBrush, 1.0), TopMaskRect);

			// bottom
			double[] bottomsnapValues =
				  {
					  BottomMaskRect.Left + 0.5,
					  BottomMaskRect.Right + 0.5,
				  };

			double[] bottomlaneValues =
				  {
					  BottomMaskRect.Top + 0.5,
					  BottomMaskRect.Bottom + 0.5,
				  };
			drawingContext.PushGuidelineSet(new GuidelineSet(bottomsnapValues, bottomlaneValues));

			// The start and end points are reversed here, so the bottom mask is opaque at its
			// lower edge.
			LinearGradientBrush bottomBrush = new LinearGradientBrush(color,
																   transparentColor,
																   new Point(0, 1),
																   new Point(0, 0));

			drawingContext.DrawRectangle(bottomBrush, new Pen(bottomBrush, 1.0), BottomMaskRect);
		}

    }
}
