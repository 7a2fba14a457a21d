using System.Runtime.InteropServices;

namespace CloudStoragePicker.V230.WPFUI
{
    /// <summary>
    /// ComVisible(false) keeps this interface out of COM, while ComEventInterface ties it to
    /// IManipulationEvents through the event provider.
    /// </summary>
    [ComVisible(false)]
    [ComEventInterface(typeof(IManipulationEvents), typeof(ManipulationEvents_EventProvider))]
    public interface IManipulationEvents_Event
    {
        event ManipulationEvents_ManipulationStartedEventHandler ManipulationStarted;

        event ManipulationEvents_ManipulationDeltaEventHandler ManipulationDelta;

        event ManipulationEvents_ManipulationCompletedEventHandler ManipulationCompleted;
    }
}
