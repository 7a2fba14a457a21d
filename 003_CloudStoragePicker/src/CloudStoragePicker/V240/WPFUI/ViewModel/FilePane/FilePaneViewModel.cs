using System;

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
        /// Tells the host whether its manage-files panel is off (no item of the pane is chosen).
        /// </summary>
        public void SetManageFilePanel(bool disable)
        {
            RootContext.Callback.OnSetContextView(RootContext.IsExpand, disable);
        }
    }
}
