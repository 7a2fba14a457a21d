/*
 * Declares the .NET event view of the IManipulationEvents COM source interface. ComEventInterface
 * names that interface and its event provider class, which connect the started, delta and
 * completed events to COM connection points, while ComVisible(false) keeps this interface itself
 * hidden from COM.
 */
using System.Runtime.InteropServices;
using IManipulationEvents = CloudStoragePicker.V220.WPFUI.IManipulationEvents;
using ManipulationEvents_EventProvider = CloudStoragePicker.V220.WPFUI.ManipulationEvents_EventProvider;
using ManipulationEvents_ManipulationCompletedEventHandler = CloudStoragePicker.V240.WPFUI.ManipulationEvents_ManipulationCompletedEventHandler;
using ManipulationEvents_ManipulationDeltaEventHandler = CloudStoragePicker.V240.WPFUI.ManipulationEvents_ManipulationDeltaEventHandler;

namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    [ComVisible(false)]
    [ComEventInterface(typeof(IManipulationEvents),
        typeof(ManipulationEvents_EventProvider))]
    public interface IManipulationEvents_Event
    {
        /// <summary>
        /// This delegate is declared in this namespace, while the delta and completed handlers are
        /// taken from V240 through the aliases above.
        /// </summary>
        event ManipulationEvents_ManipulationStartedEventHandler
            ManipulationStarted;
        event ManipulationEvents_ManipulationDeltaEventHandler
            ManipulationDelta;
        event ManipulationEvents_ManipulationCompletedEventHandler
            ManipulationCompleted;
    }
}
