using CloudStoragePicker.V215.WPFUI.ViewModel;

namespace CloudStoragePicker.V215.WPFUI.View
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

        public void InitDataContext(FilePaneViewModel filePaneViewModel, Picker picker, IPickerFolder folder)
        {
            var viewModel = new FilePaneCloudViewModel(filePaneViewModel, picker, AdjustPaneCursor,
                (isAnimated, next, isSlideIn) => SlideAnimation(isAnimated, next, isSlideIn, FilePaneCloudGrid))
            {
                Dispatcher = Dispatcher,
                FilesSortListBox = filesSortListBox,
                FilesTreeView = filesTreeView,
                NavigateListBox = NavigateListBox,
            };
            filesSortListBox.InitView(filePaneViewModel.RootContext.ViewPropertyName, filePaneViewModel.RootContext.ColumnsPropertyName);
            filesSortListBox.Init(viewModel.RefreshExecuteAction, viewModel.DeleteExecuteActionWithListView);
            FilePaneCloudPageInput.Hook(viewModel, filesSortListBox, filesTreeView);
            FilesContextMenu.DataContext = filesTreeView.ContextMenu.DataContext = DataContext = viewModel;
            FilesContextMenu.Tag = this;
            viewModel.InitFolderContext(folder);
        }
    }
}
