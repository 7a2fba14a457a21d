namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel
{
    /// <summary>
    /// The shared view-model base under this version's name: its command models name ViewModel.ViewModelBase.
    /// It stands on V220's (an empty subclass too), whose first-commit command models name theirs the same way,
    /// so the shared action-pane base (ActionPaneViewModelCore, on this one through WPFUI's) serves both versions' pages.
    /// </summary>
    public class ViewModelBase : global::CloudStoragePicker.V220.WPFUI.ViewModel.ViewModelBase
    {
    }
}
