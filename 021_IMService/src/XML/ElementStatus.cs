/*
 * Defines three status values, FirstHalf, SecondHalf and Closed, numbered 0 to 2 by default.
 */
namespace IMService.XML
{
    public enum ElementStatus
    {
        FirstHalf,
        SecondHalf,
        Closed
    }
}
