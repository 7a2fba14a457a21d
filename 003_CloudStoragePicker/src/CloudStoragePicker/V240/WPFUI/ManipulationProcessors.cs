using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using IInertiaProcessorMethods = CloudStoragePicker.V220.WPFUI.IInertiaProcessorMethods;
using IManipulationEvents = CloudStoragePicker.V220.WPFUI.IManipulationEvents;
using IManipulationProcessorMethods = CloudStoragePicker.V220.WPFUI.IManipulationProcessorMethods;

namespace CloudStoragePicker.V240.WPFUI
{
    /// <summary>
    /// The Windows Touch manipulation and inertia processors (manipulations.h), as the 2.40 lists
    /// call them: properties as their put_ methods, the events through this version's
    /// IManipulationEvents_Event. The classes make the processor object and hand the calls on
    /// through V220's declarations of its COM interfaces, and the events from its IManipulationEvents.
    /// </summary>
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
        private readonly IManipulationProcessorMethods _processor;

        public ManipulationProcessorClass()
            : this((IManipulationProcessorMethods)Create("597D4FB0-47FD-4AFF-89B9-C6CFAE8CF08E"))
        {
        }

        private ManipulationProcessorClass(IManipulationProcessorMethods processor)
            : base(processor)
        {
            _processor = processor;
        }

        public void put_SupportedManipulations(MANIPULATION_PROCESSOR_MANIPULATIONS manipulations) => _processor.put_SupportedManipulations((V220.WPFUI.MANIPULATION_PROCESSOR_MANIPULATIONS)manipulations);
        public void ProcessDown(int manipulatorId, float x, float y) => _processor.ProcessDown(manipulatorId, x, y);
        public void ProcessMove(int manipulatorId, float x, float y) => _processor.ProcessMove(manipulatorId, x, y);
        public void ProcessUp(int manipulatorId, float x, float y) => _processor.ProcessUp(manipulatorId, x, y);
        public float GetVelocityX() => _processor.GetVelocityX();
        public float GetVelocityY() => _processor.GetVelocityY();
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
        private readonly IInertiaProcessorMethods _processor;

        public InertiaProcessorClass()
            : this((IInertiaProcessorMethods)Create("ABB27087-4CE0-4E58-A0CB-E24DF96814BE"))
        {
        }

        private InertiaProcessorClass(IInertiaProcessorMethods processor)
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
