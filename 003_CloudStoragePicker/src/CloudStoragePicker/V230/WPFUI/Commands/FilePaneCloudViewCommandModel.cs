/*
 * Builds each of the cloud page's commands once, in the constructor, as a ModelCommand whose
 * lambda calls into the view model passed in. Several commands share one view-model action and
 * differ only by the argument they pass: delete and permanent delete, copy and move, the three
 * view modes and the four sort keys. ClickNavigateItemCommand is the only one that reads its
 * command parameter. The share, zip-and-share and hide commands skip the page's actions and call
 * the host callback directly.
 */
using CloudStoragePicker.V230.WPFUI.Model;
using CloudStoragePicker.V230.WPFUI.ViewModel;
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePicker.V230.WPFUI.Model.WpfCloudFolder>;

namespace CloudStoragePicker.V230.WPFUI.Commands
{
    /// <summary>
    /// The cloud page's commands (its buttons, its list's keys and context menu), each running
    /// the page's view model's action of the same name.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneCloudViewCommandModel : CommandModelBase
    {
        /// <summary>
        /// Each lambda captures this viewModel, so every command stays bound to the page it was
        /// built for for as long as the command model lives.
        /// </summary>
        public FilePaneCloudViewCommandModel(FilePaneCloudViewModel viewModel)
            : base(viewModel)
        {
            BackCommand = new ModelCommand(parameter => viewModel.BackExecuteAction());
            UpOneLevelCommand = new ModelCommand(parameter => viewModel.UpOneLevelExecuteAction());
            // The parameter goes through an as cast to the alias above, a navigate entry over
            // V230's WpfCloudFolder. Any other parameter type reaches the action as null.
            ClickNavigateItemCommand = new ModelCommand(parameter => viewModel.ClickNavigateItemExecuteAction(parameter as WpfNavigateEntry));
            RefreshCommand = new ModelCommand(parameter => viewModel.RefreshExecuteAction());
            CancelListCommand = new ModelCommand(parameter => viewModel.CancelListExecuteAction());
            OpenCommand = new ModelCommand(parameter => viewModel.OpenExecuteAction());
            AddToZipCommand = new ModelCommand(parameter => viewModel.AddToZipExecuteAction());
            NewFolderCommand = new ModelCommand(parameter => viewModel.NewFolderExecuteAction());
            RenameCommand = new ModelCommand(parameter => viewModel.RenameExecuteAction());
            // Delete and PermanentlyDelete both run DeleteExecuteAction. The flag is false here
            // and true on the next line for a permanent delete.
            DeleteCommand = new ModelCommand(parameter => viewModel.DeleteExecuteAction(false));
            PermanentlyDeleteCommand = new ModelCommand(parameter => viewModel.DeleteExecuteAction(true));
            // Copy and move share MoveCopyToExecuteAction and are told apart only by the
            // SavePickerAction value passed in.
            CopyToCommand = new ModelCommand(parameter => viewModel.MoveCopyToExecuteAction(SavePickerAction.Copy));
            MoveToCommand = new ModelCommand(parameter => viewModel.MoveCopyToExecuteAction(SavePickerAction.Move));
            PropertiesCommand = new ModelCommand(parameter => viewModel.PropertiesExecuteAction());
            PinToRootCommand = new ModelCommand(parameter => viewModel.PinToRootExecuteAction());
            MapAsDriveCommand = new ModelCommand(parameter => viewModel.MapAsDriveExecuteAction());
            SelectAllCommand = new ModelCommand(parameter => viewModel.SelectAllExecuteAction());
            // Undo is the only command built with a second delegate. It asks the view model's
            // CanExecuteUndoAction whether undo can run.
            UndoCommand = new ModelCommand(parameter => viewModel.UndoExecuteAction(), parameter => viewModel.CanExecuteUndoAction());
            // The three view modes go through one ViewByExcuteAction, named as it stands, each
            // passing its own ViewPropertyName.
            ViewByTallRowsCommand = new ModelCommand(parameter => viewModel.ViewByExcuteAction(ViewPropertyName.TallRows));
            ViewByTableCommand = new ModelCommand(parameter => viewModel.ViewByExcuteAction(ViewPropertyName.Table));
            ViewByIconCommand = new ModelCommand(parameter => viewModel.ViewByExcuteAction(ViewPropertyName.Icon));
            SortByNameCommand = new ModelCommand(parameter => viewModel.SortByExecuteAction(SortPropertyName.Name));
            // "Date modified" maps to SortPropertyName.Time, not to a date-named value.
            SortByDateModifiedCommand = new ModelCommand(parameter => viewModel.SortByExecuteAction(SortPropertyName.Time));
            SortByTypeCommand = new ModelCommand(parameter => viewModel.SortByExecuteAction(SortPropertyName.Type));
            SortBySizeCommand = new ModelCommand(parameter => viewModel.SortByExecuteAction(SortPropertyName.Size));
            // These calls pass no arguments and use no state of the page. The host callback alone
            // decides what gets shared.
            ShareCloudLinkToEmailCommand = new ModelCommand(parameter => viewModel.RootContext.Callback.ShareCloudLinkToEmail());
            ShareCloudLinkToIMCommand = new ModelCommand(parameter => viewModel.RootContext.Callback.ShareCloudLinkToIM());
            ShareCloudLinkToClipboardCommand = new ModelCommand(parameter => viewModel.RootContext.Callback.ShareCloudLinkToClipboard());
            ZipAndShareCommand = new ModelCommand(parameter => viewModel.RootContext.Callback.OnZipAndShareExecute());
            // Hiding the pane is also left to the host; the page's view model does nothing here.
            HideFilePaneCommand = new ModelCommand(parameter => viewModel.RootContext.Callback.OnFilePaneHideButton());
        }

        /// <summary>
        /// Each property is assigned once in the constructor, and its private setter keeps it from
        /// being replaced outside this class.
        /// </summary>
        public ModelCommand BackCommand { get; private set; }
        public ModelCommand UpOneLevelCommand { get; private set; }
        public ModelCommand ClickNavigateItemCommand { get; private set; }
        public ModelCommand RefreshCommand { get; private set; }
        public ModelCommand CancelListCommand { get; private set; }
        public ModelCommand OpenCommand { get; private set; }
        public ModelCommand AddToZipCommand { get; private set; }
        public ModelCommand NewFolderCommand { get; private set; }
        public ModelCommand RenameCommand { get; private set; }
        public ModelCommand DeleteCommand { get; private set; }
        public ModelCommand PermanentlyDeleteCommand { get; private set; }
        public ModelCommand CopyToCommand { get; private set; }
        public ModelCommand MoveToCommand { get; private set; }
        public ModelCommand PropertiesCommand { get; private set; }
        public ModelCommand PinToRootCommand { get; private set; }
        public ModelCommand MapAsDriveCommand { get; private set; }
        public ModelCommand SelectAllCommand { get; private set; }
        public ModelCommand UndoCommand { get; private set; }
        public ModelCommand ViewByTallRowsCommand { get; private set; }
        public ModelCommand ViewByTableCommand { get; private set; }
        public ModelCommand ViewByIconCommand { get; private set; }
        public ModelCommand SortByNameCommand { get; private set; }
        public ModelCommand SortByDateModifiedCommand { get; private set; }
        public ModelCommand SortByTypeCommand { get; private set; }
        public ModelCommand SortBySizeCommand { get; private set; }
        public ModelCommand ShareCloudLinkToEmailCommand { get; private set; }
        public ModelCommand ShareCloudLinkToIMCommand { get; private set; }
        public ModelCommand ShareCloudLinkToClipboardCommand { get; private set; }
        public ModelCommand ZipAndShareCommand { get; private set; }
        public ModelCommand HideFilePaneCommand { get; private set; }
    }
}
