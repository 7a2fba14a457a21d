using CloudStoragePicker.V215.WPFUI.ViewModel;

namespace CloudStoragePicker.V215.WPFUI.View
{
    /// <summary>
    /// The file pane's root page: recent archives, the places (accounts) and the pins.
    /// </summary>
    public partial class FilePaneRootView : ViewBase
    {
        public FilePaneRootView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Makes the page's view model for the pane (it reads the recent archives, places and
        /// pins at once).
        /// </summary>
        public void InitDataContext(FilePaneViewModel filePaneViewModel)
        {
            DataContext = new FilePaneRootViewModel(filePaneViewModel, AdjustPaneCursor);
        }
    }
}
