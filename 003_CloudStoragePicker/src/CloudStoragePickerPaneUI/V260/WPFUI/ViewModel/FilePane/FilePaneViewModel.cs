using System.Threading;
using System.Threading.Tasks;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;

namespace CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane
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
        /// What the root page loaded ahead for the cloud page it opens (taken once by that page).
        /// </summary>
        internal PreLoadingFolder<WpfCloudFolder, PreLoadingFolderParents> PreLoading { get; set; }

        public void NavigateToPreLoadingFilePaneCloudView(Picker picker, Task<WpfCloudFolder> folder, TaskCompletionSource<PreLoadingFolderParents> parents, CancellationTokenSource cancellation)
        {
            PreLoading = new PreLoadingFolder<WpfCloudFolder, PreLoadingFolderParents>(folder, parents, cancellation);
            NavigateToFilePaneCloudView(picker, null);
        }

        /// <summary>
        /// Tells the host the pane's expand state and whether its manage-file panel is off.
        /// </summary>
        public void SetManageFilePanel(bool disableManageFilePanel)
        {
            RootContext.Callback.OnSetContextView(RootContext.IsExpand, disableManageFilePanel);
        }
    }
}
