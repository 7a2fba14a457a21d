namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
    public partial class ToolTipTextBlock
    {
        /// <summary>
        /// Measures the text anew against the control's width (TextWrapped), for a subclass that
        /// sets its tool tip before the control is resized.
        /// </summary>
        protected void DetectTextWrapped()
        {
            TextWrapped = ActualWidth < MeasureString(Text).Width;
        }
    }
}
