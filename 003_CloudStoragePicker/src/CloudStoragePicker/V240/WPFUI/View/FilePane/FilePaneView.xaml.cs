using System.Windows.Controls;
using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;

namespace CloudStoragePicker.V240.WPFUI.View.FilePane
{
    /// <summary>
    /// The 2.40 file pane as the host embeds it: its tabs, each showing the pane's pages (root,
    /// add-cloud, folder) in a frame. Init readies the pane's data, puts back the tabs pinned when
    /// the pane last closed, and shows the page each move of the pane asks for in the chosen
    /// tab's frame. The pane's lists follow the host's scroll-bar mode (ISlideScrollBarNotifier).
    /// </summary>
    public partial class FilePaneView : UserControl, ISlideScrollBarNotifier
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

        public event ModeChanged ModeChanged;

        public void Init(WpfFileRootContext rootContext)
        {
            WpfDataManager.InitWpfDataManager(rootContext);
            _viewModel = new FilePaneViewModel(rootContext);
            _viewModel.NavigationRequested += (sender, e) => ShowPage();
            FilePaneTabs.InitDataContext(_viewModel);
            var tabs = (FilePaneTabControlViewModel)FilePaneTabs.DataContext;
            // The tab control's template has the tab buttons without their commands.
            FilePaneTabs.ApplyTemplate();
            SetCommand("addNewTabButton", tabs.ViewModelCommands.AddTabCommand);
            SetCommand("addNewTabInternalButton", tabs.ViewModelCommands.AddTabCommand);
            SetCommand("moveLeftTabButton", tabs.ViewModelCommands.LeftMoveCommand);
            SetCommand("moveRightTabButton", tabs.ViewModelCommands.RightMoveCommand);
            tabs.InitStoredTabs(StoreFilePaneTabsDataHelper.LoadFilePaneTabsData());
        }

        private void SetCommand(string buttonName, ModelCommand command)
        {
            var button = FilePaneTabs.Template.FindName(buttonName, FilePaneTabs) as Button;
            if (button != null)
                button.Command = command;
        }

        /// <summary>
        /// Shows the page the pane moved to in the chosen tab's frame.
        /// </summary>
        private void ShowPage()
        {
            Frame frame = _viewModel.TabControl.CurrentFrame;
            if (frame == null)
                return;
            switch ((ViewPage)_viewModel.CurrentPage)
            {
                case ViewPage.FilePaneAddCloudViewPage:
                    frame.Navigate(new FilePaneAddCloudView(_viewModel));
                    break;
                case ViewPage.FilepaneCloudViewpage:
                    System.Threading.Tasks.Task<WpfCloudFolder> folder = _viewModel.PreLoadedFolder
                        ?? System.Threading.Tasks.Task.FromResult(new WpfCloudFolder(_viewModel.CurrentFolder));
                    _viewModel.PreLoadedFolder = null;
                    frame.Navigate(new FilePaneCloudView(this, _viewModel, _viewModel.CurrentPicker, folder, _viewModel.SelectedItemIds));
                    break;
                default:
                    frame.Navigate(new FilePaneRootView(_viewModel));
                    break;
            }
        }

        /// <summary>
        /// The host's scroll-bar mode: auto-hidden (true) or always shown.
        /// </summary>
        public void SetMode(bool autoHide)
        {
            ModeChanged?.Invoke(autoHide);
        }
    }
}
