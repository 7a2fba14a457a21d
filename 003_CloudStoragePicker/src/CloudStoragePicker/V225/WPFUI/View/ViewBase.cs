using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace CloudStoragePicker.V225.WPFUI.View
{
    /// <summary>
    /// Base page for pane pages. Supplies the busy cursor and the slide transition.
    /// </summary>
    public class ViewBase : Page
    {
        public ViewBase()
        {
            Stylus.SetIsFlicksEnabled(this, false);  // This will turn off WPF screen touch laggy.
        }

        protected virtual void AdjustPaneCursor(bool enable)
        {
            // A null Cursor lets the page fall back to the cursor it would otherwise show. Passing
            // false shows the wait cursor.
            Cursor = enable ? null : Cursors.Wait;
        }

        protected void SlideAnimation(
            bool isAnimated,
            EventHandler navigateToActionPaneRootPageAction,
            bool isSlideIn,
            Grid target)
        {
            // Check whether the animation is disabled
            // if disabled, then invoke the navigation delegate directly
            if (isAnimated)
            {
                this.SlideAnimation(navigateToActionPaneRootPageAction, isSlideIn, target);
                return;
            }

            // Called with a null sender and null args, so the handler must not rely on them. This
            // path navigates for slide-in as well.
            navigateToActionPaneRootPageAction(null, null);
        }

        private void SlideAnimation(
            EventHandler navigateToActionPaneRootPageAction,
            bool isSlideIn,
            Grid target)
        {
            const double AnimationDurationInSeconds = 0.4;
            TimeSpan duration =
                TimeSpan.FromSeconds(AnimationDurationInSeconds);

            Thickness from = new Thickness(100, 0, 0, 0);
            Thickness to = new Thickness(0, 0, 0, 0);
            Thickness source = from;
            ThicknessAnimationUsingKeyFrames animationUsingKeyFrames =
                new ThicknessAnimationUsingKeyFrames();
            animationUsingKeyFrames.Duration = duration;

            Storyboard storyboard = new Storyboard();
            Storyboard.SetTargetProperty(animationUsingKeyFrames,
                new PropertyPath(MarginProperty));
            // Slide-in moves the left margin from 100 to 0 over 0.4 s and never calls the
            // navigation delegate.
            if (isSlideIn)
            {
                animationUsingKeyFrames.KeyFrames.Add((ThicknessKeyFrame)
                    new LinearThicknessKeyFrame(
                        source,
                        KeyTime.FromTimeSpan(TimeSpan.Zero)));
                animationUsingKeyFrames.KeyFrames.Add((ThicknessKeyFrame)
                              new LinearThicknessKeyFrame(
                                  to,
                                  KeyTime.FromTimeSpan(duration)));
            }
            else
            {
                // Slide-out has a single key frame, so it starts from the current margin and ends
                // at a left margin of 100. Navigation runs only after it completes.
                animationUsingKeyFrames.KeyFrames.Add((ThicknessKeyFrame)
                               new LinearThicknessKeyFrame(
                                   from,
                                   KeyTime.FromTimeSpan(duration)));
                animationUsingKeyFrames.Completed +=
                  new EventHandler(navigateToActionPaneRootPageAction);
            }

            storyboard.Children.Add(animationUsingKeyFrames);

            // The grid's Margin is animated, not the page's.
            storyboard.Begin(target);
        }
    }
}
