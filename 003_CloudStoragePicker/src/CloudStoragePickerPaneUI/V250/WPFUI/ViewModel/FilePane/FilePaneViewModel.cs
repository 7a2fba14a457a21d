using System.Threading;
using System.Threading.Tasks;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The file pane as a whole (see FilePaneViewModelCore), with the pane's layout calls to this
    /// version's host and the folder the root page had begun to load for the cloud page.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneViewModel : FilePaneViewModelCore<WpfFileRootContext>
    {
        public FilePaneViewModel(WpfFileRootContext rootContext)
            : base(rootContext)
        {
        }

        /// <summary>
        /// The folder the root page loaded ahead, which the cloud page opened by
        /// NavigateToPreLoadingFilePaneCloudView takes (and sets back to null).
        /// </summary>
        internal PreLoadingFolder<WpfCloudFolder, PreLoadingFolderParents> PreLoading { get; set; }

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

        public void NavigateToPreLoadingFilePaneCloudView(Picker picker, Task<WpfCloudFolder> folder, TaskCompletionSource<PreLoadingFolderParents> parents, CancellationTokenSource cancellation)
        {
            PreLoading = new PreLoadingFolder<WpfCloudFolder, PreLoadingFolderParents>(folder, parents, cancellation);
            NavigateToFilePaneCloudView(picker, null);
        }
    }
}
