using System;
using CloudStoragePicker.V220.WPFUI.ViewModel;
using ViewPage = CloudStoragePickerPaneUI.V250.WPFUI.ViewPage;

namespace CloudStoragePicker.V220.WPFUI.View
{
    /// <summary>
    /// The file pane as the host embeds it: its tabs, each showing the pane's pages (the root
    /// page, the add-cloud page, a cloud folder) in its frame as the pane navigates. The host
    /// makes it and calls Init with the pane's context; the pinned tabs of the last session come
    /// back, and are kept again when the pane goes.
    /// </summary>
    public partial class FilePaneView : System.Windows.Controls.UserControl
    {
        private FilePaneViewModel _viewModel;
        private FilePaneTabControlViewModel _tabs;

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
            WpfDataManager.InitWpfDataManager(rootContext);
            _viewModel = new FilePaneViewModel(rootContext);
            _viewModel.NavigationRequested += ViewModel_NavigationRequested;
            FilePaneTabs.InitDataContext(_viewModel);
            _tabs = (FilePaneTabControlViewModel)FilePaneTabs.DataContext;
            _viewModel.TabControlViewModel = _tabs;
            _tabs.InitTabItemFrameMap();
            _tabs.InitStoredTabs(StoreFilePaneTabsDataHelper.LoadFilePaneTabsData());
            Unloaded += (sender, e) =>
            {
                if (_tabs.Tabs.Count > 0)
                    _tabs.SaveTabDatas();
            };
        }

        /// <summary>
        /// Shows the page the pane asks for in the frame of the selected tab.
        /// </summary>
        private void ViewModel_NavigationRequested(object sender, EventArgs e)
        {
            var frame = _tabs == null ? null : _tabs.CurrentFrame;
            if (frame == null)
                return;
            switch (_viewModel.CurrentPage)
            {
                case ViewPage.FilepaneRootViewPage:
                    var rootView = new FilePaneRootView();
                    rootView.InitDataContext(_viewModel);
                    frame.Navigate(rootView);
                    break;
                case ViewPage.FilePaneAddCloudViewPage:
                    var addCloudView = new FilePaneAddCloudView();
                    addCloudView.InitDataContext(_viewModel);
                    frame.Navigate(addCloudView);
                    break;
                case ViewPage.FilepaneCloudViewpage:
                    var cloudView = new FilePaneCloudView();
                    cloudView.InitDataContext(_viewModel, _viewModel.CurrentPicker, _viewModel.CurrentFolder, null);
                    frame.Navigate(cloudView);
                    break;
            }
        }
    }
}
