using System.Runtime.InteropServices;

namespace CloudStoragePickerPaneUI.WPFUI
{
    /// <summary>
    /// What the action pane hands the host to preview (IWpfCallback.PreviewHandlerPath); the host
    /// copies it from the marshalled block. No WPFUI code fills it yet.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class PreviewData
    {
    }

    /// <summary>
    /// What the action pane hands the host to save the preview's changes
    /// (IWpfCallback.OnSavePreviewChanges), marshalled as a block. No WPFUI code fills it yet.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class PreviewSaveData
    {
    }

    /// <summary>
    /// The search state the cloud page hands the host (IWpfCallback.SetSearhOptions), marshalled
    /// as a block, so the host's search controls follow it; msgType says what changed.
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
