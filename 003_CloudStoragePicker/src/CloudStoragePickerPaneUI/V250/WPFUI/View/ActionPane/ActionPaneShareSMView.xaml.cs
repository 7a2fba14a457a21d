using System.Windows;
using System.Windows.Controls;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.ActionPane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.View.ActionPane
{
    /// <summary>
    /// The action pane's share-to-social-media page; its view model (ActionPaneShareSMViewModel,
    /// its DataContext) lists the host's providers when the page is shown.
    /// </summary>
    public partial class ActionPaneShareSMView : Page
    {
        public ActionPaneShareSMView()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = (ActionPaneShareSMViewModel)DataContext;
            viewModel.NavigationService = NavigationService;
            viewModel.InitSMServiceSource();
        }
    }
}
