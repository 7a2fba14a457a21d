using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.WPFUI.View.FilePane
{
    /// <summary>
    /// The file pane as the host embeds it: the tabs, each showing the pane's pages. It tells the
    /// pane's scroll viewers when the host switches its scroll bars to auto-hide, and gives the
    /// pane's context the host's keyboard site once it is in the host's window.
    /// </summary>
    public partial class FilePaneView : UserControl, ISlideScrollBarNotifier
    {
        public FilePaneView()
        {
            InitializeComponent();
            Loaded += FilePaneView_Loaded;
        }

        public event ModeChanged ModeChanged;

        public FilePaneViewModel ViewModel { get; private set; }

        public void Init(FilePaneViewModel viewModel)
        {
            ViewModel = viewModel;
            FilePaneTabControl.InitDataContext(viewModel);
            Tabs.Show();
        }

        /// <summary>
        /// The tabs' view model (what the host's tab messages go to).
        /// </summary>
        public FilePaneTabControlViewModel Tabs
        {
            get { return FilePaneTabControl.DataContext as FilePaneTabControlViewModel; }
        }

        public void SetMode(bool autoHide)
        {
            ModeChanged?.Invoke(autoHide);
        }

        private void FilePaneView_Loaded(object sender, RoutedEventArgs e)
        {
            var sink = PresentationSource.FromVisual(this) as IKeyboardInputSink;
            if (sink != null && ViewModel != null)
                ViewModel.RootContext.KeyboardInputSite = sink.KeyboardInputSite;
        }
    }
}
