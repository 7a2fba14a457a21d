/*
 * Paints two gradient rectangles in the page's background colour over the adorned element, fading
 * its content near the top and bottom edges. AdornedScrollViewer sets TopMaskRect and
 * BottomMaskRect and then calls InvalidateVisual, since the setters only store the rectangles.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
    public class FilePaneCloudScrollAdorner : Adorner
    {
        private Rect _topMaskRect;
        private Rect _bottomMaskRect;
        private Page _page;

        public FilePaneCloudScrollAdorner(Page page, UIElement adornerdElement)
            : base(adornerdElement)
        {
            // Not hit-testable, so clicks reach the list under the masks.
            IsHitTestVisible = false;
            IsEnabled = true;
            _page = page;
        }

        public Rect TopMaskRect { get { return _topMaskRect; } set { _topMaskRect = value; } }
        public Rect BottomMaskRect { get { return _bottomMaskRect; } set { _bottomMaskRect = value; } }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Both gradients run from the page's background colour to a copy with alpha 0.
            Color cTransparency = (Color)_page.Background.GetValue(SolidColorBrush.ColorProperty);
            Color cTopOpaque = cTransparency;
            cTopOpaque.A = 0;
            // The 0.5 offsets snap the mask edges to device pixels.
            GuidelineSet guidelinesTop = new GuidelineSet(new double[] { TopMaskRect.Left + 0.5, TopMaskRect.Right + 0.5 },
                                                       new double[] { TopMaskRect.Top + 0.5, TopMaskRect.Bottom + 0.5 });
            drawingContext.PushGuidelineSet(guidelinesTop);
            // The end point of 1.5 stretches the fade past the rectangle, so a fully opaque colour
            // still has alpha about 85 at the rectangle's bottom edge (255 × (1 − 1/1.5)).
            LinearGradientBrush brushTop = new LinearGradientBrush(cTransparency, cTopOpaque, new Point(0, 0), new Point(0, 1.5));
            drawingContext.DrawRectangle(brushTop, new Pen(brushTop, 1.0), TopMaskRect);

            GuidelineSet guidelinesBottom = new GuidelineSet(new double[] { BottomMaskRect.Left + 0.5, BottomMaskRect.Right + 0.5 },
                                                       new double[] { BottomMaskRect.Top + 0.5, BottomMaskRect.Bottom + 0.5 });
            drawingContext.PushGuidelineSet(guidelinesBottom);
            // Mirrored, so the bottom mask is opaque at its lower edge.
            LinearGradientBrush brushBottom = new LinearGradientBrush(cTransparency, cTopOpaque, new Point(0, 1.5), new Point(0, 0));
            drawingContext.DrawRectangle(brushBottom, new Pen(brushBottom, 1.0), BottomMaskRect);
        }
    }
}
