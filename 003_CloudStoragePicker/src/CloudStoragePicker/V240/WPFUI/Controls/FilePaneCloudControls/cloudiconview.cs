using System.Windows;
using System.Windows.Controls;

using CloudStoragePicker.V240.WPFUI.Model;

namespace CloudStoragePicker.V240.WPFUI.Controls.FilePaneCloudControls
{
    /// <summary>
    /// Custom ListView
    /// </summary>
    public class CloudIconView : CloudCustomView
    {
        /// <summary>
        /// Selects the ListViewIconViewStyle default style from the theme resources instead of the
        /// base type's style.
        /// </summary>
        protected override object DefaultStyleKey
        {
            get
            {
                // Generic.xaml will use this key to find the default style
                return new ComponentResourceKey(typeof(CloudIconView), "ListViewIconViewStyle");
            }
        }
    }
}
