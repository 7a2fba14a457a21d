/*
 * Repeats the manipulation flag enum and start delegate for this namespace. It also adds a managed
 * event interface over a COM event source, with started, delta and completed events.
 */
using System.Runtime.InteropServices;







namespace CloudStoragePicker.V220.WPFUI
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



    /// <summary>
    /// ComEventInterface links this interface to the source interface IManipulationEvents and to
    /// ManipulationEvents_EventProvider, which implements its event methods. ComVisible(false)
    /// hides the interface from COM.
    /// </summary>
    [ComEventInterface(typeof(CloudStoragePicker.V220.WPFUI.IManipulationEvents), typeof(CloudStoragePicker.V220.WPFUI.ManipulationEvents_EventProvider))]
    [ComVisible(false)]
    public interface IManipulationEvents_Event
    {
        
        
        
        
        
        
        
        event CloudStoragePicker.V220.WPFUI.ManipulationEvents_ManipulationStartedEventHandler ManipulationStarted;
        
        
        
        
        
        
        
        
        
        /// <summary>
        /// The delta and completed handlers are delegate types from the V240 namespace, while the
        /// started handler is this namespace's own.
        /// </summary>
        event CloudStoragePicker.V240.WPFUI.ManipulationEvents_ManipulationDeltaEventHandler ManipulationDelta;
        
        
        
        
        
        
        
        
        event CloudStoragePicker.V240.WPFUI.ManipulationEvents_ManipulationCompletedEventHandler ManipulationCompleted;
    }






    [ComVisible(false)]
    public delegate void ManipulationEvents_ManipulationStartedEventHandler(float x, float y);
}
