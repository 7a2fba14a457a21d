/*
 * Menu operations handed to the host by OnFilePaneAddButton and OnFilePaneRecentFilesAction. The
 * numbers are fixed, and 7 is not used.
 */
namespace CloudStoragePicker.V225.WPFUI
{
    public enum MenuItemOperation
    {
        Add = 0,
        Freshen = 1,
        Move = 2,
        Update = 3,
        Open = 4,
        Edit = 5,
        CopyMoveTo = 6,
        ShareTo = 8,
        Print = 9,
        Remove = 10,
        Rename = 11,
        OpenAsZip = 12,
        OpenWith = 13,
        OpenWithoutPrompt = 14
    }
   
}
