using System;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.View.FilePane
{
    /// <summary>
    /// The file pane as the host embeds it: it shows the pane's pages as the pane navigates.
    /// </summary>
    public partial class FilePaneView : FilePaneViewBase, ISlideScrollBarNotifier
    {
        private FilePaneViewModel _viewModel;

        public FilePaneView()
        {
            InitializeComponent();
        }

        public FilePaneViewModel ViewModel
        {
            get { return _viewModel; }
        }

        public void Init(WpfFileRootContext rootContext)
        {
            SetRootContext(rootContext);
            WpfDataManager.InitWpfDataManager(rootContext);
            _viewModel = new FilePaneViewModel(rootContext) { Dispatcher = Dispatcher };
            _viewModel.NavigationRequested += ViewModel_NavigationRequested;
            _viewModel.NavigateToFilePaneRootView();
        }

        private void ViewModel_NavigationRequested(object sender, EventArgs e)
        {
            RootPageHandlers = null;
            switch (_viewModel.CurrentPage)
            {
                case ViewPage.FilepaneRootViewPage:
                    var rootView = new FilePaneRootView();
                    rootView.InitDataContext(_viewModel, AdjustPaneCursor);
                    RootPageHandlers = RootHandlers(rootView.ViewModel);
                    FilePaneFrame.Navigate(rootView);
                    break;
                case ViewPage.FilePaneAddCloudViewPage:
                    var addCloudView = new FilePaneAddCloudView();
                    addCloudView.InitDataContext(_viewModel, AdjustPaneCursor);
                    FilePaneFrame.Navigate(addCloudView);
                    break;
            }
        }

        private static RootPageHandlers RootHandlers(FilePaneRootViewModel rootPage)
        {
            return new RootPageHandlers
            {
                RefreshRecentArchives = rootPage.InitRecentZipFiles,
                RefreshPins = rootPage.InitPinEntries,
                RefreshPlaces = rootPage.RefreshCloudProvider,
                UpdateCloudState = rootPage.UpdateCloudState,
                SetOrientation = rootPage.AdjustTabletPCOrientation,
            };
        }
    }
}
