using System;

namespace CloudStoragePicker
{
    /// <summary>
    /// Where a picker is shown (a tree of the file pane, an open dialog, the signature picker ...),
    /// combined as flags; a picker offers its roots for the places it supports. Every spelling the
    /// parts use is a member. The values are this library's own: no part receives them from the
    /// host.
    /// </summary>
    [Flags]
    public enum PickerDisplayLocations : ulong
    {
        Unknow = 0,
        CloudPanelTreeView = 1UL << 0,
        CombineLocalPickerFolder = 1UL << 1,
        CombinedLocalFolder = 1UL << 2,
        CombinedLocalPanelFilePane = 1UL << 3,
        DownloadViewTreeView = 1UL << 4,
        FileOpenPickerTreeView = 1UL << 5,
        FileOpenPickerTreeViewForCloud = 1UL << 6,
        FileOpenPickerTreeViewForDocument = 1UL << 7,
        FileOpenPickerTreeViewForFileSync = 1UL << 8,
        FileOpenPickerTreeViewForIdea = 1UL << 9,
        FileOpenPickerTreeViewForLocal = 1UL << 10,
        FileOpenPickerTreeViewForMobile = 1UL << 11,
        FileShareFiles = 1UL << 12,
        File_CombineLocalRoot = 1UL << 13,
        File_ShowDocumentLibraryRoot = 1UL << 14,
        File_ShowMusicLibraryRoot = 1UL << 15,
        File_ShowNetworkRoot = 1UL << 16,
        File_ShowPictureLibraryRoot = 1UL << 17,
        File_ShowShareRoot = 1UL << 18,
        File_ShowVideoLibraryRoot = 1UL << 19,
        LanManShare = 1UL << 20,
        LibraryFile = 1UL << 21,
        LocalAppdata = 1UL << 22,
        LocalDrives = 1UL << 23,
        LocalFolder = 1UL << 24,
        MultiSearch = 1UL << 25,
        Network = 1UL << 26,
        NetworkFilesViewTreeView = 1UL << 27,
        OneDriveforBusiness = 1UL << 28,
        PDL_Choice = 1UL << 29,
        RecentFilesViewTreeView = 1UL << 30,
        RecycleBinViewTreeView = 1UL << 31,
        ShareFile = 1UL << 32,
        Shared = 1UL << 33,
        SharedFilesFolder = 1UL << 34,
        SharedFilesPanelTreeView = 1UL << 35,
        SpViewRoot = 1UL << 36,
        ThisPC = 1UL << 37,
        ToolBar = 1UL << 38,
        VirtualDrive = 1UL << 39,
        WindowsShared = 1UL << 40,
        WzOpenSignaturePhysical = 1UL << 41,
        WzSignaturePhysical = 1UL << 42,
        WzSignatureRecentlyUsed = 1UL << 43,
        WzSignatureWindowsCertStore = 1UL << 44,
    }
}
