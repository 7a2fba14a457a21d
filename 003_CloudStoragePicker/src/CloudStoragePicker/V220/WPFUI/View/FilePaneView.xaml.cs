using System;
using System.Windows.Controls;
using CloudStoragePicker.V220.WPFUI.ViewModel;
using ViewPage = CloudStoragePicker.V215.WPFUI.ViewPage;

namespace CloudStoragePicker.V220.WPFUI.View
{
    /// <summary>
    /// The file pane as the host embeds it: it shows the pane's root page in its frame as the
    /// pane navigates. The host makes it and calls Init with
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
                default:
                    // The add-cloud and cloud folder pages of this version are in no part yet.
                    break;
            }
        }
    }
}
