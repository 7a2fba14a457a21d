/*
 * Gathers the pane's shared enums and one delegate, giving fixed names to integer values. Most
 * enums number their members implicitly from zero, so a value's meaning depends on member order:
 * inserting or reordering a member shifts every later value and changes the meaning of any stored
 * number. Some enums pin explicit values instead, either consecutive ranges or single bits meant
 * to be combined.
 */
namespace CloudStoragePickerPaneUI.WPFUI
{
    public delegate void ModeChanged(bool autoHide);

    public enum PreviewPaneButtonID : int
    {
        /// <summary>
        /// IDs run consecutively from 13119 to 13131, then ClipboardButton takes 13133; 13132 has
        /// no name here.
        /// </summary>
        PreviousButton = 13119,
        NextButton = 13120,
        SlideShowButton = 13121,
        RotateLeftButton = 13122,
        RotateRightButton = 13123,
        ResizeButton = 13124,
        DeleteButton = 13125,
        ImageInfoButton = 13126,
        SetDesktopBackgroundButton = 13127,
        AddToTeamsBackgroundButton = 13128,
        EmailButton = 13129,
        InstantMessageButton = 13130,
        SocialMediaButton = 13131,
        ClipboardButton = 13133,
    }

    public enum PreviewSourceType : int
    {
        Local = 0,
        Cloud,
        Zip,
    }

    /// <summary>
    /// Bits 0x2, 0x4 and 0x8 combine with |, so ALL is 0x2|0x4|0x8 = 0xE; bit 0x1 has no member.
    /// </summary>
    [System.Flags]
    public enum S4DELFlag : int
    {
        NONE = 0x0,
        ADD = 0x2,
        REMOVE = 0x4,
        UPDATE = 0x8,
        ALL = ADD | REMOVE | UPDATE,
    }

    public enum ScrollingMode : int
    {
        None = 0,
        Horizontal,
        Vertical,
    }

    public enum SearchMsgType : int
    {
        SearchScope = 0,
        OpenOrCloseSearch,
        SearchText,
        OpenFileLocation,
        SearchAgainIn,
        RecentSearches,
        SearchFileDateModified,
        SearchFileKind,
        SearchFileSize,
        SearchFileContents,
        SearchSystemFiles,
        SearchZippedFolders,
        AdvancedOptions,
        UpdateSearchAgainInAndRecentSeatchs,
    }

    internal enum VirtualSpecialFolder : int
    {
        NormalFolder = 0,
        VirtualFrequentFolder = 1,
        VirtualSharedFolder = 2,
        VirtualShared2MeFolder = 3,
    }
    internal enum ShellExtensionHelperMessage : int 
    { 
        GetMenuItemInfo = (0x2710),
        ExecuteExplorerCommand = (0x2711),
        ReleaseIContextMenu = (0x2712),
        ReleaseBitMaps = (0x2713),
        SetQuavoTorProcessId = (0x2714),
    };
    internal enum ViewPage : int
    {
        FilepaneRootViewPage = 0,
        FilePaneAddCloudViewPage,
        FilepaneCloudViewpage,
    }

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public enum SortPropertyName : int
    {
        Name,
        Size,
        Type,
        Time,
        Attributes,
        CloudService,
    }

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public enum ViewPropertyName : int
    {
        TallRows,
        /// <summary>
        /// Tall_Rows is an alias of TallRows (both 0), so Table is 1 and Icon is 2; converting 0
        /// back to text may yield either name.
        /// </summary>
        Tall_Rows = TallRows,
        Table,
        Icon,
    }

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public enum TableViewColumnsPropertyName : int
    {
        Column_CheckBox = 0x1,
        Column_Name = 0x2,
        Column_Type = 0x4,
        Column_Size = 0x8,
        Column_Date_None = 0x10,
        Column_Date_Modified = 0x20,
        Column_Date_Created = 0x40,
        Column_Date_Taken = 0x80,
        Column_Attributes = 0x100,
        Column_CloudService = 0x200
    }
}
