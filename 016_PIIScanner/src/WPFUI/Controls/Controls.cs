using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PIIScanner.WPFUI.Controls
{
    /// <summary>
    /// Button showing an image (Source) before its content.
    /// </summary>
    public class ImageButton : Button
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null, OnSourceChanged));

        private readonly Image _image = new Image { Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) };

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImageButton)d)._image.Source = e.NewValue as ImageSource;
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (newContent is string text)
            {
                var panel = new StackPanel { Orientation = Orientation.Horizontal };
                panel.Children.Add(_image);
                panel.Children.Add(new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center });
                Content = panel;
            }
        }
    }

    /// <summary>
    /// Large ribbon button: image above the caption.
    /// </summary>
    public class RibbonImageButton : ImageButton
    {
        public RibbonImageButton()
        {
            MinWidth = 64;
            Margin = new Thickness(2);
        }
    }

    /// <summary>
    /// Scroll viewer of the preview pane.
    /// </summary>
    public class FlatScrollViewer : ScrollViewer
    {
    }

    /// <summary>
    /// Whole-number box with up and down buttons, bounded by Minimum and Maximum.
    /// </summary>
    public class NumericUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int), typeof(NumericUpDown),
                new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(int), typeof(NumericUpDown), new PropertyMetadata(1));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(int), typeof(NumericUpDown), new PropertyMetadata(365));

        private readonly TextBox _textBox = new TextBox { MinWidth = 48, VerticalContentAlignment = VerticalAlignment.Center };

        public NumericUpDown()
        {
            var up = new Button { Content = "\u25B2", FontSize = 8, Padding = new Thickness(2, 0, 2, 0) };
            var down = new Button { Content = "\u25BC", FontSize = 8, Padding = new Thickness(2, 0, 2, 0) };
            up.Click += (s, e) => Value++;
            down.Click += (s, e) => Value--;
            _textBox.LostFocus += (s, e) => ReadText();
            _textBox.KeyDown += (s, e) => { if (e.Key == System.Windows.Input.Key.Enter) ReadText(); };

            var buttons = new StackPanel();
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_textBox);
            panel.Children.Add(buttons);
            Content = panel;
            _textBox.Text = Value.ToString();
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        private void ReadText()
        {
            int value;
            if (int.TryParse(_textBox.Text, out value))
            {
                Value = value;
            }
            _textBox.Text = Value.ToString();
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var control = (NumericUpDown)d;
            return Math.Max(control.Minimum, Math.Min(control.Maximum, (int)baseValue));
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown)d)._textBox.Text = e.NewValue.ToString();
        }
    }

    /// <summary>
    /// Shows an image source in an Image (a GIF shows its first frame).
    /// </summary>
    public static class ImageBehavior
    {
        public static void SetAnimatedSource(Image image, ImageSource source)
        {
            image.Source = source;
        }
    }
}
