/*
 * Three scrolling modes; None is 0, so a default ScrollingMode means no scrolling.
 */
namespace CloudStoragePicker.V230.WPFUI
{
    public enum ScrollingMode
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2
    }
}
