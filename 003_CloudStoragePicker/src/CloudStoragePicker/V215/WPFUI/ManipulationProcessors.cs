using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CloudStoragePicker.V215.WPFUI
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
        MANIPULATION_PROCESSOR_MANIPULATIONS get_SupportedManipulations();
        void put_SupportedManipulations(MANIPULATION_PROCESSOR_MANIPULATIONS manipulations);
        float get_PivotPointX();
        void put_PivotPointX(float pivotPointX);
        float get_PivotPointY();
        void put_PivotPointY(float pivotPointY);
        float get_PivotRadius();
        void put_PivotRadius(float pivotRadius);
        void CompleteManipulation();
        void ProcessDown(uint manipulatorId, float x, float y);
        void ProcessMove(uint manipulatorId, float x, float y);
        void ProcessUp(uint manipulatorId, float x, float y);
        void ProcessDownWithTime(uint manipulatorId, float x, float y, uint timestamp);
        void ProcessMoveWithTime(uint manipulatorId, float x, float y, uint timestamp);
        void ProcessUpWithTime(uint manipulatorId, float x, float y, uint timestamp);
        float GetVelocityX();
        float GetVelocityY();
        float GetExpansionVelocity();
        float GetAngularVelocity();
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

    [ComImport]
    [Guid("597D4FB0-47FD-4AFF-89B9-C6CFAE8CF08E")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IManipulationEvents))]
    public class ManipulationProcessorClass
    {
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
        [return: MarshalAs(UnmanagedType.Bool)]
        bool ProcessTime(uint timestamp);
        void Complete();
        void CompleteTime(uint timestamp);
    }

    [ComImport]
    [Guid("18B00C6D-C5EE-41B1-90A9-9D4A929095AD")]
    [CoClass(typeof(InertiaProcessorClass))]
    public interface IInertiaProcessor : IInertiaProcessorMethods, IManipulationEvents_Event
    {
    }

    [ComImport]
    [Guid("ABB27087-4CE0-4E58-A0CB-E24DF96814BE")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IManipulationEvents))]
    public class InertiaProcessorClass
    {
    }
}
