using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePicker.V220.WPFUI.Controls.FilePaneCloudControls;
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
        private FilePaneCloudViewModel _viewModel;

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
            _viewModel = new FilePaneCloudViewModel(filePaneViewModel, Task.FromResult(new WpfCloudFolder(folder)), picker,
                AdjustPaneCursor, initSelectItems, BackAnimation, EnterFolderAnimation, () => { });
            _viewModel.Dispatcher = Dispatcher;
            _viewModel.FilesSortListBox = filesSortListBox;
            _viewModel.FilesTreeView = filesTreeView;
            _viewModel.NavigateListBox = NavigateListBox;
            filesSortListBox.InitView(filePaneViewModel.RootContext.ViewPropertyName, filePaneViewModel.RootContext.ColumnsPropertyName);
            filesSortListBox.Init(_viewModel.RefreshExecuteAction, _viewModel.DeleteExecuteActionWithListView);
            filesTreeView.IsCurrentFolder = row => row is WpfTreeEntry && ((WpfTreeEntry)row).InnerUIObject == _viewModel.CurrentFolder;
            FilesContextMenu.DataContext = _viewModel;
            FilesContextMenu.Tag = this;
            filesTreeView.ContextMenu.DataContext = _viewModel;
            DataContext = _viewModel;

            filesSortListBox.SelectionChanged += (sender, e) => _viewModel.FilesSortListBoxSelectionChanged(filesSortListBox);
            filesSortListBox.MouseDoubleClick += (sender, e) => Execute(_viewModel.ViewModelCommands.FilesListBoxEnterCommand, null);
            filesSortListBox.PreviewKeyDown += FilesSortListBox_PreviewKeyDown;
            filesSortListBox.LostKeyboardFocus += FilesSortListBox_LostKeyboardFocus;
            filesSortListBox.DragEnter += (sender, e) => DragDropHelper.All_DragEnter(sender, e);
            filesSortListBox.DragLeave += (sender, e) => DragDropHelper.All_DragLeave(sender, e);
            filesSortListBox.DragOver += (sender, e) => DragDropHelper.SetDragOverEffects(DropTarget(e), e);
            filesSortListBox.Drop += (sender, e) => DragDropHelper.HandleDrop(DropTarget(e), e);
            filesTreeView.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler((sender, e) =>
                _viewModel.ExpandTreeEntry(((FrameworkElement)e.OriginalSource).DataContext as WpfTreeEntry)));
            filesTreeView.PreviewKeyDown += FilesTreeView_PreviewKeyDown;
            filesTreeView.MouseDoubleClick += (sender, e) => Execute(_viewModel.ViewModelCommands.TreeViewEnterCommand, filesTreeView.SelectedItemContainer);
            filesTreeView.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                    Execute(_viewModel.ViewModelCommands.TreeViewEnterCommand, filesTreeView.SelectedItemContainer);
            };

            _viewModel.InitFolderContext();
        }

        private CloudDragDropListBoxHelper DragDropHelper
        {
            get { return new CloudDragDropListBoxHelper(_viewModel, this); }
        }

        /// <summary>
        /// The folder row under the pointer, else the folder the page shows.
        /// </summary>
        private WpfCloudEntry DropTarget(DragEventArgs e)
        {
            var row = VisualTreeHelperUtils.FindSelfOrAncestor<ListViewItem>(e.OriginalSource as DependencyObject);
            return (row == null ? null : row.DataContext as WpfCloudFolder) ?? _viewModel.CurrentFolder;
        }

        /// <summary>
        /// Enter ends a rename in the tree (the name typed is the folder's Name by now), Escape
        /// cancels it.
        /// </summary>
        private void FilesTreeView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;
            var treeEntry = textBox == null || textBox.Name != "EditNameTextBox" ? null : textBox.DataContext as WpfTreeEntry;
            if (treeEntry == null || (e.Key != Key.Enter && e.Key != Key.Escape))
                return;
            var folder = treeEntry.InnerUIObject as WpfCloudFolder;
            if (e.Key == Key.Enter)
                Execute(_viewModel.ViewModelCommands.EditTextBoxReturnCommand, new DataResource { BindingTarget = treeEntry });
            else if (folder != null && folder.Entry != null)
            {
                treeEntry.IsEditingNameMode = false;
                folder.Name = folder.Entry.Name;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Enter ends a rename in the list (the name typed is the row's Name by now), Escape
        /// cancels it; Ctrl+V pastes a shortcut a cloud entry left on the clipboard.
        /// </summary>
        private void FilesSortListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control && !(e.OriginalSource is TextBox))
            {
                _viewModel.PasteShortcutFromClipboard();
                e.Handled = true;
                return;
            }
            var textBox = e.OriginalSource as TextBox;
            if (textBox == null || textBox.Name != "EditNameTextBox")
                return;
            if (e.Key == Key.Enter)
                Execute(_viewModel.ViewModelCommands.EditTextBoxReturnCommand, new DataResource { BindingTarget = textBox.DataContext });
            else if (e.Key == Key.Escape)
                Execute(_viewModel.ViewModelCommands.EditTextBoxEscapeCommand, new DataResource { BindingTarget = textBox });
            else
                return;
            e.Handled = true;
        }

        private void FilesSortListBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;
            if (textBox != null && textBox.Name == "EditNameTextBox" && textBox.IsVisible)
                Execute(_viewModel.ViewModelCommands.EditTextBoxReturnCommand, new DataResource { BindingTarget = textBox.DataContext });
        }

        private static void Execute(ICommand command, object parameter)
        {
            if (command.CanExecute(parameter))
                command.Execute(parameter);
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
