/*
 * Lets the user pick a free drive letter and map the given source path to it. On load, the combo
 * box is filled with each drive from DriveMapper that is not already mapped. OK tries the mapping
 * and closes the dialog with a true result only if the mapping succeeds.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CloudStoragePicker.Properties;

namespace CloudStoragePicker.V230.WPFUI.Controls
{
    /// <summary>
    ///     Interaction logic for MapDriveSelectDialog.xaml
    /// </summary>
    public partial class MapDriveSelectDialog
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
                if (!DriveMapper.IsDriveMapped(drive))
                    DriveNameComboBox.Items.Add(drive);
            // With no free letter, a placeholder message is listed and OK is hidden, so the
            // placeholder can never be submitted as a drive.
            if (DriveNameComboBox.Items.Count == 0)
            {
                DriveNameComboBox.Items.Add(CloudStoragePicker.Properties.Resources.NONE_MAP_DRIVE);
                OkButton.Visibility = Visibility.Hidden;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (!DriveMapper.MapDrive((string)DriveNameComboBox.SelectedItem, _srcPath))
            {
                // On failure the dialog stays open, and the warning is owned by this window's
                // handle.
                IntPtr handle = new WindowInteropHelper(this).Handle;
                ImageSource img = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Information.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                FlatMessageBox.ShowDialog(handle, CloudStoragePicker.Properties.Resources.WARNING_MAP_AS_DRIVE_FAULT, img, CloudStoragePicker.Properties.Resources.IDENTIFYKEY_OK, null, false);
            }
            else
            {
                DialogResult = true;
            }
        }
    }
}
