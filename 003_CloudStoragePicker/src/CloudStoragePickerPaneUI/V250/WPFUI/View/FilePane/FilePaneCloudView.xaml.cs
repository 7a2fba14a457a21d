using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePickerPaneUI.V250.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePickerPaneUI.V250.WPFUI.Model.WpfCloudFolder>;

namespace CloudStoragePickerPaneUI.V250.WPFUI.View.FilePane
{
    /// <summary>
    /// The file pane's cloud page: a place's folders as a tree, the shown folder's entries as a
    /// list (its DataContext is the folder), the breadcrumb, the search box and the buttons that
    /// hand the selection to the host. Its commands are the cloud page model's.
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
            filesSortListBox.Init(_filePaneView, this, viewModel.RootContext.Callback, viewModel.RefreshAction(), viewModel.DeleteAction(),
                viewModel.MoveDeleteAction, viewModel.AddRecentFolder);
            filesSortListBox.AllowDrop = true;
            _dragDropHelper = new CloudDragDropListBoxHelper(viewModel, this);
            filesSortListBox.DragOver += (s, args) => _dragDropHelper.SetDragOverEffects(DropTarget(args), args);
            filesSortListBox.Drop += (s, args) => _dragDropHelper.HandleDrop(DropTarget(args), args);
            viewModel.FilesSortListBox = filesSortListBox;
            viewModel.NavigateListBox = NavigateListBox;
            viewModel.SearchBox = SearchBox;
            viewModel.InitCloudTreeViewModel(viewModel.WpfNavigator, FilesTreeView, viewModel.EditManager);
            viewModel.Start();
        }

        private void FilePaneCloudView_Unloaded(object sender, RoutedEventArgs e)
        {
            var viewModel = ViewModel;
            if (viewModel != null)
                viewModel.EnableSystemWatcher(false);
        }

        /// <summary>
        /// A drop on a row goes to that entry (a folder, a zip, a link), elsewhere to the folder shown.
        /// </summary>
        private WpfCloudEntry DropTarget(DragEventArgs e)
        {
            var row = Controls.VisualTreeHelperUtils.FindSelfOrAncestor<ListViewItem>(e.OriginalSource as DependencyObject);
            return (row == null ? null : row.DataContext as WpfCloudEntry) ?? filesSortListBox.DataContext as WpfCloudFolder;
        }

        private void ExpandButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ViewModelCommands.ExpandPaneCommand.Execute(new object[] { CollapsedButton, ExpandButton });
        }

        private void Crumb_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.BreadcrumbViewModel.ViewModelCommands.ClickNavigateItemCommand.Execute(((FrameworkElement)sender).DataContext as WpfNavigateEntry);
        }

        private void FilesSortListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var entry = filesSortListBox.SelectedItem as WpfCloudEntry;
            if (entry != null)
                ViewModel.DoubleClickCloudItem(entry);
        }

        private void FilesSortListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.FilesSortListBoxSelectionChanged();
        }

        private void FilesSortListBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ViewModel.ShowOrHideCloudViewMenuItem(filesSortListBox, filesSortListBox.SelectedItem as WpfCloudEntry);
            ViewModel.IsContextMenuOpen = true;
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            ViewModel.OnClosed(sender, e);
        }

        private void FilesTreeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var entry = FilesTreeView.SelectedItem as WpfTreeEntry;
            if (entry != null)
                ViewModel.ClickTreeViewItemExecuteAction(entry.InnerUIObject, null);
        }

        private void FilesTreeView_Expanded(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as TreeViewItem;
            var entry = item == null ? null : item.DataContext as WpfTreeEntry;
            if (entry != null)
                ViewModel.ExpandTreeViewItemExecuteAction(entry.InnerUIObject, null);
        }
    }
}
