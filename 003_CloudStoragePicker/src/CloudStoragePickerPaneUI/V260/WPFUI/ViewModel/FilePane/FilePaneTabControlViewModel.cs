using CloudStoragePickerPaneUI.V260.WPFUI.Controls;

namespace CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The file pane's tabs over this version's data manager (see FilePaneTabsCore); a tab chosen
    /// makes the pane the host's active one.
    /// </summary>
    public class FilePaneTabControlViewModel : FilePaneTabsCore<WpfFileRootContext>
    {
        private readonly FilePaneViewModel _filePaneViewModel;

        public FilePaneTabControlViewModel(AutomationPeerTabControl tabControl, FilePaneViewModel filePaneViewModel)
            : base(tabControl, filePaneViewModel, WpfDataManager.Instance.TabItems)
        {
            _filePaneViewModel = filePaneViewModel;
        }

        public void SetFilePaneActive()
        {
            _filePaneViewModel.RootContext.Callback.SetFilePaneActive(true);
        }
    }
}
