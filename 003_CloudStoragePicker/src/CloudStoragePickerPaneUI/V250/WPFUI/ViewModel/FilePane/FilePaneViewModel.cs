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
        /// The folder the root page loaded ahead (its task, the tree's chain to it and the
        /// cancellation of both), which the cloud page opened by NavigateToPreLoadingFilePaneCloudView
        /// takes; null otherwise.
        /// </summary>
        internal Task<WpfCloudFolder> PreLoadingFolder { get; private set; }

        internal TaskCompletionSource<PreLoadingFolderParents> PreLoadingParents { get; private set; }

        internal CancellationTokenSource PreLoadingCancellation { get; private set; }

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
            PreLoadingFolder = folder;
            PreLoadingParents = parents;
            PreLoadingCancellation = cancellation;
            NavigateToFilePaneCloudView(picker, null);
        }

        /// <summary>
        /// The cloud page takes the folder loaded ahead once (null when there is none).
        /// </summary>
        internal Task<WpfCloudFolder> TakePreLoadingFolder(out TaskCompletionSource<PreLoadingFolderParents> parents, out CancellationTokenSource cancellation)
        {
            var folder = PreLoadingFolder;
            parents = PreLoadingParents;
            cancellation = PreLoadingCancellation;
            PreLoadingFolder = null;
            PreLoadingParents = null;
            PreLoadingCancellation = null;
            return folder;
        }
    }
}
