/*
 * Bridges a COM manipulation processor's IManipulationEvents callbacks to .NET events: one private
 * sink implements the interface and holds a delegate per callback, and every add or remove goes
 * through Change, which advises the sink on the processor's connection point when the first
 * handler arrives and unadvises once none is left. Derived providers reach the started callback
 * through AddStarted and RemoveStarted. Dispose clears every handler and unadvises; a later add
 * advises again.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using IManipulationEvents = CloudStoragePicker.V220.WPFUI.IManipulationEvents;
using ManipulationEvents_ManipulationCompletedEventHandler = CloudStoragePicker.V240.WPFUI.ManipulationEvents_ManipulationCompletedEventHandler;
using ManipulationEvents_ManipulationDeltaEventHandler = CloudStoragePicker.V240.WPFUI.ManipulationEvents_ManipulationDeltaEventHandler;

namespace CloudStoragePicker
{
    /// <summary>
    /// What each pane version's ManipulationEvents_EventProvider does (the runtime makes one per processor object,
    /// from the version's IManipulationEvents_Event): the first handler advises a sink on the processor's
    /// IManipulationEvents connection point, the last one removed unadvises it. The delta and completed events
    /// are here; a version's provider adds the started event in its own delegate type.
    /// </summary>
    public abstract class ManipulationEventsSource : IDisposable
    {
        private readonly IConnectionPointContainer _container;
        /// <summary>
        /// One sink for the object's lifetime, also the lock around handler changes and advising.
        /// </summary>
        private readonly Sink _sink = new Sink();
        private IConnectionPoint _connectionPoint;
        /// <summary>
        /// The cookie Advise returned, needed by Unadvise; meaningful only while _connectionPoint
        /// is set.
        /// </summary>
        private int _cookie;

        protected ManipulationEventsSource(object source)
        {
            // The source must implement IConnectionPointContainer, or this cast throws before any
            // handler is added.
            _container = (IConnectionPointContainer)source;
        }

        public event ManipulationEvents_ManipulationDeltaEventHandler ManipulationDelta
        {
            add { Change(() => _sink.Delta += value); }
            remove { Change(() => _sink.Delta -= value); }
        }

        public event ManipulationEvents_ManipulationCompletedEventHandler ManipulationCompleted
        {
            add { Change(() => _sink.Completed += value); }
            remove { Change(() => _sink.Completed -= value); }
        }

        protected void AddStarted(Action<float, float> handler)
        {
            Change(() => _sink.Started += handler);
        }

        protected void RemoveStarted(Action<float, float> handler)
        {
            Change(() => _sink.Started -= handler);
        }

        private void Change(Action change)
        {
            lock (_sink)
            {
                change();
                // The connection is wanted while any of the three delegates holds a handler.
                bool wanted = _sink.Started != null || _sink.Delta != null || _sink.Completed != null;
                // Advises only on the change to wanted; later adds just extend a delegate. When no
                // handler is left, Dispose unadvises, re-entering the lock, which Monitor allows
                // on the same thread.
                if (wanted && _connectionPoint == null)
                {
                    var iid = typeof(IManipulationEvents).GUID;
                    // The IID is the IManipulationEvents GUID, so the processor returns the point
                    // matching the sink's interface.
                    _container.FindConnectionPoint(ref iid, out _connectionPoint);
                    _connectionPoint.Advise(_sink, out _cookie);
                }
                else if (!wanted)
                    Dispose();
            }
        }

        public void Dispose()
        {
            lock (_sink)
            {
                // With the delegates cleared first, a callback arriving during unadvise finds no
                // handler.
                _sink.Started = null;
                _sink.Delta = null;
                _sink.Completed = null;
                // Nothing is advised, or it was already undone, so a second Dispose does nothing
                // more.
                if (_connectionPoint == null)
                    return;
                _connectionPoint.Unadvise(_cookie);
                // Drops the runtime wrapper's reference; the point is looked up afresh on the next
                // advise.
                Marshal.ReleaseComObject(_connectionPoint);
                _connectionPoint = null;
            }
        }

        /// <summary>
        /// The sink the processor calls; it hands each call to the handlers of its event.
        /// </summary>
        [ClassInterface(ClassInterfaceType.None)]
        private sealed class Sink : IManipulationEvents
        {
            /// <summary>
            /// Public so the outer class can combine delegates directly; each callback reads its
            /// field once through ?., so a field cleared meanwhile does not throw.
            /// </summary>
            public Action<float, float> Started;
            public ManipulationEvents_ManipulationDeltaEventHandler Delta;
            public ManipulationEvents_ManipulationCompletedEventHandler Completed;

            public void ManipulationStarted(float x, float y)
            {
                Started?.Invoke(x, y);
            }

            public void ManipulationDelta(float x, float y, float translationDeltaX, float translationDeltaY, float scaleDelta,
                float expansionDelta, float rotationDelta, float cumulativeTranslationX, float cumulativeTranslationY,
                float cumulativeScale, float cumulativeExpansion, float cumulativeRotation)
            {
                Delta?.Invoke(x, y, translationDeltaX, translationDeltaY, scaleDelta, expansionDelta, rotationDelta,
                    cumulativeTranslationX, cumulativeTranslationY, cumulativeScale, cumulativeExpansion, cumulativeRotation);
            }

            public void ManipulationCompleted(float x, float y, float cumulativeTranslationX, float cumulativeTranslationY,
                float cumulativeScale, float cumulativeExpansion, float cumulativeRotation)
            {
                Completed?.Invoke(x, y, cumulativeTranslationX, cumulativeTranslationY, cumulativeScale, cumulativeExpansion, cumulativeRotation);
            }
        }
    }
}
