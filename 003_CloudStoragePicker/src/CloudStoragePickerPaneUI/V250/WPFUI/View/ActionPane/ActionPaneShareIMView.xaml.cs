using System.Windows;
using System.Windows.Controls;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.ActionPane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.View.ActionPane
{
    /// <summary>
    /// The action pane's share-by-instant-message page; its view model (ActionPaneShareIMViewModel,
    /// its DataContext) lists the host's IM providers when the page is shown.
    /// </summary>
    public partial class ActionPaneShareIMView : Page
    {
        public ActionPaneShareIMView()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = (ActionPaneShareIMViewModel)DataContext;
            viewModel.NavigationService = NavigationService;
            viewModel.InitIMServiceSource();
        }

        private void ServiceCheckBox_Click(object sender, RoutedEventArgs e)
        {
            ((ActionPaneShareIMViewModel)DataContext).ViewModelCommands.ChangeServiceCheckBoxCommand.Execute(new object[] { sender, ContactListBox });
        }
    }
}
