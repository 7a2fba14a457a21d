/*
 * Asks for a file name to save changes under, starting from a default name. Show creates the
 * dialog for an owner window and centres it on that owner when one is given. It returns the
 * accepted name, or null when the dialog is not confirmed. The save handler checks the trimmed
 * name and sets SaveFileName and a true DialogResult only when every check passes.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CloudStoragePicker.Properties;

namespace CloudStoragePicker.V230.WPFUI.Controls
{
    /// <summary>
    ///     Interaction logic for PreviewChangesConfirmDialog.xaml
    /// </summary>
    public partial class PreviewChangesConfirmDialog
    {
        private IntPtr _owner;
        private string _saveFileName;
        /// <summary>
        /// Extension of the default name, including the dot. It is empty when the default name has
        /// no extension.
        /// </summary>
        private string _defaultExtension;
        public PreviewChangesConfirmDialog()
        {
            InitializeComponent();
        }

        private PreviewChangesConfirmDialog(IntPtr owner, string defaultName) : this()
        {
            _owner = owner;
            _defaultExtension = Path.GetExtension(defaultName);
            InputName.SelectedText = defaultName;
        }

        public string SaveFileName
        {
            get { return _saveFileName; }
            private set { _saveFileName = value; }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Leading and trailing spaces are dropped, so the name returned is the trimmed one.
            string fileName = InputName.Text.Trim();
            if (fileName == string.Empty)
            {
                ImageSource img = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Error.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                FlatMessageBox.ShowDialog(_owner, CloudStoragePicker.Properties.Resources.WARNING_NO_FILE_NAME, img, CloudStoragePicker.Properties.Resources.IDENTIFYKEY_OK, null, false);
                return;
            }
            if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                FlatMessageWindows.DisplayErrorMessage(_owner, CloudStoragePicker.Properties.Resources.WARNING_BAD_FILENAME);
                return;
            }
            // The comparison ignores case. With a default of "report.docx", "Report.DOCX" passes
            // silently, while "report.txt" or "report" asks for confirmation.
            if (!String.Equals(Path.GetExtension(fileName), _defaultExtension, StringComparison.OrdinalIgnoreCase))
            {
                ImageSource img =  Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Warning.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                bool? result = FlatMessageBox.ShowDialog(_owner, CloudStoragePicker.Properties.Resources.WARING_CHANGE_FILE_EXTENSION, img);
                // A declined or dismissed prompt (a null result) keeps the dialog open.
                if (!result.GetValueOrDefault())
                    return;
            }
            
            SaveFileName = fileName;
            DialogResult = true;
        }

        public static string Show(IntPtr owner, string defaultName)
        {
            PreviewChangesConfirmDialog dialog = new PreviewChangesConfirmDialog(owner, defaultName);
            // A zero owner skips centring and is still passed on to the message boxes.
            if (owner != IntPtr.Zero)
                dialog.SetWindowStartupCenter(owner);

            if (dialog.ShowDialog().GetValueOrDefault())
            {
                return dialog.SaveFileName;
            }
            else
            {
                return null;
            }
        }
    }
}
