/*
 * Declares a bit-flag enum for choosing which manipulation kinds apply, and three callback
 * delegates for the start, each step and the end of a manipulation, all passing float values.
 */
using System.Runtime.InteropServices;
namespace CloudStoragePicker.V240.WPFUI
{
    /// <summary>
    /// Each kind is its own bit, so kinds combine with OR; MANIPULATION_ALL is 1 | 2 | 4 | 8 = 15.
    /// </summary>
    public enum MANIPULATION_PROCESSOR_MANIPULATIONS
    {
        MANIPULATION_NONE = 0,
        MANIPULATION_TRANSLATE_X = 1,
        MANIPULATION_TRANSLATE_Y = 2,
        MANIPULATION_SCALE = 4,
        MANIPULATION_ROTATE = 8,
        MANIPULATION_ALL = 15
    }

    [ComVisible(false)]
    public delegate void ManipulationEvents_ManipulationCompletedEventHandler(float x, float y, float cumulativeTranslationX, float cumulativeTranslationY, float cumulativeScale, float cumulativeExpansion, float cumulativeRotation);

    /// <summary>
    /// Gets the change since the previous step followed by running totals, unlike the completed
    /// handler, which gets only the totals.
    /// </summary>
    [ComVisible(false)]
    public delegate void ManipulationEvents_ManipulationDeltaEventHandler(float x, float y, float translationDeltaX, float translationDeltaY, float scaleDelta, float expansionDelta, float rotationDelta, float cumulativeTranslationX, float cumulativeTranslationY, float cumulativeScale, float cumulativeExpansion, float cumulativeRotation);

    [ComVisible(false)]
    public delegate void ManipulationEvents_ManipulationStartedEventHandler(float x, float y);
}
