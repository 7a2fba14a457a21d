/*
 * Menu operation codes: Add through CopyMoveTo run from 0 to 6, then ShareTo is set to 8, so
 * OpenWith ends at 13.
 */
namespace CloudStoragePicker.V215.WPFUI
{
    public enum MenuItemOperation
    {
        Add = 0,
        Freshen,
        Move,
        Update,
        Open,
        Edit,
        CopyMoveTo,
        ShareTo = 8,
        Print,
        Remove,
        Rename,
        OpenAsZip,
        OpenWith
    }
}
