/*
 * Turns the page model's menu actions into ModelCommand properties that the cloud page list's
 * context menu binds to. The constructor takes one IFilePaneCloudMenuActions implementation.
 * Through the private Command helper, it wraps each execute method, plus a matching can-execute
 * check for some items, into a ModelCommand. Every command ignores the parameter the menu passes
 * and calls back into that same viewModel object, so each item's behaviour and enablement are
 * decided there. All commands are built once in the constructor; their setters are private and
 * nothing else in the class assigns them.
 */
using System;
using CloudStoragePicker;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// The V250 and WPFUI cloud page list's context menu: one command per item, run on the list's
    /// selection by the page model (FilePaneCloudViewModelCore).
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneContextMenuCommandModel
    {
        /// <summary>
        /// Builds all thirty-nine commands in one pass. Each method-group argument becomes a
        /// delegate bound to this viewModel instance, so a null viewModel throws at the first such
        /// line instead of later, when a command runs. Items given only one argument get no
        /// can-execute delegate at all.
        /// </summary>
        public FilePaneContextMenuCommandModel(IFilePaneCloudMenuActions viewModel)
        {
            // Open gets its enablement from FilesListBoxEnterCanExecuteAction rather than from a
            // check of its own; it is the only command here that uses that method.
            OpenCommand = Command(viewModel.OpenExecuteAction, viewModel.FilesListBoxEnterCanExecuteAction);
            OpenAsZipCommand = Command(viewModel.OpenAsZipExecuteAction);
            OpenFileLocationCommand = Command(viewModel.OpenFileLocationExecuteAction);
            EditCommand = Command(viewModel.EditSelectedExecuteAction);
            PrintCommand = Command(viewModel.PrintSelectedExecuteAction);
            AddToZipCommand = Command(viewModel.AddToZipExecuteAction);
            // The lambda fixes isReplaceZipsWithFileContent to false, so this item only ever runs
            // that direction of the action; the true direction cannot be reached from this menu.
            ReplaceFilesWithZippedFilesCommand = Command(() => viewModel.ReplaceFilesWithZippedFilesExecuteAction(false));
            CombinePDFFilesCommand = Command(viewModel.CombinePDFFilesExecuteAction);
            SignPDFFilesCommand = Command(viewModel.SignPDFFilesExecuteAction);
            // The wrapper calls CanExecuteUndoAction afresh on each can-execute query, so
            // enablement follows the model's current state rather than a value captured at
            // construction.
            UndoCommand = Command(viewModel.UndoExecuteAction, viewModel.CanExecuteUndoAction);
            ZipAndShareCommand = Command(viewModel.ZipAndShareExecuteAction);
            ShareCloudLinkToEmailCommand = Command(viewModel.ShareCloudLinkToEmailExecuteAction);
            ShareCloudLinkToIMCommand = Command(viewModel.ShareCloudLinkToIMExecuteAction);
            ShareCloudLinkToSMCommand = Command(viewModel.ShareCloudLinkToSMExecuteAction);
            ShareCloudLinkToClipboardCommand = Command(viewModel.ShareCloudLinkToClipboardExecuteAction);
            PinToQuickAccessCommand = Command(viewModel.PinToQuickAccessExecuteAction);
            // Copy To and Move To share one execute method and one enablement check. Only the
            // SavePickerAction value differs: CopyHere here, MoveHere on the next line.
            CopyToCommand = Command(() => viewModel.MoveCopyToExecuteAction(SavePickerAction.CopyHere), viewModel.CanExecuteMoveCopyAction);
            MoveToCommand = Command(() => viewModel.MoveCopyToExecuteAction(SavePickerAction.MoveHere), viewModel.CanExecuteMoveCopyAction);
            // Rename and the two delete items call the WithListView variants, each paired with its
            // own WithListView can-execute check.
            RenameCommand = Command(viewModel.RenameExecuteActionWithListView, viewModel.CanExecuteRenameActionWithListView);
            DeleteCommand = Command(viewModel.DeleteExecuteActionWithListView, viewModel.CanExecuteDeleteActionWithListView);
            // Permanent delete is gated by the same CanExecuteDeleteActionWithListView as ordinary
            // Delete, so the two items are enabled or disabled together.
            PermanentlyDeleteCommand = Command(viewModel.PermanentlyDeleteExecuteActionWithListView, viewModel.CanExecuteDeleteActionWithListView);
            ScheduleDeletionCommand = Command(viewModel.ScheduleDeletionExecuteAction);
            MapAsDriveCommand = Command(viewModel.MapAsDriveExecuteAction);
            UnmapAsDriveCommand = Command(viewModel.ContextMenuUnmapAsDriveExecuteAction);
            NewFolderCommand = Command(viewModel.NewFolderExecuteAction);
            SelectAllCommand = Command(viewModel.SelectAllExecuteAction);
            InvertSelectCommand = Command(viewModel.InvertSelectExecuteAction);
            SelectByNameCommand = Command(viewModel.SelectByNameExecuteAction);
            // Passes true explicitly, which matches the interface's default for refreshSearchPage;
            // the explicit value keeps this call independent of that default.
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
            PropertiesCommand = Command(viewModel.PropertiesOfSelectedExecuteAction);
        }

        /// <summary>
        /// Each property is written only by the constructor; the private setter leaves no other
        /// writer in this class.
        /// </summary>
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

        /// <summary>
        /// Adapts parameterless model methods to ModelCommand's object-taking delegates. The
        /// underscore lambdas discard whatever parameter the menu supplies. A null canExecute stays
        /// null rather than being wrapped, so such a command receives no check at all. The cast
        /// gives the conditional expression a delegate type, which a bare null and a lambda do not
        /// have on their own.
        /// </summary>
        private static ModelCommand Command(Action execute, Func<bool> canExecute = null)
        {
            return new ModelCommand(_ => execute(), canExecute == null ? (Func<object, bool>)null : _ => canExecute());
        }
    }

    /// <summary>
    /// What the cloud page's context menu runs on the page model (FilePaneCloudViewModelCore).
    /// </summary>
    public interface IFilePaneCloudMenuActions
    {
        /// <summary>
        /// Paired with FilesListBoxEnterCanExecuteAction as the Open command's enablement check.
        /// </summary>
        void OpenExecuteAction();
        bool FilesListBoxEnterCanExecuteAction();
        void OpenAsZipExecuteAction();
        void OpenFileLocationExecuteAction();
        void EditSelectedExecuteAction();
        void PrintSelectedExecuteAction();
        void AddToZipExecuteAction();
        /// <summary>
        /// The flag selects between the two replace directions; the context menu only ever passes
        /// false.
        /// </summary>
        void ReplaceFilesWithZippedFilesExecuteAction(bool isReplaceZipsWithFileContent);
        void CombinePDFFilesExecuteAction();
        void SignPDFFilesExecuteAction();
        void UndoExecuteAction();
        /// <summary>
        /// Queried on every can-execute request of the Undo command, so it should reflect the
        /// current undo state cheaply.
        /// </summary>
        bool CanExecuteUndoAction();
        void ZipAndShareExecuteAction();
        void ShareCloudLinkToEmailExecuteAction();
        void ShareCloudLinkToIMExecuteAction();
        void ShareCloudLinkToSMExecuteAction();
        void ShareCloudLinkToClipboardExecuteAction();
        void PinToQuickAccessExecuteAction();
        /// <summary>
        /// Receives CopyHere or MoveHere from the two menu commands that share it, both gated by
        /// CanExecuteMoveCopyAction.
        /// </summary>
        void MoveCopyToExecuteAction(SavePickerAction action);
        bool CanExecuteMoveCopyAction();
        void RenameExecuteActionWithListView();
        bool CanExecuteRenameActionWithListView();
        void DeleteExecuteActionWithListView();
        /// <summary>
        /// Shared by the Delete and Permanently Delete commands, so it must cover both kinds of
        /// deletion.
        /// </summary>
        bool CanExecuteDeleteActionWithListView();
        void PermanentlyDeleteExecuteActionWithListView();
        void ScheduleDeletionExecuteAction();
        void MapAsDriveExecuteAction();
        void ContextMenuUnmapAsDriveExecuteAction();
        void NewFolderExecuteAction();
        void SelectAllExecuteAction();
        void InvertSelectExecuteAction();
        void SelectByNameExecuteAction();
        /// <summary>
        /// The default value applies only to callers holding the interface type; the command model
        /// passes true explicitly anyway.
        /// </summary>
        void RefreshExecuteAction(bool refreshSearchPage = true);
        void ViewByTallRowsExcuteAction();
        void ViewByTableExcuteAction();
        void ViewByIconExcuteAction();
        void SortByNameExecuteAction();
        void SortByDateExecuteAction();
        void SortByTypeExecuteAction();
        void SortBySizeExecuteAction();
        void SortByAscendingExecuteAction();
        void SortByDescendingExecuteAction();
        /// <summary>
        /// Bound to the Properties item with no can-execute check, so the menu never disables it
        /// through this model.
        /// </summary>
        void PropertiesOfSelectedExecuteAction();
    }
}
