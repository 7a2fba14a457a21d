/*
 * An event handler delegate that passes the sender and a PreviewChangesEventArgs.
 */
namespace CloudStoragePicker.V215.WPFUI.ViewModel
{
    public delegate void CheckPreviewChanges(object sender, PreviewChangesEventArgs e);
}
