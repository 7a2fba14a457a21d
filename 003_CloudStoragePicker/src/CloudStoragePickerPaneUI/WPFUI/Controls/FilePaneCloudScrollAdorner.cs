/*
 * An adorner that paints two gradient masks, TopMaskRect and BottomMaskRect, over the adorned
 * element; AdornedScrollViewer sets them and calls InvalidateVisual to redraw. Hit testing is off,
 * so input reaches the content beneath. The mask colour comes from the page background and fades
 * toward transparent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace CloudStoragePickerPaneUI.WPFUI.Controls
{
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

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Both gradients run from the page background colour to that same colour with alpha 0.
            Color color = (Color)_page.Background.GetValue(SolidColorBrush.ColorProperty);
            Color color1 = color;
            color1.A = 0;

            // Guidelines sit half a pixel past each edge so the 1 px pen snaps to device pixels.
            double[] verticalTickPositions = { TopMaskRect.Left + 0.5, TopMaskRect.Right + 0.5 };
            double[] horizontalTickPositions = { TopMaskRect.Top + 0.5, TopMaskRect.Bottom + 0.5 };

            drawingContext.PushGuidelineSet(new GuidelineSet(verticalTickPositions, horizontalTickPositions));
            // With the end point at relative 1.5, the gradient is still about one third opaque at
            // the rectangle's bottom edge.
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush(color, color1, new Point(0, 0),
                new Point(0, 1.5));
            drawingContext.DrawRectangle(linearGradientBrush, new Pen(linearGradientBrush, 1), TopMaskRect);

            //reverse color
            verticalTickPositions = new[] { BottomMaskRect.Left + 0.5, BottomMaskRect.Right + 0.5 };
            horizontalTickPositions = new[] { BottomMaskRect.Top + 0.5, BottomMaskRect.Bottom + 0.5 };
            drawingContext.PushGuidelineSet(new GuidelineSet(verticalTickPositions, horizontalTickPositions));
            // The direction is reversed, so the bottom mask is strongest at its lower edge and
            // fades upward.
            linearGradientBrush = new LinearGradientBrush(color, color1, new Point(0, 1.5),
                new Point(0, 0));
            drawingContext.DrawRectangle(linearGradientBrush, new Pen(linearGradientBrush, 1), BottomMaskRect);
        }
    }
}
