using System.Windows.Controls.Primitives;

namespace CloudStoragePicker.V230.WPFUI.Controls
{
    /// <summary>
    /// The on/off switch of an action-pane transform (encrypt, resize, convert to PDF ...); its
    /// settings page turns it on when the settings are saved.
    /// </summary>
    public class ToggleSlider : ToggleButton
    {
    }
}
