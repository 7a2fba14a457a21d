namespace CloudStoragePicker.V230.WPFUI.Controls
{
    /// <summary>
    /// V215's properties box under the name this version's (and V225's) view models use, with the
    /// properties class nested as they name it.
    /// </summary>
    public class FilePropertiesMessageBox : V215.WPFUI.Controls.FilePropertiesMessageBox.FilePropertiesMessageBox
    {
        public class FileProperties : CloudStoragePicker.FileProperties
        {
        }
    }
}
