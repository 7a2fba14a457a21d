using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;

namespace CloudStoragePicker.V240.WPFUI.View.FilePane
{
    /// <summary>
    /// The file pane's root page: recent archives, pins (Quick access), the places (accounts)
    /// and the add-cloud button.
    /// </summary>
    public partial class FilePaneRootView : ViewBase
    {
        public FilePaneRootView(FilePaneViewModel filePaneViewModel)
        {
            InitializeComponent();
            DataContext = new FilePaneRootViewModel(filePaneViewModel, AdjustPaneCursor)
            {
                Dispatcher = Dispatcher,
                ScrollAroundListBox = ScrollAroundListBox,
                CloudRootList = CloudRootList,
                RecentFilesList = RecentFilesList,
                QuickAccessList = QuickAccessList,
                CollapsedButton = CollapsedButton,
                ExpandButton = ExpandButton,
                AddCloudButton = AddCloudButton,
            };
        }
    }
}
