using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;

namespace CloudStoragePicker.V240.WPFUI.View.FilePane
{
    /// <summary>
    /// The page that adds a cloud service's account to the pane; it slides out as it goes back.
    /// </summary>
    public partial class FilePaneAddCloudView : ViewBase
    {
        public FilePaneAddCloudView(FilePaneViewModel filePaneViewModel)
        {
            InitializeComponent();
            DataContext = new FilePaneAddCloudViewModel(filePaneViewModel, AdjustPaneCursor,
                (isAnimated, navigate) => SlideAnimation(isAnimated, navigate, false, AddCloudGrid)) { Dispatcher = Dispatcher };
        }
    }
}
