/*
 * Init must run before any navigation. It registers the root context and the data manager, builds
 * FilePaneViewModel, gives it to the tab control, then shows the tabs. After that, each
 * NavigationRequested builds a new page for ViewModel.CurrentPage: the root view, WPFUI's
 * add-a-place view, or a cloud view, each with a new view model. The page is shown in the selected
 * tab's frame through ShowPage. Only the root page is passed a RootPageHandlers, which ties the
 * handler slots to its view model's refresh methods.
 */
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

        /// <summary>
        /// The root context and the data manager are set up before the view model is built over
        /// them. The navigation handler is attached before the tabs are shown.
        /// </summary>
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
            // Null whenever the tab control's DataContext is not a FilePaneTabControlViewModel.
            get { return FilePaneTabControl.DataContext as FilePaneTabControlViewModel; }
        }

        protected override Frame CurrentFrame
        {
            // With no tabs there is no frame, and ViewModel_NavigationRequested then ignores the
            // request.
            get { return Tabs == null ? null : Tabs.CurrentFrame; }
        }

        /// <summary>
        /// Every request builds a fresh view and view model; no page instance is reused between
        /// navigations.
        /// </summary>
        private void ViewModel_NavigationRequested(object sender, EventArgs e)
        {
            if (CurrentFrame == null)
                return;
            if (ViewModel.CurrentPage == V250.WPFUI.ViewPage.FilepaneRootViewPage)
            {
                // InitDataContext has to run before RootHandlers, because rootView.ViewModel reads
                // the DataContext that it sets.
                var rootView = new FilePaneRootView();
                rootView.InitDataContext(ViewModel, AdjustPaneCursor);
                ShowPage(rootView, RootHandlers(rootView.ViewModel), null, Tabs.SelectedTab);
            }
            else if (ViewModel.CurrentPage == V250.WPFUI.ViewPage.FilePaneAddCloudViewPage)
            {
                // global:: resolves from the root namespace, so this names WPFUI's
                // FilePaneAddCloudView rather than a type under this version's namespace.
                var addCloudView = new global::CloudStoragePickerPaneUI.WPFUI.View.FilePane.FilePaneAddCloudView { DataContext = new FilePaneAddCloudViewModel(ViewModel, AdjustPaneCursor) };
                ShowPage(addCloudView, null, null, Tabs.SelectedTab);
            }
            else
            {
                // The picker, folder and item ids to reselect are read from the pane's view model
                // at the moment of navigation. StartFolder becomes the tab's header, and it may be
                // null.
                var cloudPage = new FilePaneCloudViewModel(ViewModel, AdjustPaneCursor, ViewModel.CurrentPicker, ViewModel.CurrentFolder, ViewModel.SelectedItemIds);
                ShowPage(new FilePaneCloudView(this) { DataContext = cloudPage }, null, cloudPage.StartFolder, Tabs.SelectedTab);
            }
        }

        /// <summary>
        /// Each slot is bound to the given root view model instance, so the handlers act on the
        /// page just created.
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
