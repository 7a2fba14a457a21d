using System;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.View.FilePane
{
    /// <summary>
    /// The file pane as the host embeds it: its tabs, the selected one showing the pane's pages as
    /// the pane navigates (root, add-cloud and cloud pages).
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
            FilePaneTabControl.InitDataContext(_viewModel);
            Tabs.Show();
        }

        /// <summary>
        /// The tabs' view model (the page shown is the selected tab's).
        /// </summary>
        public FilePaneTabControlViewModel Tabs
        {
            get { return FilePaneTabControl.DataContext as FilePaneTabControlViewModel; }
        }

        /// <summary>
        /// The cloud page the selected tab shows (null on the other pages).
        /// </summary>
        internal FilePaneCloudViewModel CloudPage
        {
            get
            {
                var frame = Tabs == null ? null : Tabs.CurrentFrame;
                var page = frame == null ? null : frame.Content as FilePaneCloudView;
                return page == null ? null : page.ViewModel;
            }
        }

        public override ICloudPageHostCommands CurrentCloudPage
        {
            get { return CloudPage; }
        }

        private void ViewModel_NavigationRequested(object sender, EventArgs e)
        {
            RootPageHandlers = null;
            var frame = Tabs.CurrentFrame;
            var tab = Tabs.SelectedTab;
            if (frame == null)
                return;
            switch (_viewModel.CurrentPage)
            {
                case ViewPage.FilepaneRootViewPage:
                    var rootView = new FilePaneRootView();
                    rootView.InitDataContext(_viewModel, AdjustPaneCursor);
                    RootPageHandlers = RootHandlers(rootView.ViewModel);
                    tab.Header = CloudStoragePicker.Properties.Resources.ROOT_NODE_FILES;
                    tab.FormatReadableHeader(null);
                    frame.Navigate(rootView);
                    break;
                case ViewPage.FilePaneAddCloudViewPage:
                    var addCloudView = new FilePaneAddCloudView();
                    addCloudView.InitDataContext(_viewModel, AdjustPaneCursor);
                    frame.Navigate(addCloudView);
                    break;
                default:
                    var cloudPage = new FilePaneCloudViewModel(_viewModel, AdjustPaneCursor, _viewModel.CurrentPicker, _viewModel.CurrentFolder, _viewModel.SelectedItemIds);
                    tab.UpdateTabItem(cloudPage.StartFolder);
                    frame.Navigate(new FilePaneCloudView(this) { DataContext = cloudPage });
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
