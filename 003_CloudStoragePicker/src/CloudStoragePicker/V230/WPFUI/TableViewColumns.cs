namespace CloudStoragePicker.V230.WPFUI
{
    /// <summary>
    /// The table's columns of a file list (V230's and V225's, both on V230's column flags, and
    /// V240's, whose flags are the same numbers) as CloudListViewLayout counts them: the three
    /// dates are its one date column.
    /// </summary>
    public static class TableViewColumns
    {
        public static int LayoutColumns(TableViewColumnsPropertyName columns)
        {
            const TableViewColumnsPropertyName dates = TableViewColumnsPropertyName.Column_Date_Modified
                | TableViewColumnsPropertyName.Column_Date_Created | TableViewColumnsPropertyName.Column_Date_Taken;
            return ((columns & TableViewColumnsPropertyName.Column_CheckBox) != 0 ? 1 : 0) | ((columns & TableViewColumnsPropertyName.Column_Name) != 0 ? 2 : 0)
                | ((columns & TableViewColumnsPropertyName.Column_Type) != 0 ? 4 : 0) | ((columns & dates) != 0 ? 8 : 0)
                | ((columns & TableViewColumnsPropertyName.Column_Size) != 0 ? 16 : 0);
        }
    }
}
