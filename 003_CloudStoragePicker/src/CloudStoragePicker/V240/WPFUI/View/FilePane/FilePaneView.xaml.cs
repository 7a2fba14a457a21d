using System.Windows.Controls;
using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;

namespace CloudStoragePicker.V240.WPFUI.View.FilePane
{
    /// <summary>
    /// The 2.40 file pane as the host embeds it. Init builds the pane's data and view models from
    /// the root context; the pane's lists follow its scroll-bar mode (ISlideScrollBarNotifier).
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
            DataContext = _viewModel;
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
