/*
 * Carries a WPF routed event together with the UIElement it concerns, which only the constructor
 * sets.
 */
using System.Windows;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
	internal class BreadcrumbBarRoutedEventArgs : RoutedEventArgs
	{
		public BreadcrumbBarRoutedEventArgs(RoutedEvent routedEvent, UIElement element) : base(routedEvent)
		{
			Element = element;
		}

		public UIElement Element { get; private set; }
	}
}
