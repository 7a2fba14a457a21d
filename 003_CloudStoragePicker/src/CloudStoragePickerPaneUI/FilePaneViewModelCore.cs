using System;
using CloudStoragePicker;
using CloudStorageService;
using ViewPage = CloudStoragePickerPaneUI.V250.WPFUI.ViewPage;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// The file pane as a whole, in every PaneUI version: the context its pages share and where
    /// the pane is (root page, add-cloud page or a folder of a place). Moving between the pages is
    /// asked of the page host (the selected tab's frame) through NavigationRequested. Each
    /// version's FilePaneViewModel names its own root context.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneViewModelCore<TRootContext> : ViewModelBase where TRootContext : WpfFileRootContextBase
    {
        protected FilePaneViewModelCore(TRootContext rootContext)
        {
            RootContext = rootContext;
            CurrentPage = ViewPage.FilepaneRootViewPage;
        }

        public TRootContext RootContext { get; private set; }

        /// <summary>
        /// The page the pane shows.
        /// </summary>
        internal ViewPage CurrentPage { get; private set; }

        /// <summary>
        /// The place and folder the cloud page shows (null on the other pages), and the ids of
        /// the entries it selects when it has listed the folder.
        /// </summary>
        public Picker CurrentPicker { get; private set; }

        public IPickerFolder CurrentFolder { get; private set; }

        public string[] SelectedItemIds { get; private set; }

        /// <summary>
        /// The id the root page selects when it is shown again ("-2" and null: none).
        /// </summary>
        public string SelectedRootId { get; private set; }

        /// <summary>
        /// Raised with the page to show; the page host navigates to it.
        /// </summary>
        public event EventHandler NavigationRequested;

        public void NavigateToFilePaneRootView(string selectedId = null)
        {
            SelectedRootId = selectedId;
            Navigate(ViewPage.FilepaneRootViewPage, null, null, null);
        }

        public void NavigateToFilePaneAddView()
        {
            Navigate(ViewPage.FilePaneAddCloudViewPage, null, null, null);
        }

        public void NavigateToFilePaneCloudView(Picker picker, IPickerFolder folder, string[] selectedItemIds = null)
        {
            Navigate(ViewPage.FilepaneCloudViewpage, picker, folder, selectedItemIds);
        }

        /// <summary>
        /// Opens the folder of the id in the place; false when the place cannot reach it.
        /// </summary>
        public bool NavigateToFolderByFolderId(Picker picker, string folderId, string folderName)
        {
            try
            {
                ICloudFolder cloudFolder = picker.ServiceInternal.GetFolderById(folderId, folderName);
                if (cloudFolder == null)
                    return false;
                NavigateToFilePaneCloudView(picker, picker.CreatePickerFolder(cloudFolder, null, RootContext.IconImages));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Navigate(ViewPage page, Picker picker, IPickerFolder folder, string[] selectedItemIds)
        {
            CurrentPage = page;
            CurrentPicker = picker;
            CurrentFolder = folder;
            SelectedItemIds = selectedItemIds;
            Notify("CurrentPage");
            var handler = NavigationRequested;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
