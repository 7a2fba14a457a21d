namespace CloudStoragePicker.V215.WPFUI.ViewModel
{
    /// <summary>
    /// The shared view-model base under this version's name: its files name it in their own namespace.
    /// </summary>
    public class ViewModelBase : global::CloudStoragePickerPaneUI.ViewModelBase
    {
    }
}
