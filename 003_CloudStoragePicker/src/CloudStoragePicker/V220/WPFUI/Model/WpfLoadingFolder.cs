/*
 * Supplies one shared placeholder folder whose label is the loading text resource and whose small
 * icon is the loading icon converted to a WPF image.
 */
using CloudStoragePicker.Properties;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CloudStoragePicker.V220.WPFUI.Model
{
    public class WpfLoadingFolder : WpfCloudFolder
    {
        static WpfLoadingFolder _instance;

        WpfLoadingFolder() : base(Resources.TREENODE_LOADING_TEXT)
        {
            // Wraps the icon's native handle as a WPF bitmap; Int32Rect.Empty keeps the whole icon
            // at its own size.
            SmallIcon = Imaging.CreateBitmapSourceFromHIcon(Resources.Loading.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        public override ImageSource SmallIcon { get; protected set; }

        /// <summary>
        /// Returns true unconditionally, so the placeholder is displayed in the tree view.
        /// </summary>
        public override bool IsShowOnTreeView { get { return true; } }

        public static WpfLoadingFolder Instance
        {
            get
            {
                // Built on first access; later calls return that same object.
                if (_instance == null)
                {
                    _instance = new WpfLoadingFolder();
                }
                return _instance;
            }
        }
    }
}
