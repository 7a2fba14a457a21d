using System.Windows.Controls;

namespace CloudStoragePicker.V240.WPFUI.Controls.FilePaneCloudControls
{
    /// <summary>
    /// Base of the file list's views (CloudIconView, CloudTallRowsView): a ListView view whose
    /// look comes from the style each view names by its DefaultStyleKey.
    /// </summary>
    public class CloudCustomView : ViewBase
    {
    }
}
