using VisualTreeHelperUtils = CloudStoragePicker.VisualTreeHelperUtils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePickerPaneUI.V260.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane;
using ViewPropertyName = CloudStoragePickerPaneUI.V250.WPFUI.ViewPropertyName;
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePickerPaneUI.V260.WPFUI.Model.WpfCloudFolder>;

namespace CloudStoragePickerPaneUI.V260.WPFUI.View.FilePane
{
    /// <summary>
    /// The file pane's cloud page: the place's folder tree, the shown folder's entries (the list's
    /// DataContext is the folder), the breadcrumb, the search box and the buttons that hand the
    /// selection to the host; drops on the list, a crumb or a tab go through the drag helper.
    /// </summary>
    public partial class FilePaneCloudView : Page
    {
        private readonly FilePaneView _filePaneView;
        private CloudDragDropListBoxHelper _dragDropHelper;

        public FilePaneCloudView(FilePaneView filePaneView)
        {
            _filePaneView = filePaneView;
            InitializeComponent();
        }

        internal FilePaneCloudViewModel ViewModel { get { return DataContext as FilePaneCloudViewModel; } }

        private void FilePaneCloudView_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = ViewModel;
            if (viewModel == null || viewModel.FilesSortListBox != null)
                return;
            viewModel.Dispatcher = Dispatcher;
            viewModel.FilesSortListBox = filesSortListBox;
            viewModel.NavigateListBox = NavigateListBox;
            viewModel.SearchBox = SearchBox;
            filesSortListBox.Init(_filePaneView, this, viewModel.RootContext.Callback, viewModel.RefreshExecuteAction, viewModel.DeleteExecuteAction,
                (included, excluded) => viewModel.RefreshExecuteAction(), folder => filesSortListBox.AddCurrentFolderToRecent());
            _dragDropHelper = new CloudDragDropListBoxHelper(viewModel, this);
            NavigateListBox.Init(_dragDropHelper);
            filesSortListBox.AllowDrop = true;
            filesSortListBox.DragEnter += _dragDropHelper.All_DragEnter;
            filesSortListBox.DragLeave += _dragDropHelper.All_DragLeave;
            filesSortListBox.DragOver += (s, args) => _dragDropHelper.SetDragOverEffects(DropTarget(args), args);
            filesSortListBox.Drop += (s, args) => _dragDropHelper.HandleDrop(DropTarget(args), args);
            viewModel.Start();
        }

        /// <summary>
        /// A drop on a row goes to that entry (a folder, a zip, a shortcut), elsewhere to the folder shown.
        /// </summary>
        private WpfCloudEntry DropTarget(DragEventArgs e)
        {
            var row = VisualTreeHelperUtils.FindSelfOrAncestor<ListViewItem>(e.OriginalSource as DependencyObject);
            return (row == null ? null : row.DataContext as WpfCloudEntry) ?? filesSortListBox.DataContext as WpfCloudFolder;
        }

        private void ExpandButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ViewModelCommands.ExpandPaneCommand.Execute(new object[] { CollapsedButton, ExpandButton });
        }

        private void Crumb_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ClickNavigateItemExecuteAction(((FrameworkElement)sender).DataContext as WpfNavigateEntry);
        }

        private void FilesSortListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (filesSortListBox.SelectedItem is WpfCloudEntry)
                ViewModel.OpenExecuteAction();
        }

        private void FilesSortListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.FilesSortListBoxSelectionChanged();
        }

        private void FilesTreeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ViewModel.ClickTreeEntry(FilesTreeView.SelectedItem as WpfTreeEntry);
        }

        private void FilesTreeView_Expanded(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as TreeViewItem;
            ViewModel.ExpandTreeEntry(item == null ? null : item.DataContext as WpfTreeEntry);
        }

        private void Open_Click(object sender, RoutedEventArgs e) { ViewModel.OpenExecuteAction(); }
        private void Pin_Click(object sender, RoutedEventArgs e) { ViewModel.PinExecuteAction(); }
        private void Delete_Click(object sender, RoutedEventArgs e) { ViewModel.DeleteExecuteAction(); }
        private void NewFolder_Click(object sender, RoutedEventArgs e) { ViewModel.NewFolderExecuteAction(); }
        private void Refresh_Click(object sender, RoutedEventArgs e) { ViewModel.RefreshExecuteAction(); }
        private void Properties_Click(object sender, RoutedEventArgs e) { ViewModel.PropertiesExecuteAction(); }
        private void ViewTallRows_Click(object sender, RoutedEventArgs e) { ViewModel.ViewByTallRowsExcuteAction(); }
        private void ViewTable_Click(object sender, RoutedEventArgs e) { ViewModel.ViewByTableExcuteAction(); }
        private void ViewIcons_Click(object sender, RoutedEventArgs e) { ViewModel.ViewByIconExcuteAction(); }
    }
}
