/*
 * Exposes a COM manipulation event source as .NET events. The ComEventInterface attribute pairs
 * this interface with the IManipulationEvents source interface and its event provider, both
 * aliased from the V220 namespace, so subscriptions go through that provider. The delta and
 * completed handler types come from V240. ComVisible(false) keeps the interface itself out of COM.
 */
using System.Runtime.InteropServices;
using IManipulationEvents = CloudStoragePicker.V220.WPFUI.IManipulationEvents;
using ManipulationEvents_EventProvider = CloudStoragePicker.V220.WPFUI.ManipulationEvents_EventProvider;
using ManipulationEvents_ManipulationCompletedEventHandler = CloudStoragePicker.V240.WPFUI.ManipulationEvents_ManipulationCompletedEventHandler;
using ManipulationEvents_ManipulationDeltaEventHandler = CloudStoragePicker.V240.WPFUI.ManipulationEvents_ManipulationDeltaEventHandler;

namespace CloudStoragePicker.V215.WPFUI
{
  [ComVisible(false)]
  [ComEventInterface(typeof(IManipulationEvents), typeof(ManipulationEvents_EventProvider))]
  public interface IManipulationEvents_Event
  {
    event ManipulationEvents_ManipulationStartedEventHandler ManipulationStarted;
    event ManipulationEvents_ManipulationDeltaEventHandler ManipulationDelta;
    event ManipulationEvents_ManipulationCompletedEventHandler ManipulationCompleted;
  }
}
