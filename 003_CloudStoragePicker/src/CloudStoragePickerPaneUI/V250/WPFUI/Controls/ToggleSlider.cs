using System.Windows.Controls.Primitives;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    /// <summary>
    /// The on/off switch of an action-pane transform (encrypt, sign PDF ...) that opens its
    /// settings page.
    /// </summary>
    public class ToggleSlider : ToggleButton
    {
    }
}
