using System;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;
using ViewPropertyName = CloudStoragePickerPaneUI.V250.WPFUI.ViewPropertyName;

namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    /// <summary>
    /// What the file pane's pages share (see WpfFileRootContextBase), with this version's host
    /// callback and the list view the cloud page shows.
    /// </summary>
    public class WpfFileRootContext : WpfFileRootContextBase<IWpfCallback, ViewPropertyName>, IQuickAccessCallback
    {
        public WpfFileRootContext(IntPtr owner, IWpfCallback callback)
            : base(owner, callback)
        {
        }

        bool IQuickAccessCallback.OnFilePaneOpenByQuickAccess(MenuItemOperation operation, DownloadList list) => Callback.OnFilePaneOpenByQuickAccess(operation, list);

        void IQuickAccessCallback.OnFilePaneOpenPathByQuickAccess(string filePath, bool isFile) => Callback.OnFilePaneOpenPathByQuickAccess(filePath, isFile);

        void IQuickAccessCallback.OnActionPaneOpenInFilePane(string path) => Callback.OnActionPaneOpenInFilePane(path);

        void IQuickAccessCallback.OnFilePaneAddButton(MenuItemOperation operation, DownloadList list) => Callback.OnFilePaneAddButton(operation, list);
    }
}
