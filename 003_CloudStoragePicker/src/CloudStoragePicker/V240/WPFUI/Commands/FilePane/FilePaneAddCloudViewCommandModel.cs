using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;

namespace CloudStoragePicker.V240.WPFUI.Commands.FilePane
{
    /// <summary>
    /// The commands of the add-cloud page: a provider's button (its placeholder row as parameter)
    /// signs an account in; Back returns to the root page.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneAddCloudViewCommandModel
    {
        internal FilePaneAddCloudViewCommandModel(FilePaneAddCloudViewModel viewModel)
        {
            CloudButtonCommand = CommandOf.Run<WpfRootPickerEntry>(viewModel.CloudButtonExecuteAction);
            BackButtonCommand = CommandOf.Run(viewModel.BackButtonExecuteAction);
        }

        public ModelCommand CloudButtonCommand { get; private set; }
        public ModelCommand BackButtonCommand { get; private set; }
    }
}
