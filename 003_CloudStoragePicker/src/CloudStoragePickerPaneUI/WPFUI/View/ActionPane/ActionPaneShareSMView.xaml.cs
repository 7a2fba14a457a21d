using System.Windows.Controls;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane;

namespace CloudStoragePickerPaneUI.WPFUI.View.ActionPane
{
    /// <summary>
    /// The share-to-social-media page: the providers to check, a group each, the message.
    /// </summary>
    public partial class ActionPaneShareSMView : ActionPaneViewBase
    {
        public ActionPaneShareSMView()
        {
            InitializeComponent();
        }

        private void Group_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = DataContext as ActionPaneShareSMViewModel;
            if (viewModel != null)
                viewModel.ViewModelCommands.ClickComboBoxCommand.Execute(sender);
        }
    }
}
