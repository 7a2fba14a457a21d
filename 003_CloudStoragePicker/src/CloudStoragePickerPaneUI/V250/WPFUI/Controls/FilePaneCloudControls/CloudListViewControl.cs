using CloudStoragePicker;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls.FilePaneCloudControls
{
    /// <summary>
    /// The cloud page's file list: the pane's list (CloudPaneListView) shown as tall rows, a table
    /// or icons, the table with the columns the user chose (TableViewColumnsPropertyName flags).
    /// </summary>
    public class CloudListViewControl : CloudPaneListView
    {
        public CloudListViewControl()
        {
            Columns = TableViewColumnsPropertyName.Column_Name | TableViewColumnsPropertyName.Column_Type | TableViewColumnsPropertyName.Column_Size | TableViewColumnsPropertyName.Column_Date_Modified;
        }

        public ViewPropertyName ViewProperty { get; private set; }

        public TableViewColumnsPropertyName Columns { get; private set; }

        public void ChangeView(ViewPropertyName view)
        {
            ViewProperty = view;
            CloudListViewLayout.ChangeView(this, (int)view, LayoutColumns(Columns));
        }

        public void ShowColumn(TableViewColumnsPropertyName column, bool isShow)
        {
            Columns = isShow ? Columns | column : Columns & ~column;
            CloudListViewLayout.ChangeView(this, (int)ViewProperty, LayoutColumns(Columns));
        }

        /// <summary>
        /// The shared list layout's column flags (check box 1, name 2, type 4, date modified 8,
        /// size 16) of this version's.
        /// </summary>
        private static int LayoutColumns(TableViewColumnsPropertyName columns)
        {
            int layout = 0;
            if ((columns & TableViewColumnsPropertyName.Column_CheckBox) != 0) layout |= 1;
            if ((columns & TableViewColumnsPropertyName.Column_Name) != 0) layout |= 2;
            if ((columns & TableViewColumnsPropertyName.Column_Type) != 0) layout |= 4;
            if ((columns & TableViewColumnsPropertyName.Column_Date_Modified) != 0) layout |= 8;
            if ((columns & TableViewColumnsPropertyName.Column_Size) != 0) layout |= 16;
            return layout;
        }
    }
}
