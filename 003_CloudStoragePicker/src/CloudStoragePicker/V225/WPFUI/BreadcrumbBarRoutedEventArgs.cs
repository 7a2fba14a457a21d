/*
 * Routed event arguments that carry, besides the routed event, one UIElement that is set at
 * construction and read-only afterwards.
 */
using System.Windows;

namespace CloudStoragePicker.V225.WPFUI
{
    class BreadcrumbBarRoutedEventArgs : RoutedEventArgs
    {
        public BreadcrumbBarRoutedEventArgs(RoutedEvent routedEvent, UIElement element)
            : base(routedEvent)
        {
            this.Element = element;
        }

        public UIElement Element { get; private set; }
    }
}
