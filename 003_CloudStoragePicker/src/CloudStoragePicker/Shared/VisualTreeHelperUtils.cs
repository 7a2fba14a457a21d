using System.Windows;
using System.Windows.Media;

namespace CloudStoragePicker
{
    /// <summary>
    /// Walks the WPF visual tree: up to the nearest ancestor of a type, or down to the first
    /// descendant of a type (optionally with a given name).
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
        /// Breadth first, so the child nearest the element wins; a null name takes any.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject element, string name) where T : DependencyObject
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
                    if (found != null && (name == null || (child is FrameworkElement && ((FrameworkElement)child).Name == name)))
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
