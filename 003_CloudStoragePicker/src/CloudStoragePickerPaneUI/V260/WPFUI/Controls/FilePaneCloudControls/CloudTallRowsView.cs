/*
 * Tall-rows view for the cloud file list; its default style key points to the
 * ListViewTallRowsStyle resource registered under this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls.FilePaneCloudControls
{
    public class CloudTallRowsView : CloudCustomView
    {
        protected override  object DefaultStyleKey
        {
            get
            {
                return new ComponentResourceKey(typeof (CloudTallRowsView), "ListViewTallRowsStyle");
            }
        }
    }
}
