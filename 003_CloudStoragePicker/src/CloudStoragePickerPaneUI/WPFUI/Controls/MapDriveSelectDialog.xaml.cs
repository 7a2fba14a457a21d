/*
 * Lets the user pick a free drive letter and maps it to the path given at construction. Loading
 * fills the list with unmapped drives only. OK maps the selection and closes with a true result on
 * success; otherwise it shows a notice and the dialog stays open.
 */
using System;
using CloudStoragePicker;
using CloudStoragePicker.Properties;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace CloudStoragePickerPaneUI.WPFUI.Controls
{
	/// <summary>
	/// MapDriveSelectDialog.xaml 的互動邏輯
	/// </summary>
	public partial class MapDriveSelectDialog : Window
	{
		private readonly string _srcPath;

		public MapDriveSelectDialog(string path)
		{
			_srcPath = path;
			InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			foreach (string drive in DriveMapper.AllDrives)
			{
				if (DriveMapper.IsDriveMapped(drive) == false)
				{
					DriveNameComboBox.Items.Add(drive);
				}
			}

			// With no free letter, a placeholder entry is shown and OK is hidden, so the
			// placeholder can't be passed to MapDrive.
			if (DriveNameComboBox.Items.Count == 0)
			{
				DriveNameComboBox.Items.Add(CloudStoragePicker.Properties.Resources.NONE_MAP_DRIVE);
				OkButton.Visibility = Visibility.Hidden;
			}
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			if (DriveMapper.MapDrive((string) DriveNameComboBox.SelectedItem, _srcPath))
				DialogResult = true;
			else
			{
				IntPtr handle = new WindowInteropHelper(this).Handle;

				var icon = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Information.Handle
					, Int32Rect.Empty
					, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

				FlatMessageBox.ShowDialog(handle,
					CloudStoragePicker.Properties.Resources.WARNING_MAP_AS_DRIVE_FAULT,
					icon,
					CloudStoragePicker.Properties.Resources.IDENTIFYKEY_OK,
					null,
					false);
			}
		}
	}
}
