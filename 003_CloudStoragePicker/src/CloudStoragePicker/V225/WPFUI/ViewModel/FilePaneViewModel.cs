using System.Windows.Media.Imaging;
using CloudStoragePicker.V225.WPFUI.Model;

namespace CloudStoragePicker.V225.WPFUI.ViewModel
{
    /// <summary>
    /// The file pane as a whole: besides the shared navigation between the pages (which the
    /// selected tab's frame does on NavigationRequested), the pane's layout calls to the host and
    /// the tabs its pages belong to.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneViewModel : CloudStoragePickerPaneUI.FilePaneViewModelCore<WpfFileRootContext>
    {
        private bool _isShowUnzipToFolderButton;

        public FilePaneViewModel(WpfFileRootContext rootContext)
            : base(rootContext)
        {
        }

        /// <summary>
        /// The tab strip's view model (its frames hold the pages); set by the pane's view.
        /// </summary>
        public FilePaneTabControlViewModel TabControlViewModel { get; set; }

        /// <summary>
        /// Whether the host's zip pane offers "unzip to" the folder the cloud page shows.
        /// </summary>
        public bool IsShowUnzipToFolderButton
        {
            get => _isShowUnzipToFolderButton;
            set
            {
                _isShowUnzipToFolderButton = value;
                RootContext.Callback.SetZipPaneUnzipToFolder(value);
                Notify("IsShowUnzipToFolderButton");
            }
        }

        public void SetDivideWidthMode(bool divide) => RootContext.Callback.OnFilePaneDivideWidth(divide);

        /// <summary>
        /// Tells the host the pane's state for its ribbon: expanded, and the manage-files panel
        /// off (nothing to manage, as on the root page) or on.
        /// </summary>
        public void SetManageFilePanel(bool disableManageFilePanel) => RootContext.Callback.OnSetContextView(RootContext.IsExpand, disableManageFilePanel);

        public WpfTabItem GetCurrentTabItem() => TabControlViewModel?.GetCurrentTabItem();

        public WpfTabItem GetRelatedTabItem(FilePaneViewModelBase pageViewModel) =>
            TabControlViewModel == null ? null : CloudStoragePickerPaneUI.PaneTabs.RelatedTab(TabControlViewModel.Tabs, TabControlViewModel.GetFrameFromTabItem, pageViewModel);

        /// <summary>
        /// A frequent folder is gone (this version's host keeps no list of them): the user is told
        /// and the pane goes back to the root page.
        /// </summary>
        public void MissingFrequentFolders(WpfCloudFolder folder)
        {
            var icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Warning.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            FlatMessageBox.ShowDialog(RootContext.Owner, string.Format(CloudStoragePickerPaneUI.Properties.Resources.WARNING_FOLDER_NOT_EXIST, folder.Name),
                icon, Properties.Resources.IDENTIFYKEY_OK);
            NavigateToFilePaneRootView("-2");
        }
    }
}
