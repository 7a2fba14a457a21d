using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CloudStoragePicker
{
    /// <summary>
    /// What a file pane's cloud page does on the user's input, as each version's page view model
    /// does it (through its command model where it has one).
    /// </summary>
    public interface IFilePaneCloudPage
    {
        void ListSelectionChanged();

        /// <summary>
        /// A double click or Enter on the list.
        /// </summary>
        void OpenSelection();

        /// <summary>
        /// Enter (keep) or Escape on the box of a rename in the list or the tree.
        /// </summary>
        void EndRename(TextBox editNameTextBox, bool keep);

        void OpenTreeRow(TreeViewItem item);

        void ExpandTreeRow(object treeRow);

        bool IsCurrentFolderRow(object treeRow);

        /// <summary>
        /// Ctrl+V on the list.
        /// </summary>
        void PasteShortcut();

        /// <summary>
        /// A drag over, or a drop on, the list: on a folder's row, else on the folder shown.
        /// </summary>
        void DragOver(object row, DragEventArgs e);

        void Drop(object row, DragEventArgs e);
    }

    /// <summary>
    /// Hands a cloud page's list and tree input on to its view model: double click and Enter open,
    /// the rename boxes (named "EditNameTextBox") end with Enter or Escape (and with the focus
    /// leaving a list row's), Ctrl+V pastes a shortcut, tree rows open and list their folders as
    /// they expand, and files dragged on the list or its folder rows are dropped there.
    /// </summary>
    public static class FilePaneCloudPageInput
    {
        public static void Hook(IFilePaneCloudPage page, ListView list, CloudTreeViewControl tree)
        {
            list.SelectionChanged += (sender, e) => page.ListSelectionChanged();
            list.MouseDoubleClick += (sender, e) => page.OpenSelection();
            list.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control && !(e.OriginalSource is TextBox))
                {
                    page.PasteShortcut();
                    e.Handled = true;
                }
                else
                    EndRenameOnKey(page, e);
            };
            list.LostKeyboardFocus += (sender, e) =>
            {
                var box = RenameBox(e.OriginalSource);
                if (box != null && box.IsVisible)
                    page.EndRename(box, true);
            };
            list.DragOver += (sender, e) => page.DragOver(Row(e), e);
            list.Drop += (sender, e) => page.Drop(Row(e), e);

            tree.IsCurrentFolder = page.IsCurrentFolderRow;
            tree.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler((sender, e) => page.ExpandTreeRow(((FrameworkElement)e.OriginalSource).DataContext)));
            tree.MouseDoubleClick += (sender, e) => page.OpenTreeRow(tree.SelectedItemContainer);
            tree.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter && RenameBox(e.OriginalSource) == null)
                {
                    page.OpenTreeRow(tree.SelectedItemContainer);
                    e.Handled = true;
                }
                else
                    EndRenameOnKey(page, e);
            };
        }

        private static void EndRenameOnKey(IFilePaneCloudPage page, KeyEventArgs e)
        {
            var box = RenameBox(e.OriginalSource);
            if (box == null || (e.Key != Key.Enter && e.Key != Key.Escape))
                return;
            page.EndRename(box, e.Key == Key.Enter);
            e.Handled = true;
        }

        private static TextBox RenameBox(object source)
        {
            var box = source as TextBox;
            return box != null && box.Name == "EditNameTextBox" ? box : null;
        }

        /// <summary>
        /// The data of the list row under the pointer; null over no row.
        /// </summary>
        private static object Row(DragEventArgs e)
        {
            var row = VisualTreeHelperUtils.FindSelfOrAncestor<ListViewItem>(e.OriginalSource as DependencyObject);
            return row == null ? null : row.DataContext;
        }
    }
}
