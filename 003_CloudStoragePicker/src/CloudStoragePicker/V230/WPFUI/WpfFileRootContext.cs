using System;
using System.Collections.Generic;

namespace CloudStoragePicker.V230.WPFUI
{
    /// <summary>
    /// What the file pane's pages share: besides the shared part (the host's window, the places,
    /// the pane's state, the host's callbacks, the list's view, the loading of the places), the
    /// list settings (sort, columns, the date column shown). V225's context is the same over V225's
    /// callback.
    /// </summary>
    public class WpfFileRootContext<TCallback> : CloudStoragePickerPaneUI.WpfFileRootContextBase<TCallback, ViewPropertyName>
    {
        private readonly Dictionary<string, string> _previewItemCache = new Dictionary<string, string>(); // entry id: the local copy a preview saved

        public WpfFileRootContext(IntPtr owner, TCallback callback)
            : base(owner, callback)
        {
            IsAscendingSort = true;
            SortPropertyName = SortPropertyName.Name;
            ViewPropertyName = ViewPropertyName.TallRows;
            ColumnsPropertyName = TableViewColumnsPropertyName.Column_CheckBox | TableViewColumnsPropertyName.Column_Name
                | TableViewColumnsPropertyName.Column_Type | TableViewColumnsPropertyName.Column_Date_Modified | TableViewColumnsPropertyName.Column_Size;
            DefaultColumnsDatePropertyName = TableViewColumnsPropertyName.Column_Date_Modified;
        }

        public SortPropertyName SortPropertyName { get; set; }

        public bool IsAscendingSort { get; set; }

        public TableViewColumnsPropertyName ColumnsPropertyName { get; set; }

        /// <summary>
        /// The date the list shows and sorts by Time on (modified, created or taken).
        /// </summary>
        public TableViewColumnsPropertyName DefaultColumnsDatePropertyName { get; set; }

        /// <summary>
        /// Keeps the local copy a preview saved: under the entry's id when it replaced the entry
        /// (same name), under the new entry's id when it was saved as a new file.
        /// </summary>
        public void AddFileToPreviewItemCache(bool isSameName, string path, string entryId, string name)
        {
            _previewItemCache[entryId] = path;
        }
    }

    public class WpfFileRootContext : WpfFileRootContext<IWpfCallback>
    {
        public WpfFileRootContext(IntPtr owner, IWpfCallback callback)
            : base(owner, callback)
        {
        }
    }
}
