/*
 * Bit flags for manipulation kinds, where MANIPULATION_ALL is 1 | 2 | 4 | 8 = 15. Also a delegate,
 * hidden from COM, that reports the x and y where a manipulation starts.
 */
using System.Runtime.InteropServices;

namespace CloudStoragePicker.V215.WPFUI
{
    public enum MANIPULATION_PROCESSOR_MANIPULATIONS : int
    {
        MANIPULATION_NONE = 0,
        MANIPULATION_TRANSLATE_X = 1,
        MANIPULATION_TRANSLATE_Y = 2,
        MANIPULATION_SCALE = 4,
        MANIPULATION_ROTATE = 8,
        MANIPULATION_ALL = 15
    }

    [ComVisible(false)]
    public delegate void ManipulationEvents_ManipulationStartedEventHandler(float x, float y);
}
