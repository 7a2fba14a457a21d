using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;
using CloudStoragePicker.V240.WPFUI.Model;

namespace CloudStoragePicker.V240.WPFUI.Commands.FilePane
{
    /// <summary>
    /// The breadcrumb bar's commands: a crumb (parameter) goes to its folder; the keys move along
    /// the bar and open the crumb with the focus.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneBreadcrumbCommandModel
    {
        public FilePaneBreadcrumbCommandModel(IFilePaneBreadcrumbViewModel viewModel)
        {
            ClickNavigateItemCommand = CommandOf.Run<WpfNavigateEntry>(viewModel.ClickNavigateItemExecuteAction);
            NavigateListBoxEnterCommand = CommandOf.Run(viewModel.NavigateListBoxEnterExecuteAction);
            NavigateListBoxLeftCommand = CommandOf.Run(viewModel.NavigateListBoxLeftExecuteAction);
            NavigateListBoxRightCommand = CommandOf.Run(viewModel.NavigateListBoxRightExecuteAction);
        }

        public ModelCommand ClickNavigateItemCommand { get; private set; }
        public ModelCommand NavigateListBoxEnterCommand { get; private set; }
        public ModelCommand NavigateListBoxLeftCommand { get; private set; }
        public ModelCommand NavigateListBoxRightCommand { get; private set; }
    }
}
