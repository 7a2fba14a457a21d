using System;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;

namespace CloudStoragePickerPaneUI.WPFUI.Model
{
    /// <summary>
    /// The WPFUI file pane's shared state (WpfFileRootContextBase) with this version's host
    /// callback and the view the cloud page's list starts in. It opens the root page's pinned
    /// items (WPFPinManager) through the callback: the two quick-access calls this version's host
    /// has no member for (a path inside the opened archive, a file shown in the file pane) reach
    /// no host command.
    /// </summary>
    public class WpfFileRootContext : WpfFileRootContextBase<IWpfCallback, ViewPropertyName>, IQuickAccessCallback
    {
        public WpfFileRootContext(IntPtr owner, IWpfCallback callback) : base(owner, callback)
        {
        }

        bool IQuickAccessCallback.OnFilePaneOpenByQuickAccess(MenuItemOperation operation, DownloadList list) => Callback.OnFilePaneOpenByQuickAccess(operation, list);

        void IQuickAccessCallback.OnFilePaneAddButton(MenuItemOperation operation, DownloadList list) => Callback.OnFilePaneAddButton(operation, list);

        void IQuickAccessCallback.OnFilePaneOpenPathByQuickAccess(string filePath, bool isFile)
        {
        }

        void IQuickAccessCallback.OnActionPaneOpenInFilePane(string path)
        {
        }
    }
}
