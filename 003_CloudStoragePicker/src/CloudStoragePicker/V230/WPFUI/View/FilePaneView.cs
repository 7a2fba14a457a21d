/*
 * Hosts V230's file pane in a tab control. Init makes the pane's view model, hands it to the tab
 * control and starts the base. From then on, each navigation request calls CreatePage with the
 * pane's current page, and the result is shown in the selected tab's frame. The view model is the
 * shared state: its current picker, folder and selected ids feed the cloud page.
 */
using System.Windows.Controls;
using CloudStoragePicker.V230.WPFUI.Controls;
using CloudStoragePicker.V230.WPFUI.ViewModel;

namespace CloudStoragePicker.V230.WPFUI.View
{
    /// <summary>
    /// V230's file pane: its tab strip, its pages.
    /// </summary>
    public class FilePaneView : FilePaneViewBase
    {
        public FilePaneView()
        {
            Content = FilePaneTabControl = new FilePaneTabControl();
        }

        public FilePaneTabControl FilePaneTabControl { get; private set; }

        public FilePaneViewModel ViewModel { get; private set; }

        public FilePaneTabControlViewModel TabControlViewModel => (FilePaneTabControlViewModel)FilePaneTabControl.DataContext;

        protected override Frame CurrentFrame => FilePaneTabControl.FilePaneFrame;

        /// <summary>
        /// Makes the pane's view model and the tab strip's frames; the tabs are restored (or a
        /// root tab opened) by InitStoredTabs.
        /// </summary>
        public void Init(WpfFileRootContext rootContext)
        {
            ViewModel = new FilePaneViewModel(rootContext) { Dispatcher = Dispatcher };
            FilePaneTabControl.InitDataContext(ViewModel);
            ViewModel.TabControlViewModel = TabControlViewModel;
            // The tabs are stored at dispatcher shutdown only while some tab is selected, that is,
            // while the index is 0 or more.
            Start(ViewModel, TabControlViewModel.InitTabItemFrameMap, () => FilePaneTabControl.SelectedTabIndex >= 0, TabControlViewModel.SaveTabDatas);
        }

        protected override Page CreatePage(int page)
        {
            var tab = ViewModel.GetCurrentTabItem();
            if (tab != null)
                tab.IsNavigateToFilePaneRoot = true;
            if (page == (int)ViewPage.FilepaneCloudViewpage)
            {
                var cloudView = new FilePaneCloudView();
                cloudView.InitDataContext(ViewModel, this, ViewModel.CurrentPicker, ViewModel.CurrentFolder, ViewModel.SelectedItemIds);
                return cloudView;
            }
            // The root and add-cloud pages reset the tab's header to the files root's name; the
            // cloud page has already returned before this point.
            if (tab != null)
            {
                tab.Header = Properties.Resources.ROOT_NODE_FILES;
                tab.FormatReadableHeader(null);
            }
            if (page == (int)ViewPage.FilePaneAddCloudViewPage)
            {
                var addCloudView = new FilePaneAddCloudView();
                addCloudView.InitDataContext(ViewModel);
                return addCloudView;
            }
            // Any page number other than the cloud and add-cloud ones, 0 included, gives the root
            // page.
            var rootView = new FilePaneRootView();
            rootView.InitDataContext(ViewModel);
            return rootView;
        }
    }
}
