using System;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// The properties box of a file or folder as the PaneUI versions name it: its data
    /// (FileProperties) and the box itself, V215's.
    /// </summary>
    internal static class FilePropertiesMessageBox
    {
        public class FileProperties : CloudStoragePicker.FileProperties
        {
        }

        public static void ShowDialog(IntPtr owner, CloudStoragePicker.FileProperties properties)
        {
            CloudStoragePicker.V215.WPFUI.Controls.FilePropertiesMessageBox.FilePropertiesMessageBox.ShowDialog(owner, properties);
        }
    }
}
