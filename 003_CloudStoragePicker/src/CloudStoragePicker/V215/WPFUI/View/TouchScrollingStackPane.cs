using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePicker.V215.WPFUI.Controls;

namespace CloudStoragePicker.V215.WPFUI.View
{
    /// <summary>
    /// The action pane's button stack: a finger dragged over it scrolls the scroll viewer it lies
    /// in (with inertia), so the buttons scroll by touch as well as by the bar.
    /// </summary>
    public class TouchScrollingStackPane : StackPanel
    {
        public TouchScrollingStackPane()
        {
            IsManipulationEnabled = true;
        }

        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            var scrollViewer = VisualTreeHelperUtils.FindAncestor<ScrollViewer>(this);
            if (scrollViewer != null)
            {
                e.ManipulationContainer = scrollViewer;
                e.Mode = ManipulationModes.TranslateY;
            }
            base.OnManipulationStarting(e);
        }

        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            var scrollViewer = e.ManipulationContainer as ScrollViewer;
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.DeltaManipulation.Translation.Y);
                e.Handled = true;
            }
            base.OnManipulationDelta(e);
        }

        protected override void OnManipulationInertiaStarting(ManipulationInertiaStartingEventArgs e)
        {
            // Slows the glide down at about 10 inches per second squared (96 dpi, per ms²).
            e.TranslationBehavior.DesiredDeceleration = 10.0 * 96.0 / (1000.0 * 1000.0);
            base.OnManipulationInertiaStarting(e);
        }
    }
}
