using System.Windows.Controls;
using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.WPFUI.Commands.FilePane
{
    /// <summary>
    /// The add-cloud page's commands: back to the root page, a provider's button (sign in and
    /// show it on the pane) and the pane's expand button (its two buttons as the parameter).
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    class FilePaneAddCloudViewCommandModel : CommandModelBase
    {
        public FilePaneAddCloudViewCommandModel(FilePaneAddCloudViewModel viewModel) : base(viewModel)
        {
            ClickBackCommand = new ModelCommand(_ => ViewModel.BackButtonExecuteAction());
            ClickCloudCommand = new ModelCommand(entry => ViewModel.CloudButtonExecuteAction(entry as WpfRootPickerEntry), entry => entry is WpfRootPickerEntry);
            ExpandPaneCommand = new ModelCommand(ExpandPane);
        }

        private FilePaneAddCloudViewModel ViewModel { get { return (FilePaneAddCloudViewModel)_viewModel; } }

        public ModelCommand ClickBackCommand { get; private set; }

        public ModelCommand ClickCloudCommand { get; private set; }

        public ModelCommand ExpandPaneCommand { get; private set; }

        private void ExpandPane(object parameter)
        {
            var buttons = parameter as object[];
            if (buttons != null && buttons.Length == 2)
                ViewModel.ExpandFilePaneExecuteAction(buttons[0] as DragHilightButton, buttons[1] as Button);
        }
    }
}
