using System;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Commands.FilePane
{
    /// <summary>
    /// The cloud page list's context menu: one command per item, run on the list's selection by
    /// the page model.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneContextMenuCommandModel
    {
        public FilePaneContextMenuCommandModel(IFilePaneCloudContextMenuViewModel viewModel)
        {
            OpenCommand = Command(viewModel.OpenExecuteAction, viewModel.FilesListBoxEnterCanExecuteAction);
            OpenAsZipCommand = Command(viewModel.OpenAsZipExecuteAction);
            OpenFileLocationCommand = Command(viewModel.OpenFileLocationExecuteAction);
            EditCommand = Command(() => viewModel.EditExecuteAction(null));
            PrintCommand = Command(() => viewModel.PrintExecuteAction(null));
            AddToZipCommand = Command(viewModel.AddToZipExecuteAction);
            ReplaceFilesWithZippedFilesCommand = Command(() => viewModel.ReplaceFilesWithZippedFilesExecuteAction(false));
            CombinePDFFilesCommand = Command(viewModel.CombinePDFFilesExecuteAction);
            SignPDFFilesCommand = Command(viewModel.SignPDFFilesExecuteAction);
            UndoCommand = Command(viewModel.UndoExecuteAction, viewModel.CanExecuteUndoAction);
            ZipAndShareCommand = Command(viewModel.ZipAndShareExecuteAction);
            ShareCloudLinkToEmailCommand = Command(viewModel.ShareCloudLinkToEmailExecuteAction);
            ShareCloudLinkToIMCommand = Command(viewModel.ShareCloudLinkToIMExecuteAction);
            ShareCloudLinkToSMCommand = Command(viewModel.ShareCloudLinkToSMExecuteAction);
            ShareCloudLinkToClipboardCommand = Command(viewModel.ShareCloudLinkToClipboardExecuteAction);
            PinToQuickAccessCommand = Command(viewModel.PinToQuickAccessExecuteAction);
            CopyToCommand = Command(() => viewModel.MoveCopyToExecuteAction(SavePickerAction.CopyHere), viewModel.CanExecuteMoveCopyAction);
            MoveToCommand = Command(() => viewModel.MoveCopyToExecuteAction(SavePickerAction.MoveHere), viewModel.CanExecuteMoveCopyAction);
            RenameCommand = Command(viewModel.RenameExecuteActionWithListView, viewModel.CanExecuteRenameActionWithListView);
            DeleteCommand = Command(viewModel.DeleteExecuteActionWithListView, viewModel.CanExecuteDeleteActionWithListView);
            PermanentlyDeleteCommand = Command(viewModel.PermanentlyDeleteExecuteActionWithListView, viewModel.CanExecuteDeleteActionWithListView);
            ScheduleDeletionCommand = Command(viewModel.ScheduleDeletionExecuteAction);
            MapAsDriveCommand = Command(viewModel.MapAsDriveExecuteAction);
            UnmapAsDriveCommand = Command(viewModel.ContextMenuUnmapAsDriveExecuteAction);
            NewFolderCommand = Command(viewModel.NewFolderExecuteAction);
            SelectAllCommand = Command(viewModel.SelectAllExecuteAction);
            InvertSelectCommand = Command(viewModel.InvertSelectExecuteAction);
            SelectByNameCommand = Command(viewModel.SelectByNameExecuteAction);
            RefreshCommand = Command(() => viewModel.RefreshExecuteAction(true));
            ViewByTallRowsCommand = Command(viewModel.ViewByTallRowsExcuteAction);
            ViewByTableCommand = Command(viewModel.ViewByTableExcuteAction);
            ViewByIconCommand = Command(viewModel.ViewByIconExcuteAction);
            SortByNameCommand = Command(viewModel.SortByNameExecuteAction);
            SortByDateCommand = Command(viewModel.SortByDateExecuteAction);
            SortByTypeCommand = Command(viewModel.SortByTypeExecuteAction);
            SortBySizeCommand = Command(viewModel.SortBySizeExecuteAction);
            SortByAscendingCommand = Command(viewModel.SortByAscendingExecuteAction);
            SortByDescendingCommand = Command(viewModel.SortByDescendingExecuteAction);
            PropertiesCommand = Command(() => viewModel.PropertiesExecuteAction());
        }

        public ModelCommand OpenCommand { get; private set; }
        public ModelCommand OpenAsZipCommand { get; private set; }
        public ModelCommand OpenFileLocationCommand { get; private set; }
        public ModelCommand EditCommand { get; private set; }
        public ModelCommand PrintCommand { get; private set; }
        public ModelCommand AddToZipCommand { get; private set; }
        public ModelCommand ReplaceFilesWithZippedFilesCommand { get; private set; }
        public ModelCommand CombinePDFFilesCommand { get; private set; }
        public ModelCommand SignPDFFilesCommand { get; private set; }
        public ModelCommand UndoCommand { get; private set; }
        public ModelCommand ZipAndShareCommand { get; private set; }
        public ModelCommand ShareCloudLinkToEmailCommand { get; private set; }
        public ModelCommand ShareCloudLinkToIMCommand { get; private set; }
        public ModelCommand ShareCloudLinkToSMCommand { get; private set; }
        public ModelCommand ShareCloudLinkToClipboardCommand { get; private set; }
        public ModelCommand PinToQuickAccessCommand { get; private set; }
        public ModelCommand CopyToCommand { get; private set; }
        public ModelCommand MoveToCommand { get; private set; }
        public ModelCommand RenameCommand { get; private set; }
        public ModelCommand DeleteCommand { get; private set; }
        public ModelCommand PermanentlyDeleteCommand { get; private set; }
        public ModelCommand ScheduleDeletionCommand { get; private set; }
        public ModelCommand MapAsDriveCommand { get; private set; }
        public ModelCommand UnmapAsDriveCommand { get; private set; }
        public ModelCommand NewFolderCommand { get; private set; }
        public ModelCommand SelectAllCommand { get; private set; }
        public ModelCommand InvertSelectCommand { get; private set; }
        public ModelCommand SelectByNameCommand { get; private set; }
        public ModelCommand RefreshCommand { get; private set; }
        public ModelCommand ViewByTallRowsCommand { get; private set; }
        public ModelCommand ViewByTableCommand { get; private set; }
        public ModelCommand ViewByIconCommand { get; private set; }
        public ModelCommand SortByNameCommand { get; private set; }
        public ModelCommand SortByDateCommand { get; private set; }
        public ModelCommand SortByTypeCommand { get; private set; }
        public ModelCommand SortBySizeCommand { get; private set; }
        public ModelCommand SortByAscendingCommand { get; private set; }
        public ModelCommand SortByDescendingCommand { get; private set; }
        public ModelCommand PropertiesCommand { get; private set; }

        private static ModelCommand Command(Action execute, Func<bool> canExecute = null)
        {
            return new ModelCommand(_ => execute(), canExecute == null ? (Func<object, bool>)null : _ => canExecute());
        }
    }
}
