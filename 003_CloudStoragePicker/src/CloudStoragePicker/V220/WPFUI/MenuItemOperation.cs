/*
 * The same names and values as the V215 enum, 0 to 13 with 7 unused, but a distinct type.
 */
namespace CloudStoragePicker.V220.WPFUI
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
