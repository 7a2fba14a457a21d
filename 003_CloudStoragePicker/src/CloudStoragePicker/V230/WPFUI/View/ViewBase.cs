using System;
using System.Windows.Controls;

namespace CloudStoragePicker.V230.WPFUI.View
{
    /// <summary>
    /// V240's ViewBase under this version's XAML namespace (its pages' root element is view:ViewBase).
    /// </summary>
    public class ViewBase : V240.WPFUI.View.ViewBase
    {
        /// <summary>
        /// This version's pages name the grid argument target.
        /// </summary>
        protected new void SlideAnimation(bool isAnimated, EventHandler navigateToActionPaneRootPageAction, bool isSlideIn, Grid target)
        {
            base.SlideAnimation(isAnimated, navigateToActionPaneRootPageAction, isSlideIn, target);
        }
    }
}
