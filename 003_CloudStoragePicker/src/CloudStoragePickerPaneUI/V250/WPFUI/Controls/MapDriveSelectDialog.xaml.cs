/*
 * Lets the user pick a free drive letter and map the given path to it. Window_Loaded fills the
 * combo box with each drive that DriveMapper reports as not yet mapped. OkButton_Click maps the
 * selected drive to the path passed to the constructor, and closes the dialog with a true result
 * only when the mapping succeeds.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.Properties;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    /// <summary>
    ///     MapDriveSelectDialog.xaml 的交互逻辑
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
            foreach (var d in DriveMapper.AllDrives)
            {
                if (!DriveMapper.IsDriveMapped(d))
                    DriveNameComboBox.Items.Add(d);
            }

            // With no free drive, a message item is shown in the list and the OK button is hidden,
            // so the placeholder text cannot be submitted to MapDrive.
            if (DriveNameComboBox.Items.Count == 0)
            {
                DriveNameComboBox.Items.Add(CloudStoragePicker.Properties.Resources.NONE_MAP_DRIVE);
                OkButton.Visibility = Visibility.Hidden;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            var result = DriveMapper.MapDrive((string) DriveNameComboBox.SelectedItem,
                _srcPath);
            // On failure an information message is shown, owned by this window, and the dialog
            // stays open for another choice.
            if (!result)
            {
                var ownerHandle = new WindowInteropHelper(this).Handle;
                ImageSource mImageSource = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons
                    .Information.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                FlatMessageBox.ShowDialog(
                    ownerHandle,
                    CloudStoragePicker.Properties.Resources.WARNING_MAP_AS_DRIVE_FAULT,
                    mImageSource,
                    CloudStoragePicker.Properties.Resources.IDENTIFYKEY_OK
                   );
            }
            else
            {
                // Setting DialogResult closes the window when it was shown modally.
                DialogResult = true;
            }
        }
    }
}
