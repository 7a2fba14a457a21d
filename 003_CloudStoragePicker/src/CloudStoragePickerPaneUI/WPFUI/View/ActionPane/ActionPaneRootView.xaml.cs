using System.Windows;
using CloudStoragePickerPaneUI.WPFUI.ViewModel;

namespace CloudStoragePickerPaneUI.WPFUI.View.ActionPane
{
    /// <summary>
    /// The action pane's first page: its buttons bind the root page model's commands.
    /// </summary>
    public partial class ActionPaneRootView : ActionPaneViewBase
    {
        public ActionPaneRootView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hands the page's navigation to its model once the frame shows it.
        /// </summary>
        private void ActionPaneRootView_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ActionPaneViewModelBase;
            if (viewModel != null)
                viewModel.NavigationService = NavigationService;
        }
    }
}
