namespace CloudStoragePickerPaneUI.WPFUI.ViewModel
{
    /// <summary>
    /// The shared ViewModelBase under the name this version's command models give it. It stands on
    /// V250's (itself on V220's), and the action-pane pages' shared base (ActionPaneViewModelCore) on
    /// it, so one base serves V215-V260's and this version's command models.
    /// </summary>
    public class ViewModelBase : V250.WPFUI.ViewModel.ViewModelBase
    {
    }
}
