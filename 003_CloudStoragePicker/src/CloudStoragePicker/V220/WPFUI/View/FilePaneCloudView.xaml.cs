using System.Threading.Tasks;
using CloudStoragePicker.V220.WPFUI.Model;
using CloudStoragePicker.V220.WPFUI.ViewModel;

namespace CloudStoragePicker.V220.WPFUI.View
{
    /// <summary>
    /// The file pane's cloud page: a folder of a place, with its tree, breadcrumb, file list and
    /// their menus. The pane opens it on a folder through InitDataContext.
    /// </summary>
    public partial class FilePaneCloudView : ViewBase
    {
        public FilePaneCloudView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Makes the page's view model for the folder of the place and lists it; the entries of
        /// the ids given are selected once listed.
        /// </summary>
        public void InitDataContext(FilePaneViewModel filePaneViewModel, Picker picker, IPickerFolder folder, string[] initSelectItems)
        {
            var viewModel = new FilePaneCloudViewModel(filePaneViewModel, Task.FromResult(new WpfCloudFolder(folder)), picker,
                AdjustPaneCursor, initSelectItems, BackAnimation, EnterFolderAnimation, () => { });
            viewModel.Dispatcher = Dispatcher;
            viewModel.FilesSortListBox = filesSortListBox;
            viewModel.FilesTreeView = filesTreeView;
            viewModel.NavigateListBox = NavigateListBox;
            filesSortListBox.InitView(filePaneViewModel.RootContext.ViewPropertyName, filePaneViewModel.RootContext.ColumnsPropertyName);
            filesSortListBox.Init(viewModel.RefreshExecuteAction, viewModel.DeleteExecuteActionWithListView);
            FilePaneCloudPageInput.Hook(viewModel, filesSortListBox, filesTreeView);
            FilesContextMenu.DataContext = viewModel;
            FilesContextMenu.Tag = this;
            filesTreeView.ContextMenu.DataContext = viewModel;
            DataContext = viewModel;
            viewModel.InitFolderContext();
        }

        private void BackAnimation(bool isAnimated, System.EventHandler navigate, bool isSlideIn)
        {
            SlideAnimation(isAnimated, navigate, isSlideIn, FilePaneCloudGrid);
        }

        private void EnterFolderAnimation()
        {
            SlideAnimation(true, null, true, FilePaneCloudGrid);
        }
    }
}
