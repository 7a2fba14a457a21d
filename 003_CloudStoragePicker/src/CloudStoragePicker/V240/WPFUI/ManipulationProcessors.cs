/*
 * Wraps two COM processor objects behind interfaces that this version's code calls. Each public
 * class creates its COM object from a class ID through Activator and keeps it typed as V220's
 * method interface. Each method forwards its call one-to-one, with no checks of its own. The
 * shared base ProcessorEvents hands the same object to ManipulationEventsSource, which delivers
 * its events. In this file only the started event is declared, and its add and remove go to
 * AddStarted and RemoveStarted.
 */
using System;
using System.Runtime.InteropServices;
using IInertiaProcessorMethods = CloudStoragePicker.V220.WPFUI.IInertiaProcessorMethods;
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
        /// <summary>
        /// Takes this version's enum; the class casts it to V220's, so the two enums must keep the
        /// same numeric values.
        /// </summary>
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

        /// <summary>
        /// Each construction makes a new COM instance. The cast to V220's interface throws if the
        /// object does not implement it.
        /// </summary>
        public ManipulationProcessorClass()
            : this((IManipulationProcessorMethods)Create("597D4FB0-47FD-4AFF-89B9-C6CFAE8CF08E"))
        {
        }

        /// <summary>
        /// The same object goes to the events base and to the field, so events and method calls
        /// work on one processor.
        /// </summary>
        private ManipulationProcessorClass(IManipulationProcessorMethods processor)
            : base(processor)
        {
            _processor = processor;
        }

        /// <summary>
        /// The enum cast keeps the numeric value unchanged; a value missing from V220's enum still
        /// passes through as that number.
        /// </summary>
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

        /// <summary>
        /// As with the manipulation processor, a new COM object is created for each instance.
        /// </summary>
        public InertiaProcessorClass()
            : this((IInertiaProcessorMethods)Create("ABB27087-4CE0-4E58-A0CB-E24DF96814BE"))
        {
        }

        /// <summary>
        /// Events and calls share this one processor object, as in ManipulationProcessorClass.
        /// </summary>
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
    /// A processor object's events (the shared ManipulationEventsSource over the object; the attribute on this
    /// version's IManipulationEvents_Event names this class as its provider).
    /// </summary>
    public abstract class ProcessorEvents : ManipulationEventsSource, IManipulationEvents_Event
    {
        protected ProcessorEvents(object processor)
            : base(processor)
        {
        }

        /// <summary>
        /// Activator.CreateInstance throws when the class cannot be created, for example when it is
        /// not registered; there is no fallback.
        /// </summary>
        protected static object Create(string clsid)
        {
            return Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(clsid), true));
        }

        public event ManipulationEvents_ManipulationStartedEventHandler ManipulationStarted
        {
            // Each add or remove makes a new delegate over value.Invoke. Two such delegates
            // compare equal by target and method, which lets a later remove match the earlier add.
            add { AddStarted(value.Invoke); }
            remove { RemoveStarted(value.Invoke); }
        }
    }
}
