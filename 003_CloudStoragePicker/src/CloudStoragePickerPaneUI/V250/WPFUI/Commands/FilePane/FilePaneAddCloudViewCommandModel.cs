using System.Windows.Controls;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Commands.FilePane
{
    /// <summary>
    /// The commands of the add-cloud page: a provider's button signs in (when needed) and shows
    /// it on the pane, Back returns to the root page, the expand button (its parameter the page's
    /// collapse and expand buttons) maximizes or restores the pane.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class FilePaneAddCloudViewCommandModel : CommandModelBase
    {
        public FilePaneAddCloudViewCommandModel(FilePaneAddCloudViewModel viewModel)
            : base(viewModel)
        {
            ClickBackCommand = new ModelCommand(parameter => viewModel.BackButtonExecuteAction());
            ClickCloudCommand = new ModelCommand(parameter => viewModel.CloudButtonExecuteAction((WpfRootPickerEntry)parameter), parameter => parameter is WpfRootPickerEntry);
            ExpandPaneCommand = new ModelCommand(parameter =>
            {
                var buttons = (object[])parameter;
                viewModel.ExpandFilePaneExecuteAction((DragHilightButton)buttons[0], (Button)buttons[1]);
            });
        }

        public ModelCommand ClickBackCommand { get; private set; }

        public ModelCommand ClickCloudCommand { get; private set; }

        public ModelCommand ExpandPaneCommand { get; private set; }
    }
}
