using System;
using System.Threading;
using System.Threading.Tasks;
using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.V240.WPFUI.View.FilePane;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The 2.40 file pane as a whole (see FilePaneViewModelCore: its context and the moves
    /// between its pages) and the pane's layout calls to the host.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class FilePaneViewModel : CloudStoragePickerPaneUI.FilePaneViewModelCore<WpfFileRootContext>
    {
        private bool _isShowUnzipToFolderButton;

        public FilePaneViewModel(WpfFileRootContext rootContext)
            : base(rootContext)
        {
        }

        /// <summary>
        /// Whether the host's zip pane offers Unzip to this folder (the folder page can unzip there).
        /// </summary>
        public bool IsShowUnzipToFolderButton
        {
            get { return _isShowUnzipToFolderButton; }
            set
            {
                _isShowUnzipToFolderButton = value;
                RootContext.Callback.SetZipPaneUnzipToFolder(value);
                Notify("IsShowUnzipToFolderButton");
            }
        }

        /// <summary>
        /// The pane's tabs (set when the tab control is made).
        /// </summary>
        internal FilePaneTabControlViewModel TabControl { get; set; }

        /// <summary>
        /// The folder the root page listed ahead (its preload), for the folder page the pane goes
        /// to next; taken by that page.
        /// </summary>
        internal Task<WpfCloudFolder> PreLoadedFolder { get; set; }

        public WpfTabItem GetCurrentTabItem()
        {
            return TabControl == null ? null : TabControl.GetCurrentTabItem();
        }

        /// <summary>
        /// The tab showing the folder page.
        /// </summary>
        public WpfTabItem GetRelatedTabItem(IFilePaneCloudViewModel cloudViewModel)
        {
            return TabControl == null ? null : TabControl.GetTabItemOf(cloudViewModel);
        }

        public bool NavigateToFolderByFolderId(Picker picker, string folderId)
        {
            return NavigateToFolderByFolderId(picker, folderId, null);
        }

        /// <summary>
        /// Goes to the folder page of a folder the root page is listing ahead (folderTask); the
        /// preload (parents, cts) goes on for it.
        /// </summary>
        public void NavigateToPreLoadingFilePaneCloudView(Picker picker, Task<WpfCloudFolder> folderTask,
            TaskCompletionSource<PreLoadingFolderParents> parents, CancellationTokenSource cts)
        {
            PreLoadedFolder = folderTask;
            NavigateToFilePaneCloudView(picker, null);
        }

        /// <summary>
        /// The preview shows no item (the chosen tab's list has none chosen).
        /// </summary>
        public void ResetPreviewItem()
        {
            var view = TabControl == null || TabControl.CurrentFrame == null ? null : TabControl.CurrentFrame.Content as FilePaneCloudView;
            if (view != null)
                view.filesSortListBox.PreviewItem = null;
        }

        /// <summary>
        /// Tells the host whether its manage-files panel is off (no item of the pane is chosen).
        /// </summary>
        public void SetManageFilePanel(bool disable)
        {
            RootContext.Callback.OnSetContextView(RootContext.IsExpand, disable);
        }
    }
}
