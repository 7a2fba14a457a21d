/*
 * Exposes the Add and Don't Add actions of the add/edit view model as bindable commands. The
 * command parameter is ignored, and each call goes to the view model given at construction.
 */
using RecipientDirectoryDialog.Commands;

namespace RecipientDirectoryDialog.ViewModel
{
    public class AddPersonalContactWindowCommandModel
    {
        public AddPersonalContactWindowCommandModel(AddPersonalContactWindowViewModel viewModel)
        {
            AddButtonCommand = new ViewModelCommand(o => viewModel.AddButtonCommand());
            DoNotAddButtonCommand = new ViewModelCommand(o => viewModel.DoNotAddButtonCommand());
        }

        public ViewModelCommand AddButtonCommand { get; private set; }
        public ViewModelCommand DoNotAddButtonCommand { get; private set; }
    }
}
