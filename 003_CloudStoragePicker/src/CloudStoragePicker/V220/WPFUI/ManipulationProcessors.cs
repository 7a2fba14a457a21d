/*
 * Declares the managed COM views of the Windows Touch manipulation and inertia processors that the
 * list views drive. Each processor has three parts: a Methods interface listing its native
 * methods, a combined interface that adds the event interface and names a CoClass, and that class,
 * whose extern members the runtime forwards to the native object. Because of the CoClass, new
 * IManipulationProcessor() or new IInertiaProcessor() creates the matching class. Touch points go
 * in through the Process calls, and the processors answer with ManipulationStarted,
 * ManipulationDelta and ManipulationCompleted, which the runtime delivers through a
 * connection-point sink on IManipulationEvents. Velocities read from a manipulation processor can
 * seed an inertia processor's initial values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ManipulationEvents_ManipulationCompletedEventHandler = CloudStoragePicker.V240.WPFUI.ManipulationEvents_ManipulationCompletedEventHandler;
using ManipulationEvents_ManipulationDeltaEventHandler = CloudStoragePicker.V240.WPFUI.ManipulationEvents_ManipulationDeltaEventHandler;

namespace CloudStoragePicker.V220.WPFUI
{
    /// <summary>
    /// The Windows Touch manipulation processor (manipulations.h), as the list views use it: the
    /// touch points go in, the manipulation events and velocities come out.
    /// </summary>
    [ComImport]
    [Guid("A22AC519-8300-48A0-BEF4-F1BE8737DBA4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IManipulationProcessorMethods
    {
        /// <summary>
        /// The interface is IUnknown-based, so the runtime binds these methods by their position in
        /// the native vtable, not by name; their order must stay as declared. Each get_/put_ pair
        /// is one native property's accessor pair, kept as two methods.
        /// </summary>
        MANIPULATION_PROCESSOR_MANIPULATIONS get_SupportedManipulations();
        void put_SupportedManipulations(MANIPULATION_PROCESSOR_MANIPULATIONS manipulations);
        float get_PivotPointX();
        void put_PivotPointX(float pivotPointX);
        float get_PivotPointY();
        void put_PivotPointY(float pivotPointY);
        float get_PivotRadius();
        void put_PivotRadius(float pivotRadius);
        /// <summary>
        /// Ends the manipulation in progress from the caller's side rather than by lifting touch
        /// points.
        /// </summary>
        void CompleteManipulation();
        /// <summary>
        /// manipulatorId tells concurrent touch points apart: the Down, the Moves and the Up of one
        /// finger carry the same id.
        /// </summary>
        void ProcessDown(int manipulatorId, float x, float y);
        void ProcessMove(int manipulatorId, float x, float y);
        void ProcessUp(int manipulatorId, float x, float y);
        /// <summary>
        /// The WithTime variants take the caller's own timestamp for each point instead of the time
        /// of the call, and the velocities below are based on that timing.
        /// </summary>
        void ProcessDownWithTime(int manipulatorId, float x, float y, uint timestamp);
        void ProcessMoveWithTime(int manipulatorId, float x, float y, uint timestamp);
        void ProcessUpWithTime(int manipulatorId, float x, float y, uint timestamp);
        /// <summary>
        /// These are the values that an inertia processor's put_InitialVelocityX,
        /// put_InitialVelocityY, put_InitialExpansionVelocity and put_InitialAngularVelocity take
        /// when motion is to carry on after the touch ends.
        /// </summary>
        float GetVelocityX();
        float GetVelocityY();
        float GetExpansionVelocity();
        float GetAngularVelocity();
        /// <summary>
        /// Sets how far from the pivot a touch point must be before it counts toward scale and
        /// rotation.
        /// </summary>
        float get_MinimumScaleRotateRadius();
        void put_MinimumScaleRotateRadius(float minRadius);
    }

    /// <summary>
    /// The manipulation processor with its events (what the processor object offers).
    /// </summary>
    [ComImport]
    [Guid("A22AC519-8300-48A0-BEF4-F1BE8737DBA4")]
    [CoClass(typeof(ManipulationProcessorClass))]
    public interface IManipulationProcessor : IManipulationProcessorMethods, IManipulationEvents_Event
    {
    }

    /// <summary>
    /// The creatable COM class behind IManipulationProcessor; its Guid is the class id used to
    /// create the native object. ClassInterfaceType.None gives it no generated class interface, so
    /// it is reached through the interfaces it implements. ComSourceInterfaces names
    /// IManipulationEvents as the outgoing interface whose connection point the events use.
    /// </summary>
    [ComImport]
    [Guid("597D4FB0-47FD-4AFF-89B9-C6CFAE8CF08E")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IManipulationEvents))]
    public class ManipulationProcessorClass : IManipulationProcessor
    {
        /// <summary>
        /// InternalCall with MethodCodeType.Runtime means there is no managed body. The runtime's
        /// COM interop dispatches each extern call to the same method on the native object through
        /// the interface that declares it, and it turns a failing HRESULT into an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern MANIPULATION_PROCESSOR_MANIPULATIONS get_SupportedManipulations();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_SupportedManipulations(MANIPULATION_PROCESSOR_MANIPULATIONS manipulations);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_PivotPointX();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_PivotPointX(float pivotPointX);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_PivotPointY();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_PivotPointY(float pivotPointY);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_PivotRadius();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_PivotRadius(float pivotRadius);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void CompleteManipulation();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void ProcessDown(int manipulatorId, float x, float y);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void ProcessMove(int manipulatorId, float x, float y);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void ProcessUp(int manipulatorId, float x, float y);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void ProcessDownWithTime(int manipulatorId, float x, float y, uint timestamp);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void ProcessMoveWithTime(int manipulatorId, float x, float y, uint timestamp);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void ProcessUpWithTime(int manipulatorId, float x, float y, uint timestamp);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float GetVelocityX();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float GetVelocityY();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float GetExpansionVelocity();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float GetAngularVelocity();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_MinimumScaleRotateRadius();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_MinimumScaleRotateRadius(float minRadius);
        /// <summary>
        /// Adding or removing a handler makes the runtime advise or unadvise a sink on the
        /// processor's IManipulationEvents connection point. ManipulationStarted's handler type
        /// belongs to this namespace; the Delta and Completed handler types come from V240 through
        /// the file's using aliases.
        /// </summary>
        public virtual extern event ManipulationEvents_ManipulationStartedEventHandler ManipulationStarted;
        public virtual extern event ManipulationEvents_ManipulationDeltaEventHandler ManipulationDelta;
        public virtual extern event ManipulationEvents_ManipulationCompletedEventHandler ManipulationCompleted;
    }

    /// <summary>
    /// The Windows Touch inertia processor (manipulations.h): it goes on moving after the touch
    /// ends, raising the same events.
    /// </summary>
    [ComImport]
    [Guid("18B00C6D-C5EE-41B1-90A9-9D4A929095AD")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInertiaProcessorMethods
    {
        /// <summary>
        /// The point, velocities and radius where the inertia starts; set them before the first
        /// Process call, for example from the manipulation processor's last position and its
        /// Get*Velocity results.
        /// </summary>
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
        /// <summary>
        /// The rectangle that the inertial motion is kept inside, in the same coordinates as the
        /// initial origin.
        /// </summary>
        float get_BoundaryLeft();
        void put_BoundaryLeft(float left);
        float get_BoundaryTop();
        void put_BoundaryTop(float top);
        float get_BoundaryRight();
        void put_BoundaryRight(float right);
        float get_BoundaryBottom();
        void put_BoundaryBottom(float bottom);
        /// <summary>
        /// Margins beyond each boundary edge into which the motion may run before it is brought
        /// back inside.
        /// </summary>
        float get_ElasticMarginLeft();
        void put_ElasticMarginLeft(float left);
        float get_ElasticMarginTop();
        void put_ElasticMarginTop(float top);
        float get_ElasticMarginRight();
        void put_ElasticMarginRight(float right);
        float get_ElasticMarginBottom();
        void put_ElasticMarginBottom(float bottom);
        /// <summary>
        /// Targets for how far the motion travels, rotates or expands; the Deceleration properties
        /// below describe the same motion as a rate instead.
        /// </summary>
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
        /// <summary>
        /// The time the inertia counts from; the timestamps passed to ProcessTime and CompleteTime
        /// are measured against it.
        /// </summary>
        uint get_InitialTimestamp();
        void put_InitialTimestamp(uint timestamp);
        /// <summary>
        /// Clears the current run so that the same object can start another inertia run with new
        /// initial values.
        /// </summary>
        void Reset();
        /// <summary>
        /// Advances the inertia by one step and raises ManipulationDelta for it. The bool is the
        /// native call's completion out-value, marshaled as a 4-byte Win32 BOOL, and it becomes
        /// true once the motion has ended, so a caller keeps ticking until then.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Bool)]
        bool Process();
        /// <summary>
        /// Like Process, but advances to the timestamp given rather than to the time of the call.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Bool)]
        bool ProcessTime(uint timestamp);
        /// <summary>
        /// Stops the inertia where it is and raises ManipulationCompleted.
        /// </summary>
        void Complete();
        void CompleteTime(uint timestamp);
    }

    /// <summary>
    /// The creatable view of the inertia processor: CoClass lets new IInertiaProcessor() construct
    /// InertiaProcessorClass, and the event interface gives it the three manipulation events.
    /// </summary>
    [ComImport]
    [Guid("18B00C6D-C5EE-41B1-90A9-9D4A929095AD")]
    [CoClass(typeof(InertiaProcessorClass))]
    public interface IInertiaProcessor : IInertiaProcessorMethods, IManipulationEvents_Event
    {
    }

    /// <summary>
    /// The COM class behind IInertiaProcessor, built like ManipulationProcessorClass: its own class
    /// id, no class interface, and IManipulationEvents as its event source, so both processors
    /// report through the same three events.
    /// </summary>
    [ComImport]
    [Guid("ABB27087-4CE0-4E58-A0CB-E24DF96814BE")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IManipulationEvents))]
    public class InertiaProcessorClass : IInertiaProcessor
    {
        /// <summary>
        /// Each extern forwards to the native member of the same name, in the order fixed by
        /// IInertiaProcessorMethods.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_InitialOriginX();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_InitialOriginX(float x);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_InitialOriginY();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_InitialOriginY(float y);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_InitialVelocityX();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_InitialVelocityX(float x);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_InitialVelocityY();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_InitialVelocityY(float y);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_InitialAngularVelocity();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_InitialAngularVelocity(float velocity);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_InitialExpansionVelocity();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_InitialExpansionVelocity(float velocity);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_InitialRadius();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_InitialRadius(float radius);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_BoundaryLeft();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_BoundaryLeft(float left);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_BoundaryTop();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_BoundaryTop(float top);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_BoundaryRight();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_BoundaryRight(float right);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_BoundaryBottom();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_BoundaryBottom(float bottom);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_ElasticMarginLeft();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_ElasticMarginLeft(float left);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_ElasticMarginTop();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_ElasticMarginTop(float top);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_ElasticMarginRight();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_ElasticMarginRight(float right);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_ElasticMarginBottom();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_ElasticMarginBottom(float bottom);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_DesiredDisplacement();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_DesiredDisplacement(float displacement);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_DesiredRotation();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_DesiredRotation(float rotation);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_DesiredExpansion();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_DesiredExpansion(float expansion);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_DesiredDeceleration();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_DesiredDeceleration(float deceleration);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_DesiredAngularDeceleration();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_DesiredAngularDeceleration(float deceleration);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern float get_DesiredExpansionDeceleration();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_DesiredExpansionDeceleration(float deceleration);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern uint get_InitialTimestamp();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void put_InitialTimestamp(uint timestamp);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Reset();
        /// <summary>
        /// This return attribute repeats the interface's MarshalAs(UnmanagedType.Bool), so the
        /// class and the interface marshal the completion flag the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public virtual extern bool Process();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public virtual extern bool ProcessTime(uint timestamp);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Complete();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void CompleteTime(uint timestamp);
        /// <summary>
        /// Same event wiring as ManipulationProcessorClass; a handler added here receives the
        /// inertia steps, not the touch input.
        /// </summary>
        public virtual extern event ManipulationEvents_ManipulationStartedEventHandler ManipulationStarted;
        public virtual extern event ManipulationEvents_ManipulationDeltaEventHandler ManipulationDelta;
        public virtual extern event ManipulationEvents_ManipulationCompletedEventHandler ManipulationCompleted;
    }
}
