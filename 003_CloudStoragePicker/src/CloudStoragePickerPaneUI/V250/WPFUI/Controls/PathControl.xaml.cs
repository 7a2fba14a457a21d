/*
 * Displays a file path shortened with an ellipsis to fit the width of its text block, with the
 * full path in a tooltip. Setting Path, or a size change of the text block, calls SetText. SetText
 * shortens the path with GDI through PathCompactPath and publishes DisplayPath and IsTrimmed
 * through INotifyPropertyChanged for binding. The size handler also stores the full, unshortened
 * text width in TextWidth.
 */
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using CloudStoragePicker;
using System;
using System.CodeDom.Compiler;
using System.Windows.Shapes;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Shell;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    public partial class PathControl : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty PathProperty =
            DependencyProperty.Register("Path", typeof(string), typeof(PathControl),
                new PropertyMetadata(null, DataSourceChangedCallback));

        public static readonly DependencyProperty TextWidthProperty =
            DependencyProperty.Register("TextWidth", typeof(double), typeof(PathControl));

        private string _displayPath;
        private bool _isTrimmed;


        public PathControl()
        {
            InitializeComponent();
        }

        public string Path
        {
            get => (string) GetValue(PathProperty);
            set => SetValue(PathProperty, value);
        }

        public double TextWidth
        {
            get => (double) GetValue(TextWidthProperty);
            set => SetValue(TextWidthProperty, value);
        }

        public string DisplayPath
        {
            get => _displayPath;
            private set => SetProperty(ref _displayPath, value, "DisplayPath");
        }

        public bool IsTrimmed
        {
            get => _isTrimmed;
            private set => SetProperty(ref _isTrimmed, value, "IsTrimmed");
        }

        private static void DataSourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pathControl = d as PathControl;
            // Uses the block's current width. Before layout ActualWidth is zero, and the next
            // SizeChanged recomputes the text at the real width.
            pathControl.SetText(e.NewValue as string, pathControl.textblock.ActualWidth);
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private void SetProperty<T>(ref T oldValue, T newValue, string propertyName)
        {
            // Raises PropertyChanged only when the value actually changes under the default
            // equality comparer.
            if (!EqualityComparer<T>.Default.Equals(oldValue, newValue))
            {
                oldValue = newValue;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void SetText(string text, double width)
        {
            var sb = new StringBuilder(text);

            // The GDI font copies the text block's font family and size. A negative height asks
            // GDI for that character height, so a size of 12 gives -12.
            var logFont = new NativeMethods.LOGFONT
            {
                faceName = textblock.FontFamily.ToString(), height = -int.Parse(textblock.FontSize.ToString()), width = 0
            };
            var hFont = NativeMethods.CreateFontIndirect(logFont);
            var hdc = NativeMethods.GetDC(IntPtr.Zero);
            // SelectObject returns the font the DC had before. The second call restores that font
            // and hands back the created one, which DeleteObject then frees. Swapping the order
            // would delete the DC's own font.
            hFont = NativeMethods.SelectObject(hdc, hFont);
            // Shortens the text in the builder in place so it fits the width less an 8-pixel
            // margin.
            NativeMethods.PathCompactPath(hdc, sb, (int) width - 8);
            hFont = NativeMethods.SelectObject(hdc, hFont);
            NativeMethods.ReleaseDC(IntPtr.Zero, hdc);
            NativeMethods.DeleteObject(hFont);

            var displayText = sb.ToString();
            DisplayPath = displayText;
            // Any difference from the input means the path was shortened.
            IsTrimmed = displayText != text;
            tooltip.Content = Path;
        }

        private void textblock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var textblock = FindName("textblock") as TextBlock;

            // Measures the whole path with WPF text formatting, separately from the GDI
            // shortening.
            var formattedText = new FormattedText(Path, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(textblock.FontFamily, textblock.FontStyle, textblock.FontWeight, textblock.FontStretch),
                textblock.FontSize, Brushes.Black, new NumberSubstitution());
            TextWidth = formattedText.Width;
            SetText(Path, e.NewSize.Width);
        }
    }
}
