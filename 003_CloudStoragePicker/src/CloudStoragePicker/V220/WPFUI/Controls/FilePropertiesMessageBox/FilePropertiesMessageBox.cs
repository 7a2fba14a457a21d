namespace CloudStoragePicker.V220.WPFUI.Controls.FilePropertiesMessageBox
{
    /// <summary>
    /// V215's properties box under the name this version's view models use.
    /// </summary>
    public class FilePropertiesMessageBox : V215.WPFUI.Controls.FilePropertiesMessageBox.FilePropertiesMessageBox
    {
    }
}
