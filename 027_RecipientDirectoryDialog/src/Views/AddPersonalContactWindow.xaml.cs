/*
 * Shows the add/edit personal contact dialog; on the view model's close request, setting
 * DialogResult closes the window and makes ShowDialog return that value.
 */
using System.Windows;
using RecipientDirectoryDialog.ViewModel;

namespace RecipientDirectoryDialog.Views
{
    public partial class AddPersonalContactWindow : Window
    {
        public AddPersonalContactWindow(AddPersonalContactWindowViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.RequestCloseWindow += (s, e) => DialogResult = e.DialogResult;
        }
    }
}
