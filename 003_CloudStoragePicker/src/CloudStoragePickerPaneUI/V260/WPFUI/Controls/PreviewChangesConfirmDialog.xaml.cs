/*
 * Modal window that asks for a file name, prefilled with a default name. The static Show builds it
 * with a native owner handle and centres it on that owner when the handle is nonzero. It returns
 * the accepted name, or null when the dialog ends any other way. SaveButton_Click checks the name
 * before accepting it: it must not be empty after trimming, must hold no invalid file-name
 * characters, and must keep the default's extension unless the user confirms the change. Only then
 * are SaveFileName and DialogResult set.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CloudStoragePicker;
using CloudStoragePicker.Properties;


namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
    /// <summary>
    /// PreviewChangesConfirmDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class PreviewChangesConfirmDialog : Window
    {
        public PreviewChangesConfirmDialog()
        {
            this.InitializeComponent();
        }

        //--------------------------------------------------
        // Field
        //--------------------------------------------------
        private IntPtr _owner;

        private PreviewChangesConfirmDialog(IntPtr owner, string defaultName) : this()
        {
            this._owner = owner;
            // The extension is taken with its dot, e.g. "report.csv" gives ".csv"; a default
            // without an extension gives an empty string.
            this._defaultExtension = System.IO.Path.GetExtension(defaultName);
            this.InputName.SelectedText = defaultName;
        }

        //--------------------------------------------------
        // Public Property
        //--------------------------------------------------
        public string SaveFileName
        {
            get { return this._saveFileName; }
            private set { this._saveFileName = value; }
        }
        private String _saveFileName;

        //--------------------------------------------------
        // Static Method
        //--------------------------------------------------
        /// <summary>
        /// Display dialog and get save file name.
        /// </summary>
        public static String Show(IntPtr owner,  string defaultName)
        {
            var dlg = new PreviewChangesConfirmDialog(owner,  defaultName);

            if (owner != IntPtr.Zero)
            {
                dlg.SetWindowStartupCenter(owner);
            }

            // ShowDialog returns a nullable bool, and both false and null map to a null result;
            // SaveFileName is set only by a successful SaveButton_Click.
            if (dlg.ShowDialog() != true)
            {
                return null;
            }
            else
            {
                return dlg.SaveFileName;
            }
        }

        private string _defaultExtension;

        //--------------------------------------------------
        // Private Method
        //--------------------------------------------------
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The trimmed text is what gets checked and stored, so "  a.csv " is saved as "a.csv".
            string file = this.InputName.Text.Trim();

            if (file == string.Empty)
            {
                // Converts the system error icon's handle into a WPF image so the message box can
                // show it.
                ImageSource icon_type =
                    System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                    SystemIcons.Error.Handle,
                    System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions()
                );
                FlatMessageBox.ShowDialog(this._owner,
                    CloudStoragePicker.Properties.Resources.WARNING_NO_FILE_NAME, icon_type,
                    CloudStoragePicker.Properties.Resources.IDENTIFYKEY_OK, null, false);
                return;
            }
            // Rejects names holding any character from the platform's invalid file-name set, e.g.
            // "a?b.csv" on Windows.
            if (file.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                FlatMessageWindows.DisplayErrorMessage(this._owner,
                    CloudStoragePicker.Properties.Resources.WARNING_BAD_FILENAME);
                return;
            }
            // The comparison ignores case: with a default of ".csv", "b.CSV" passes straight
            // through, while "b.txt" asks for confirmation.
            if (!string.Equals(System.IO.Path.GetExtension(file),
                this._defaultExtension, StringComparison.OrdinalIgnoreCase))
            {
                ImageSource icon_type =
                    System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                    SystemIcons.Warning.Handle,
                    System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions()
                );
                // When this call returns false, the method returns and the dialog stays open for
                // another try.
                if (!FlatMessageBox.ShowDialog(this._owner,
                    CloudStoragePicker.Properties.Resources.WARING_CHANGE_FILE_EXTENSION, icon_type))
                {
                    return;
                }
            }
            this.SaveFileName = file;
            // Setting DialogResult on a modal window closes it and makes ShowDialog in Show return
            // true.
            this.DialogResult = true;
        }
    }
}
