using System;
using System.Linq;
using CloudStorageService;

namespace CloudStoragePicker.V215.WPFUI.ViewModel
{
    /// <summary>
    /// The file pane as a whole: the context its pages share, the pane's layout calls to the host,
    /// and where the pane is (root page, add-cloud page or a folder of a place). Moving between the
    /// pages is asked of the page host through NavigationRequested.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneViewModel : ViewModelBase
    {
        public FilePaneViewModel(WpfFileRootContext rootContext)
        {
            RootContext = rootContext;
            CurrentPage = ViewPage.FilepaneRootViewPage;
        }

        public WpfFileRootContext RootContext { get; private set; }

        /// <summary>
        /// The page the pane shows.
        /// </summary>
        internal ViewPage CurrentPage { get; private set; }

        /// <summary>
        /// The place and folder the cloud page shows (null on the other pages).
        /// </summary>
        public Picker CurrentPicker { get; private set; }

        public IPickerFolder CurrentFolder { get; private set; }

        /// <summary>
        /// The id the root page selects when it is shown again (the pane's callers pass "-2" for
        /// none).
        /// </summary>
        public string SelectedRootId { get; private set; }

        /// <summary>
        /// Raised with the page to show; the page host (the tab's frame) navigates to it.
        /// </summary>
        public event EventHandler NavigationRequested;

        /// <summary>
        /// The pane's tabs (each with the frame of its pages); set by the pane's view.
        /// </summary>
        public FilePaneTabControlViewModel TabControlViewModel { get; set; }

        /// <summary>
        /// The tab whose frame shows the page of the view model; null when none does.
        /// </summary>
        public Model.WpfTabItem GetRelatedTabItem(object pageViewModel)
        {
            return TabControlViewModel == null ? null : TabControlViewModel.Tabs.FirstOrDefault(tab =>
                (TabControlViewModel.GetFrameFromTabItem(tab)?.Content as System.Windows.FrameworkElement)?.DataContext == pageViewModel);
        }

        /// <summary>
        /// The host's preview shows nothing until an entry is chosen again.
        /// </summary>
        public void ResetPreviewItem() => RootContext.Callback.PreviewHandlerPath(null);

        /// <summary>
        /// Asks the host to split its width between the file pane and the rest (divide) or to
        /// give the pane its normal width.
        /// </summary>
        public void SetDivideWidthMode(bool divide)
        {
            RootContext.Callback.OnFilePaneDivideWidth(divide);
        }

        public void NavigateToFilePaneRootView(string selectedId)
        {
            SelectedRootId = selectedId;
            Navigate(ViewPage.FilepaneRootViewPage, null, null);
        }

        public void NavigateToFilePaneAddView()
        {
            Navigate(ViewPage.FilePaneAddCloudViewPage, null, null);
        }

        public void NavigateToFilePaneCloudView(Picker picker, IPickerFolder folder)
        {
            Navigate(ViewPage.FilepaneCloudViewpage, picker, folder);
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

        private void Navigate(ViewPage page, Picker picker, IPickerFolder folder)
        {
            CurrentPage = page;
            CurrentPicker = picker;
            CurrentFolder = folder;
            Notify("CurrentPage");
            var handler = NavigationRequested;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
