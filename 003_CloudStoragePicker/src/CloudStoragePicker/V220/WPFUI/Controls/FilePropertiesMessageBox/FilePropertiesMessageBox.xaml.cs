using System;
using System.Windows;
using CloudStoragePicker.V220.WPFUI.Controls;

namespace CloudStoragePicker.V220.WPFUI.Controls.FilePropertiesMessageBox
{
    /// <summary>
    /// The properties box of a file or folder (name, type, location, sizes, ratio, dates).
    /// </summary>
    public partial class FilePropertiesMessageBox : Window
    {
        public FilePropertiesMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the properties over the owner window until the user closes the box.
        /// </summary>
        public static void ShowDialog(IntPtr owner, FileProperties properties)
        {
            var box = new FilePropertiesMessageBox { DataContext = properties };
            box.SetWindowStartupCenter(owner);
            box.ShowDialog();
        }
    }
}
