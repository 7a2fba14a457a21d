/*
 * Draws two translucent gradient bands over the adorned element, using rectangles supplied and
 * updated by its owner. Each band fades from the page's background colour toward transparent. The
 * adorner only paints and is not hit-testable, so input reaches the content underneath.
 */
using System.Windows;
using System.Windows.Media;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    using System.Windows.Controls;
    using System.Windows.Documents;

    using Rect = System.Windows.Rect;

    public class FilePaneCloudScrollAdorner : Adorner
    {
        private Rect _topMaskRect;
        private Rect _bottomMaskRect;
        private Page _page;
        public FilePaneCloudScrollAdorner(Page page, UIElement adornerdElement)
        : base(adornerdElement)
        {
            // Clicks and hovers go through the masks to the items below.
            IsHitTestVisible = false;
            IsEnabled = true;
            _page = page;
        }

        /// <summary>
        /// Plain setters: a change shows only after InvalidateVisual.
        /// </summary>
        public Rect TopMaskRect { get { return _topMaskRect; } set { _topMaskRect = value; } }
        public Rect BottomMaskRect { get { return _bottomMaskRect; } set { _bottomMaskRect = value; } }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            //init top mask
            var startColor = (Color)_page.Background.GetValue(SolidColorBrush.ColorProperty);
            var endColor = startColor;
            endColor.A = 0;

            // Half-pixel guidelines on each edge snap the band to device pixels; the first array
            // gives X lines, the second Y lines.
            var hlines = new[] { TopMaskRect.Left + 0.5, TopMaskRect.Right + 0.5 };
            var vlines = new[] { TopMaskRect.Top + 0.5, TopMaskRect.Bottom + 0.5 };
            drawingContext.PushGuidelineSet(new GuidelineSet(hlines, vlines));

            // The gradient ends at 1.5 of the height, so the band's lower edge still keeps about a
            // third of the background's opacity.
            var topMask = new LinearGradientBrush(startColor, endColor, new Point(0, 0), new Point(0, 1.5));
            drawingContext.DrawRectangle(topMask, new Pen(topMask, 1.0), TopMaskRect);

            //init bottom mask 
            var left = new[] { BottomMaskRect.Left + 0.5, BottomMaskRect.Right + 0.5 };
            var right = new[] { BottomMaskRect.Top + 0.5, BottomMaskRect.Bottom + 0.5 };

            drawingContext.PushGuidelineSet(new GuidelineSet(left, right));

            // Reversed gradient: transparent at the top, about two-thirds opaque at the band's
            // bottom edge.
            var bottomMask = new LinearGradientBrush(startColor, endColor, new Point(0, 1.5), new Point(0, 0));
            drawingContext.DrawRectangle(bottomMask, new Pen(bottomMask, 1.0), BottomMaskRect);
        }
    }
}
