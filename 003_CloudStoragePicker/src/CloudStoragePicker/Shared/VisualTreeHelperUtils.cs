using System.Windows;
using System.Windows.Media;

namespace CloudStoragePicker
{
    /// <summary>
    /// Walks the WPF visual tree: up to the nearest ancestor of a type, or down to the first
    /// descendant of a type (optionally one the predicate accepts).
    /// </summary>
    public static class VisualTreeHelperUtils
    {
        public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            return element == null ? null : FindSelfOrAncestor<T>(Parent(element));
        }

        public static T FindSelfOrAncestor<T>(this DependencyObject element) where T : DependencyObject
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

        public static T FindVisualChild<T>(this DependencyObject element) where T : DependencyObject
        {
            return FindVisualChild<T>(element, null);
        }

        /// <summary>
        /// Breadth first, so the child nearest the element wins; a null predicate takes any.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject element, System.Func<T, bool> predicate) where T : DependencyObject
        {
            if (element == null)
                return null;
            var queue = new System.Collections.Generic.Queue<DependencyObject>();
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

        /// <summary>
        /// FindVisualChild under the name some callers use (the search is breadth first).
        /// </summary>
        public static T FindVisualChildWithBFS<T>(this DependencyObject element, System.Func<T, bool> predicate) where T : DependencyObject
        {
            return FindVisualChild<T>(element, predicate);
        }

        private static DependencyObject Parent(DependencyObject element)
        {
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
                return VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element);
            return LogicalTreeHelper.GetParent(element);
        }
    }
}
