using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CloudStoragePicker.V240.WPFUI.Commands.FilePane;
using CloudStoragePicker.V240.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;

namespace CloudStoragePicker.V240.WPFUI.View.FilePane
{
    /// <summary>
    /// A folder page of the file pane: the breadcrumb bar and search, the folder tree, and the file
    /// list with its context menu and drag and drop. Once shown, it goes to the folder it was made
    /// for (folderTask: the folder, listed or to list) and selects selectItems there. The list's and
    /// tree's input (FilePaneCloudPageInput) goes to the page's view models.
    /// </summary>
    public partial class FilePaneCloudView : ViewBase, IFilePaneCloudPage
    {
        private readonly FilePaneCloudViewModel _viewModel;
        private readonly CloudDragDropListBoxHelper _dragDrop;
        private readonly System.Func<object, bool> _isCurrentFolderRow;
        private Task<WpfCloudFolder> _folderTask;

        internal FilePaneCloudView(FilePaneView filePaneView, FilePaneViewModel filePaneViewModel, Picker picker, Task<WpfCloudFolder> folderTask, string[] selectItems)
        {
            InitializeComponent();
            _folderTask = folderTask;
            var navigator = new WpfCloudNavigator(picker);
            _viewModel = new FilePaneCloudViewModel(navigator, filePaneViewModel, folderTask, picker, AdjustPaneCursor, selectItems,
                (isAnimated, done, isSlideIn) => SlideAnimation(isAnimated, done, isSlideIn, CloudGrid),
                () => SlideAnimation(true, (sender, e) => { }, true, CloudGrid), OpenAddToZipMenu)
            {
                Dispatcher = Dispatcher,
                FilesSortListBox = filesSortListBox,
                FilesTreeView = FilesTreeView,
                NavigateListBox = NavigateListBox,
                SearchBox = SearchBox,
            };
            _viewModel.InitCloudViewModels();
            DataContext = _viewModel;
            FilesContextMenu.DataContext = _viewModel.ContextMenuViewModel;
            _dragDrop = new CloudDragDropListBoxHelper(_viewModel, this);
            NavigateListBox.Init(_dragDrop);
            filesSortListBox.Init(filePaneView, this, filePaneViewModel.RootContext.Callback, _viewModel.RefreshAction(), _viewModel.DeleteAction(),
                _viewModel.MoveDeleteAction, folder => AddRecentFolder(filePaneViewModel.RootContext.Callback, folder));
            // The hook sets the tree's test of the current folder's row; it stays the tree view model's (InitCloudTreeViewModel).
            _isCurrentFolderRow = FilesTreeView.IsCurrentFolder;
            FilePaneCloudPageInput.Hook(this, filesSortListBox, FilesTreeView);
            Loaded += FilePaneCloudView_Loaded;
        }

