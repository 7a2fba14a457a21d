/*
 * Icon-layout view for the cloud file list, styled by the ListViewIconViewStyle resource keyed to
 * this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls.FilePaneCloudControls
{
    public class CloudIconView : CloudCustomView
    {
        protected override object DefaultStyleKey
        {
            get { return new ComponentResourceKey(typeof(CloudIconView), "ListViewIconViewStyle"); }
        }
    }
}
