/*
 * Draws two fading masks over the adorned element in the page's background color, so content
 * appears to fade out near the top and bottom edges. The caller sets TopMaskRect and
 * BottomMaskRect, and OnRender fills each with a vertical gradient from the opaque background
 * color to the same color at zero alpha. The adorner ignores hit testing, so input reaches the
 * element beneath.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace CloudStoragePicker.V240.WPFUI.Controls
{
    public class FilePaneCloudScrollAdorner : Adorner
    {
        private Rect _topMaskRect;
        private Rect _bottomMaskRect;
        private Page _page;

        public FilePaneCloudScrollAdorner(Page page, UIElement adornerdElement) : base(adornerdElement)
        {
            IsHitTestVisible = false;
            IsEnabled = true;
            _page = page;
        }
        public Rect TopMaskRect
        {
            get { return _topMaskRect; }
            set
            {
                _topMaskRect = value;
            }
        }

        public Rect BottomMaskRect
        {
            get { return _bottomMaskRect; }
            set
            {
                _bottomMaskRect = value;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // The color is read through SolidColorBrush.ColorProperty so the mask blends into the
            // page behind it.
            var color = (Color)_page.Background.GetValue(SolidColorBrush.ColorProperty);
            var finalColor = color;
            // Same RGB with alpha 0, so the fade goes to fully transparent without a shift in hue.
            finalColor.A = 0;
            // Half-pixel guidelines snap the rectangle edges to device pixels, which keeps the
            // 1-pixel outline sharp.
            drawingContext.PushGuidelineSet(new GuidelineSet(new double[] { TopMaskRect.Left + 0.5, TopMaskRect.Right + 0.5 }, new double[] { TopMaskRect.Top + 0.5, TopMaskRect.Bottom + 0.5 }));
            var linerBrush = new LinearGradientBrush(color, finalColor, new Point(0, 0), new Point(0, 1));
            drawingContext.DrawRectangle(linerBrush, new Pen(linerBrush, 1), TopMaskRect);

            drawingContext.PushGuidelineSet(new GuidelineSet(new double[] { BottomMaskRect.Left + 0.5, BottomMaskRect.Right + 0.5 }, new double[] { BottomMaskRect.Top + 0.5, BottomMaskRect.Bottom + 0.5 }));
            // The gradient runs the other way here, so the bottom mask is opaque at its lower edge
            // and fades upward.
            var linerBrush2 = new LinearGradientBrush(color, finalColor, new Point(0, 1), new Point(0, 0));
            drawingContext.DrawRectangle(linerBrush2, new Pen(linerBrush2, 1), BottomMaskRect);
        }
    }
}
