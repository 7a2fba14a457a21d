using System;
using CloudStoragePicker.WPFUI;
using CloudStoragePicker.V240.WPFUI;

namespace MiveRa
{
    // The V240 interface members this copy of the glue predates (those the same in every
    // version are DrateNex.DeclinedPaneCallbacks'). No host command id for them stands
    // in any copy of the module, so no message is sent: each call is declined, as the glue's own
    // DrateNex.CloudCallback.OnPickerRecentFilesAction declines the recent-files action.
    partial class WpfCallbackV240 : DeclinedPaneCallbacks
    {
        public void OnFilePaneRecentFilesAction(MenuItemOperation operation, string mruItemName) { }
        public void OnActionPaneOpenInFilePane(string path) { }
        public bool OnFilePaneGroupRename(RenameList list) { return false; }
        public void OnPickerCopyLink(string url) { }
        public void OnFilePaneOpenPathByQuickAccess(string filePath, bool isFile) { }
    }
}
