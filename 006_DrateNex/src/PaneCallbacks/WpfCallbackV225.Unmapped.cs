using System;
using CloudStoragePicker.V225.WPFUI;

// The interface members this copy of the glue predates. No host command id for them stands in any
// copy of the module, so no message is sent: each call is declined, as the glue's own
// DrateNex.CloudCallback.OnPickerRecentFilesAction declines the recent-files action.
internal partial class WpfCallbackV225
{
    public void OnFilePaneRecentFilesAction(MenuItemOperation operation, string mruItemName) { }
    public string OnFileGetOriginalArchivePath() { return null; }
}
