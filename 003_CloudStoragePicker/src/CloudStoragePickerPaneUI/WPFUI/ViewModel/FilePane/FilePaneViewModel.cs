using System.Threading;
using System.Threading.Tasks;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.WPFUI.Model;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The WPFUI file pane as a whole (FilePaneViewModelCore: where the pane is), with this
    /// version's layout call to the host and the cloud page opened on a folder the root page
    /// preloaded.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneViewModel : FilePaneViewModelCore<WpfFileRootContext>
    {
        public FilePaneViewModel(WpfFileRootContext rootContext) : base(rootContext)
        {
        }

        /// <summary>
        /// The folder the root page preloaded for the cloud page now shown (null when the page
        /// lists its folder itself), with its tree path once expanded and the preload's cancel.
        /// </summary>
        public Task<WpfCloudFolder> PreLoadingFolder { get; private set; }
        public TaskCompletionSource<PreLoadingFolderParents> PreLoadingParents { get; private set; }
        public CancellationTokenSource PreLoadingCancel { get; private set; }

        /// <summary>
        /// Tells the host the pane's expand state and whether its manage-file panel is off.
        /// </summary>
        public void SetManageFilePanel(bool disableManageFilePanel)
        {
            RootContext.Callback.OnSetContextView(RootContext.IsExpand, disableManageFilePanel ? ManageFilePanelStatus.Disabled : ManageFilePanelStatus.Normal);
        }

        /// <summary>
        /// Opens the cloud page on a folder the root page preloaded in the background.
        /// </summary>
        public void NavigateToPreLoadingFilePaneCloudView(Picker picker, Task<WpfCloudFolder> folder, TaskCompletionSource<PreLoadingFolderParents> parents, CancellationTokenSource cancel)
        {
            PreLoadingFolder = folder;
            PreLoadingParents = parents;
            PreLoadingCancel = cancel;
            NavigateToFilePaneCloudView(picker, folder.Result.PickerFolder);
            PreLoadingFolder = null;
        }
    }
}
