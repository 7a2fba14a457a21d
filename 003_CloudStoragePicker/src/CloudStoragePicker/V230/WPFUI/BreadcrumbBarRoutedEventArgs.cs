/*
 * Routed event arguments that carry one UIElement with the routed event and expose it read-only to
 * handlers as Element.
 */
using System.Windows;

namespace CloudStoragePicker.V230.WPFUI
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
