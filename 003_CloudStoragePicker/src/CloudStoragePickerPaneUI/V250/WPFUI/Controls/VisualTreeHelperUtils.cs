using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    /// <summary>
    /// Walks the panes' visual tree: up to the nearest ancestor of a type, or down to the first
    /// descendant of a type that passes a test. The V260 and WPFUI panes use this one copy.
    /// </summary>
    public static class VisualTreeHelperUtils
    {
        public static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            return element == null ? null : FindSelfOrAncestor<T>(Parent(element));
        }

        public static T FindSelfOrAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null)
            {
                var found = element as T;
                if (found != null)
                    return found;
                element = Parent(element);
            }
            return null;
        }

        /// <summary>
        /// Breadth first, so the matching descendant nearest the element wins; a null test takes
        /// any descendant of the type.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject element, Func<T, bool> predicate = null) where T : DependencyObject
        {
            if (element == null)
                return null;
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                int count = VisualTreeHelper.GetChildrenCount(current);
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    var found = child as T;
                    if (found != null && (predicate == null || predicate(found)))
                        return found;
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        private static DependencyObject Parent(DependencyObject element)
        {
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
                return VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element);
            return LogicalTreeHelper.GetParent(element);
        }
    }
}
