/*
 * Implements IWpfCallback by turning each call into one request on a native handle stored at
 * construction. Apart from the constructor, each method makes at most one call to Module1.a, or to
 * Module1.b for SetAutoSave and Commit. That call passes the handle, the fixed value 273, a code
 * and one 64-bit argument, and getters then read the returned long. The code is usually a fixed
 * per-method constant. The handle pointer is the only state, so the class itself imposes no call
 * order. The two preview-data setters copy a structure into unmanaged memory that lives for one
 * call only.
 */
using System;
using CloudStoragePicker.V225.WPFUI;
using System.Runtime.InteropServices;

internal class WpfCallbackV225 : IWpfCallback
{
    /// <summary>
    /// Raw pointer passed unchanged to every native call. The class never allocates, checks or
    /// frees it, so whoever supplied it must keep it valid for as long as this object is used.
    /// </summary>
    unsafe private NativeHandle* handle;
    /// <summary>
    /// Stores the pointer as given, with no null check.
    /// </summary>
    unsafe public WpfCallbackV225 (NativeHandle* nativeHandle)
    {
        this.handle = nativeHandle;
    }
    virtual public unsafe void SetDisplayFlag (bool enabled)
    {
        // The bool becomes 1 or 0 in the argument while the code stays fixed. GC.KeepAlive after
        // the call keeps this instance reachable until the native call has returned; every method
        // ends the same way.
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
        // The int is sign-extended to long, so a state of -1 arrives as the 64-bit value -1.
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9954, ((long)state));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SetButtonEnabled (ActionPaneButtonID button, bool enabled)
    {
        // Both values are first cut to 16 bits. The button id goes into bits 16-31 and the enabled
        // flag into bits 0-15. For button 5 enabled: (5 << 16) | 1 = 327681. An id above 65535
        // loses its upper bits.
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
            // The buffer is sized by the marshaled layout of the structure, not its managed size.
            // False is passed to StructureToPtr because the fresh buffer holds no earlier
            // structure whose references would need releasing.
            System.IntPtr buffer = Marshal.AllocHGlobal (Marshal.SizeOf<PreviewData> (data));
            Marshal.StructureToPtr<PreviewData> (data, buffer, false);
            // The buffer address travels as the 64-bit argument. A null data instead sends 0 under
            // the same code, 9896.
            long address = (long)buffer.ToPointer ();
            Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9896, address);
            // DestroyStructure releases any memory StructureToPtr allocated for reference fields,
            // and only then is the block itself freed. The address is therefore valid only while
            // the native call runs.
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
        // Unlike SetPreviewData, a null structure triggers no native call at all; only the
        // KeepAlive runs.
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
        // Sends the same code and argument as IsButtonSelected, and as SetButtonState with state
        // 0. The button id sits in the high 16 bits and the low word is zero, so button 2 gives
        // 131072.
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9973, ((long)(uint)((ushort)((int)button)) << (int)(uint)(16)));
        GC.KeepAlive (this);
    }
    virtual public unsafe bool IsButtonSelected (ActionPaneButtonID button)
    {
        // Only a return of exactly 1 counts as selected; 0 or any other value yields false.
        bool result = Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9973, ((long)(uint)((ushort)((int)button)) << (int)(uint)(16))) == ((long)1);
        GC.KeepAlive (this);
        return (bool)result;
    }
    virtual public unsafe void SetButtonState (ActionPaneButtonID button, int state)
    {
        // Same layout as SelectButton, with the state cut to 16 bits in the low word. Button 2
        // with state 3 gives (2 << 16) | 3 = 131075, and a state of -1 becomes 65535.
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9973, ((long)(uint)((ushort)((int)button)) << (int)(uint)(16) | ((long)(uint)((ushort)(state)))));
        GC.KeepAlive (this);
    }
    virtual public unsafe int GetSelectedIndex ()
    {
        // The 64-bit result is cast to int, keeping only its low 32 bits.
        int result = (int)Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9938, ((long)0));
        GC.KeepAlive (this);
        return (int)result;
    }
    virtual public unsafe void SetItemValue (int command, int value)
    {
        // Here the caller chooses the code itself. Command and value both pass through uint, so
        // they are zero-extended. A value of -1 therefore arrives as 4294967295, not as -1 the way
        // SetNumericState sends it.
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

        // flag is reused. After this test it holds first's bit, which is saved into firstFlag
        // before flag is overwritten with second's bit.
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
        // second lands in the high 16 bits and first in the low 16 bits, the reverse of the
        // parameter order. (true, false) gives 1, (false, true) gives 65536 and both true give
        // 65537.
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)9978, ((long)(uint)((ushort)(flag)) << (int)(uint)(16) | ((long)(uint)((ushort)(firstFlag)))));
        GC.KeepAlive (this);
    }
    virtual public unsafe bool HasOption (int option)
    {
        // The option is zero-extended through uint. The result is true only when the call returns
        // exactly 1.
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
        // EnableFilter and DisableFilter share code 12019 and differ only in the argument, 1 or 0.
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
        // Any mode other than these four is dropped silently, with no native call and no error.
        if ((mode == 42) || (mode == 3) || (mode == 50) || (mode == 51))
        {
            // Here the mode is packed into the code instead of the argument: mode in the high 16
            // bits, 12042 in the low 16 bits, and 0 as the argument. Mode 42 gives (42 << 16) |
            // 12042 = 2764554.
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
        // This setter goes through Module1.b instead of Module1.a, with the same 1-or-0 argument
        // layout as the other flag setters.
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
        // Keeps only the low 32 bits of the result, as GetSelectedIndex does.
        int result = (int)Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12101, ((long)0));
        GC.KeepAlive (this);
        return (int)result;
    }
    virtual public unsafe bool IsReady ()
    {
        // The test is inverted: ready is reported only when the call returns 0, and any non-zero
        // result means false. IsSaveAllowed and IsCollapsed read their results the same way.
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
        bool result = Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12050, ((long)0)) == ((long)0);
        GC.KeepAlive (this);
        return (bool)result;
    }
    virtual public unsafe void SetWrapText (bool wrap)
    {
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12140, ((long)(uint)((ushort)(wrap ? 1 : 0))));
        GC.KeepAlive (this);
    }
    virtual public unsafe void Commit ()
    {
        // Commit, like SetAutoSave, is routed through Module1.b.
        Module1.b ((NativeHandle*)this.handle, (uint)273, (ulong)12083, ((long)0));
        GC.KeepAlive (this);
    }
    virtual public unsafe void SetZoom (int zoom)
    {
        // Zoom is sign-extended like the other int setters, unlike the zero-extended values in
        // SetItemValue.
        Module1.a ((NativeHandle*)this.handle, (uint)273, (ulong)12142, ((long)zoom));
        GC.KeepAlive (this);
    }
}
