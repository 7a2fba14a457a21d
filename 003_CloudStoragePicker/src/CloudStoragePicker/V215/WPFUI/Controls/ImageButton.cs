namespace CloudStoragePicker.V215.WPFUI.Controls
{
    /// <summary>
    /// V230's ImageButton under this version's XAML namespace (the action pane's page names controls:ImageButton).
    /// </summary>
    internal class ImageButton : V230.WPFUI.Controls.ImageButton
    {
    }
}
