using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace CloudStoragePicker
{
    public partial class CloudTreeViewControl
    {
        /// <summary>
        /// Whether a row (its data item) stands for a folder of the page (the row's item, the
        /// folder); the page sets it.
        /// </summary>
        public Func<object, object, bool> IsRowOf { get; set; }

        /// <summary>
        /// Expands the rows of a chain of folders (top folder first) down to its last folder, as
        /// far as the tree has their rows.
        /// </summary>
        public void SetAllExpandItems<T>(IList<T> folders)
        {
            if (IsRowOf == null)
                return;
            ItemsControl parent = this;
            foreach (var folder in folders)
            {
                TreeViewItem row = null;
                foreach (var data in parent.Items)
                {
                    var container = parent.ItemContainerGenerator.ContainerFromItem(data) as TreeViewItem;
                    if (container != null && IsRowOf(data, folder))
                    {
                        row = container;
                        break;
                    }
                }
                if (row == null)
                    return;
                row.IsExpanded = true;
                row.UpdateLayout();
                parent = row;
            }
        }
    }
}
