using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalroVel.Controls
{
    /// <summary>
    /// A button showing an image (ImageSource) before its content.
    /// </summary>
    public class ImageButton : Button
    {
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null, OnImageChanged));

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        private static void OnImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageButton button = (ImageButton)d;
            object content = button.Content is StackPanel panel && panel.Tag == button ? panel.Children[1] is ContentPresenter presenter ? presenter.Content : null : button.Content;
            StackPanel newPanel = new StackPanel { Orientation = Orientation.Horizontal, Tag = button };
            newPanel.Children.Add(new Image { Source = (ImageSource)e.NewValue, Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) });
            newPanel.Children.Add(new ContentPresenter { Content = content });
            button.Content = newPanel;
        }
    }
}
