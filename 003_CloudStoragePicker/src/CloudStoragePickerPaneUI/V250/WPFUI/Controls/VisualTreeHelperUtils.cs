using System;
using System.Windows;
using Utils = CloudStoragePicker.VisualTreeHelperUtils;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    /// <summary>
    /// The panes' visual-tree walks under the name this version's code uses (the one copy is the
    /// picker library's CloudStoragePicker.VisualTreeHelperUtils). The V260 panes use it too.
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
