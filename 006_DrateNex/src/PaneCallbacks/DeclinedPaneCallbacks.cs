using System;

namespace DrateNex
{
    /// <summary>
    /// The pane callbacks' interface members this copy of the glue predates, the same in every version
    /// (V215-V260; each version's callback derives from it). No host command id for them stands in any
    /// copy of the module, so no message is sent: each call is declined, as the glue's own
    /// DrateNex.CloudCallback.OnPickerRecentFilesAction declines the recent-files action.
    /// </summary>
    internal abstract class DeclinedPaneCallbacks
    {
        public void OnFilePaneOpenWith(CloudStoragePicker.DownloadList list, string command) { }
        public string OnFilePaneQueryOpenWith(string fileName) { return null; }
        public string OnFileGetOriginalArchivePath() { return null; }
        public bool OnFilePaneGetFrequentFolder(int index, out CloudStoragePicker.PickerEntry.FrequentFolder folder) { folder = null; return false; }
        public void FilePaneAddRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName) { }
        public void FilePaneRemoveRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName) { }
        public void FilePaneMissingRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName) { }
    }
}
