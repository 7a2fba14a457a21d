using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace CloudStoragePicker.V240.WPFUI
{
    /// <summary>
    /// The Windows Touch manipulation and inertia processors (manipulations.h), as the 2.40 lists
    /// call them: properties as their put_ methods, the events through this version's
    /// IManipulationEvents_Event. The COM interfaces declare the slots up to the last one called,
    /// in the vtable's order; the classes make the processor object and hand the calls and events on.
    /// </summary>
    [ComImport, Guid("A22AC519-8300-48A0-BEF4-F1BE8737DBA4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IManipulationProcessorCalls
    {
        MANIPULATION_PROCESSOR_MANIPULATIONS get_SupportedManipulations();
        void put_SupportedManipulations(MANIPULATION_PROCESSOR_MANIPULATIONS manipulations);
        float get_PivotPointX();
        void put_PivotPointX(float x);
        float get_PivotPointY();
        void put_PivotPointY(float y);
        float get_PivotRadius();
        void put_PivotRadius(float radius);
        void CompleteManipulation();
        void ProcessDown(int manipulatorId, float x, float y);
        void ProcessMove(int manipulatorId, float x, float y);
        void ProcessUp(int manipulatorId, float x, float y);
        void ProcessDownWithTime(int manipulatorId, float x, float y, uint timestamp);
        void ProcessMoveWithTime(int manipulatorId, float x, float y, uint timestamp);
        void ProcessUpWithTime(int manipulatorId, float x, float y, uint timestamp);
        float GetVelocityX();
        float GetVelocityY();
    }

    public interface IManipulationProcessor : IManipulationEvents_Event
    {
        void put_SupportedManipulations(MANIPULATION_PROCESSOR_MANIPULATIONS manipulations);
        void ProcessDown(int manipulatorId, float x, float y);
        void ProcessMove(int manipulatorId, float x, float y);
        void ProcessUp(int manipulatorId, float x, float y);
        float GetVelocityX();
        float GetVelocityY();
    }

    public sealed class ManipulationProcessorClass : ProcessorEvents, IManipulationProcessor
    {
        private readonly IManipulationProcessorCalls _processor;

        public ManipulationProcessorClass()
            : this((IManipulationProcessorCalls)Create("597D4FB0-47FD-4AFF-89B9-C6CFAE8CF08E"))
        {
        }

        private ManipulationProcessorClass(IManipulationProcessorCalls processor)
            : base(processor)
        {
            _processor = processor;
        }

        public void put_SupportedManipulations(MANIPULATION_PROCESSOR_MANIPULATIONS manipulations) => _processor.put_SupportedManipulations(manipulations);
        public void ProcessDown(int manipulatorId, float x, float y) => _processor.ProcessDown(manipulatorId, x, y);
        public void ProcessMove(int manipulatorId, float x, float y) => _processor.ProcessMove(manipulatorId, x, y);
        public void ProcessUp(int manipulatorId, float x, float y) => _processor.ProcessUp(manipulatorId, x, y);
        public float GetVelocityX() => _processor.GetVelocityX();
        public float GetVelocityY() => _processor.GetVelocityY();
    }

    [ComImport, Guid("18B00C6D-C5EE-41B1-90A9-9D4A929095AD"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInertiaProcessorCalls
    {
        float get_InitialOriginX();
        void put_InitialOriginX(float x);
        float get_InitialOriginY();
        void put_InitialOriginY(float y);
        float get_InitialVelocityX();
        void put_InitialVelocityX(float x);
        float get_InitialVelocityY();
        void put_InitialVelocityY(float y);
        float get_InitialAngularVelocity();
        void put_InitialAngularVelocity(float velocity);
        float get_InitialExpansionVelocity();
        void put_InitialExpansionVelocity(float velocity);
        float get_InitialRadius();
        void put_InitialRadius(float radius);
        float get_BoundaryLeft();
        void put_BoundaryLeft(float left);
        float get_BoundaryTop();
        void put_BoundaryTop(float top);
        float get_BoundaryRight();
        void put_BoundaryRight(float right);
        float get_BoundaryBottom();
        void put_BoundaryBottom(float bottom);
        float get_ElasticMarginLeft();
        void put_ElasticMarginLeft(float left);
        float get_ElasticMarginTop();
        void put_ElasticMarginTop(float top);
        float get_ElasticMarginRight();
        void put_ElasticMarginRight(float right);
        float get_ElasticMarginBottom();
        void put_ElasticMarginBottom(float bottom);
        float get_DesiredDisplacement();
        void put_DesiredDisplacement(float displacement);
        float get_DesiredRotation();
        void put_DesiredRotation(float rotation);
        float get_DesiredExpansion();
        void put_DesiredExpansion(float expansion);
        float get_DesiredDeceleration();
        void put_DesiredDeceleration(float deceleration);
        float get_DesiredAngularDeceleration();
        void put_DesiredAngularDeceleration(float deceleration);
        float get_DesiredExpansionDeceleration();
        void put_DesiredExpansionDeceleration(float deceleration);
        uint get_InitialTimestamp();
        void put_InitialTimestamp(uint timestamp);
        void Reset();
        [return: MarshalAs(UnmanagedType.Bool)]
        bool Process();
    }

    public interface IInertiaProcessor : IManipulationEvents_Event
    {
        void put_InitialOriginX(float x);
        void put_InitialOriginY(float y);
        void put_InitialVelocityX(float x);
        void put_InitialVelocityY(float y);
        void put_DesiredDeceleration(float deceleration);
        void Reset();
        bool Process();
    }

    public sealed class InertiaProcessorClass : ProcessorEvents, IInertiaProcessor
    {
        private readonly IInertiaProcessorCalls _processor;

        public InertiaProcessorClass()
            : this((IInertiaProcessorCalls)Create("ABB27087-4CE0-4E58-A0CB-E24DF96814BE"))
        {
        }

        private InertiaProcessorClass(IInertiaProcessorCalls processor)
            : base(processor)
        {
            _processor = processor;
        }

        public void put_InitialOriginX(float x) => _processor.put_InitialOriginX(x);
        public void put_InitialOriginY(float y) => _processor.put_InitialOriginY(y);
        public void put_InitialVelocityX(float x) => _processor.put_InitialVelocityX(x);
        public void put_InitialVelocityY(float y) => _processor.put_InitialVelocityY(y);
        public void put_DesiredDeceleration(float deceleration) => _processor.put_DesiredDeceleration(deceleration);
        public void Reset() => _processor.Reset();
        public bool Process() => _processor.Process();
    }

    /// <summary>
    /// A processor object's events (ManipulationEvents_EventProvider over the object).
    /// </summary>
    public abstract class ProcessorEvents : IManipulationEvents_Event
    {
        private readonly IManipulationEvents_Event _events;

        protected ProcessorEvents(object processor)
        {
            _events = new ManipulationEvents_EventProvider(processor);
        }

        protected static object Create(string clsid)
        {
            return Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(clsid), true));
        }

        public event ManipulationEvents_ManipulationStartedEventHandler ManipulationStarted
        {
            add { _events.ManipulationStarted += value; }
            remove { _events.ManipulationStarted -= value; }
        }

        public event ManipulationEvents_ManipulationDeltaEventHandler ManipulationDelta
        {
            add { _events.ManipulationDelta += value; }
            remove { _events.ManipulationDelta -= value; }
        }

        public event ManipulationEvents_ManipulationCompletedEventHandler ManipulationCompleted
        {
            add { _events.ManipulationCompleted += value; }
            remove { _events.ManipulationCompleted -= value; }
        }
    }

    /// <summary>
    /// The sink interface the processors call (_IManipulationEvents).
    /// </summary>
    [ComImport, Guid("4F62C8DA-9C53-4B22-93DF-927A862BBB03"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IManipulationEvents
    {
        void ManipulationStarted(float x, float y);
        void ManipulationDelta(float x, float y, float translationDeltaX, float translationDeltaY, float scaleDelta, float expansionDelta,
            float rotationDelta, float cumulativeTranslationX, float cumulativeTranslationY, float cumulativeScale, float cumulativeExpansion, float cumulativeRotation);
        void ManipulationCompleted(float x, float y, float cumulativeTranslationX, float cumulativeTranslationY, float cumulativeScale,
            float cumulativeExpansion, float cumulativeRotation);
    }

    /// <summary>
    /// Hands a processor's events to the handlers added to IManipulationEvents_Event: one sink is
    /// advised on the processor's connection point while any handler is there.
    /// </summary>
    internal sealed class ManipulationEvents_EventProvider : IManipulationEvents_Event
    {
        private readonly IConnectionPointContainer _source;
        private IConnectionPoint _point;
        private int _cookie;
        private readonly Handlers _handlers = new Handlers();

        public ManipulationEvents_EventProvider(object source)
        {
            _source = (IConnectionPointContainer)source;
        }

        public event ManipulationEvents_ManipulationStartedEventHandler ManipulationStarted
        {
            add { Change(() => _handlers.Started += value); }
            remove { Change(() => _handlers.Started -= value); }
        }

        public event ManipulationEvents_ManipulationDeltaEventHandler ManipulationDelta
        {
            add { Change(() => _handlers.Delta += value); }
            remove { Change(() => _handlers.Delta -= value); }
        }

        public event ManipulationEvents_ManipulationCompletedEventHandler ManipulationCompleted
        {
            add { Change(() => _handlers.Completed += value); }
            remove { Change(() => _handlers.Completed -= value); }
        }

        private void Change(Action change)
        {
            lock (_handlers)
            {
                change();
                bool wanted = _handlers.Started != null || _handlers.Delta != null || _handlers.Completed != null;
                if (wanted && _point == null)
                {
                    Guid events = typeof(IManipulationEvents).GUID;
                    _source.FindConnectionPoint(ref events, out _point);
                    _point.Advise(_handlers, out _cookie);
                }
                else if (!wanted && _point != null)
                {
                    _point.Unadvise(_cookie);
                    _point = null;
                }
            }
        }

        [ClassInterface(ClassInterfaceType.None)]
        private sealed class Handlers : IManipulationEvents
        {
            public ManipulationEvents_ManipulationStartedEventHandler Started;
            public ManipulationEvents_ManipulationDeltaEventHandler Delta;
            public ManipulationEvents_ManipulationCompletedEventHandler Completed;

            void IManipulationEvents.ManipulationStarted(float x, float y)
            {
                Started?.Invoke(x, y);
            }

            void IManipulationEvents.ManipulationDelta(float x, float y, float translationDeltaX, float translationDeltaY, float scaleDelta, float expansionDelta,
                float rotationDelta, float cumulativeTranslationX, float cumulativeTranslationY, float cumulativeScale, float cumulativeExpansion, float cumulativeRotation)
            {
                Delta?.Invoke(x, y, translationDeltaX, translationDeltaY, scaleDelta, expansionDelta, rotationDelta,
                    cumulativeTranslationX, cumulativeTranslationY, cumulativeScale, cumulativeExpansion, cumulativeRotation);
            }

            void IManipulationEvents.ManipulationCompleted(float x, float y, float cumulativeTranslationX, float cumulativeTranslationY, float cumulativeScale,
                float cumulativeExpansion, float cumulativeRotation)
            {
                Completed?.Invoke(x, y, cumulativeTranslationX, cumulativeTranslationY, cumulativeScale, cumulativeExpansion, cumulativeRotation);
            }
        }
    }
}
