/*
 * Routed event arguments that also carry a UI element, set once by the constructor, for handlers
 * to read.
 */
using System.Windows;

namespace CloudStoragePicker.V215.WPFUI
{
    internal class BreadcrumbBarRoutedEventArgs : RoutedEventArgs
    {
        public BreadcrumbBarRoutedEventArgs(RoutedEvent routedEvent, UIElement element)
            : base(routedEvent)
        {
            Element = element;
        }

        public UIElement Element { get; private set; }
    }
}
