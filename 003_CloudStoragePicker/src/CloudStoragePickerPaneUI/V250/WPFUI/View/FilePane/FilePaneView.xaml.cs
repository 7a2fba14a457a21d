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
            // The pane's pages come in with the root, add-cloud and cloud page views.
        }
    }
}
