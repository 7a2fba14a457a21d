/*
 * Builds V225's file pane: a tab control whose view model tracks the tabs, and a page factory that
 * the base class calls with a ViewPage number. Init must run before any page is made, because
 * CreatePage reads ViewModel. Init creates the pane's view model, binds the tab control to it,
 * links the tab control's view model back, and starts the base with the tab frame map, a check
 * that a tab is selected and the tab saver. The add-cloud page lists the data manager's root
 * places; choosing one signs it in if needed and marks it as shown on the pane.
 */
using System.Threading.Tasks;
using System.Windows.Controls;
using CloudStoragePicker.V225.WPFUI.Controls;
using CloudStoragePicker.V225.WPFUI.ViewModel;
using FilePaneAddCloudView = CloudStoragePicker.V230.WPFUI.View.FilePaneAddCloudView;

namespace CloudStoragePicker.V225.WPFUI.View
{
    /// <summary>
    /// V225's file pane: its tab strip (FilePaneTabControl) and its pages; the add-cloud page
    /// is V230's over this version's places.
    /// </summary>
    public class FilePaneView : V230.WPFUI.View.FilePaneViewBase
    {
        public FilePaneView()
        {
            Content = TabControl;
        }

        /// <summary>
        /// The pane's view model and the tabs' frames (InitStoredTabs fills them).
        /// </summary>
        public void Init(WpfFileRootContext rootContext)
        {
            ViewModel = new FilePaneViewModel(rootContext) { Dispatcher = Dispatcher };
            TabControl.InitDataContext(ViewModel);
            ViewModel.TabControlViewModel = TabControlViewModel;
            Start(ViewModel, TabControlViewModel.InitTabItemFrameMap, () => TabControl.SelectedTabIndex >= 0, TabControlViewModel.SaveTabDatas);
        }

        protected override Page CreatePage(int page)
        {
            var tab = ViewModel.GetCurrentTabItem();
            switch ((ViewPage)page)
            {
                case ViewPage.FilepaneCloudViewpage:
                    var cloud = new FilePaneCloudView();
                    cloud.InitDataContext(ViewModel, ViewModel.CurrentPicker, ViewModel.CurrentFolder, ViewModel.SelectedItemIds);
                    return cloud;
                case ViewPage.FilePaneAddCloudViewPage:
                    var places = new FilePaneAddCloudView();
                    var context = ViewModel.RootContext;
                    // Both the place filter and the add action cast to V225's WpfRootPickerEntry.
                    // The back action navigates to the root page with "-2".
                    places.InitDataContext(context.Owner, WpfDataManager.Instance.GetRootPickerFolders(false), place => ((Model.WpfRootPickerEntry)place).IsShowOnFilePane,
                        place => AddPlace((Model.WpfRootPickerEntry)place), context.IsAnimation, () => ViewModel.NavigateToFilePaneRootView("-2"));
                    return places;
                // Any other number, including FilepaneRootViewPage, also resets the current tab's
                // header to the files label before the root page is built.
                default:
                    if (tab != null)
                    {
                        tab.Header = Properties.Resources.ROOT_NODE_FILES;
                        tab.FormatReadableHeader(null);
                    }
                    var root = new FilePaneRootView();
                    root.InitDataContext(ViewModel);
                    return root;
            }
        }

        /// <summary>
        /// Signs the place in when it isn't; it shows on the root page from then on.
        /// </summary>
        private Task AddPlace(Model.WpfRootPickerEntry place)
        {
            // An already authorized place is wrapped in a finished task, so both paths end in the
            // same continuation, which runs on the current synchronization context.
            var signedIn = place.IsAuthorized ? Task.FromResult(place) : place.Login(ViewModel.RootContext.Owner);
            return signedIn.ContinueWith(task =>
            {
                // Only a sign-in that completes shows the place. The continuation returns the
                // sign-in task itself, and Unwrap makes the returned task end with its failure or
                // cancellation.
                if (task.Status == TaskStatus.RanToCompletion)
                    task.Result.IsShowOnFilePane = true;
                return (Task)task;
            }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
        }

        public FilePaneTabControl TabControl { get; } = new FilePaneTabControl();

        public FilePaneViewModel ViewModel { get; private set; }

        public FilePaneTabControlViewModel TabControlViewModel => (FilePaneTabControlViewModel)TabControl.DataContext;

        protected override Frame CurrentFrame => TabControl.FilePaneFrame;
    }
}
