using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Text;
using CloudStoragePicker;
using System.Windows.Media;

namespace CloudStoragePickerPaneUI.WPFUI.Controls
{
    /// <summary>
    /// Interaction logic for PathControl.xaml
    /// </summary>
    public partial class PathControl : UserControl, INotifyPropertyChanged
    {
        #region Public Properties

        /// <summary>
        /// Path displayed by the path control.
        /// </summary>
        public string Path
        {
            get => (string)GetValue(PathProperty);
            set => SetValue(PathProperty, value);
        }

        /// <summary>
        /// Width of the full Path laid out with the TextBlock's font, updated on each resize.
        /// </summary>
        public double TextWidth
        {
            get => (double)GetValue(TextWidthProperty);
            set => SetValue(TextWidthProperty, value);
        }

        /// <summary>
        /// Path that is displayed to the user, trimmed if necessary.
        /// </summary>
        public string DisplayPath
        {
            get => _displayPath;
            private set => SetProperty(ref _displayPath, value, nameof(DisplayPath));
        }

        private string _displayPath;

        /// <summary>
        /// Whether the displayed path is shorter than the actual path.
        /// </summary>
        public bool IsTrimmed
        {
            get => _isTrimmed;
            private set => SetProperty(ref _isTrimmed, value, nameof(IsTrimmed));
        }

        private bool _isTrimmed;

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty PathProperty =
            DependencyProperty.Register(
                nameof(Path),
                typeof(string),
                typeof(PathControl),
                new PropertyMetadata(null, DataSourceChangedCallback)
            );

        public static readonly DependencyProperty TextWidthProperty =
            DependencyProperty.Register(
                nameof(TextWidth),
                typeof(double),
                typeof(PathControl)
            );

        private static void DataSourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PathControl pathControl)
            {
                pathControl.SetText(e.NewValue as string, pathControl.textblock.ActualWidth);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// PropertyChanged event simplifies MVVM.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Helper function used to update a property in code-behind and raise a PropertyChanged event.
        /// Only raises the event if the value differs from the current property value.
        /// </summary>
        private void SetProperty<T>(ref T oldValue, T newValue, string propertyName)
        {
            // Skipping equal values avoids notifications when a resize leaves the text unchanged.
            if (!EqualityComparer<T>.Default.Equals(oldValue, newValue))
            {
                oldValue = newValue;
                PropertyChanged?.Invoke(this,new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Generates DisplayPath and checks whether it differs from Path.
        /// </summary>
        /// <param name="text">Raw path</param>
        /// <param name="width">Width of the TextBlock</param>
        private void SetText(string text, double width)
        {
            // The native call rewrites this buffer, which starts out holding the full path.
            StringBuilder sb = new StringBuilder(text);

            //Select appropriate font into the screen device context
            //Call native function
            IntPtr fontPtr = NativeMethods.CreateFontIndirect(new NativeMethods.LOGFONT()
            {
                faceName = textblock.FontFamily.ToString(),
                height = -(int)Math.Round(textblock.FontSize),
                width = 0,
            });

            IntPtr hdc = NativeMethods.GetDC(IntPtr.Zero);
            // SelectObject returns the font it replaced, which is kept so it can be selected back
            // in.
            fontPtr = NativeMethods.SelectObject(hdc, fontPtr);
                // Shortens the path in place within the builder to fit 8 pixels less than the
                // given width; a 200-pixel TextBlock allows 192 pixels.
                NativeMethods.PathCompactPath(hdc, sb, (int)width - 8);
            // Selecting the saved font back restores the device context's previous font and
            // returns the created one, so the delete below frees the font made here and not one
            // the context still uses.
            fontPtr = NativeMethods.SelectObject(hdc, fontPtr);
            // The screen device context from GetDC is released on every call; otherwise one would
            // leak per resize.
            NativeMethods.ReleaseDC(IntPtr.Zero, hdc);
            NativeMethods.DeleteObject(fontPtr);
            
            var result = sb.ToString();
            DisplayPath = result;
            // Compares against the raw text, so any shortening sets IsTrimmed.
            IsTrimmed = result != text;
            // The tooltip always shows the full Path, whether trimmed or not.
            tooltip.Content = Path;
        }

        public PathControl()
        {
            InitializeComponent();
        }

        private void textblock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (FindName(nameof(textblock)) is System.Windows.Controls.TextBlock block)
            {
                FormattedText formattedText = new FormattedText(Path, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(block.FontFamily, block.FontStyle, block.FontWeight, block.FontStretch), block.FontSize, Brushes.Black, new NumberSubstitution());
                TextWidth = formattedText.Width;
                // The path is compacted again with the new width on every resize.
                SetText(Path, e.NewSize.Width);
            }
        }
    }
}
