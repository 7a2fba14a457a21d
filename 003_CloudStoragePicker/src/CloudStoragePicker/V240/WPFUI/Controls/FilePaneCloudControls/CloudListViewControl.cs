using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace CloudStoragePicker.V240.WPFUI.Controls.FilePaneCloudControls
{
    /// <summary>
    /// The file list of the 2.40 folder page: CloudPaneListView in the page's view (tall rows,
    /// table, icons; CloudListViewLayout draws them) with the table's columns (this version's
    /// TableViewColumnsPropertyName flags; the date column shows the date the pane is set to),
    /// scrolled by FilePaneCloudContextMenuScrollViewer (the table's header row on top).
    /// </summary>
    public class CloudListViewControl : CloudPaneListView
    {
        private const TableViewColumnsPropertyName DateColumns = TableViewColumnsPropertyName.Column_Date_Modified
            | TableViewColumnsPropertyName.Column_Date_Created | TableViewColumnsPropertyName.Column_Date_Taken;

        private ViewPropertyName _view;

        public CloudListViewControl()
        {
            Columns = TableViewColumnsPropertyName.Column_Name | TableViewColumnsPropertyName.Column_Type
                | TableViewColumnsPropertyName.Column_Size | TableViewColumnsPropertyName.Column_Date_Modified;
            var viewer = new FrameworkElementFactory(typeof(FilePaneCloudContextMenuScrollViewer));
            viewer.SetValue(FocusableProperty, false);
            viewer.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            Template = new ControlTemplate(typeof(CloudListViewControl)) { VisualTree = viewer };
        }

        /// <summary>
        /// The table's columns shown.
        /// </summary>
        public TableViewColumnsPropertyName Columns { get; private set; }

        public void ChangeView(ViewPropertyName view)
        {
            _view = view;
            CloudListViewLayout.ChangeView(this, (int)view, V230.WPFUI.TableViewColumns.LayoutColumns((V230.WPFUI.TableViewColumnsPropertyName)Columns));
            var viewer = VisualTreeHelperUtils.FindVisualChild<FilePaneCloudContextMenuScrollViewer>(this, null);
            if (viewer != null && view == ViewPropertyName.Table)
                viewer.SetResourceReference(StyleProperty, GridView.GridViewScrollViewerStyleKey);
            else if (viewer != null)
                viewer.ClearValue(StyleProperty);
        }

        /// <summary>
        /// Shows or hides a column of the table; a date column takes the place of the one shown.
        /// </summary>
        public void ShowColumn(TableViewColumnsPropertyName column, bool isShow)
        {
            TableViewColumnsPropertyName columns = (column & DateColumns) != 0 && isShow ? Columns & ~DateColumns : Columns;
            Columns = isShow ? columns | column : columns & ~column;
            if (_view == ViewPropertyName.Table)
                ChangeView(_view);
        }

        /// <summary>
        /// The folder page's view model (the page the list is on).
        /// </summary>
        public ViewModel.FilePane.IFilePaneCloudViewModel CloudViewModel
        {
            get { return PageViewModel as ViewModel.FilePane.IFilePaneCloudViewModel; }
        }

        public new bool SetSelectedItems(IEnumerable selectedItems)
        {
            return base.SetSelectedItems(selectedItems);
        }
    }
}
