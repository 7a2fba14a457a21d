namespace CloudStoragePicker.V220.WPFUI.Controls
{
    /// <summary>
    /// V260's ToolTipTextBlock under this version's XAML namespace (its pages name local:ToolTipTextBlock).
    /// </summary>
    public class ToolTipTextBlock : CloudStoragePickerPaneUI.V260.WPFUI.Controls.ToolTipTextBlock
    {
    }
}
