using System.Runtime.InteropServices;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// What the action pane hands the host to save the preview's changes
    /// (IWpfCallback.OnSavePreviewChanges), marshalled as a block. No V250 code fills it yet.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class PreviewSaveData
    {
    }

    /// <summary>
    /// The entries of a group rename the pane hands the host (IWpfCallback.OnFilePaneGroupRename).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class RenameList
    {
    }

    /// <summary>
    /// The search options the pane hands the host (IWpfCallback.SetSearhOptions), marshalled as a
    /// block: what changed, its text, whether the search tools are open and search the subfolders.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class SearchMsgData
    {
        public SearchMsgType msgType;
        public string data;
        [MarshalAs(UnmanagedType.Bool)]
        public bool isOpenSearch;
        [MarshalAs(UnmanagedType.Bool)]
        public bool isAllSubfolders;
    }
}
