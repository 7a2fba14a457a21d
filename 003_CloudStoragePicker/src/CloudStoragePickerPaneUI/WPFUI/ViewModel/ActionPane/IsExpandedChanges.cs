/*
 * Declares a void delegate receiving a sender and expand change event data.
 */
namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane
{
    public delegate void IsExpandedChanges(object sender, ExpandChangesEventArgs e);
}
