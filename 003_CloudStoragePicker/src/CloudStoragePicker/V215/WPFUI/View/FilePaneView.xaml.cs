using System;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePicker.V215.WPFUI.ViewModel;
using PanePage = CloudStoragePickerPaneUI.V250.WPFUI.ViewPage;

namespace CloudStoragePicker.V215.WPFUI.View
{
    /// <summary>
    /// The file pane as the host embeds it: its tabs, each showing the pane's pages (the root
    /// page, the add-cloud page, a cloud folder) in its frame as the pane navigates. The host
    /// makes it and calls Init with the pane's context; the pinned tabs of the last session come
    /// back, and are kept again when the pane goes.
    /// </summary>
    public partial class FilePaneView : UserControl
    {
        private FilePaneViewModel _viewModel;

        public FilePaneView()
        {
            InitializeComponent();
        }

        public FilePaneViewModel ViewModel => _viewModel;

        public void Init(WpfFileRootContext rootContext)
        {
            WpfDataManager.InitWpfDataManager(rootContext);
            _viewModel = new FilePaneViewModel(rootContext);
            FilePaneTabs.InitDataContext(_viewModel);
            var tabs = (FilePaneTabControlViewModel)FilePaneTabs.DataContext;
            _viewModel.TabControlViewModel = tabs;
            _viewModel.NavigationRequested += (sender, e) => Show(tabs.CurrentFrame);
            tabs.InitTabItemFrameMap();
            tabs.InitStoredTabs(StoreFilePaneTabsDataHelper.LoadFilePaneTabsData());
            Unloaded += (sender, e) =>
            {
                if (tabs.Tabs.Count > 0)
                    tabs.SaveTabDatas();
            };
        }

        /// <summary>
        /// Shows the page the pane asks for in the frame of the selected tab.
        /// </summary>
        private void Show(Frame frame)
        {
            FrameworkElement page = null;
            if (_viewModel.CurrentPage == PanePage.FilepaneRootViewPage)
            {
                var rootView = new FilePaneRootView();
                rootView.InitDataContext(_viewModel);
                page = rootView;
            }
            else if (_viewModel.CurrentPage == PanePage.FilePaneAddCloudViewPage)
            {
                var addCloudView = new FilePaneAddCloudView();
                addCloudView.InitDataContext(_viewModel);
                page = addCloudView;
            }
            else if (_viewModel.CurrentFolder != null)
            {
                var cloudView = new FilePaneCloudView();
                cloudView.InitDataContext(_viewModel, _viewModel.CurrentPicker, _viewModel.CurrentFolder);
                page = cloudView;
            }
            if (frame != null && page != null)
                frame.Navigate(page);
        }
    }
}
