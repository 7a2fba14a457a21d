/*
 * A single shared placeholder folder shown in the tree view while real contents load. It carries
 * the loading text and an icon built from the loading resource.
 */
using CloudStoragePickerPaneUI.V250;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Model
{
    public class WpfLoadingFolder : WpfCloudFolder
    {
        private static WpfLoadingFolder _instance;

        private WpfLoadingFolder():
            base(CloudStoragePicker.Properties.Resources.TREENODE_LOADING_TEXT)
        {
            // Turns the icon resource's handle into a WPF bitmap; the empty rect and empty options
            // keep the whole image at its own size.
            SmallIcon = Imaging.CreateBitmapSourceFromHIcon(CloudStoragePicker.Properties.Resources.Loading.Handle,
                System.Windows.Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
        }

        public override System.Windows.Media.ImageSource SmallIcon { get; protected set; }

        public override bool IsShowOnTreeView
        {
            get
            {
                return true;
            }
        }

        public static WpfLoadingFolder Instance
        {
            get
            {
                // Built on first access and reused afterwards, so callers share one placeholder
                // object.
                if (_instance == null)
                {
                    _instance = new WpfLoadingFolder();
                }
                return _instance;
            }
        }
    }
}
