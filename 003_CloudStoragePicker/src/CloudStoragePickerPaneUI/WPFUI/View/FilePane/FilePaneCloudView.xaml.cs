using CloudStoragePickerPaneUI.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.WPFUI.View.FilePane
{
    /// <summary>
    /// The file pane's cloud page (see FilePaneCloudViewBase): a place's folders as a tree, the
    /// shown folder's entries as a list (its DataContext is the folder), the breadcrumb, the
    /// search box and the buttons that hand the selection to the host. Its commands are the cloud
    /// page model's.
    /// </summary>
    public partial class FilePaneCloudView : FilePaneCloudViewBase
    {
        private readonly FilePaneView _filePaneView;

        public FilePaneCloudView(FilePaneView filePaneView)
        {
            _filePaneView = filePaneView;
            InitializeComponent();
        }

        protected override void Open()
        {
            var viewModel = (FilePaneCloudViewModel)DataContext;
            filesSortListBox.Init(_filePaneView, this, viewModel.RootContext.Callback, viewModel.RefreshAction(), viewModel.DeleteAction(),
                viewModel.MoveDeleteAction, viewModel.AddRecentFolder);
            new CloudDragDropListBoxHelper(viewModel, this).Attach(filesSortListBox);
            viewModel.Open(filesSortListBox, NavigateListBox, SearchBox, FilesTreeView);
        }
    }
}
