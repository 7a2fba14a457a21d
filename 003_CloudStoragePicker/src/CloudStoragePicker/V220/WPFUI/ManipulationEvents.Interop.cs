using System.Runtime.InteropServices;

namespace CloudStoragePicker.V220.WPFUI
{
    /// <summary>
    /// The events of the Windows Touch manipulation and inertia processors (manipulations.h):
    /// the processors call them on a sink advised on their connection point. Declared once, here; the other
    /// versions name this one.
    /// </summary>
    [ComImport]
    [Guid("4F62C8DA-9C53-4B22-93DF-927A862BBB03")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IManipulationEvents
    {
        void ManipulationStarted(float x, float y);

        void ManipulationDelta(float x, float y, float translationDeltaX, float translationDeltaY, float scaleDelta,
            float expansionDelta, float rotationDelta, float cumulativeTranslationX, float cumulativeTranslationY,
            float cumulativeScale, float cumulativeExpansion, float cumulativeRotation);

        void ManipulationCompleted(float x, float y, float cumulativeTranslationX, float cumulativeTranslationY,
            float cumulativeScale, float cumulativeExpansion, float cumulativeRotation);
    }

    /// <summary>
    /// Joins this version's IManipulationEvents_Event to a processor (ManipulationEventsSource does the connection);
    /// the runtime makes one per processor object (ComEventInterface).
    /// </summary>
    internal sealed class ManipulationEvents_EventProvider : ManipulationEventsSource, IManipulationEvents_Event
    {
        public ManipulationEvents_EventProvider(object source)
            : base(source)
        {
        }

        public event ManipulationEvents_ManipulationStartedEventHandler ManipulationStarted
        {
            add { AddStarted(value.Invoke); }
            remove { RemoveStarted(value.Invoke); }
        }
    }
}
