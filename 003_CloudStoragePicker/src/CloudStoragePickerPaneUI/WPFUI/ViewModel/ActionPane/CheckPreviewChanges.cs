/*
 * Declares a delegate taking a sender and preview change data, returning bool.
 */
namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane
{
    public delegate bool CheckPreviewChanges(object sender, PreviewChangesEventArgs e);
}
