using System;
using System.Windows;
using Utils = CloudStoragePickerPaneUI.V250.WPFUI.Controls.VisualTreeHelperUtils;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
    /// <summary>
    /// The pane's visual-tree walks (the one copy is V250's).
    /// </summary>
    public static class VisualTreeHelperUtils
    {
        public static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            return Utils.FindAncestor<T>(element);
        }

        public static T FindSelfOrAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            return Utils.FindSelfOrAncestor<T>(element);
        }

        public static T FindVisualChild<T>(DependencyObject element, Func<T, bool> predicate = null) where T : DependencyObject
        {
            return Utils.FindVisualChild<T>(element, predicate);
        }
    }
}
