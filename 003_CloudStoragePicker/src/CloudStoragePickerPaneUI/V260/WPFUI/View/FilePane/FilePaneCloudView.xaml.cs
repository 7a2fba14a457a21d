/*
 * Code-behind for the cloud page. On its first usable Loaded event it hands its list, breadcrumb
 * and search box to the view model, wires the list's drag and drop through one
 * CloudDragDropListBoxHelper, and starts the model. The other handlers turn clicks, double clicks,
 * selection changes and tree expansion into calls on FilePaneCloudViewModel, which they read from
 * DataContext at each call.
 */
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
        public FilePaneCloudView(FilePaneView filePaneView)
        {
            InitializeComponent();
            // Loaded can fire again each time the page is shown, so Start guards against running
            // twice.
            Loaded += (sender, e) => Start(filePaneView);
        }

        internal FilePaneCloudViewModel ViewModel => DataContext as FilePaneCloudViewModel;

        /// <summary>
        /// Once loaded (the first time), the page hands its parts to its model and opens its folder.
        /// </summary>
        private void Start(FilePaneView filePaneView)
        {
            var model = ViewModel;
            // A set FilesSortListBox marks the page as started, so a later Loaded does not attach
            // the drag handlers a second time. If there is no model yet, nothing is wired and the
            // next Loaded tries again.
            if (model == null || model.FilesSortListBox != null)
                return;
            model.Dispatcher = Dispatcher;
            model.FilesSortListBox = filesSortListBox;
            model.NavigateListBox = NavigateListBox;
            model.SearchBox = SearchBox;
            // The filter-delete callback ignores its included and excluded lists and just
            // refreshes; the last callback adds the shown folder to recent.
            filesSortListBox.Init(filePaneView, this, model.RootContext.Callback, model.RefreshExecuteAction, model.DeleteExecuteAction,
                (included, excluded) => model.RefreshExecuteAction(), folder => filesSortListBox.AddCurrentFolderToRecent());
            // One helper serves both the breadcrumb and the list, so drops on either go through
            // the same model.
            var drops = new CloudDragDropListBoxHelper(model, this);
            NavigateListBox.Init(drops);
            filesSortListBox.AllowDrop = true;
            filesSortListBox.DragEnter += drops.All_DragEnter;
            filesSortListBox.DragLeave += drops.All_DragLeave;
            // DragOver and Drop resolve the target for each event, so the effect follows the row
            // under the pointer.
            filesSortListBox.DragOver += (s, args) => drops.SetDragOverEffects(DropTarget(args), args);
            filesSortListBox.Drop += (s, args) => drops.HandleDrop(DropTarget(args), args);
            model.Start();
        }

        /// <summary>
        /// A drop on a row goes to that entry (a folder, a zip, a shortcut), elsewhere to the folder shown.
        /// </summary>
        private WpfCloudEntry DropTarget(DragEventArgs e)
        {
            // Finds the row holding the element under the pointer; a drop on empty list space has
            // no row.
            var row = VisualTreeHelperUtils.FindSelfOrAncestor<ListViewItem>(e.OriginalSource as DependencyObject);
            // Falls back to the folder shown when there is no row or the row's item is not a
            // WpfCloudEntry; the result is null if the list shows no folder.
            return (row == null ? null : row.DataContext as WpfCloudEntry) ?? filesSortListBox.DataContext as WpfCloudFolder;
        }

        private void ExpandButton_Click(object sender, RoutedEventArgs e)
        {
            // Both buttons go to the command together as one object array parameter.
            ViewModel.ViewModelCommands.ExpandPaneCommand.Execute(new object[] { CollapsedButton, ExpandButton });
        }

        private void Crumb_Click(object sender, RoutedEventArgs e)
        {
            // Each crumb's DataContext is its navigate entry; anything else is passed on as null.
            ViewModel.ClickNavigateItemExecuteAction(((FrameworkElement)sender).DataContext as WpfNavigateEntry);
        }

        private void FilesSortListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The selected item decides, not where the double click landed; with no selected entry
            // nothing opens.
            if (filesSortListBox.SelectedItem is WpfCloudEntry)
                ViewModel.OpenExecuteAction();
        }

        private void FilesSortListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.FilesSortListBoxSelectionChanged();
        }

        private void FilesTreeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Acts on the tree's selected node at mouse-up, which may be the node selected earlier
            // if the click missed a node.
            ViewModel.ClickTreeEntry(FilesTreeView.SelectedItem as WpfTreeEntry);
        }

        private void FilesTreeView_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanded bubbles up from any node, so the expanded item is taken from
            // OriginalSource; if it is not a TreeViewItem, null is passed.
            var item = e.OriginalSource as TreeViewItem;
            ViewModel.ExpandTreeEntry(item == null ? null : item.DataContext as WpfTreeEntry);
        }

        /// <summary>
        /// The toolbar buttons each map to one model action with no checks here.
        /// </summary>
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
