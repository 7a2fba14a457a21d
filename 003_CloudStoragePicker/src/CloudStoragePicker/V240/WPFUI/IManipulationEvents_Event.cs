using System.Runtime.InteropServices;
using IManipulationEvents = CloudStoragePicker.V220.WPFUI.IManipulationEvents;
using ManipulationEvents_EventProvider = CloudStoragePicker.V240.WPFUI.ProcessorEvents;

namespace CloudStoragePicker.V240.WPFUI
{
    /// <summary>
    /// The V240 copy of the COM event interface; it binds to the processors' IManipulationEvents
    /// (declared once, in V220) and the V240 event provider in its own namespace.
    /// </summary>
    [ComVisible(false)]
    [ComEventInterface(typeof(IManipulationEvents), typeof(ManipulationEvents_EventProvider))]
    public interface IManipulationEvents_Event
    {
        /// <summary>
        /// Events fire in the order started, delta, completed for each manipulation.
        /// </summary>
        event ManipulationEvents_ManipulationStartedEventHandler ManipulationStarted;

        event ManipulationEvents_ManipulationDeltaEventHandler ManipulationDelta;

        event ManipulationEvents_ManipulationCompletedEventHandler ManipulationCompleted;
    }  
}
