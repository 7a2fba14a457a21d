/*
 * Holds small shared types for the panes: a callback taking an auto-hide flag, and enums naming a
 * preview's source, a scrolling direction and the kind of a search message.
 */
namespace CloudStoragePicker.V240.WPFUI
{
    public delegate void ModeChanged(bool autoHide);

    public enum PreviewSourceType
    {
        Local = 0,
        Cloud = 1,
        Zip = 2
    }

    public enum ScrollingMode
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2
    }

    public enum SearchMsgType
    {
        SearchScope = 0,
        OpenOrCloseSearch = 1,
        SearchText = 2,
        OpenFileLocation = 3,
        SearchAgainIn = 4,
        RecentSearches = 5,
        SearchFileDateModified = 6,
        SearchFileKind = 7,
        SearchFileSize = 8,
        SearchFileContents = 9,
        SearchSystemFiles = 10,
        SearchZippedFolders = 11,
        AdvancedOptions = 12,
        UpdateSearchAgainInAndRecentSeatchs = 13
    }
}
