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

        /// <summary>
        /// The root page's view model while the root page is shown (the host's refreshes go to it).
        /// </summary>
        internal FilePaneRootViewModel RootPage { get; private set; }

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
            RootPage = null;
            switch (_viewModel.CurrentPage)
            {
                case ViewPage.FilepaneRootViewPage:
                    var rootView = new FilePaneRootView();
                    rootView.InitDataContext(_viewModel, AdjustPaneCursor);
                    RootPage = rootView.ViewModel;
                    FilePaneFrame.Navigate(rootView);
                    break;
            }
        }
    }
}
