using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CloudStoragePicker.V215.WPFUI.Controls
{
    internal class ImageButton : Button
    {
        static ImageButton()
        {
            // Points the default style lookup at ImageButton; without this, the plain Button style
            // applies and any ImageButton template is ignored.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
            "ImageSource", typeof(ImageSource), typeof(ImageButton));

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
    }
}
