/*
 * COM interop for the Windows Touch manipulation and inertia processors. Each processor comes as
 * three types. The first is a methods interface whose member order gives the native IUnknown
 * vtable. The second is an interface with the same IID that adds V220's event interface and names
 * a CoClass, so `new IManipulationProcessor()` or `new IInertiaProcessor()` creates the COM
 * object. The third is a class whose members are all extern and carried out by the runtime. The
 * aliases below take the Delta and Completed delegate types from V240, while Started's type comes
 * from V220.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ManipulationEvents_ManipulationCompletedEventHandler = CloudStoragePicker.V240.WPFUI.ManipulationEvents_ManipulationCompletedEventHandler;
using ManipulationEvents_ManipulationDeltaEventHandler = CloudStoragePicker.V240.WPFUI.ManipulationEvents_ManipulationDeltaEventHandler;

namespace CloudStoragePicker.V215.WPFUI
{
    /// <summary>
    /// The Windows Touch manipulation processor (manipulations.h), as the list views use it: the
    /// touch points go in, the manipulation events and velocities come out. Properties where V220's
    /// declarations have put_ methods; the events are V220's IManipulationEvents_Event (one provider).
    /// </summary>
    [ComImport]
    [Guid("A22AC519-8300-48A0-BEF4-F1BE8737DBA4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IManipulationProcessorMethods
    {
        /// <summary>
        /// Under InterfaceIsIUnknown the slots are found by position only. Each property gives a
        /// get slot then a set slot, in the order written, after IUnknown's three. So the four
        /// properties fill slots 3 to 10, and CompleteManipulation is slot 11. Moving, adding or
        /// removing any member sends every later call to the wrong native method.
        /// </summary>
        MANIPULATION_PROCESSOR_MANIPULATIONS SupportedManipulations { get; set; }
        float PivotPointX { get; set; }
        float PivotPointY { get; set; }
        float PivotRadius { get; set; }
        /// <summary>
        /// The methods are not PreserveSig. A failing HRESULT from any of them becomes a
        /// COMException, and a native trailing out value becomes the managed return value, as the
        /// float of GetVelocityX does.
        /// </summary>
        void CompleteManipulation();
        /// <summary>
        /// The Down, Move and Up calls of one contact must share its manipulatorId, so the
        /// processor can follow that contact across calls.
        /// </summary>
        void ProcessDown(int manipulatorId, float x, float y);
        void ProcessMove(int manipulatorId, float x, float y);
        void ProcessUp(int manipulatorId, float x, float y);
        /// <summary>
        /// The WithTime variants pass the caller's timestamp as a uint; the three calls above take
        /// none.
        /// </summary>
        void ProcessDownWithTime(int manipulatorId, float x, float y, uint timestamp);
        void ProcessMoveWithTime(int manipulatorId, float x, float y, uint timestamp);
        void ProcessUpWithTime(int manipulatorId, float x, float y, uint timestamp);
        /// <summary>
        /// These four getters are methods rather than properties, each one slot, slots 18 to 21
        /// counted from 0.
        /// </summary>
        float GetVelocityX();
        float GetVelocityY();
        float GetExpansionVelocity();
        float GetAngularVelocity();
        /// <summary>
        /// Last, after the velocity getters: its two accessors take slots 22 and 23. Moving it up
        /// beside PivotRadius would shift the eleven method slots after it.
        /// </summary>
        float MinimumScaleRotateRadius { get; set; }
    }

    /// <summary>
    /// The manipulation processor with its events (what the processor object offers).
    /// </summary>
    [ComImport]
    [Guid("A22AC519-8300-48A0-BEF4-F1BE8737DBA4")]
    [CoClass(typeof(ManipulationProcessorClass))]
    public interface IManipulationProcessor : IManipulationProcessorMethods, V220.WPFUI.IManipulationEvents_Event
    {
    }

    /// <summary>
    /// This GUID is the class id that the CoClass creation uses, not an interface id.
    /// ClassInterfaceType.None means no class interface is made, so callers go through
    /// IManipulationProcessor.
    /// </summary>
    [ComImport]
    [Guid("597D4FB0-47FD-4AFF-89B9-C6CFAE8CF08E")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(V220.WPFUI.IManipulationEvents))]
    public class ManipulationProcessorClass : IManipulationProcessor
    {
        /// <summary>
        /// extern with InternalCall and MethodCodeType.Runtime: there is no managed body, and the
        /// runtime carries each call to the COM object. Every member keeps the interface's exact
        /// name and type so that it implements it.
        /// </summary>
        public virtual extern MANIPULATION_PROCESSOR_MANIPULATIONS SupportedManipulations { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float PivotPointX { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float PivotPointY { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float PivotRadius { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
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
        public virtual extern float MinimumScaleRotateRadius { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        /// <summary>
        /// The three event types must be the ones V220's IManipulationEvents_Event declares, or the
        /// class would not implement that interface. ComSourceInterfaces above names the source
        /// interface the events attach to.
        /// </summary>
        public virtual extern event V220.WPFUI.ManipulationEvents_ManipulationStartedEventHandler ManipulationStarted;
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
        /// The same slot rule as the manipulation processor applies. The 22 properties here fill 44
        /// slots after IUnknown's three, so Reset is slot 47 and CompleteTime is slot 51.
        /// </summary>
        float InitialOriginX { get; set; }
        float InitialOriginY { get; set; }
        float InitialVelocityX { get; set; }
        float InitialVelocityY { get; set; }
        float InitialAngularVelocity { get; set; }
        float InitialExpansionVelocity { get; set; }
        float InitialRadius { get; set; }
        float BoundaryLeft { get; set; }
        float BoundaryTop { get; set; }
        float BoundaryRight { get; set; }
        float BoundaryBottom { get; set; }
        float ElasticMarginLeft { get; set; }
        float ElasticMarginTop { get; set; }
        float ElasticMarginRight { get; set; }
        float ElasticMarginBottom { get; set; }
        float DesiredDisplacement { get; set; }
        float DesiredRotation { get; set; }
        float DesiredExpansion { get; set; }
        float DesiredDeceleration { get; set; }
        float DesiredAngularDeceleration { get; set; }
        float DesiredExpansionDeceleration { get; set; }
        /// <summary>
        /// A uint, the same type as the timestamps that ProcessTime and CompleteTime take.
        /// </summary>
        uint InitialTimestamp { get; set; }
        void Reset();
        /// <summary>
        /// The native method writes a BOOL through an out pointer, and interop returns it.
        /// MarshalAs Bool reads it as a 4-byte value, so any nonzero value gives true. A failing
        /// HRESULT throws instead.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Bool)]
        bool Process();
        [return: MarshalAs(UnmanagedType.Bool)]
        bool ProcessTime(uint timestamp);
        /// <summary>
        /// Complete and CompleteTime return nothing, but a failing HRESULT still throws.
        /// </summary>
        void Complete();
        void CompleteTime(uint timestamp);
    }

    /// <summary>
    /// Shares the IID of IInertiaProcessorMethods; the CoClass makes `new IInertiaProcessor()`
    /// create InertiaProcessorClass's COM object.
    /// </summary>
    [ComImport]
    [Guid("18B00C6D-C5EE-41B1-90A9-9D4A929095AD")]
    [CoClass(typeof(InertiaProcessorClass))]
    public interface IInertiaProcessor : IInertiaProcessorMethods, V220.WPFUI.IManipulationEvents_Event
    {
    }

    /// <summary>
    /// The class id of the inertia processor, built the same way as ManipulationProcessorClass: no
    /// class interface, events from V220's IManipulationEvents.
    /// </summary>
    [ComImport]
    [Guid("ABB27087-4CE0-4E58-A0CB-E24DF96814BE")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(V220.WPFUI.IManipulationEvents))]
    public class InertiaProcessorClass : IInertiaProcessor
    {
        /// <summary>
        /// Each extern member has the interface member's name, type and accessors, since it is that
        /// member's implementation. The runtime carries the call.
        /// </summary>
        public virtual extern float InitialOriginX { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float InitialOriginY { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float InitialVelocityX { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float InitialVelocityY { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float InitialAngularVelocity { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float InitialExpansionVelocity { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float InitialRadius { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float BoundaryLeft { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float BoundaryTop { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float BoundaryRight { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float BoundaryBottom { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float ElasticMarginLeft { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float ElasticMarginTop { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float ElasticMarginRight { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float ElasticMarginBottom { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float DesiredDisplacement { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float DesiredRotation { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float DesiredExpansion { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float DesiredDeceleration { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float DesiredAngularDeceleration { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern float DesiredExpansionDeceleration { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        public virtual extern uint InitialTimestamp { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Reset();
        /// <summary>
        /// The class members repeat the interface's MarshalAs Bool on the return value, so both
        /// give the same 4-byte reading.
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
        /// As with the manipulation processor, these delegate types must match V220's event
        /// interface. Delta and Completed come through the aliases at the top of the file.
        /// </summary>
        public virtual extern event V220.WPFUI.ManipulationEvents_ManipulationStartedEventHandler ManipulationStarted;
        public virtual extern event ManipulationEvents_ManipulationDeltaEventHandler ManipulationDelta;
        public virtual extern event ManipulationEvents_ManipulationCompletedEventHandler ManipulationCompleted;
    }
}
