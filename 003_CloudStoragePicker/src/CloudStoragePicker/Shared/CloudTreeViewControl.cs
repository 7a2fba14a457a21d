using System;
using System.Windows.Controls;

namespace CloudStoragePicker
{
    /// <summary>
    /// The folder tree of a pane's cloud page. The page tells it which row stands for the folder
    /// the page shows (IsCurrentFolder, given the row's data item); SelectCurrentFolderInTreeView
    /// selects that row and brings it into view.
    /// </summary>
    public partial class CloudTreeViewControl : TreeView
    {
        public Func<object, bool> IsCurrentFolder { get; set; }

        /// <summary>
        /// The index of the selected row among the top rows (-1 when none of them is selected);
        /// setting it selects that top row.
        /// </summary>
        public int SelectedIndex
        {
            get { return Items.IndexOf(SelectedItem); }
            set
            {
                var container = value < 0 || value >= Items.Count ? null : ItemContainerGenerator.ContainerFromIndex(value) as TreeViewItem;
                if (container != null)
                    container.IsSelected = true;
            }
        }

        /// <summary>
        /// The row of the selected item (what the tree's context menu acts on); null when none
        /// is selected or its row is not shown.
        /// </summary>
        public TreeViewItem SelectedItemContainer
        {
            get { return SelectedItem == null ? null : FindContainer(this, SelectedItem); }
        }

        private static TreeViewItem FindContainer(ItemsControl parent, object data)
        {
            var container = parent.ItemContainerGenerator.ContainerFromItem(data) as TreeViewItem;
            if (container != null)
                return container;
            foreach (var item in parent.Items)
            {
                var child = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (child != null && (container = FindContainer(child, data)) != null)
                    return container;
            }
            return null;
        }

        /// <summary>
        /// Selects the current folder's row among the shown rows; with includeUnExpanded also in
        /// collapsed branches, which are expanded on the way to it (and left collapsed where it is
        /// not). False when the tree has no such row.
        /// </summary>
        public bool SelectCurrentFolderInTreeView(bool includeUnExpanded)
        {
            if (IsCurrentFolder == null)
                return false;
            var item = Find(this, includeUnExpanded);
            if (item == null)
                return false;
            item.IsSelected = true;
            item.BringIntoView();
            return true;
        }

        private TreeViewItem Find(ItemsControl parent, bool includeUnExpanded)
        {
            foreach (var data in parent.Items)
            {
                var container = parent.ItemContainerGenerator.ContainerFromItem(data) as TreeViewItem;
                if (container == null)
                    continue;
                if (IsCurrentFolder(data))
                    return container;
                bool wasExpanded = container.IsExpanded;
                if (!wasExpanded && !includeUnExpanded)
                    continue;
                container.IsExpanded = true;
                container.UpdateLayout();
                var found = Find(container, includeUnExpanded);
                if (found != null)
                    return found;
                container.IsExpanded = wasExpanded;
            }
            return null;
        }
    }
}