        /// <summary>
        /// The first time the page shows, it goes to its folder (the pane's root page when the
        /// folder can't be had).
        /// </summary>
        private void FilePaneCloudView_Loaded(object sender, RoutedEventArgs e)
        {
            Task<WpfCloudFolder> folderTask = _folderTask;
            _folderTask = null;
            if (folderTask == null)
                return;
            folderTask.ContinueWith(folder =>
            {
                if (folder.Status == TaskStatus.RanToCompletion && folder.Result != null)
                    _viewModel.WpfNavigator.NavigateToFolder(folder.Result, null, null, FolderListActionEnum.GotoFolder);
                else
                    _viewModel.RootViewModel.NavigateToFilePaneRootView();
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// A folder the user worked in becomes one of the host's frequent folders.
        /// </summary>
        private static void AddRecentFolder(IWpfCallback callback, WpfCloudFolder folder)
        {
            if (folder == null || folder.Entry == null)
                return;
            Picker picker = folder.Picker;
            callback.FilePaneAddRecentFolder(folder.Entry.Entry == null ? folder.ID : folder.Entry.Entry.Id, folder.Name, System.IntPtr.Zero,
                picker.PickerCreatorId, picker.PickerAuthId, picker.AuthNickName);
        }

        private void OpenAddToZipMenu()
        {
            ContextMenu menu = AddToZipMenu;
            menu.DataContext = _viewModel;
            menu.PlacementTarget = AddToZipDropButton;
            menu.Placement = PlacementMode.Bottom;
            menu.IsOpen = true;
        }

        private static T DataUnder<T>(RoutedEventArgs e) where T : class
        {
            var element = e.OriginalSource as FrameworkElement;
            return element == null ? null : element.DataContext as T;
        }

        void IFilePaneCloudPage.ListSelectionChanged()
        {
            _viewModel.ListViewModel.FilesSortListBoxSelectionChanged();
        }

        /// <summary>
        /// A double click on the list opens the entry under the pointer.
        /// </summary>
        void IFilePaneCloudPage.OpenSelection()
        {
            var element = Mouse.DirectlyOver as FrameworkElement;
            var entry = element == null ? null : element.DataContext as WpfCloudEntry;
            if (entry != null && entry != _viewModel.CurrentFolder)
                _viewModel.ListViewModel.DoubleClickCloudItem(entry);
        }

        /// <summary>
        /// Enter (keep) or Escape on a name box: a tree row's goes to the tree's view model, a list
        /// row's to the menu's EditReturnCommand or EditEscapeCommand (a new folder or file is
        /// made, an entry renamed, or the name dropped).
        /// </summary>
        void IFilePaneCloudPage.EndRename(TextBox editNameTextBox, bool keep)
        {
            FilePaneContextMenuCommandModel commands = _viewModel.ContextMenuViewModel.ViewModelCommands;
            if (editNameTextBox.DataContext is WpfTreeEntry && keep)
                _viewModel.TreeViewModel.EditTextBoxReturnExecuteAction(editNameTextBox.DataContext);
            else if (editNameTextBox.DataContext is WpfTreeEntry)
                _viewModel.TreeViewModel.EditTextBoxEscapeExecuteAction(editNameTextBox);
            else
                (keep ? commands.EditReturnCommand : commands.EditEscapeCommand).Execute(editNameTextBox);
        }

        /// <summary>
        /// A double click or Enter on the tree opens the selected row's folder.
        /// </summary>
        void IFilePaneCloudPage.OpenTreeRow(TreeViewItem item)
        {
            if (item != null)
                _viewModel.TreeViewModel.EnterExecuteActionWithTreeView(item);
        }

        bool IFilePaneCloudPage.IsCurrentFolderRow(object treeRow)
        {
            return _isCurrentFolderRow(treeRow);
        }

        /// <summary>
        /// This version's host pastes a shortcut through its message
        /// (ID_FILEPANE_PASTE_SHORTCUT_FROM_CLIPBOARD), not through the list's Ctrl+V.
        /// </summary>
        void IFilePaneCloudPage.PasteShortcut()
        {
        }

        private void FilesSortListBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var entry = DataUnder<WpfCloudEntry>(e);
            _viewModel.ContextMenuViewModel.ShowOrHideCloudViewMenuItem(filesSortListBox, entry == _viewModel.CurrentFolder ? null : entry);
        }

        /// <summary>
        /// Drops on the list go into the folder row dropped on, else into the folder shown.
        /// </summary>
        private WpfCloudEntry DropTarget(object row)
        {
            var entry = row as WpfCloudEntry;
            return entry is WpfCloudFolder || entry is WpfCloudFile ? entry : _viewModel.CurrentFolder;
        }

        private void FilesSortListBox_DragEnter(object sender, DragEventArgs e)
        {
            _dragDrop.All_DragEnter(sender, e);
        }

        void IFilePaneCloudPage.DragOver(object row, DragEventArgs e)
        {
            _dragDrop.SetDragOverEffects(DropTarget(row), e);
        }

        private void FilesSortListBox_DragLeave(object sender, DragEventArgs e)
        {
            _dragDrop.All_DragLeave(sender, e);
        }

        void IFilePaneCloudPage.Drop(object row, DragEventArgs e)
        {
            _dragDrop.HandleDrop(DropTarget(row), e);
        }

        void IFilePaneCloudPage.ExpandTreeRow(object treeRow)
        {
            var row = treeRow as WpfTreeEntry;
            if (row != null)
                _viewModel.TreeViewModel.ExpandTreeViewItemExecuteAction(row.InnerUIObject, null);
        }

        private void FilesTreeView_Click(object sender, MouseButtonEventArgs e)
        {
            var row = FilesTreeView.SelectedItem as WpfTreeEntry;
            if (row != null)
                _viewModel.TreeViewModel.ClickTreeViewItemExecuteAction(row.InnerUIObject, () => FilesTreeView.Focus());
        }
    }
}
