using System.Windows;
using System.Windows.Controls;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.WPFUI.View.FilePane
{
    /// <summary>
    /// The file pane's add-a-place page: the providers not shown on the pane yet, each a button.
    /// </summary>
    public partial class FilePaneAddCloudView : Page
    {
        public FilePaneAddCloudView()
        {
            InitializeComponent();
        }

        private void ExpandButton_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as FilePaneAddCloudViewModel;
            if (viewModel != null)
                viewModel.ViewModelCommands.ExpandPaneCommand.Execute(new object[] { CollapsedButton, ExpandButton });
        }
    }
}
