/*
 * Adapts IWpfCallback calls to requests on a native handle held since construction. Apart from the
 * constructor, each method makes at most one call to Module1.a, or to Module1.b for SetAutoSave,
 * Rollback and Commit. That call passes the handle, the fixed value 273, a code and a 64-bit
 * argument, and the method may turn the returned long into a bool or int. No state besides the
 * pointer is kept, so the class imposes no call order while the handle stays valid. Button methods
 * pack an id and a value into two 16-bit halves. Preview-data setters copy a structure into
 * unmanaged memory that lives for one call.
 */
using System;
using CloudStoragePicker.V230.WPFUI;
using System.Runtime.InteropServices;

internal class WpfCallbackV230 : IWpfCallback
{
    /// <summary>
    /// The pointer is not owned here. It is never freed or replaced after the constructor, and it
    /// is sent unchanged with every request.
    /// </summary>
    unsafe private NativeHandle* handle;
    /// <summary>
    /// Takes the pointer as is; a null value is not rejected.
    /// </summary>
    unsafe public WpfCallbackV230 (NativeHandle* nativeHandle)
    {
        this.handle = nativeHandle;
    }
    virtual public unsafe void SetDisplayFlag (bool enabled)
    {
        // The bool is sent as 1 or 0. GC.KeepAlive afterwards holds this instance reachable until
        // the native call returns, and every method repeats that step.
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9942, ((long)(enabled ? 1 : 0)));
        GC.KeepAlive (this);
    }
    virtual public unsafe void Activate ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12052, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SetVisibleFlag (bool enabled)
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9946, ((long)(enabled ? 1 : 0)));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SetNumericState (int state)
    {
        // Sign extension keeps negative states negative in the 64-bit argument.
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9954, ((long)state));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SetButtonEnabled (ActionPaneButtonID button, bool enabled)
    {
        // The id is truncated to 16 bits and shifted into the high word, and the flag fills the
        // low word. Button 3 disabled gives 196608, while enabled gives 196609.
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9971, ((long)(uint)((ushort)((int)button)) << (int)(uint)(16) | ((long)(uint)((ushort)(enabled ? 1 : 0)))));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SetPreviewData (PreviewData data)
    {
        if ((object)data == null)
        {
            Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9896, ((long)0));
        }
        else
        {
            // Marshal.SizeOf measures the unmanaged layout. The copy passes false because the
            // newly allocated block has no previous contents to destroy.
            System.IntPtr buffer = Marshal.AllocHGlobal (Marshal.SizeOf<PreviewData> (data));
            Marshal.StructureToPtr<PreviewData> (data, buffer, false);
            // The pointer value itself becomes the argument. A null data sends 0 instead, so both
            // branches use code 9896.
            long address = (long)buffer.ToPointer ();
            Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9896, address);
            // Nested allocations made during marshaling are released first, then the block. The
            // native side can read the data only during the call above.
            Marshal.DestroyStructure (buffer, data.GetType ());
            Marshal.FreeHGlobal (buffer);
        }
        GC.KeepAlive (this);
    }
    virtual public unsafe void ClearPreview ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12096, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SetPreviewSaveData (PreviewSaveData data)
    {
        // A null structure skips the native call entirely, unlike SetPreviewData, which sends 0.
        if ((object)data != null)
        {
            System.IntPtr buffer = Marshal.AllocHGlobal (Marshal.SizeOf<PreviewSaveData> (data));
            Marshal.StructureToPtr<PreviewSaveData> (data, buffer, false);
            long address = (long)buffer.ToPointer ();
            Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12095, address);
            Marshal.DestroyStructure (buffer, data.GetType ());
            Marshal.FreeHGlobal (buffer);
        }
        GC.KeepAlive (this);
    }
    virtual public unsafe void BeginPreview ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12093, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void EndPreview ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12094, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SelectButton (ActionPaneButtonID button)
    {
        // The argument is the button id shifted left 16 bits with a zero low word. It is identical
        // to what IsButtonSelected sends, and to SetButtonState with state 0.
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9973, ((long)(uint)((ushort)((int)button)) << (int)(uint)(16)));
        GC.KeepAlive (this);
    }
    virtual public unsafe bool IsButtonSelected (ActionPaneButtonID button)
    {
        // True only for a return of exactly 1.
        bool result = Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9973, ((long)(uint)((ushort)((int)button)) << (int)(uint)(16))) == ((long)1);
        GC.KeepAlive (this);
        return (bool)result;
    }
    virtual public unsafe void SetButtonState (ActionPaneButtonID button, int state)
    {
        // The low word carries the state truncated to 16 bits. A state of 70000 becomes 4464
        // because only its low 16 bits survive.
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9973, ((long)(uint)((ushort)((int)button)) << (int)(uint)(16) | ((long)(uint)((ushort)(state)))));
        GC.KeepAlive (this);
    }
    virtual public unsafe int GetSelectedIndex ()
    {
        // Truncates the returned long to its low 32 bits.
        int result = (int)Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9938, ((long)0));
        GC.KeepAlive (this);
        return (int)result;
    }
    virtual public unsafe void SetItemValue (int command, int value)
    {
        // The caller supplies the code directly. Both ints are zero-extended through uint, so -1
        // becomes 4294967295 in either position.
        Module1.a ((NativeHandle*)this.handle, (uint)273, ((ulong)(uint)(command)), ((long)(uint)(value)));
        GC.KeepAlive (this);
    }
    virtual public unsafe void Refresh ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9924, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe bool IsEnabled ()
    {
        bool result = Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9956, ((long)0)) == ((long)1);
        GC.KeepAlive (this);
        return (bool)result;
    }
    virtual public unsafe void Dismiss ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9923, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void NavigateForward ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9960, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void NavigateBack ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9961, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SetPairFlags (bool first, bool second)
    {
        int flag;
        int firstFlag;

        // The first bit is computed into flag and copied to firstFlag, after which flag is reused
        // for second.
        if (!first)
        {
            flag = 0;
        }
        else
        {
            flag = 1;
        }
        firstFlag = flag;

        if (!second)
        {
            flag = 0;
        }
        else
        {
            flag = 1;
        }
        // second occupies the high 16 bits and first the low 16 bits. (true, true) gives 65537,
        // and (true, false) gives 1.
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9978, ((long)(uint)((ushort)(flag)) << (int)(uint)(16) | ((long)(uint)((ushort)(firstFlag)))));
        GC.KeepAlive (this);
    }
    virtual public unsafe bool HasOption (int option)
    {
        // The option is zero-extended; only a return of 1 means true.
        bool result = Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9969, ((long)(uint)(option))) == ((long)1);
        GC.KeepAlive (this);
        return (bool)result;
    }
    virtual public unsafe void SetExpanded (bool expanded)
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9966, ((long)(expanded ? 1 : 0)));
        GC.KeepAlive (this);
    }
    virtual public unsafe void ApplyChanges ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9898, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void ResetLayout ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12108, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SetLocked (bool locked)
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12002, ((long)(locked ? 1 : 0)));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SetSortAscending (bool ascending)
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12098, ((long)(ascending ? 1 : 0)));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SetMultiSelect (bool multiSelect)
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12110, ((long)(multiSelect ? 1 : 0)));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SetPageSize (int size)
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12017, ((long)size));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SetColumnWidth (int width)
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12036, ((long)width));
        GC.KeepAlive (this);
    }
    virtual public unsafe void EnableFilter ()
    {
        // This method and DisableFilter use the same code, 12019, with argument 1 here and 0
        // there.
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12019, ((long)1));
        GC.KeepAlive (this);
    }
    virtual public unsafe void DisableFilter ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12019, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SetDialogMode (int mode)
    {
        // Only modes 42, 3, 50 and 51 reach the native side; any other mode is ignored without
        // feedback.
        if ((mode == 42) || (mode == 3) || (mode == 50) || (mode == 51))
        {
            // The mode goes in the high half of the code with 12042 in the low half, and the
            // argument is 0. Mode 3 gives (3 << 16) | 12042 = 208650.
            Module1.a ((NativeHandle*)this.handle, (uint)273, (uint)((ushort)(mode)) << (int)(uint)(16) | ((ulong)(uint)(12042)), ((long)0));
        }
        GC.KeepAlive (this);
    }
    virtual public unsafe bool IsDirty ()
    {
        bool result = Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12091, ((long)0)) == ((long)1);
        GC.KeepAlive (this);
        return (bool)result;
    }
    virtual public unsafe void SetReadOnly (bool readOnly)
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12089, ((long)(uint)(readOnly ? 1 : 0)));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SetAutoSave (bool autoSave)
    {
        // Routed through Module1.b rather than Module1.a.
        Module1.b ((NativeHandle*)this.handle, (uint)273, (ulong)12039, ((long)(autoSave ? 1 : 0)));
        GC.KeepAlive (this);
    }
    virtual public unsafe void ClearSelection ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12043, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void Accept ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12100, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe int GetCount ()
    {
        // Only the low 32 bits of the returned long are kept.
        int result = (int)Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12101, ((long)0));
        GC.KeepAlive (this);
        return (int)result;
    }
    virtual public unsafe bool IsReady ()
    {
        // A return of 0 means ready; any other value yields false.
        bool result = Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12107, ((long)0)) == ((long)0);
        GC.KeepAlive (this);
        return (bool)result;
    }
    virtual public unsafe void Undo ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12102, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void Redo ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12103, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void Cancel ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12104, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void Reload ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12106, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void Save ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12105, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe bool IsSaveAllowed ()
    {
        // As with IsReady, success is a return of 0.
        bool result = Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12122, ((long)0)) == ((long)0);
        GC.KeepAlive (this);
        return (bool)result;
    }
    virtual public unsafe void Lock ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12087, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SetCollapsed (bool collapsed)
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12045, ((long)(collapsed ? 1 : 0)));
        GC.KeepAlive (this);
    }
    virtual public unsafe bool IsCollapsed ()
    {
        // Collapsed is reported when the call returns 0, not 1.
        bool result = Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12050, ((long)0)) == ((long)0);
        GC.KeepAlive (this);
        return (bool)result;
    }
    virtual public unsafe void SetWrapText (bool wrap)
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12140, ((long)(uint)((ushort)(wrap ? 1 : 0))));
        GC.KeepAlive (this);
    }
    virtual public unsafe void Rollback ()
    {
        // Rollback and Commit both use Module1.b, with adjacent codes 12082 and 12083 and argument
        // 0.
        Module1.b ((NativeHandle*)this.handle, (uint)273, (ulong)12082, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void Commit ()
    {
        Module1.b ((NativeHandle*)this.handle, (uint)273, (ulong)12083, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SetZoom (int zoom)
    {
        // Zoom is sign-extended, unlike the zero-extended values in SetItemValue.
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12142, ((long)zoom));
        GC.KeepAlive (this);
    }
    virtual public unsafe bool IsLoaded ()
    {
        // Loaded is reported only when the call returns 0; any other result is false.
        bool result = Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12109, ((long)0)) == ((long)0);
        GC.KeepAlive (this);
        return (bool)result;
    }
    virtual public unsafe void Finish ()
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12144, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SetScrollOffset (int offset)
    {
        // The offset is sign-extended, so negative offsets arrive as negative 64-bit values.
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12125, ((long)offset));
        GC.KeepAlive (this);
    }
    virtual public unsafe void Complete ()
    {
        // Sends code 12146 with argument 0 and ignores the result, the same shape as Finish with
        // its code 12144.
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12146, ((long)0));
        GC.KeepAlive (this);
    }
}
