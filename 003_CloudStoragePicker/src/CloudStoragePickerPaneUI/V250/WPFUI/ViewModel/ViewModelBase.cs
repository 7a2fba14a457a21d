namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel
{
    /// <summary>
    /// The shared view-model base under this version's name: its command models name ViewModel.ViewModelBase.
    /// </summary>
    public class ViewModelBase : global::CloudStoragePickerPaneUI.ViewModelBase
    {
    }
}
