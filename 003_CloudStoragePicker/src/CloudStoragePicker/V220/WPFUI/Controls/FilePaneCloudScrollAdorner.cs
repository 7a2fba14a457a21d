/*
 * Draws two gradient bands over the element it adorns, one at the top and one at the bottom, each
 * fading from the page's background colour to fully transparent. The band positions come only from
 * TopMaskRect and BottomMaskRect, which the caller sets. The setters just store the value, so
 * nothing redraws until the caller invokes InvalidateVisual. The adorner takes no hit testing, so
 * clicks and wheel input reach the content under the bands.
 */
namespace CloudStoragePicker.V220.WPFUI.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using Microsoft.Win32;

    public class FilePaneCloudScrollAdorner : Adorner
    {
        private Rect _topMaskRect;

        private Rect _bottomMaskRect;

        private Page _page;

        public FilePaneCloudScrollAdorner(Page page, UIElement adornerdElement)
            : base(adornerdElement)
        {
            // Hit testing is turned off so the bands never block input to the items they cover.
            this.IsHitTestVisible = false;
            this.IsEnabled = true;
            this._page = page;
        }

        public Rect TopMaskRect
        {
            get { return this._topMaskRect; }
            set { this._topMaskRect = value; }
        }

        public Rect BottomMaskRect
        {
            get { return this._bottomMaskRect; }
            set { this._bottomMaskRect = value; }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // The colour comes from the page background so that each band blends into the surface
            // behind the list.
            Color filePaneBkColorWithOpacity = (Color)this._page.Background.GetValue(SolidColorBrush.ColorProperty);
            Color filePaneBkColorWithTranslatent = filePaneBkColorWithOpacity;
            // Same colour with alpha set to 0, so the gradient changes only in opacity and never
            // in hue.
            filePaneBkColorWithTranslatent.A = 0x00;

            // Draw Top Mask
            drawingContext.PushGuidelineSet(new GuidelineSet(new double[] { this.TopMaskRect.Left + 0.5, this.TopMaskRect.Right + 0.5 }, new double[] { this.TopMaskRect.Top + 0.5, this.TopMaskRect.Bottom + 0.5 }));
            // Brush points are relative to the rectangle: opaque at the top edge (0,0),
            // transparent at the bottom edge (0,1).
            LinearGradientBrush topLinearBrush = new LinearGradientBrush(filePaneBkColorWithOpacity, filePaneBkColorWithTranslatent, new Point(0, 0), new Point(0, 1));

            // Make the mask is more smooth
            drawingContext.DrawRectangle(topLinearBrush, new Pen(topLinearBrush, 1), this.TopMaskRect);

            // Draw Bottom Mask
            drawingContext.PushGuidelineSet(new GuidelineSet(new double[] { this.BottomMaskRect.Left + 0.5, this.BottomMaskRect.Right + 0.5 }, new double[] { this.BottomMaskRect.Top + 0.5, this.BottomMaskRect.Bottom + 0.5 }));
            // The points are reversed here, so the bottom band is opaque at its lower edge and
            // fades upward.
            LinearGradientBrush bottomLinearBrush = new LinearGradientBrush(filePaneBkColorWithOpacity, filePaneBkColorWithTranslatent, new Point(0, 1), new Point(0, 0));

            // Make the mask is more smooth
            drawingContext.DrawRectangle(bottomLinearBrush, new Pen(bottomLinearBrush, 1), this.BottomMaskRect);
        }
    }
}
