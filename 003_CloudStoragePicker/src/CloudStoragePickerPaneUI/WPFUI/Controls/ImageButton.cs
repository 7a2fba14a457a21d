/*
 * A Button subclass with an ImageSource dependency property; the static constructor makes WPF look
 * up its default style by the ImageButton type rather than inheriting Button's template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CloudStoragePickerPaneUI.WPFUI.Controls
{
	class ImageButton : Button
	{
		#region Dependency Poperty
		public static readonly DependencyProperty ImageSourceProperty =
			DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageButton));

		static ImageButton()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
		}

		public ImageSource ImageSource
		{
			get { return (ImageSource)GetValue(ImageSourceProperty); }
			set { SetValue(ImageSourceProperty, value); }
		}
		#endregion
	}
}
