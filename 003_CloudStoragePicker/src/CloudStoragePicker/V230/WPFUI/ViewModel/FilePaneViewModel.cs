using System;
using CloudStoragePicker.V230.WPFUI.Model;

namespace CloudStoragePicker.V230.WPFUI.ViewModel
{
    /// <summary>
    /// The file pane as a whole: besides the shared navigation between the pages (which the page
    /// host, the selected tab's frame, does on NavigationRequested), the pane's layout calls to the
    /// host and the tabs the pages belong to.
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
            get { return _isShowUnzipToFolderButton; }
            set
            {
                _isShowUnzipToFolderButton = value;
                RootContext.Callback.SetZipPaneUnzipToFolder(value);
                Notify("IsShowUnzipToFolderButton");
            }
        }

        /// <summary>
        /// Asks the host to split its width between the file pane and the rest (divide) or to give
        /// the pane its normal width.
        /// </summary>
        public void SetDivideWidthMode(bool divide)
        {
            RootContext.Callback.OnFilePaneDivideWidth(divide);
        }

        /// <summary>
        /// Tells the host the pane's state for its ribbon: expanded or not, and whether the
        /// manage-files panel is off (nothing to manage, as on the root page).
        /// </summary>
        public void SetManageFilePanel(bool disableManageFilePanel)
        {
            RootContext.Callback.OnSetContextView(RootContext.IsExpand, disableManageFilePanel);
        }

        public WpfTabItem GetCurrentTabItem()
        {
            return TabControlViewModel == null ? null : TabControlViewModel.GetCurrentTabItem();
        }

        /// <summary>
        /// The tab whose page has this view model; null when no tab shows it.
        /// </summary>
        public WpfTabItem GetRelatedTabItem(FilePaneViewModelBase pageViewModel)
        {
            return TabControlViewModel == null ? null : CloudStoragePickerPaneUI.PaneTabs.RelatedTab(TabControlViewModel.Tabs, TabControlViewModel.GetFrameFromTabItem, pageViewModel);
        }

        /// <summary>
        /// A frequent folder is gone: the host drops it from its list and the pane goes back to the
        /// root page.
        /// </summary>
        public void MissingFrequentFolders(WpfCloudFolder folder)
        {
            var entry = folder.Entry;
            var picker = entry.Picker;
            RootContext.Callback.FilePaneMissingRecentFolder(entry.Entry == null ? entry.Id : entry.Entry.Id, entry.Name, IntPtr.Zero,
                picker.PickerCreatorId, picker.PickerAuthId, picker.AuthNickName);
            NavigateToFilePaneRootView("-2");
        }
    }
}
