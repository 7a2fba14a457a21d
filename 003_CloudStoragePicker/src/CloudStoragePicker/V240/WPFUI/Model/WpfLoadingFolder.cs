/*
 * Supplies one shared placeholder folder, labelled with the loading text and the Loading icon,
 * that is always shown in the tree view.
 */
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Interop;
using CloudStoragePicker.Properties;

namespace CloudStoragePicker.V240.WPFUI.Model
{
    public class WpfLoadingFolder : WpfCloudFolder
    {
        private static WpfLoadingFolder _instance;
        /// <summary>
        /// Private so that only Instance creates it; the Loading icon handle is turned into a WPF
        /// image at its full size.
        /// </summary>
        private WpfLoadingFolder() : base(Resources.TREENODE_LOADING_TEXT)
        {
            SmallIcon = Imaging.CreateBitmapSourceFromHIcon(
                Resources.Loading.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
        }

        public override System.Windows.Media.ImageSource SmallIcon { get; protected set; }

        /// <summary>
        /// Always true, so the placeholder node is shown in the tree view.
        /// </summary>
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
                // Created on the first read; every later read returns the same object.
                if (_instance == null)
                {
                    _instance = new WpfLoadingFolder();
                }
                return _instance;
            }
        }
    }
}
