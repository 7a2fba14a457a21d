using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// Base of the V250 and WPFUI cloud pages (their FilePaneCloudView, its XAML's root): the
    /// handlers of the page's XAML, on the page model it shows (IFilePaneCloudPage). Once loaded
    /// the first time, the version's page hands its list, breadcrumb, search box and tree to its
    /// model (Open), which then opens its folder.
    /// </summary>
    public abstract class FilePaneCloudViewBase : Page
    {
        private IFilePaneCloudPage Model
        {
            get { return DataContext as IFilePaneCloudPage; }
        }

        protected abstract void Open();

        protected void FilePaneCloudView_Loaded(object sender, RoutedEventArgs e)
        {
            var model = Model;
            if (model == null || model.IsOpen)
                return;
            model.Dispatcher = Dispatcher;
            Open();
            model.Start();
        }

        protected void FilePaneCloudView_Unloaded(object sender, RoutedEventArgs e)
        {
            var model = Model;
            if (model != null)
                model.EnableSystemWatcher(false);
        }

        protected void ExpandButton_Click(object sender, RoutedEventArgs e)
        {
            var collapsedButton = FindName("CollapsedButton") as Button;
            var expandButton = FindName("ExpandButton") as Button;
            if (collapsedButton != null && expandButton != null)
                Model.ExpandPaneExecuteAction(collapsedButton, expandButton);
        }

        protected void Crumb_Click(object sender, RoutedEventArgs e)
        {
            Model.ClickCrumb(((FrameworkElement)sender).DataContext);
        }

        protected void FilesSortListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Model.OpenItem(((ListBox)sender).SelectedItem);
        }

        protected void FilesSortListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Model.FilesSortListBoxSelectionChanged();
        }

        protected void FilesSortListBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var model = Model;
            model.ShowMenuFor(((ListBox)sender).SelectedItem);
            model.IsContextMenuOpen = true;
        }

        protected void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            Model.OnClosed(sender, e);
        }

        protected void FilesTreeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var entry = ((TreeView)sender).SelectedItem as ICloudTreeEntry;
            if (entry != null)
                Model.ClickTreeViewItemExecuteAction(entry.InnerUIObject, null);
        }

        protected void FilesTreeView_Expanded(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as TreeViewItem;
            var entry = item == null ? null : item.DataContext as ICloudTreeEntry;
            if (entry != null)
                Model.ExpandTreeViewItemExecuteAction(entry.InnerUIObject, null);
        }
    }

    /// <summary>
    /// A cloud page's model (FilePaneCloudViewModelCore) as its view (FilePaneCloudViewBase)
    /// calls it; the items are the list's, breadcrumb's and tree's rows.
    /// </summary>
    public interface IFilePaneCloudPage
    {
        Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Whether the page's view has handed it its parts.
        /// </summary>
        bool IsOpen { get; }

        bool IsContextMenuOpen { get; set; }

        void Start();

        void EnableSystemWatcher(bool enable);

        void ExpandPaneExecuteAction(Button collapsedButton, Button expandButton);

        void ClickCrumb(object item);

        void OpenItem(object item);

        void FilesSortListBoxSelectionChanged();

        void ShowMenuFor(object item);

        void OnClosed(object sender, RoutedEventArgs e);

        void ClickTreeViewItemExecuteAction(UIObject folder, Action reSetTreeViewFocusAction);

        void ExpandTreeViewItemExecuteAction(UIObject folder, Action preSetSelectedItem);
    }
}
