/*
 * Routed event arguments that carry the UIElement involved in a breadcrumb bar event. The element
 * is set once at construction and is read-only afterwards.
 */
using System.Windows;

namespace CloudStoragePickerPaneUI.WPFUI
{
    class BreadcrumbBarRoutedEventArgs : RoutedEventArgs
    {
        public BreadcrumbBarRoutedEventArgs(RoutedEvent routedEvent, UIElement element) : base(routedEvent)
        {
            this.Element = element;
        }

        public UIElement Element { get; private set; }
    }
}
