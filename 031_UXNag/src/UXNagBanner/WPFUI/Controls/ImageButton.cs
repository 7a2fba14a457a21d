/*
 * Button subclass that carries a drawing brush, a main caption and a secondary caption as
 * dependency properties, so a control template can bind to them. The static constructor registers
 * the three properties and points the default style key at ImageButton, so WPF applies the style
 * keyed to this type rather than the plain Button style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UXNag.UXNagBanner.WPFUI.Controls
{
    public class ImageButton : Button
    {
        public static readonly DependencyProperty ButtonBrushSourceProperty;
        public static readonly DependencyProperty ButtonTextProperty;
        public static readonly DependencyProperty ButtonCommentTextProperty;

        static ImageButton()
        {
            // Registered names must match the CLR wrappers below for XAML and bindings to resolve.
            // The brush defaults to null, and the two strings, registered without metadata, also
            // default to null.
            ImageButton.ButtonBrushSourceProperty = DependencyProperty.Register("ButtonBrushSource", typeof(DrawingBrush), typeof(ImageButton), new UIPropertyMetadata(null));
            ImageButton.ButtonTextProperty = DependencyProperty.Register("ButtonText", typeof(string), typeof(ImageButton));
            ImageButton.ButtonCommentTextProperty = DependencyProperty.Register("ButtonCommentText", typeof(string), typeof(ImageButton));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        public DrawingBrush ButtonBrushSource
        {
            get { return (DrawingBrush)this.GetValue(ImageButton.ButtonBrushSourceProperty); }
            set { this.SetValue(ImageButton.ButtonBrushSourceProperty, value); }
        }

        public string ButtonText
        {
            get { return (string)this.GetValue(ImageButton.ButtonTextProperty); }
            set { this.SetValue(ImageButton.ButtonTextProperty, value); }
        }

        public string ButtonCommentText
        {
            get { return (string)this.GetValue(ImageButton.ButtonCommentTextProperty); }
            set { this.SetValue(ImageButton.ButtonCommentTextProperty, value); }
        }
    }
}
