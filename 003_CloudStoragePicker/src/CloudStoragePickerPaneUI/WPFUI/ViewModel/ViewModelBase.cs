namespace CloudStoragePickerPaneUI.WPFUI.ViewModel
{
    /// <summary>
    /// The shared ViewModelBase under the name this version's command models give it.
    /// </summary>
    public class ViewModelBase : CloudStoragePickerPaneUI.ViewModelBase
    {
    }
}
