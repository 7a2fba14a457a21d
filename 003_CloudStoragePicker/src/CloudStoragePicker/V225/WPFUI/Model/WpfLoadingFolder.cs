/*
 * Represents one shared placeholder folder, labeled with the loading text resource and drawn with
 * the Loading icon, which tree views always display; Instance builds it on first access and
 * returns that same object afterwards.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;



namespace CloudStoragePicker.V225.WPFUI.Model
{
	public class WpfLoadingFolder : WpfCloudFolder
	{
		#region field
		private static WpfLoadingFolder _instance = null;
		#endregion

		#region constructor & destructor
		private WpfLoadingFolder() :
			base(CloudStoragePicker.Properties.Resources.TREENODE_LOADING_TEXT)
		{
			// Converts the icon handle into a WPF image; Int32Rect.Empty takes the whole icon at
			// its own size.
			SmallIcon = Imaging.CreateBitmapSourceFromHIcon(CloudStoragePicker.Properties.Resources.Loading.Handle,
															Int32Rect.Empty,
															BitmapSizeOptions.FromEmptyOptions());
		}
		#endregion

		#region properties
		public override ImageSource SmallIcon { get; protected set; }

		/// <summary>
		/// (read only)
		/// CloudBoxFileのChildrenにLoading中を示すアイコンをTreeViewに出すか
		/// </summary>
		public override bool IsShowOnTreeView
		{
			get
			{
				return true;
			}
		}
		#endregion

		#region instance
		public static WpfLoadingFolder Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new WpfLoadingFolder();
				}

				return _instance;
			}
		}
		#endregion
	}
}
