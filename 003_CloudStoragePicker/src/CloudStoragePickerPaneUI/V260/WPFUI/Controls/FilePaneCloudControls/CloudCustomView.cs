using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls.FilePaneCloudControls
{
    /// <summary>
    /// Base of the cloud list's own views (icons, tall rows): a ListView view whose look comes
    /// from the style each view names through DefaultStyleKey.
    /// </summary>
    public abstract class CloudCustomView : ViewBase
    {
    }
}
