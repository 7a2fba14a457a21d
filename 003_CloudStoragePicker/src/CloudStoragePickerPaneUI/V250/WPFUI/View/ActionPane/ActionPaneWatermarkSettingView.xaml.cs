using System.Windows;
using System.Windows.Controls;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel;

namespace CloudStoragePickerPaneUI.V250.WPFUI.View.ActionPane
{
    /// <summary>
    /// The watermark settings page of the action pane; its view model
    /// (ActionPaneWatermarkSettingViewModel) is its DataContext.
    /// </summary>
    public partial class ActionPaneWatermarkSettingView : Page
    {
        public ActionPaneWatermarkSettingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The page's view model goes back through the page's own navigation.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ActionPaneViewModelBase;
            if (viewModel != null)
                viewModel.NavigationService = NavigationService;
        }
    }
}
