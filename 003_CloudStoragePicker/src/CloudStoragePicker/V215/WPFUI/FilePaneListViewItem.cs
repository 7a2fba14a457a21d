using CloudStoragePicker.V215.WPFUI.Model;

namespace CloudStoragePicker.V215.WPFUI
{
    /// <summary>
    /// A row of this version's file pane lists (the shared row over the list's drag-out, selection and
    /// touch members); no drag starts while a selected entry's name is edited.
    /// </summary>
    class FilePaneListViewItem : CloudStoragePickerPaneUI.FilePaneListViewItem
    {
        public FilePaneListViewItem(FilePaneListView list)
            : base(list, entry => (entry as WpfCloudEntry)?.IsEditingNameMode == true || (entry as WpfRecentEntry)?.IsEditingNameMode == true,
                  () => list.DoDragDropInternal(), fire => list.NeedFireSelectedChangedEvent = fire, item => list.TouchItemRecord = (FilePaneListViewItem)item)
        {
        }
    }
}
