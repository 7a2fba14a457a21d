/*
 * Shows a file path in a text block, shortened with the Win32 PathCompactPath call so it fits the
 * block's width. SetText is reached from two places: the Path property's change callback, using
 * the block's current ActualWidth, and the block's SizeChanged handler, using the new width.
 * SetText publishes the shortened text through DisplayPath and whether it was cut through
 * IsTrimmed. Both raise PropertyChanged only when their value actually changes. The full path goes
 * into the tooltip, and TextWidth holds the unshortened width.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CloudStoragePicker;


namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
    /// <summary>
    /// PathControl.xaml の相互作用ロジック
    /// </summary>
    public partial class PathControl : UserControl, INotifyPropertyChanged
    {
        public PathControl()
        {
            this.InitializeComponent();
        }

        public static readonly DependencyProperty PathProperty =
            DependencyProperty.Register("Path", typeof(string),
            typeof(PathControl), new PropertyMetadata(null, DataSourceChangedCallback));
        public string Path
        {
            get
            {
                return (string)GetValue(PathProperty);
            }
            set
            {
                SetValue(PathProperty, value);
            }
        }

        /// <summary>
        /// Registered without metadata, so it has no change callback and defaults to 0.0.
        /// </summary>
        public static readonly DependencyProperty TextWidthProperty =
            DependencyProperty.Register("TextWidth", typeof(double),
            typeof(PathControl));
        public double TextWidth
        {
            get
            {
                return (double)GetValue(TextWidthProperty);
            }
            set
            {
                SetValue(TextWidthProperty, value);
            }
        }

        private string _displayPath;
        public string DisplayPath
        {
            get { return _displayPath; }
            private set { SetProperty(ref _displayPath, value); }
        }

        private bool _isTrimmed;
        public bool IsTrimmed
        {
            get { return _isTrimmed; }
            private set { SetProperty(ref _isTrimmed, value); }
        }

        private static void DataSourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var me = d as PathControl;
            // Uses the width the block already has, so a new path is fitted at once without
            // waiting for a resize.
            me.SetText(e.NewValue as string, me.textblock.ActualWidth);
        }

        //---以下プロパティのNotify
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so DisplayPath and IsTrimmed each
        /// notify under their own name. Equal values return early and raise no event.
        /// </summary>
        private void SetProperty<T>(ref T oldValue, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(oldValue, newValue))
            {
                return;
            }
            else
            {
                oldValue = newValue;
            }

            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void SetText(string text, double width)
        {
            // PathCompactPath rewrites this buffer in place, so the StringBuilder serves as both
            // input and output.
            var textbuffer = new System.Text.StringBuilder(text);

            //ユーザー定義のLOGFONT構造体を作つ。
            var lf = new NativeMethods.LOGFONT()
            {
                faceName = textblock.FontFamily.ToString(),                   // フォント名 
                height = -int.Parse(textblock.FontSize.ToString()),// フォントの高さを指定、文字サイズからフォントの高さを求める=>[-フォントサイズ]が一般的
                width = 0// フォント幅を指定、0の場合は高さに従った整数			
            };
            IntPtr hFontDefine = NativeMethods.CreateFontIndirect(lf);
            IntPtr hDC = NativeMethods.GetDC(IntPtr.Zero);
            // SelectObject returns the font that was selected before. The second call puts that
            // font back and hands the created font back into hFontDefine. That way DeleteObject
            // frees the font this method made rather than the DC's own.
            hFontDefine = NativeMethods.SelectObject(hDC, hFontDefine);
            NativeMethods.PathCompactPath(hDC, textbuffer, (int)width - 8);
            hFontDefine = NativeMethods.SelectObject(hDC, hFontDefine);
            NativeMethods.ReleaseDC(IntPtr.Zero, hDC);
            NativeMethods.DeleteObject(hFontDefine);

            
            var sJunk = textbuffer.ToString();
            DisplayPath = sJunk;
            // A path that already fits comes back unchanged, so IsTrimmed is false; any ellipsis
            // inserted makes it true.
            IsTrimmed = (sJunk != text);
            tooltip.Content = this.Path;
        }

        private void textblock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var tb = this.FindName("textblock") as TextBlock;
            //テキストの幅の取得
            var formattedText = new System.Windows.Media.FormattedText(this.Path,
                System.Globalization.CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight,
                new System.Windows.Media.Typeface(tb.FontFamily, tb.FontStyle, tb.FontWeight, tb.FontStretch),
                tb.FontSize,
                Brushes.Black, new NumberSubstitution());
            TextWidth = formattedText.Width;

            // Fits the path to the new width, so the shortening follows the control as it is
            // resized.
            this.SetText(this.Path, e.NewSize.Width);
        }
    }
}
