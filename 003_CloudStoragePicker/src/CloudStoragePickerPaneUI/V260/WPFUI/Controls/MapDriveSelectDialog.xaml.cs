/*
 * Dialog that lets the user pick a drive letter and map it to the path given at construction. On
 * load it lists only the letters that DriveMapper reports as unmapped. OK tries the mapping and
 * closes with DialogResult true on success; on failure it shows a message box and leaves the
 * dialog open for another choice.
 */
using CloudStoragePicker;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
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
                    this.DriveNameComboBox.Items.Add(drive);
            }

            // With no free letter, the combo box gets a placeholder entry and OK is hidden, so the
            // placeholder is never passed to MapDrive.
            if (this.DriveNameComboBox.Items.Count == 0)
            {
                this.DriveNameComboBox.Items.Add(CloudStoragePicker.Properties.Resources.NONE_MAP_DRIVE);
                this.OkButton.Visibility = Visibility.Hidden;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (DriveMapper.MapDrive((string)DriveNameComboBox.SelectedItem, _srcPath) == false)
            {
                // This window's native handle becomes the owner of the message box.
                var owner = new WindowInteropHelper(this).Handle;
                ImageSource imageSource = Imaging.CreateBitmapSourceFromHIcon(
                    System.Drawing.SystemIcons.Information.Handle, new Int32Rect(), BitmapSizeOptions.FromEmptyOptions());

                FlatMessageBox.ShowDialog(owner, CloudStoragePicker.Properties.Resources.WARNING_MAP_AS_DRIVE_FAULT, imageSource, CloudStoragePicker.Properties.Resources.IDENTIFYKEY_OK);
                return;
            }

            // Setting DialogResult closes the modal dialog.
            DialogResult = true;
        }
    }
}
