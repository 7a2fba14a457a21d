/*
 * Provides a tree placeholder folder labelled with the loading text and showing the loading icon,
 * shared through one lazily created instance.
 */
using System.Windows.Media;

namespace CloudStoragePicker.V215.WPFUI.Model {
    public class WpfLoadingFolder : WpfCloudFolder {
        private static WpfLoadingFolder _instance;

        #region Constructors
        public WpfLoadingFolder() : base(Properties.Resources.TREENODE_LOADING_TEXT) {
            // Turns the Loading icon resource's handle into a WPF image; Int32Rect.Empty takes the
            // whole icon and empty size options keep its own size.
            this.SmallIcon =
                System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                    Properties.Resources.Loading.Handle, System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }
        #endregion

        #region Properties
        public override ImageSource SmallIcon { get; protected set; }
        public override bool IsShowOnTreeView { get { return true; } }
        public static WpfLoadingFolder Instance {
            get {
                // Built on the first read; every later read returns that same object.
                if (_instance == null) {
                    _instance = new WpfLoadingFolder();
                }
                return _instance;
            }
        }
        #endregion
    }
}
