/*
 * Button with an extra bindable ImageSource property for its template to display. The static
 * constructor points the default style key at this type, so WPF applies a theme style defined for
 * ImageButton instead of the plain Button style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
    internal class ImageButton : Button
    {
        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
        /// <summary>
        /// Registered with no default metadata, so the image is null until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageButton));

        static ImageButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton),
                    new FrameworkPropertyMetadata(typeof(ImageButton)));
        }
    }
}
