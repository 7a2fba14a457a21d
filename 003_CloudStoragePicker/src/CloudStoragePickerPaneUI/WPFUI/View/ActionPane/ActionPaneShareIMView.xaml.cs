using System.Windows;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane;

namespace CloudStoragePickerPaneUI.WPFUI.View.ActionPane
{
    /// <summary>
    /// The share-to-IM page: the providers to check, their contacts, the message.
    /// </summary>
    public partial class ActionPaneShareIMView : ActionPaneViewBase
    {
        public ActionPaneShareIMView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The service command takes the box and the contact list together.
        /// </summary>
        private void Service_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ActionPaneShareIMViewModel;
            if (viewModel != null)
                viewModel.ViewModelCommands.ChangeServiceCheckBoxCommand.Execute(new object[] { sender, ContactListBox });
        }
    }
}
