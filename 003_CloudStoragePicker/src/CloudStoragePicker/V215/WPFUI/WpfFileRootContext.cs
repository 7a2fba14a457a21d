using System;

namespace CloudStoragePicker.V215.WPFUI
{
    /// <summary>
    /// What the file pane's pages share: the host's window and callbacks, the pane's state
    /// (expanded, orientation) and the list settings (sort, view, table columns).
    /// </summary>
    public class WpfFileRootContext : WpfFileRootContext<IWpfCallback>
    {
        public WpfFileRootContext(IntPtr owner, IWpfCallback callback)
            : base(owner, callback)
        {
        }
    }

    /// <summary>
    /// The file pane's shared context (the host's window, places and pane state, and the host callback and
    /// view of WpfFileRootContextBase&lt;,&gt;) over a version's host callback (V215's and V220's, both with
    /// V215's list settings).
    /// </summary>
    public class WpfFileRootContext<TCallback> : CloudStoragePickerPaneUI.WpfFileRootContextBase<TCallback, ViewPropertyName>
    {
        public WpfFileRootContext(IntPtr owner, TCallback callback)
            : base(owner, callback)
        {
            IsAscendingSort = true;
            SortPropertyName = SortPropertyName.Name;
            ViewPropertyName = ViewPropertyName.TallRows;
            ColumnsPropertyName = TableViewColumnsPropertyName.Column_CheckBox | TableViewColumnsPropertyName.Column_Name
                | TableViewColumnsPropertyName.Column_Type | TableViewColumnsPropertyName.Column_Modified | TableViewColumnsPropertyName.Column_Size;
        }

        public SortPropertyName SortPropertyName { get; set; }

        public bool IsAscendingSort { get; set; }

        public TableViewColumnsPropertyName ColumnsPropertyName { get; set; }
    }
}
