using System;
using System.Windows.Controls;
using CloudStoragePicker.V230.WPFUI.ViewModel;

namespace CloudStoragePicker.V230.WPFUI.View
{
    /// <summary>
    /// The file pane as the host embeds it: the tab strip, each tab showing the pane's pages (root,
    /// add-cloud, a folder of a place) in its own frame. It also tells the pane's scroll viewers
    /// whether their scroll bars hide while unused.
    /// </summary>
    public partial class FilePaneView : UserControl, ISlideScrollBarNotifier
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

        public FilePaneTabControlViewModel TabControlViewModel
        {
            get { return (FilePaneTabControlViewModel)FilePaneTabControl.DataContext; }
        }

        public event ModeChanged ModeChanged;

        public bool IsScrollBarAutoHide { get; private set; }

        public void SetMode(bool autoHide)
        {
            IsScrollBarAutoHide = autoHide;
            var handler = ModeChanged;
            if (handler != null)
                handler(autoHide);
        }

        /// <summary>
        /// Makes the pane's view model and the tab strip's frames; the tabs are restored (or a
        /// root tab opened) by InitStoredTabs.
        /// </summary>
        public void Init(WpfFileRootContext rootContext)
        {
            IsScrollBarAutoHide = PickerRegeditOperationForWPF.IsSlideScroll();
            _viewModel = new FilePaneViewModel(rootContext) { Dispatcher = Dispatcher };
            _viewModel.NavigationRequested += ViewModel_NavigationRequested;
            FilePaneTabControl.InitDataContext(_viewModel);
            _viewModel.TabControlViewModel = TabControlViewModel;
            TabControlViewModel.InitTabItemFrameMap();
            // The pinned tabs are stored when the host's UI thread ends.
            Dispatcher.ShutdownStarted += (sender, e) =>
            {
                if (FilePaneTabControl.SelectedTabIndex >= 0)
                    TabControlViewModel.SaveTabDatas();
            };
        }

        private void ViewModel_NavigationRequested(object sender, EventArgs e)
        {
            var frame = FilePaneTabControl.FilePaneFrame;
            if (frame == null)
                return;
            var tab = _viewModel.GetCurrentTabItem();
            if (tab != null)
                tab.IsNavigateToFilePaneRoot = true;
            switch ((ViewPage)(int)_viewModel.CurrentPage)
            {
                case ViewPage.FilepaneRootViewPage:
                    var rootView = new FilePaneRootView();
                    rootView.InitDataContext(_viewModel);
                    ResetTabHeader(tab);
                    frame.Navigate(rootView);
                    break;
                case ViewPage.FilePaneAddCloudViewPage:
                    var addCloudView = new FilePaneAddCloudView();
                    addCloudView.InitDataContext(_viewModel);
                    ResetTabHeader(tab);
                    frame.Navigate(addCloudView);
                    break;
                case ViewPage.FilepaneCloudViewpage:
                    var cloudView = new FilePaneCloudView();
                    cloudView.InitDataContext(_viewModel, this, _viewModel.CurrentPicker, _viewModel.CurrentFolder, _viewModel.SelectedItemIds);
                    frame.Navigate(cloudView);
                    break;
            }
        }

        private static void ResetTabHeader(Model.WpfTabItem tab)
        {
            if (tab == null)
                return;
            tab.Header = Properties.Resources.ROOT_NODE_FILES;
            tab.FormatReadableHeader(null);
        }
    }
}
