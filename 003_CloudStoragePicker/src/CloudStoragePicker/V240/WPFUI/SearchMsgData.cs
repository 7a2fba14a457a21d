using System.Runtime.InteropServices;

namespace CloudStoragePicker.V240.WPFUI
{
    /// <summary>
    /// The search state the pane hands the host (IWpfCallback.SetSearhOptions) so the ribbon's
    /// search controls follow it; msgType says which fields are meant.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class SearchMsgData
    {
        public SearchMsgType msgType;
        public string data;
        public string searchFolderName;
        public string searchFolderEntryId;
        [MarshalAs(UnmanagedType.Bool)]
        public bool isOpenSearch;
        [MarshalAs(UnmanagedType.Bool)]
        public bool isAllSubfolders;
        [MarshalAs(UnmanagedType.Bool)]
        public bool isSearchAgainIn;
        [MarshalAs(UnmanagedType.Bool)]
        public bool showOpenFileLocation;
        public SearchFileDateModified searchFileDateModified;
        public SearchFileKind searchFileKind;
        public SearchFileSize searchFileSize;
        [MarshalAs(UnmanagedType.Bool)]
        public bool isSearchFileContents;
        [MarshalAs(UnmanagedType.Bool)]
        public bool isSearchSystemFiles;
        [MarshalAs(UnmanagedType.Bool)]
        public bool isSearchZippedFolders;
    }
}
