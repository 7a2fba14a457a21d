/*
 * Asks for a file name to save under and checks it before closing. Callers use the static Show,
 * which builds the dialog with the owner handle and default name and centres it on the owner when
 * one is given. Show returns the accepted name, or null if the dialog was not confirmed.
 * SaveButton_Click rejects empty names and names with invalid file name characters, and asks for
 * confirmation when the extension differs from the default one.
 */
using System.CodeDom.Compiler;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.Properties;
using System;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    /// <summary>
    ///     PreviewChangesConfirmDialog.xaml 的交互逻辑
    /// </summary>
    public partial class PreviewChangesConfirmDialog : Window
    {
        private IntPtr _owner;
        private string _saveFileName;

        public PreviewChangesConfirmDialog()
        {
            InitializeComponent();
        }

        private PreviewChangesConfirmDialog(IntPtr owner, string defaultName) : this()
        {
            _owner = owner;
            // The default name's extension becomes the reference for the change-of-extension check
            // in SaveButton_Click.
            _defaultExtension = Path.GetExtension(defaultName);
            InputName.SelectedText = defaultName;
        }

        public string SaveFileName
        {
            get => _saveFileName;
            private set => _saveFileName = value;
        }

        private string _defaultExtension;

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            var fileName = InputName.Text.Trim();
            // Leading and trailing spaces are trimmed first, so a name made only of spaces counts
            // as empty.
            if (fileName == string.Empty)
            {
                ImageSource mImageSource = Imaging.CreateBitmapSourceFromHIcon(
                    System.Drawing.SystemIcons.Error.Handle,
                    Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                FlatMessageBox.ShowDialog(
                    _owner,
                    CloudStoragePicker.Properties.Resources.WARNING_NO_FILE_NAME,
                    mImageSource,
                    CloudStoragePicker.Properties.Resources.IDENTIFYKEY_OK
                );
                return;
            }

            if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                FlatMessageWindows.DisplayErrorMessage(_owner, CloudStoragePicker.Properties.Resources.WARNING_BAD_FILENAME);
                return;
            }

            // The comparison ignores case, so with a default of report.docx the name Report.DOCX
            // passes, while report.txt triggers the warning.
            if (!string.Equals(Path.GetExtension(fileName), _defaultExtension, StringComparison.OrdinalIgnoreCase))
            {
                ImageSource mImageSource = Imaging.CreateBitmapSourceFromHIcon(
                    System.Drawing.SystemIcons.Warning.Handle,
                    Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                // Only an explicit false keeps the dialog open. A true or null result goes ahead
                // with the new extension.
                if (FlatMessageBox.ShowDialog(
                        _owner,
                        CloudStoragePicker.Properties.Resources.WARING_CHANGE_FILE_EXTENSION,
                        mImageSource) == false) return;
            }

            SaveFileName = fileName;
            // Setting DialogResult closes the modal dialog, and Show then reads SaveFileName.
            DialogResult = true;
        }

        public static string Show(IntPtr owner, string defaultName)
        {
            var window = new PreviewChangesConfirmDialog(owner, defaultName);
            if (owner != IntPtr.Zero)
                SetWindowStartupCenterExtension.SetWindowStartupCenter(window, owner);

            var showDialog = window.ShowDialog();
            // A cancelled or closed dialog returns null rather than any typed name.
            if (showDialog != true) return null;
            return window.SaveFileName;
        }
    }
}
