using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CloudStoragePicker.V230.WPFUI.Controls
{
    /// <summary>
    /// Interaction logic for ToolTipTextBlock.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "the constructor needs to override the metadata. It is necessary.")]
    public partial class ToolTipTextBlock : TextBlock
    {
        static ToolTipTextBlock()
        {
            // OverrideText metadata for the base TextBlock.
            FrameworkPropertyMetadata metaData = new FrameworkPropertyMetadata(string.Empty, OnTextChanged);
            // Every Text change, including from bindings, goes through OnTextChanged, so the
            // tooltip content always follows the text.
            TextProperty.OverrideMetadata(typeof(ToolTipTextBlock), metaData);
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolTipTextBlock textBlock = d as ToolTipTextBlock;
            if (textBlock != null)
            {
                // Makes the tooltip visible again; whether it actually shows is decided when it
                // opens.
                textBlock.UpdateToolTip((string)e.NewValue);
            }
        }

        public ToolTipTextBlock()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets a value indicating whether TextWrapped.
        /// </summary>
        protected bool TextWrapped { get; set; }

        /// <summary>
        /// Updates tool tip text.
        /// </summary>
        /// <param name="newText">new text.</param>
        protected void UpdateToolTip(string newText)
        {
            TextBlockTTP.Content = newText;
            TextBlockTTP.Visibility = Visibility.Visible;
        }

        private System.Windows.Size MeasureString(string candidate)
        {
            // Measures the text as one unwrapped line in the control's own font, for comparison
            // with the rendered width.
            var formattedText = new FormattedText(
                candidate,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch),
                this.FontSize,
                this.Foreground);

            return new System.Windows.Size(formattedText.Width, formattedText.Height);
        }

        private void ToolTipTextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            System.Windows.Size textSize = MeasureString(Text);

            // Recomputed only when the control resizes. Example: text measuring 250 in a 200-wide
            // column gives true.
            TextWrapped = this.ActualWidth < textSize.Width;
        }

        private void ToolTipTextBlock_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (TextWrapped)
            {
                UpdateToolTip(Text);
            }
            else
            {
                // Collapsed so no empty or redundant tooltip appears when the whole text already
                // fits.
                TextBlockTTP.Visibility = Visibility.Collapsed;
            }
        }
    }
}
