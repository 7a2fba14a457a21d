using System.Runtime.InteropServices;

namespace CloudStoragePicker.V215.WPFUI
{
  /// <summary>
  /// Hidden from COM; the attribute ties these events to the IManipulationEvents source interface.
  /// </summary>
  [ComVisible(false)]
  [ComEventInterface(typeof(IManipulationEvents), typeof(ManipulationEvents_EventProvider))]
  public interface IManipulationEvents_Event
  {
    /// <summary>
    /// Events are raised in the order started, delta, completed for one manipulation.
    /// </summary>
    event ManipulationEvents_ManipulationStartedEventHandler ManipulationStarted;
    event ManipulationEvents_ManipulationDeltaEventHandler ManipulationDelta;
    event ManipulationEvents_ManipulationCompletedEventHandler ManipulationCompleted;
  }
}
