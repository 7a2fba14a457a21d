/*
 * Routed event arguments carrying a UIElement alongside the routed event; Element is fixed at
 * construction and cannot be set from outside.
 */
using System.Windows;
using System.Windows.Controls;

namespace CloudStoragePicker.V220.WPFUI
{
    class BreadcrumbBarRoutedEventArgs : RoutedEventArgs
    {
        public BreadcrumbBarRoutedEventArgs(RoutedEvent routedEvent, UIElement element) : base(routedEvent)
        {
            this.Element = element;
        }
        public UIElement Element
        {
            get; private set;
        }
    }
}
