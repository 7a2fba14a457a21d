/*
 * Button that adds an ImageSource dependency property for its template to bind to. Its default
 * style key points at its own type, so WPF looks up a theme style keyed by ImageButton.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    internal class ImageButton : Button
    {
        public static readonly DependencyProperty ImageSourceProperty;

        static ImageButton()
        {
            ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageButton));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
    }
}
