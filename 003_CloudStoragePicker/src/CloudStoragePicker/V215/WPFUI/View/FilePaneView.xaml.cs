using System;
using System.Windows.Controls;
using CloudStoragePicker.V215.WPFUI.ViewModel;

namespace CloudStoragePicker.V215.WPFUI.View
{
    /// <summary>
    /// The file pane as the host embeds it: it shows the pane's pages (the root page, the
    /// add-cloud page) in its frame as the pane navigates. The host makes it and calls Init with
    /// the pane's context.
    /// </summary>
    public partial class FilePaneView : UserControl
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
            WpfDataManager.InitWpfDataManager(rootContext);
            _viewModel = new FilePaneViewModel(rootContext);
            _viewModel.NavigationRequested += ViewModel_NavigationRequested;
            _viewModel.NavigateToFilePaneRootView(null);
        }

        private void ViewModel_NavigationRequested(object sender, EventArgs e)
        {
            switch (_viewModel.CurrentPage)
            {
                case ViewPage.FilepaneRootViewPage:
                    var rootView = new FilePaneRootView();
                    rootView.InitDataContext(_viewModel);
                    FilePaneFrame.Navigate(rootView);
                    break;
                case ViewPage.FilePaneAddCloudViewPage:
                    var addCloudView = new FilePaneAddCloudView();
                    addCloudView.InitDataContext(_viewModel);
                    FilePaneFrame.Navigate(addCloudView);
                    break;
                default:
                    // The cloud folder page (FilePaneCloudView) is in no part yet.
                    break;
            }
        }
    }
}
