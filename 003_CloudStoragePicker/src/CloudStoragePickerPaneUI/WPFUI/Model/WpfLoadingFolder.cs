using System.Windows.Interop;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;

using CloudStoragePicker.Properties;

namespace CloudStoragePickerPaneUI.WPFUI.Model
{
    /// <summary>
    /// Loading Folder used in Treeview
    /// </summary>
    public class WpfLoadingFolder : WpfCloudFolder
    {
        private static WpfLoadingFolder _instance;

        /// <summary>
        /// Default constructor, using the loading text and icon
        /// </summary>
        private WpfLoadingFolder() : base(Resources.TREENODE_LOADING_TEXT)
        {
            // Converts the Windows Forms icon handle to a WPF image; Int32Rect.Empty takes the
            // whole icon.
            SmallIcon = Imaging.CreateBitmapSourceFromHIcon(Resources.Loading.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// Small icon (loading icon)
        /// </summary>
        public override ImageSource SmallIcon { get; protected set; }

        /// <summary>
        /// Set to true to show on TreeView
        /// </summary>
        public override bool IsShowOnTreeView { 
            // Fixed at true so the placeholder always appears in the tree.
            get { return true; } }

        /// <summary>
        /// Instance of loading folder
        /// </summary>
        public static WpfLoadingFolder Instance
        {
            get
            {
                // Created on first access and then reused, so every folder awaiting its contents
                // shows this same object.
                if (_instance == null) { _instance = new WpfLoadingFolder(); }
                return _instance;
            }
        }
    }
}
