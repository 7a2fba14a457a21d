using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePicker.V225.WPFUI.Model;
using CloudStoragePicker.V225.WPFUI.ViewModel;
using CloudStorageService;

namespace CloudStoragePicker.V225.WPFUI.View
{
    /// <summary>
    /// The cloud page of V225's file pane: a folder of a place with its tree, breadcrumb and
    /// list; the menus are the command model's, the list's and tree's input the view model's
    /// (FilePaneCloudPageInput).
    /// </summary>
    public partial class FilePaneCloudView : ViewBase
    {
        public FilePaneCloudView()
        {
            InitializeComponent();
            ExpandButton.CommandParameter = RestoreButton.CommandParameter = new object[] { ExpandButton, RestoreButton };
        }

        /// <summary>
        /// The page's view model for the folder of the place; the folder is listed at once, the
        /// entries of the ids selected.
        /// </summary>
        public void InitDataContext(FilePaneViewModel pane, Picker picker, IPickerFolder folder, string[] selectIds)
        {
            var page = new FilePaneCloudViewModel(pane, Task.FromResult(new WpfCloudFolder(folder)), picker, AdjustPaneCursor, selectIds,
                (animated, navigate, slideIn) => SlideAnimation(animated, navigate, slideIn, CloudGrid),
                () => SlideAnimation(true, delegate { }, true, CloudGrid), delegate { }) { Dispatcher = Dispatcher };
            page.FilesSortListBox = filesSortListBox;
            page.FilesTreeView = FilesTreeView;
            page.NavigateListBox = NavigateListBox;
            filesSortListBox.Tag = this;
            filesSortListBox.Init(page.RefreshExecuteAction, () => page.DeleteExecuteAction(false), page.FilterDelete);
            FilePaneCloudPageInput.Hook(page, filesSortListBox, FilesTreeView);
            DataContext = page;
            filesSortListBox.ChangeView(pane.RootContext.ViewPropertyName);
            page.InitFolderContext().IgnoreExceptions();
        }

        /// <summary>
        /// The tree row chosen is the tree menu's parameter.
        /// </summary>
        private void FilesTreeView_Selected(object sender, RoutedEventArgs e)
        {
            ((FilePaneCloudViewModel)DataContext).FilesTreeViewItem = e.OriginalSource as TreeViewItem;
        }
    }
}
