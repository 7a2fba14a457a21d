using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace CloudStoragePicker.V220.WPFUI
{
    /// <summary>
    /// The events of the Windows Touch manipulation and inertia processors (manipulations.h):
    /// the processors call them on a sink advised on their connection point.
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

    [ComVisible(false)]
    public delegate void ManipulationEvents_ManipulationDeltaEventHandler(float x, float y, float translationDeltaX, float translationDeltaY,
        float scaleDelta, float expansionDelta, float rotationDelta, float cumulativeTranslationX, float cumulativeTranslationY,
        float cumulativeScale, float cumulativeExpansion, float cumulativeRotation);

    [ComVisible(false)]
    public delegate void ManipulationEvents_ManipulationCompletedEventHandler(float x, float y, float cumulativeTranslationX,
        float cumulativeTranslationY, float cumulativeScale, float cumulativeExpansion, float cumulativeRotation);

    /// <summary>
    /// Joins IManipulationEvents_Event's events to a processor: the first handler advises a sink on
    /// the processor's IManipulationEvents connection point, the last one removed unadvises it.
    /// The runtime makes one per processor object (ComEventInterface).
    /// </summary>
    internal sealed class ManipulationEvents_EventProvider : IManipulationEvents_Event, IDisposable
    {
        private readonly IConnectionPointContainer _container;
        private IConnectionPoint _connectionPoint;
        private Sink _sink;
        private int _cookie;

        public ManipulationEvents_EventProvider(object source)
        {
            _container = (IConnectionPointContainer)source;
        }

        public event ManipulationEvents_ManipulationStartedEventHandler ManipulationStarted
        {
            add { lock (this) { Connect(); _sink.Started += value; } }
            remove { lock (this) { if (_sink != null) { _sink.Started -= value; DisconnectIfUnused(); } } }
        }

        public event ManipulationEvents_ManipulationDeltaEventHandler ManipulationDelta
        {
            add { lock (this) { Connect(); _sink.Delta += value; } }
            remove { lock (this) { if (_sink != null) { _sink.Delta -= value; DisconnectIfUnused(); } } }
        }

        public event ManipulationEvents_ManipulationCompletedEventHandler ManipulationCompleted
        {
            add { lock (this) { Connect(); _sink.Completed += value; } }
            remove { lock (this) { if (_sink != null) { _sink.Completed -= value; DisconnectIfUnused(); } } }
        }

        private void Connect()
        {
            if (_sink != null)
                return;
            var iid = typeof(IManipulationEvents).GUID;
            _container.FindConnectionPoint(ref iid, out _connectionPoint);
            _sink = new Sink();
            _connectionPoint.Advise(_sink, out _cookie);
        }

        private void DisconnectIfUnused()
        {
            if (_sink.Started == null && _sink.Delta == null && _sink.Completed == null)
                Dispose();
        }

        public void Dispose()
        {
            lock (this)
            {
                if (_sink == null)
                    return;
                _connectionPoint.Unadvise(_cookie);
                Marshal.ReleaseComObject(_connectionPoint);
                _connectionPoint = null;
                _sink = null;
            }
        }

        /// <summary>
        /// The sink the processor calls; it hands each call to the handlers of its event.
        /// </summary>
        [ClassInterface(ClassInterfaceType.None)]
        private sealed class Sink : IManipulationEvents
        {
            public ManipulationEvents_ManipulationStartedEventHandler Started;
            public ManipulationEvents_ManipulationDeltaEventHandler Delta;
            public ManipulationEvents_ManipulationCompletedEventHandler Completed;

            public void ManipulationStarted(float x, float y)
            {
                var handler = Started;
                if (handler != null)
                    handler(x, y);
            }

            public void ManipulationDelta(float x, float y, float translationDeltaX, float translationDeltaY, float scaleDelta,
                float expansionDelta, float rotationDelta, float cumulativeTranslationX, float cumulativeTranslationY,
                float cumulativeScale, float cumulativeExpansion, float cumulativeRotation)
            {
                var handler = Delta;
                if (handler != null)
                    handler(x, y, translationDeltaX, translationDeltaY, scaleDelta, expansionDelta, rotationDelta,
                        cumulativeTranslationX, cumulativeTranslationY, cumulativeScale, cumulativeExpansion, cumulativeRotation);
            }

            public void ManipulationCompleted(float x, float y, float cumulativeTranslationX, float cumulativeTranslationY,
                float cumulativeScale, float cumulativeExpansion, float cumulativeRotation)
            {
                var handler = Completed;
                if (handler != null)
                    handler(x, y, cumulativeTranslationX, cumulativeTranslationY, cumulativeScale, cumulativeExpansion, cumulativeRotation);
            }
        }
    }
}
