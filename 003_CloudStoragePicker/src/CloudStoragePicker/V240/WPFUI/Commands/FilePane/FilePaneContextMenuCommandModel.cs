/*
 * Builds every bindable command of the folder page's file list, its context menu and its keys from
 * one view model, wiring each to a view-model method through CommandOf.Run. The parameterless
 * commands ignore whatever parameter the binding sends. The typed ones (string, TextBox) run only
 * when the parameter has that type, so a null or mismatched parameter makes them do nothing. Where
 * a second method is passed, the command's enabled state asks the view model; otherwise the
 * command has no can-execute check. All commands are created once in the constructor, and their
 * private setters keep them fixed afterwards, so a binding can read them at any time after
 * construction.
 */
using System.Windows.Controls;
using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;

namespace CloudStoragePicker.V240.WPFUI.Commands.FilePane
{
    /// <summary>
    /// The items of the file list's context menu and its keys (Enter, Tab, Delete, F2...); they act
    /// on the list's chosen entries. New takes the file name to make; Open with and the
    /// Explorer items take their command; the name commands the text box edited.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneContextMenuCommandModel
    {
        /// <summary>
        /// Every lambda and method group below captures this viewModel, so each command acts on
        /// this one instance for as long as the command lives.
        /// </summary>
        public FilePaneContextMenuCommandModel(IFilePaneCloudContextMenuViewModel viewModel)
        {
            OpenCommand = CommandOf.Run(viewModel.OpenExecuteAction);
            OpenAsZipCommand = CommandOf.Run(viewModel.OpenAsZipExecuteAction);
            AddToZipCommand = CommandOf.Run(viewModel.AddToZipExecuteAction);
            AddTargetToZipCommand = CommandOf.Run(viewModel.AddTargetToZipExecuteAction);
            // The two replace commands call one view-model method, and the flag picks the
            // direction: false for the files-to-zips item and true for the zips-to-content item.
            // Neither forwards the command parameter.
            ReplaceFilesWithZippedFilesCommand = CommandOf.Run(() => viewModel.ReplaceFilesWithZippedFilesExecuteAction(false));
            ReplaceZipsWithFileContentCommand = CommandOf.Run(() => viewModel.ReplaceFilesWithZippedFilesExecuteAction(true));
            OpenWithCommand = CommandOf.Run<string>(viewModel.OpenWithExecuteAction);
            ExplorerCommand = CommandOf.Run<string>(viewModel.ExplorerExecuteAction);
            PinCommand = CommandOf.Run(viewModel.PinToQuickAccessExecuteAction);
            PinLocationCommand = CommandOf.Run(viewModel.PinLocationToQuickAccessExecuteAction);
            // Rename's enabled state comes from CanExecuteRenameActionWithListView, which takes no
            // argument, so it depends only on the view model's state and not on the parameter.
            RenameCommand = CommandOf.Run(viewModel.RenameExecuteActionWithListView, viewModel.CanExecuteRenameActionWithListView);
            // Return hands on the edited box's DataContext, the row behind the box, rather than
            // the box itself. A parameter that is not a TextBox makes the command do nothing.
            EditReturnCommand = CommandOf.Run<TextBox>(box => viewModel.EditTextBoxReturnExecuteAction(box.DataContext));
            // Escape, unlike Return, passes the TextBox itself to the view model.
            EditEscapeCommand = CommandOf.Run<TextBox>(viewModel.EditTextBoxEscapeExecuteAction);
            // Delete and Permanently delete share CanExecuteDeleteActionWithListView, so the two
            // items are enabled or disabled together.
            DeleteCommand = CommandOf.Run(viewModel.DeleteExecuteActionWithListView, viewModel.CanExecuteDeleteActionWithListView);
            PermanentlyDeleteCommand = CommandOf.Run(viewModel.PermanentlyDeleteExecuteActionWithListView, viewModel.CanExecuteDeleteActionWithListView);
            RemoveFromFrequentFoldersCommand = CommandOf.Run(viewModel.RemoveFromFrequentFoldersExecuteAction);
            // Enter on the list has its own can-execute method, so the key can be refused while
            // the other list keys stay active.
            EnterCommand = CommandOf.Run(viewModel.FilesListBoxEnterExecuteAction, viewModel.FilesListBoxEnterCanExecuteAction);
            TabCommand = CommandOf.Run(viewModel.FilesListBoxTabExecuteAction);
            SelectAllCommand = CommandOf.Run(viewModel.SelectAllExecuteAction);
            InvertSelectCommand = CommandOf.Run(viewModel.InvertSelectExecuteAction);
            SelectByNameCommand = CommandOf.Run(viewModel.SelectByNameExecuteAction);
            BackCommand = CommandOf.Run(viewModel.BackExecuteAction);
            RefreshCommand = CommandOf.Run(() => viewModel.RefreshExecuteAction());
            NewFolderCommand = CommandOf.Run(viewModel.NewFolderExecuteAction);
            // New takes the file name to make as its string parameter. With a null or non-string
            // parameter nothing is run.
            NewItemCommand = CommandOf.Run<string>(viewModel.NewExecuteAction);
            // Copy to and Move to call one method with SavePickerAction.CopyTo or
            // SavePickerAction.MoveTo. They share CanExecuteMoveCopyAction, so both enable and
            // disable together.
            CopyToCommand = CommandOf.Run(() => viewModel.MoveCopyToExecuteAction(SavePickerAction.CopyTo), viewModel.CanExecuteMoveCopyAction);
            MoveToCommand = CommandOf.Run(() => viewModel.MoveCopyToExecuteAction(SavePickerAction.MoveTo), viewModel.CanExecuteMoveCopyAction);
            // Undo is the only history command here and is gated by CanExecuteUndoAction.
            UndoCommand = CommandOf.Run(viewModel.UndoExecuteAction, viewModel.CanExecuteUndoAction);
            PropertiesCommand = CommandOf.Run(() => viewModel.PropertiesExecuteAction());
            ScheduleDeletionCommand = CommandOf.Run(viewModel.ScheduleDeletionExecuteAction);
            MapAsDriveCommand = CommandOf.Run(viewModel.MapAsDriveExecuteAction);
            UnmapAsDriveCommand = CommandOf.Run(viewModel.ContextMenuUnmapAsDriveExecuteAction);
            ShareCommand = CommandOf.Run(viewModel.ShareExecuteAction);
            ZipAndShareCommand = CommandOf.Run(viewModel.ZipAndShareExecuteAction);
            // The job and PDF commands, like the share commands below, take no parameter and act
            // on whatever the view model holds as chosen.
            CreateAQuavoTorJobCommand = CommandOf.Run(viewModel.CreateAQuavoTorJobExecuteAction);
            CombinePDFFilesCommand = CommandOf.Run(viewModel.CombinePDFFilesExecuteAction);
            // Each share-link target has its own view-model method. The clipboard item calls
            // ShareCloudLinkToClipboardExecuteAction, though its property is named
            // CopyCloudLinkToClipboardCommand.
            ShareCloudLinkToEmailCommand = CommandOf.Run(viewModel.ShareCloudLinkToEmailExecuteAction);
            ShareCloudLinkToIMCommand = CommandOf.Run(viewModel.ShareCloudLinkToIMExecuteAction);
            ShareCloudLinkToSMCommand = CommandOf.Run(viewModel.ShareCloudLinkToSMExecuteAction);
            ShareCloudLinkToWCCommand = CommandOf.Run(viewModel.ShareCloudLinkToWCExecuteAction);
            CopyCloudLinkToClipboardCommand = CommandOf.Run(viewModel.ShareCloudLinkToClipboardExecuteAction);
            // Stop sharing always passes null as its argument; the command parameter is never
            // forwarded.
            StopSharingCommand = CommandOf.Run(() => viewModel.StopShareExecuteAction(null));
            OpenFileLocationCommand = CommandOf.Run(viewModel.OpenFileLocationExecuteAction);
            // Sort field and sort direction are separate parameterless commands, one per menu
            // item.
            SortByNameCommand = CommandOf.Run(viewModel.SortByNameExecuteAction);
            SortByDateCommand = CommandOf.Run(viewModel.SortByDateExecuteAction);
            SortByTypeCommand = CommandOf.Run(viewModel.SortByTypeExecuteAction);
            SortBySizeCommand = CommandOf.Run(viewModel.SortBySizeExecuteAction);
            SortAscendingCommand = CommandOf.Run(viewModel.SortByAscendingExecuteAction);
            SortDescendingCommand = CommandOf.Run(viewModel.SortByDescendingExecuteAction);
            // The three view commands call the view model's ViewBy…ExcuteAction methods, named as
            // they stand. The scroll viewer's Ctrl+wheel reaches the same views through
            // ViewByExcuteAction.
            ViewTallRowsCommand = CommandOf.Run(viewModel.ViewByTallRowsExcuteAction);
            ViewTableCommand = CommandOf.Run(viewModel.ViewByTableExcuteAction);
            ViewIconCommand = CommandOf.Run(viewModel.ViewByIconExcuteAction);
            // Each column item maps to its own parameterless view-model method. The date choices
            // (none, modified, created, taken) are four separate commands.
            ColumnTypeCommand = CommandOf.Run(viewModel.ColumnsTypeExecuteAction);
            ColumnSizeCommand = CommandOf.Run(viewModel.ColumnsSizeExecuteAction);
            ColumnDateNoneCommand = CommandOf.Run(viewModel.ColumnsDateNoneExecuteAction);
            ColumnDateModifiedCommand = CommandOf.Run(viewModel.ColumnsDateModifiedExecuteAction);
            ColumnDateCreatedCommand = CommandOf.Run(viewModel.ColumnsDateCreatedExecuteAction);
            ColumnDateTakenCommand = CommandOf.Run(viewModel.ColumnsDateTakenExecuteAction);
        }

        /// <summary>
        /// These properties are the binding targets, one per menu item or key, each holding the
        /// command built in the constructor.
        /// </summary>
        public ModelCommand OpenCommand { get; private set; }
        public ModelCommand OpenAsZipCommand { get; private set; }
        public ModelCommand AddToZipCommand { get; private set; }
        public ModelCommand AddTargetToZipCommand { get; private set; }
        public ModelCommand ReplaceFilesWithZippedFilesCommand { get; private set; }
        public ModelCommand ReplaceZipsWithFileContentCommand { get; private set; }
        public ModelCommand OpenWithCommand { get; private set; }
        public ModelCommand ExplorerCommand { get; private set; }
        public ModelCommand PinCommand { get; private set; }
        public ModelCommand PinLocationCommand { get; private set; }
        public ModelCommand RenameCommand { get; private set; }
        public ModelCommand EditReturnCommand { get; private set; }
        public ModelCommand EditEscapeCommand { get; private set; }
        public ModelCommand DeleteCommand { get; private set; }
        public ModelCommand PermanentlyDeleteCommand { get; private set; }
        public ModelCommand RemoveFromFrequentFoldersCommand { get; private set; }
        public ModelCommand EnterCommand { get; private set; }
        public ModelCommand TabCommand { get; private set; }
        public ModelCommand SelectAllCommand { get; private set; }
        public ModelCommand InvertSelectCommand { get; private set; }
        public ModelCommand SelectByNameCommand { get; private set; }
        public ModelCommand BackCommand { get; private set; }
        public ModelCommand RefreshCommand { get; private set; }
        public ModelCommand NewFolderCommand { get; private set; }
        public ModelCommand NewItemCommand { get; private set; }
        public ModelCommand CopyToCommand { get; private set; }
        public ModelCommand MoveToCommand { get; private set; }
        public ModelCommand UndoCommand { get; private set; }
        public ModelCommand PropertiesCommand { get; private set; }
        public ModelCommand ScheduleDeletionCommand { get; private set; }
        public ModelCommand MapAsDriveCommand { get; private set; }
        public ModelCommand UnmapAsDriveCommand { get; private set; }
        public ModelCommand ShareCommand { get; private set; }
        public ModelCommand ZipAndShareCommand { get; private set; }
        public ModelCommand CreateAQuavoTorJobCommand { get; private set; }
        public ModelCommand CombinePDFFilesCommand { get; private set; }
        public ModelCommand ShareCloudLinkToEmailCommand { get; private set; }
        public ModelCommand ShareCloudLinkToIMCommand { get; private set; }
        public ModelCommand ShareCloudLinkToSMCommand { get; private set; }
        public ModelCommand ShareCloudLinkToWCCommand { get; private set; }
        public ModelCommand CopyCloudLinkToClipboardCommand { get; private set; }
        public ModelCommand StopSharingCommand { get; private set; }
        public ModelCommand OpenFileLocationCommand { get; private set; }
        public ModelCommand SortByNameCommand { get; private set; }
        public ModelCommand SortByDateCommand { get; private set; }
        public ModelCommand SortByTypeCommand { get; private set; }
        public ModelCommand SortBySizeCommand { get; private set; }
        public ModelCommand SortAscendingCommand { get; private set; }
        public ModelCommand SortDescendingCommand { get; private set; }
        public ModelCommand ViewTallRowsCommand { get; private set; }
        public ModelCommand ViewTableCommand { get; private set; }
        public ModelCommand ViewIconCommand { get; private set; }
        public ModelCommand ColumnTypeCommand { get; private set; }
        public ModelCommand ColumnSizeCommand { get; private set; }
        public ModelCommand ColumnDateNoneCommand { get; private set; }
        public ModelCommand ColumnDateModifiedCommand { get; private set; }
        public ModelCommand ColumnDateCreatedCommand { get; private set; }
        public ModelCommand ColumnDateTakenCommand { get; private set; }
    }
}
