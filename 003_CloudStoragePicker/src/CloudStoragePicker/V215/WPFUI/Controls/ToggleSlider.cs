using System.Windows.Controls.Primitives;

namespace CloudStoragePicker.V215.WPFUI.Controls
{
    /// <summary>
    /// The action pane's on/off switch of an action (encrypt, resize, PDF, watermark...): checked
    /// while the action applies to the files.
    /// </summary>
    public class ToggleSlider : ToggleButton
    {
    }
}
