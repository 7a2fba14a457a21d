/*
 * Provides one shared placeholder folder whose label is the loading text resource and whose icon
 * is converted from the loading icon resource, and which reports itself as always shown on the
 * tree view.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CloudStoragePicker.Properties;

namespace CloudStoragePicker.V230.WPFUI.Model
{
    /// <summary>
    /// シングルトンパターンを使う
    /// </summary>
    public class WpfLoadingFolder : WpfCloudFolder
    {
        private static WpfLoadingFolder _instance;

        /// <summary>
        /// Private so the only instance comes through Instance; the base constructor receives the
        /// loading text.
        /// </summary>
        private WpfLoadingFolder() : base(Resources.TREENODE_LOADING_TEXT)
        {
            // ローディングアイコン取得
            SmallIcon = Imaging.CreateBitmapSourceFromHIcon(Resources.Loading.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
        }

        public override ImageSource SmallIcon { get; protected set; }
        public override bool IsShowOnTreeView => true;

        public static WpfLoadingFolder Instance
        {
            get
            {
                // Created on first access; every later call returns that same object.
                if (_instance == null)
                {
                    _instance = new WpfLoadingFolder();
                }
                return _instance;
            }
        }
    }
}
