using System;
using System.Windows.Controls;
using CloudStoragePicker;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// The V250/WPFUI cloud page's file list's layout: shown as tall rows, a table or icons, the
    /// table with the columns the user chose (the version's TableViewColumnsPropertyName flags,
    /// the same numbers in both: check box 1, name 2, type 4, size 8, date modified 32). The
    /// version's CloudListViewControl keeps one.
    /// </summary>
    public sealed class CloudListViewColumns<TViewProperty, TColumns>
        where TViewProperty : struct, Enum
        where TColumns : struct, Enum
    {
        private const int CheckBox = 1, Name = 2, Type = 4, Size = 8, DateModified = 32;

        private int _view;
        private int _columns = Name | Type | Size | DateModified;

        public void ChangeView(ListView list, TViewProperty view)
        {
            _view = Convert.ToInt32(view);
            CloudListViewLayout.ChangeView(list, _view, LayoutColumns(_columns));
        }

        public void ShowColumn(ListView list, TColumns column, bool isShow)
        {
            _columns = isShow ? _columns | Convert.ToInt32(column) : _columns & ~Convert.ToInt32(column);
            CloudListViewLayout.ChangeView(list, _view, LayoutColumns(_columns));
        }

        /// <summary>
        /// The shared list layout's column flags (check box 1, name 2, type 4, date modified 8,
        /// size 16) of the version's.
        /// </summary>
        private static int LayoutColumns(int columns)
        {
            int layout = 0;
            if ((columns & CheckBox) != 0) layout |= 1;
            if ((columns & Name) != 0) layout |= 2;
            if ((columns & Type) != 0) layout |= 4;
            if ((columns & DateModified) != 0) layout |= 8;
            if ((columns & Size) != 0) layout |= 16;
            return layout;
        }
    }
}
