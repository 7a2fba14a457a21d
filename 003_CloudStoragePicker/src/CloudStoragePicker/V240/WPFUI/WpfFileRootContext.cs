using System;
using CloudStoragePicker.WPFUI;

namespace CloudStoragePicker.V240.WPFUI
{
    /// <summary>
    /// What the file pane's pages share (see WpfFileRootContextBase), with this version's host
    /// callback and the list settings (sort, view, the date column shown). The quick-access opener
    /// (WPFPinManager) reaches the host through it.
    /// </summary>
    public class WpfFileRootContext : CloudStoragePickerPaneUI.WpfFileRootContextBase, IQuickAccessCallback
    {
        public WpfFileRootContext(IntPtr owner, IWpfCallback callback)
            : base(owner)
        {
            Callback = callback;
            IsAscendingSort = true;
            SortPropertyName = SortPropertyName.Name;
            ViewPropertyName = ViewPropertyName.TallRows;
            DefaultColumnsDatePropertyName = TableViewColumnsPropertyName.Column_Date_Modified;
        }

        public IWpfCallback Callback { get; private set; }

        public SortPropertyName SortPropertyName { get; set; }

        public bool IsAscendingSort { get; set; }

        public ViewPropertyName ViewPropertyName { get; set; }

        /// <summary>
        /// The date the list shows and sorts by Time on (modified, created or taken).
        /// </summary>
        public TableViewColumnsPropertyName DefaultColumnsDatePropertyName { get; set; }

        bool IQuickAccessCallback.OnFilePaneOpenByQuickAccess(MenuItemOperation operation, DownloadList list) => Callback.OnFilePaneOpenByQuickAccess(operation, list);

        void IQuickAccessCallback.OnFilePaneOpenPathByQuickAccess(string filePath, bool isFile) => Callback.OnFilePaneOpenPathByQuickAccess(filePath, isFile);

        void IQuickAccessCallback.OnActionPaneOpenInFilePane(string path) => Callback.OnActionPaneOpenInFilePane(path);

        void IQuickAccessCallback.OnFilePaneAddButton(MenuItemOperation operation, DownloadList list) => Callback.OnFilePaneAddButton(operation, list);
    }
}
