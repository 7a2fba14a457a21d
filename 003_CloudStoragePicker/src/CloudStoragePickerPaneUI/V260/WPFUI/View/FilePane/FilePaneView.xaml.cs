using System;
using System.Windows.Controls;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V260.WPFUI.View.FilePane
{
    /// <summary>
    /// The file pane as the host embeds it: its tabs, the selected one showing the pane's pages as
    /// the pane navigates (root, add-a-place and cloud pages).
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
            FilePaneTabControl.InitDataContext(ViewModel);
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
            var frame = Tabs.CurrentFrame;
            var tab = Tabs.SelectedTab;
            RootPageHandlers = null;
            if (frame == null)
                return;
            if (ViewModel.CurrentPage == V250.WPFUI.ViewPage.FilepaneRootViewPage)
            {
                var rootView = new FilePaneRootView();
                rootView.InitDataContext(ViewModel, AdjustPaneCursor);
                RootPageHandlers = RootHandlers(rootView.ViewModel);
                tab.Header = CloudStoragePicker.Properties.Resources.ROOT_NODE_FILES;
                tab.FormatReadableHeader(null);
                frame.Navigate(rootView);
            }
            else if (ViewModel.CurrentPage == V250.WPFUI.ViewPage.FilePaneAddCloudViewPage)
            {
                frame.Navigate(new global::CloudStoragePickerPaneUI.WPFUI.View.FilePane.FilePaneAddCloudView { DataContext = new FilePaneAddCloudViewModel(ViewModel, AdjustPaneCursor) });
            }
            else if (ViewModel.CurrentPage == V250.WPFUI.ViewPage.FilepaneCloudViewpage)
            {
                var cloudPage = new FilePaneCloudViewModel(ViewModel, AdjustPaneCursor, ViewModel.CurrentPicker, ViewModel.CurrentFolder, ViewModel.SelectedItemIds);
                tab.UpdateTabItem(cloudPage.StartFolder);
                frame.Navigate(new FilePaneCloudView(this) { DataContext = cloudPage });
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
