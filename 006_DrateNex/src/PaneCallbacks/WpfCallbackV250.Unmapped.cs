using System;
using CloudStoragePicker.WPFUI;
using CloudStoragePickerPaneUI.V250.WPFUI;

// The interface members this copy of the glue predates (those the same in every
// version are DrateNex.DeclinedPaneCallbacks'). No host command id for them stands in any
// copy of the module, so no message is sent: each call is declined, as the glue's own
// DrateNex.CloudCallback.OnPickerRecentFilesAction declines the recent-files action.
internal partial class WpfCallbackV250 : DeclinedPaneCallbacks
{
    public void OnFilePaneRecentFilesAction(MenuItemOperation operation, string mruItemName) { }
    public void OnActionPaneOpenInFilePane(string path) { }
    public bool OnFilePaneGroupRename(RenameList list) { return false; }
    public void OnPickerCopyLink(string url) { }
    public void OnFilePaneOpenPathByQuickAccess(string filePath, bool isFile) { }
    public void UnzipIndideFileForSearch(CloudStoragePicker.DownloadList list, string path) { }

    // The older form of the context view message (as 036's V215 copy sends it): the disable flag
    // in the high word, the expand flag in the low word.
    public virtual unsafe void OnSetContextView(bool isExpand, bool disableManageFilePanel)
    {
        Module1.SendMessageW(parent_, 273u, 9978u, (disableManageFilePanel ? 1 : 0) << 16 | (isExpand ? 1 : 0));
    }
}
