using CloudStoragePicker;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The file pane as a whole (see FilePaneViewModelCore), with the pane's layout calls to this
    /// version's host.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneViewModel : FilePaneViewModelCore<WpfFileRootContext>
    {
        public FilePaneViewModel(WpfFileRootContext rootContext)
            : base(rootContext)
        {
        }

        /// <summary>
        /// Tells the host the pane's expand state and whether its manage-file panel is off (the
        /// pages pass true when no entry of theirs is selected).
        /// </summary>
        public void SetManageFilePanel(bool disableManageFilePanel)
        {
            RootContext.Callback.OnSetContextView(RootContext.IsExpand, disableManageFilePanel);
        }

        /// <summary>
        /// The form V250's pages call; the last argument changes nothing here (they all pass false).
        /// </summary>
        public bool NavigateToFolderByFolderId(Picker picker, string folderId, string folderName, bool unused)
        {
            return NavigateToFolderByFolderId(picker, folderId, folderName);
        }
    }
}
