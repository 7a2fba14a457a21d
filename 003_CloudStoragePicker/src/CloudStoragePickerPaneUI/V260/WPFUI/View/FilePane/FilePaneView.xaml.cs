using System;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V260.WPFUI.View.FilePane
{
    /// <summary>
    /// The file pane as the host embeds it: it shows the pane's pages as the pane navigates.
    /// </summary>
    public partial class FilePaneView : FilePaneViewBase, ISlideScrollBarNotifier
    {
        public FilePaneView()
        {
            InitializeComponent();
        }

        public FilePaneViewModel ViewModel { get; private set; }

        public void Init(WpfFileRootContext rootContext)
        {
            SetRootContext(rootContext);
            WpfDataManager.InitWpfDataManager(rootContext);
            ViewModel = new FilePaneViewModel(rootContext) { Dispatcher = Dispatcher };
            ViewModel.NavigationRequested += ViewModel_NavigationRequested;
            ViewModel.NavigateToFilePaneRootView();
        }

        private void ViewModel_NavigationRequested(object sender, EventArgs e)
        {
            // The pane's pages come in with the root, add-cloud and cloud page views.
        }
    }
}
