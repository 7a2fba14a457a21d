/*
 * Builds the root page's commands from one FilePaneRootViewModel through CommandOf.Run: recent
 * archives, cloud accounts, pinned places, pane expand and hide, and undo. Commands on a row take
 * it typed (WpfRecentEntry, WpfRootPickerEntry or WpfPinEntry) and do nothing when the parameter
 * is null or of another type. The commands that finish an edit take the TextBox instead and pass
 * the view model both the box's DataContext, cast to the row type, and the box. Only Undo has a
 * can-execute check.
 */
using System.Windows.Controls;
using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;

namespace CloudStoragePicker.V240.WPFUI.Commands.FilePane
{
    /// <summary>
    /// The commands of the file pane's root page: its recent archives, places, pins and chrome.
    /// The entry commands take the row as parameter; the name commands the text box edited.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class FilePaneRootViewCommandModel
    {
        /// <summary>
        /// The commands capture viewModel, so every one of them acts on this instance.
        /// </summary>
        public FilePaneRootViewCommandModel(FilePaneRootViewModel viewModel)
        {
            RecentOpenCommand = CommandOf.Run<WpfRecentEntry>(viewModel.OpenRecentExecuteAction);
            RecentRemoveCommand = CommandOf.Run<WpfRecentEntry>(viewModel.RemoveRecentExecuteAction);
            RecentPinCommand = CommandOf.Run<WpfRecentEntry>(viewModel.PinToQuickAccessRecentExecuteAction);
            RecentCopyMoveToCommand = CommandOf.Run<WpfRecentEntry>(viewModel.CopyMoveToRecentExecuteAction);
            RecentRenameCommand = CommandOf.Run<WpfRecentEntry>(viewModel.RenameRecentExecuteAction);
            // The DataContext is cast with as. A box bound to something other than a
            // WpfRecentEntry therefore passes null as the entry, while the box itself is still
            // passed.
            RecentRenameDoneCommand = CommandOf.Run<TextBox>(box => viewModel.DoRenameRecentExecuteAction(box.DataContext as WpfRecentEntry, box));
            RecentDeleteCommand = CommandOf.Run<WpfRecentEntry>(viewModel.DeleteRecentExecuteAction);
            RecentPropertiesCommand = CommandOf.Run<WpfRecentEntry>(viewModel.PropertiesRecentExecuteAction);
            // Escape takes only the TextBox, with no row cast, so it does not depend on what the
            // box is bound to.
            EscapeEditCommand = CommandOf.Run<TextBox>(viewModel.EscapeEditTextBoxExecuteAction);
            // Open and Login both take the account's placeholder row but call different view-model
            // methods.
            CloudOpenCommand = CommandOf.Run<WpfRootPickerEntry>(viewModel.LoginAndOpenCloudExecuteAction);
            CloudLoginCommand = CommandOf.Run<WpfRootPickerEntry>(viewModel.LoginExecuteAction);
            CloudLogoutCommand = CommandOf.Run<WpfRootPickerEntry>(viewModel.LogoutExecuteAction);
            CloudRemoveCommand = CommandOf.Run<WpfRootPickerEntry>(viewModel.RemoveCloudExecuteAction);
            CloudEditNicknameCommand = CommandOf.Run<WpfRootPickerEntry>(viewModel.CloudEditNicknameExecuteAction);
            // Same pattern as the recent rename: a DataContext that is not a WpfRootPickerEntry
            // arrives as null, alongside the box.
            CloudEditNicknameDoneCommand = CommandOf.Run<TextBox>(box => viewModel.DoCloudEditNicknameExecuteAction(box.DataContext as WpfRootPickerEntry, box));
            AddCloudCommand = CommandOf.Run(viewModel.AddCloudExecuteAction);
            PinOpenCommand = CommandOf.Run<WpfPinEntry>(viewModel.OpenPinExecuteAction);
            UnpinCommand = CommandOf.Run<WpfPinEntry>(viewModel.UnpinExecuteAction);
            // The lambda reads CollapsedButton and ExpandButton when the command runs, not when it
            // is built, so it uses whichever buttons the view model holds at that moment.
            ExpandCommand = CommandOf.Run(() => viewModel.ExpandFilePaneExecuteAction(viewModel.CollapsedButton, viewModel.ExpandButton));
            HideCommand = CommandOf.Run(viewModel.HideFilePaneExecuteAction);
            // Undo is enabled only while CanExecuteUndoAction allows it.
            UndoCommand = CommandOf.Run(viewModel.UndoExecuteAction, viewModel.CanExecuteUndoAction);
        }

        public ModelCommand RecentOpenCommand { get; private set; }
        public ModelCommand RecentRemoveCommand { get; private set; }
        public ModelCommand RecentPinCommand { get; private set; }
        public ModelCommand RecentCopyMoveToCommand { get; private set; }
        public ModelCommand RecentRenameCommand { get; private set; }
        public ModelCommand RecentRenameDoneCommand { get; private set; }
        public ModelCommand RecentDeleteCommand { get; private set; }
        public ModelCommand RecentPropertiesCommand { get; private set; }
        public ModelCommand EscapeEditCommand { get; private set; }
        public ModelCommand CloudOpenCommand { get; private set; }
        public ModelCommand CloudLoginCommand { get; private set; }
        public ModelCommand CloudLogoutCommand { get; private set; }
        public ModelCommand CloudRemoveCommand { get; private set; }
        public ModelCommand CloudEditNicknameCommand { get; private set; }
        public ModelCommand CloudEditNicknameDoneCommand { get; private set; }
        public ModelCommand AddCloudCommand { get; private set; }
        public ModelCommand PinOpenCommand { get; private set; }
        public ModelCommand UnpinCommand { get; private set; }
        public ModelCommand ExpandCommand { get; private set; }
        public ModelCommand HideCommand { get; private set; }
        public ModelCommand UndoCommand { get; private set; }
    }
}
