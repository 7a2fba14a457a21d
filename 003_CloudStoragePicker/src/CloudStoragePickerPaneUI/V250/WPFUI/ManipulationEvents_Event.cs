/*
 * Declares the .NET side of a COM manipulation event source: a flags enum of manipulation kinds, a
 * delegate for the start event, and an event interface whose attributes tie it to the
 * IManipulationEvents source interface and its event provider, so handlers hear when a thumbnail
 * drag starts, moves and completes.
 */
using System.Runtime.InteropServices;
using IManipulationEvents = CloudStoragePicker.V220.WPFUI.IManipulationEvents;
using ManipulationEvents_EventProvider = CloudStoragePicker.V220.WPFUI.ManipulationEvents_EventProvider;
using ManipulationEvents_ManipulationCompletedEventHandler = CloudStoragePicker.V240.WPFUI.ManipulationEvents_ManipulationCompletedEventHandler;
using ManipulationEvents_ManipulationDeltaEventHandler = CloudStoragePicker.V240.WPFUI.ManipulationEvents_ManipulationDeltaEventHandler;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// MANIPULATION_PROCESSOR_MANIPULATION in Manipulation.h
    /// </summary>
    public enum MANIPULATION_PROCESSOR_MANIPULATIONS
    {
        MANIPULATION_NONE = 0,
        MANIPULATION_TRANSLATE_X = 0x0001,
        MANIPULATION_TRANSLATE_Y = 0x0002,
        MANIPULATION_SCALE = 0x0004,
        MANIPULATION_ROTATE = 0x0008,
        /// <summary>
        /// Equals 1|2|4|8, with all four flags above set together.
        /// </summary>
        MANIPULATION_ALL = 0xF,
    }

    [ComVisible(false)]
    public delegate void ManipulationEvents_ManipulationStartedEventHandler(float x, float y);

    /// <summary>
    /// ComEventInterface lets .NET code subscribe to these events with +=, and the runtime passes
    /// each subscription through ManipulationEvents_EventProvider to the COM connection point of
    /// IManipulationEvents.
    /// </summary>
    [ComVisible(false)]
    [ComEventInterface(typeof(IManipulationEvents), typeof(ManipulationEvents_EventProvider))]
    public interface IManipulationEvents_Event
    {
        //When the thumbnail starts dragging
        event ManipulationEvents_ManipulationStartedEventHandler ManipulationStarted;

        //When the thumbnail is dragging
        event ManipulationEvents_ManipulationDeltaEventHandler ManipulationDelta;

        //When the thumbnail finishes dragging
        event ManipulationEvents_ManipulationCompletedEventHandler ManipulationCompleted;
    }
}
