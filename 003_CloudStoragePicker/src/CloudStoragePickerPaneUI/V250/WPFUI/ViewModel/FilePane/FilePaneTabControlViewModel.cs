using CloudStoragePickerPaneUI.V250.WPFUI.Controls;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The file pane's tabs over this version's data manager (see FilePaneTabsCore).
    /// </summary>
    public class FilePaneTabControlViewModel : FilePaneTabsCore<WpfFileRootContext>
    {
        public FilePaneTabControlViewModel(AutomationPeerTabControl tabControl, FilePaneViewModel filePaneViewModel)
            : base(tabControl, filePaneViewModel, WpfDataManager.Instance.TabItems)
        {
        }
    }
}
