using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePicker.V230.WPFUI.Model;
using CloudStoragePicker.V230.WPFUI.ViewModel;
using CloudStorageService;

namespace CloudStoragePicker.V230.WPFUI.View
{
    /// <summary>
    /// The file pane's cloud page: a folder of a place, with its tree, its breadcrumb and history,
    /// and the list of its entries (views, sort, the context menu's actions, drag and drop).
    /// </summary>
    public partial class FilePaneCloudView : ViewBase
    {
        public FilePaneCloudView()
        {
            InitializeComponent();
        }

        private FilePaneCloudViewModel ViewModel
        {
            get { return (FilePaneCloudViewModel)DataContext; }
        }

        /// <summary>
        /// Makes the page's view model for the folder of the place, hands it the page's list and
        /// tree, and lists the folder (selecting the entries of the ids).
        /// </summary>
        public void InitDataContext(FilePaneViewModel filePaneViewModel, FilePaneView filePaneView, Picker picker, IPickerFolder folder, string[] selectIds)
        {
            var rootContext = filePaneViewModel.RootContext;
            var viewModel = new FilePaneCloudViewModel(filePaneViewModel, Task.FromResult(new WpfCloudFolder(folder)), picker, AdjustPaneCursor, selectIds,
                (isAnimated, navigate, slideIn) => SlideAnimation(isAnimated, navigate, slideIn, CloudGrid),
                () => SlideAnimation(true, (sender, e) => { }, true, CloudGrid)) { Dispatcher = Dispatcher };
            viewModel.FilesSortListBox = FilesSortListBox;
            viewModel.FilesTreeView = FilesTreeView;
            FilesTreeView.IsCurrentFolder = row => viewModel.CurrentFolder != null && ((WpfTreeEntry)row).InnerUIObject.ID == viewModel.CurrentFolder.ID;
            FilesTreeView.IsRowOf = (row, rowFolder) => ((WpfTreeEntry)row).InnerUIObject.ID == ((WpfCloudFolder)rowFolder).ID;
            FilesSortListBox.Tag = viewModel;
            FilesSortListBox.Init(filePaneView, this, rootContext.Callback, viewModel.RefreshAction(), viewModel.DeleteAction(), viewModel.MoveDeleteAction,
                recent => rootContext.Callback.FilePaneAddRecentFolder(recent.Entry.Id, recent.Name, System.IntPtr.Zero, recent.Picker.PickerCreatorId, recent.Picker.PickerAuthId, recent.Picker.AuthNickName));
            DataContext = viewModel;
            viewModel.ViewByExcuteAction(rootContext.ViewPropertyName);
            viewModel.InitFolderContext().IgnoreExceptions();
        }

        private void FilesSortListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (((DependencyObject)e.OriginalSource).FindSelfOrAncestor<ListViewItem>() != null)
                ViewModel.OpenExecuteAction();
        }

        /// <summary>
        /// An entry's name edited in place is taken when it loses the focus.
        /// </summary>
        private void Item_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;
            var entry = ((FrameworkElement)sender).DataContext as WpfCloudEntry;
            if (textBox != null && entry != null && entry.IsEditingNameMode)
                ViewModel.EditTextBoxReturnExecuteAction(entry, textBox.Text);
        }

        private void FilesSortListBox_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = FilePaneDropTarget.Effects(e, ViewModel.CurrentFolder == null ? null : ViewModel.CurrentFolder.PickerFolder);
            e.Handled = true;
        }

        private void FilesSortListBox_Drop(object sender, DragEventArgs e)
        {
            var row = ((DependencyObject)e.OriginalSource).FindSelfOrAncestor<ListViewItem>();
            ViewModel.DropToFolder(row == null ? null : row.DataContext as WpfCloudFolder, e);
            e.Handled = true;
        }

        /// <summary>
        /// A tree row opened: its folder is listed, so the row shows its folders.
        /// </summary>
        private void FilesTreeView_Expanded(object sender, RoutedEventArgs e)
        {
            var row = e.OriginalSource as TreeViewItem;
            var folder = row == null ? null : ViewModel.TreeFolder(row.DataContext as WpfTreeEntry);
            if (folder != null && !folder.IsListed)
                folder.ListAsync(ViewModel.Owner, System.Threading.CancellationToken.None).ContinueWith(task => WpfDataManager.Instance.UpdateEntry(folder),
                    System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// A tree row chosen: the page shows its folder.
        /// </summary>
        private void FilesTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var folder = ViewModel.TreeFolder(e.NewValue as WpfTreeEntry);
            if (folder != null && (ViewModel.CurrentFolder == null || folder.ID != ViewModel.CurrentFolder.ID))
                ViewModel.NavigateToFolder(folder);
        }
    }
}
