/*
 * Hosts the file pane and swaps the pages it shows. Init sets the root context, sets up the shared
 * WpfDataManager, builds the pane's view model and subscribes to its NavigationRequested. It then
 * hands the view model to the tab control and shows the tabs. Each navigation request builds a new
 * page for the view model's CurrentPage and shows it in the selected tab's frame, so Init must run
 * before any navigation can show anything.
 */
using System;
using System.Windows.Controls;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.View.FilePane
{
    /// <summary>
    /// The file pane as the host embeds it: its tabs, the selected one showing the pane's pages as
    /// the pane navigates (root, add-cloud and cloud pages).
    /// </summary>
    public partial class FilePaneView : FilePaneViewBase, ISlideScrollBarNotifier
    {
        /// <summary>
        /// Null until Init runs; ViewModel returns it as it is.
        /// </summary>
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
            FilePaneTabControl.InitDataContext(_viewModel);
            Tabs.Show();
        }

        /// <summary>
        /// The tabs' view model (the page shown is the selected tab's).
        /// </summary>
        public FilePaneTabControlViewModel Tabs
        {
            // Null when the tab control's DataContext is not a FilePaneTabControlViewModel, as
            // before Init.
            get { return FilePaneTabControl.DataContext as FilePaneTabControlViewModel; }
        }

        protected override Frame CurrentFrame
        {
            get { return Tabs == null ? null : Tabs.CurrentFrame; }
        }

        private void ViewModel_NavigationRequested(object sender, EventArgs e)
        {
            // With no frame (no tab view model, or no current frame in it), the request is
            // dropped, not queued.
            if (CurrentFrame == null)
                return;
            switch (_viewModel.CurrentPage)
            {
                // Only the root page gets handlers, and they are bound to that page's own view
                // model.
                case ViewPage.FilepaneRootViewPage:
                    var rootView = new FilePaneRootView();
                    rootView.InitDataContext(_viewModel, AdjustPaneCursor);
                    ShowPage(rootView, RootHandlers(rootView.ViewModel), null, Tabs.SelectedTab);
                    break;
                case ViewPage.FilePaneAddCloudViewPage:
                    var addCloudView = new FilePaneAddCloudView();
                    addCloudView.InitDataContext(_viewModel, AdjustPaneCursor);
                    ShowPage(addCloudView, null, null, Tabs.SelectedTab);
                    break;
                // Any other page is a cloud page. It is built on the view model's current picker,
                // folder and selected item ids, and it opens on its StartFolder.
                default:
                    var cloudPage = new FilePaneCloudViewModel(_viewModel, AdjustPaneCursor, _viewModel.CurrentPicker, _viewModel.CurrentFolder, _viewModel.SelectedItemIds);
                    ShowPage(new FilePaneCloudView(this) { DataContext = cloudPage }, null, cloudPage.StartFolder, Tabs.SelectedTab);
                    break;
            }
        }

        /// <summary>
        /// Maps the root page's refresh and state methods onto the pane's handler set. Each handler
        /// calls into this page's view model, so a new root page needs new handlers.
        /// </summary>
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
