/*
 * Binds MyContactsWindow to its view model and answers the view model's requests. A close request
 * sets DialogResult, and a confirmation shows a standard message box that yields true only on OK.
 * Each tab implementing IAddPersonalContactWindowService gets a handler that shows the add/edit
 * dialog owned by this window and reports true only when that dialog closes with true. Only the
 * tabs present in ViewTabItems while the constructor runs get this handler.
 */
using System.Windows;
using RecipientDirectoryDialog.Services;
using RecipientDirectoryDialog.ViewModel;

namespace RecipientDirectoryDialog.Views
{
    public partial class MyContactsWindow : Window
    {
        public MyContactsWindow(MyContactsWindowViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.RequestCloseWindow += (s, e) => DialogResult = e.DialogResult;
            viewModel.ConfirmWindowServiceEvent += (s, e) =>
            {
                var box = (FlatMessageBoxViewModel)e.ViewModel;
                e.Result = MessageBox.Show(this, box.Message, Title, box.IsCancelVisible ? MessageBoxButton.OKCancel : MessageBoxButton.OK) == MessageBoxResult.OK;
            };
            foreach (var tab in viewModel.ViewTabItems)
            {
                var service = tab as IAddPersonalContactWindowService;
                if (service != null)
                    service.AddPersonalContactWindowServiceEvent += (s, e) =>
                        e.Result = new AddPersonalContactWindow((AddPersonalContactWindowViewModel)e.ViewModel) { Owner = this }.ShowDialog() == true;
            }
        }
    }
}
