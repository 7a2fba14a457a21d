using System;
using System.Windows.Controls;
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
            Page page = null;
            RootPageHandlers = null;
            if (ViewModel.CurrentPage == V250.WPFUI.ViewPage.FilepaneRootViewPage)
            {
                var rootView = new FilePaneRootView();
                rootView.InitDataContext(ViewModel, AdjustPaneCursor);
                RootPageHandlers = RootHandlers(rootView.ViewModel);
                page = rootView;
            }
            if (page != null)
                FilePaneFrame.Navigate(page);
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
