/*
 * Adapts the V215 picker UI callback interface to a native handle. Most callbacks turn their
 * arguments into a numeric command code and a 64-bit value, then pass both to Module1.a together
 * with the stored handle and the fixed value 273. Flags become 0 or 1, and enum IDs and small
 * integers are packed into the 16-bit halves of a 32-bit value. Structured data is copied into
 * unmanaged memory only for the length of the call. Callbacks that return bool or int derive their
 * result from the value the forwarding call returns, and every callback ends with
 * GC.KeepAlive(this).
 */
using System;
using System.Runtime.InteropServices;
using CloudStoragePicker;


// ReSharper disable InconsistentNaming

class UnusedPlaceholder
{
}

/// <summary>
/// Carries no state besides the native handle, and that handle is fixed at construction, so each
/// instance serves exactly one native target.
/// </summary>
class PickerWpfCallbackV215 : CloudStoragePicker.V215.WPFUI.IWpfCallback
{
    /// <summary>
    /// Nearly every forwarding call passes this handle first. Nothing in this class frees it, so
    /// the object behind it must stay valid for as long as callbacks can arrive.
    /// </summary>
    unsafe private NativeHandle* _f;

    /// <summary>
    /// Stores the pointer exactly as given, with no null check, so a null handle would reach every
    /// later forwarding call unchanged.
    /// </summary>
    public unsafe PickerWpfCallbackV215(NativeHandle* pf2)
    {
        this._f = pf2;
    }

    /// <summary>
    /// Builds a native counterpart of the managed list and sends its address as the value. The
    /// command carries the operation in its high 16 bits and 0x26D7 (9943) in its low 16 bits. For
    /// example, operation 2 gives 131072 + 9943 = 141015.
    /// </summary>
    public virtual unsafe void OnFilePaneAddButton(CloudStoragePicker.V215.WPFUI.MenuItemOperation operation, CloudStoragePicker.DownloadList list)
    {
        // The ushort cast keeps only the low 16 bits of the operation, so 70000 wraps to 4464, and
        // the later shift can never push bits past 32.
        var operationValue = (int)(uint)(ushort)(int)operation;
        var command = (ulong)(long)(uint)(operationValue << 16) | 0x26D7;

        // The 24-byte result is passed to Module1.d only when it is non-null. If Module1.d throws,
        // the catch hands the same pointer to Module1.b and then rethrows, so the caller still
        // sees the original exception.
        NativeDownloadListHandle* allocated = (NativeDownloadListHandle*)Module1.aha(24uL);
        NativeDownloadListHandle* nativeList;
        try
        {
            if (allocated != null)
            {
                nativeList = Module1.d(allocated);
            }
            else
                nativeList = null;
        }
        catch
        {
            Module1.b((void*)allocated);
            throw;
        }

        var nativeListAddress = (long)nativeList;
        // This step runs before the command below is forwarded, and both calls use the same native
        // list pointer.
        Module1.a(nativeList, list);
        Module1.a(this._f, 273u, (ulong)command, nativeListAddress);
        // Keeps this instance reachable until the forwarding call has returned, so it cannot be
        // collected partway through. The same call closes every callback in the class.
        GC.KeepAlive(this);
    }


    /// <summary>
    /// Sends 1 when expanding and 0 otherwise under command 9942. The other single-flag callbacks
    /// follow the same 0/1 pattern with their own codes.
    /// </summary>
    public virtual unsafe void OnFilePaneMaximizeButton([MarshalAs(UnmanagedType.U1)] bool expand)
    {
        int num = 0;
        if (expand)
        {
            num = 1;
        }
        Module1.a(this._f, 273u, 9942uL, (long)num);
        GC.KeepAlive(this);
    }


    public virtual unsafe void OnFilePaneDivideWidth([MarshalAs(UnmanagedType.U1)] bool divide)
    {
        int num = 0;
        if (divide)
        {
            num = 1;
        }
        Module1.a(this._f, 273u, 9946uL, (long)num);
        GC.KeepAlive(this);
    }


    public virtual unsafe void OnFilePaneSelectionChanged(int selectedItemsCount)
    {
        Module1.a(this._f, 273u, 9954uL, (long)selectedItemsCount);
        GC.KeepAlive(this);
    }


    /// <summary>
    /// Puts the button ID in the high 16 bits and the state flag in the low 16 bits. For example,
    /// ID 5 with state true gives (5 &lt;&lt; 16) | 1 = 327681, and with false gives 327680.
    /// </summary>
    public virtual unsafe void OnActionButtonStateChange(CloudStoragePicker.V215.WPFUI.ActionPaneButtonID id, [MarshalAs(UnmanagedType.U1)] bool state)
    {
        long num = (int)(uint)(ushort)(int)id;
        int stateValue = 0;
        if (state)
        {
            stateValue = 1;
        }
        long lparam = num << 16 | (long)(uint)((ushort)stateValue);
        Module1.a(this._f, 273u, 9971uL, lparam);
        GC.KeepAlive(this);
    }


    /// <summary>
    /// Copies previewData into a fresh unmanaged block and sends its address. A null argument is
    /// still forwarded, but as the value 0.
    /// </summary>
    public virtual unsafe void PreviewHandlerPath(CloudStoragePicker.V215.WPFUI.PreviewData previewData)
    {
        if (previewData == null)
        {
            Module1.a(this._f, 273u, 9896uL, 0L);
        }
        else
        {
            IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(previewData));
            Marshal.StructureToPtr(previewData, intPtr, false);
            void* intPtr2 = intPtr.ToPointer();

            Module1.a(this._f, 273u, 9896uL, (long)intPtr2);
            // DestroyStructure releases memory the marshaller allocated for fields inside the
            // block, and FreeHGlobal releases the block itself. The address is therefore valid
            // only while the forwarding call runs.
            Marshal.DestroyStructure(intPtr, previewData.GetType());
            Marshal.FreeHGlobal(intPtr);
        }
        GC.KeepAlive(this);
    }


    public virtual unsafe void OnPreparePreviewFullData()
    {
        Module1.a(this._f, 273u, 12096uL, 0L);
        GC.KeepAlive(this);
    }


    /// <summary>
    /// Unlike PreviewHandlerPath, a null argument sends nothing at all. The non-null path uses the
    /// same copy, send and release steps under command 12095.
    /// </summary>
    public virtual unsafe void OnSavePreviewChanges(CloudStoragePicker.V215.WPFUI.PreviewSaveData saveData)
    {
        if (saveData != null)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(saveData));
            Marshal.StructureToPtr(saveData, intPtr, false);
            void* intPtr2 = intPtr.ToPointer();
            Module1.a(this._f, 273u, 12095uL, (long)intPtr2);
            Marshal.DestroyStructure(intPtr, saveData.GetType());
            Marshal.FreeHGlobal(intPtr);
        }
        GC.KeepAlive(this);
    }


    public virtual unsafe void OnIgnorePreviewChanges()
    {
        Module1.a(this._f, 273u, 12093uL, 0L);
        GC.KeepAlive(this);
    }


    public virtual unsafe void OnActionPaneOpen()
    {
        Module1.a(this._f, 273u, 12094uL, 0L);
        GC.KeepAlive(this);
    }


    /// <summary>
    /// The ID goes into the high 16 bits and the low word stays zero, so ID 3 is sent as 196608.
    /// </summary>
    public virtual unsafe void OnActionButtonClick(CloudStoragePicker.V215.WPFUI.ActionPaneButtonID id)
    {
        long lparam = (long)(uint)(ushort)(int)id << 16;
        Module1.a(this._f, 273u, 9973uL, lparam);
        GC.KeepAlive(this);
    }


    /// <summary>
    /// Sends exactly what OnActionButtonClick sends for the same ID, but also returns whether the
    /// forwarding call gave exactly 1. Any other value, such as 2 or -1, yields false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool OnOptionButtonClick(CloudStoragePicker.V215.WPFUI.ActionPaneButtonID id)
    {
        long lparam = (long)(uint)(ushort)(int)id << 16;
        bool result = Module1.a(this._f, 273u, 9973uL, lparam) == 1L;
        GC.KeepAlive(this);
        return result;
    }


    /// <summary>
    /// Reuses command 9973, with the ID in the high word and the state cut to 16 bits in the low
    /// word. For example, ID 2 with state 1 gives 131073, while state -1 becomes 65535 and gives
    /// 196607.
    /// </summary>
    public virtual unsafe void OnActionEncryptionMethodChange(CloudStoragePicker.V215.WPFUI.ActionPaneButtonID id, int state)
    {
        long lparam = (long)(uint)(ushort)(int)id << 16 | (long)(uint)(ushort)state;
        Module1.a(this._f, 273u, 9973uL, lparam);
        GC.KeepAlive(this);
    }


    /// <summary>
    /// The cast to int is unchecked, so only the low 32 bits of the forwarded result reach the
    /// caller.
    /// </summary>
    public virtual unsafe int OnActionEncryptionMethodEnable()
    {
        int result = (int)Module1.a(this._f, 273u, 9938uL, 0L);
        GC.KeepAlive(this);
        return result;
    }


    /// <summary>
    /// Uses wparam as the command code itself instead of a fixed code. Both arguments pass through
    /// uint, so lparam -1 is sent as 4294967295 rather than -1.
    /// </summary>
    public unsafe virtual void OnPaneTabStops(int wparam, int lparam)
    {
        Module1.a(this._f, 273u, (ulong)(uint)wparam, (long)(uint)lparam);
        GC.KeepAlive(this);
    }


    public virtual unsafe void OnPaneGetOrientation()
    {
        Module1.a(this._f, 273u, 9924uL, 0L);
        GC.KeepAlive(this);
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool OnCreateDownloadList()
    {
        bool created = Module1.a(this._f, 273u, 9956uL, 0L) == 1L;
        GC.KeepAlive(this);
        return created;
    }


    public virtual unsafe void OnPaneUpdateRibbonCloudStates()
    {
        Module1.a(this._f, 273u, 9923uL, 0L);
        GC.KeepAlive(this);
    }


    public virtual unsafe void OnPaneUpdateRibbonSMStates()
    {
        Module1.a(this._f, 273u, 9960uL, 0L);
        GC.KeepAlive(this);
    }


    public virtual unsafe void OnPaneUpdateRibbonIMStates()
    {
        Module1.a(this._f, 273u, 9961uL, 0L);
        GC.KeepAlive(this);
    }


    /// <summary>
    /// Sends both flags in one value, with disable in the high 16 bits and expand in the low 16
    /// bits. Expand alone gives 1, disable alone gives 65536, and both together give 65537.
    /// </summary>
    public virtual unsafe void OnSetContextView([MarshalAs(UnmanagedType.U1)] bool isExpand, [MarshalAs(UnmanagedType.U1)] bool disableManageFilePanel)
    {
        int expandValue = 0;
        if (isExpand)
        {
            expandValue = 1;
        }
        int disableValue = 0;
        if (disableManageFilePanel)
        {
            disableValue = 1;
        }
        Module1.a(this._f, 273u, 9978uL, (long)(uint)((ushort)disableValue << 16 | (ushort)expandValue));
        GC.KeepAlive(this);
    }


    /// <summary>
    /// Widening through uint sends a negative argument such as -1 as 4294967295. The result is true
    /// only when the call returns exactly 1.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool OnPaneCheckNotificationRestrictions(int lparam)
    {
        bool result = Module1.a(this._f, 273u, 9969uL, (long)(uint)lparam) == 1L;
        GC.KeepAlive(this);
        return result;
    }


    /// <summary>
    /// Neither the stored handle nor a command code is used here. The caller-supplied address is
    /// read as a native download list and passed to Module1.a with the managed list, the same
    /// pairing OnFilePaneAddButton uses. Nothing here releases that address.
    /// </summary>
    public virtual unsafe void OnActionConvertFilePaneDownloadList(CloudStoragePicker.DownloadList list, IntPtr lparam)
    {
        Module1.a((NativeDownloadListHandle*)lparam.ToPointer(), list);
        GC.KeepAlive(this);
    }


    public virtual unsafe void OnActionLockQuavoTor([MarshalAs(UnmanagedType.U1)] bool isLock)
    {
        int num = 0;
        if (isLock)
        {
            num = 1;
        }
        Module1.a(this._f, 273u, 9966uL, (long)num);
        GC.KeepAlive(this);
    }


    public virtual unsafe void OnActionGetNoftification()
    {
        Module1.a(this._f, 273u, 9898uL, 0L);
        GC.KeepAlive(this);
    }


    public virtual unsafe void OnUndoExecute([MarshalAs(UnmanagedType.U1)] bool canUndo)
    {
        int num = 0;
        if (canUndo)
        {
            num = 1;
        }
        Module1.a(this._f, 273u, 12002uL, (long)num);
        GC.KeepAlive(this);
    }


    public virtual unsafe void OnActionPreviewButton([MarshalAs(UnmanagedType.U1)] bool expand)
    {
        int num = 0;
        if (expand)
        {
            num = 1;
        }
        Module1.a(this._f, 273u, 12098uL, (long)num);
        GC.KeepAlive(this);
    }


    public virtual unsafe void OnFilePaneSortColumnExecute(int sortColumn)
    {
        Module1.a(this._f, 273u, 12017uL, (long)sortColumn);
        GC.KeepAlive(this);
    }


    public virtual unsafe void OnFilePaneSetViewExecute(int viewProperty)
    {
        Module1.a(this._f, 273u, 12036uL, (long)viewProperty);
        GC.KeepAlive(this);
    }


    /// <summary>
    /// Ascending and descending share command 12019 and differ only in the value: 1 here, 0 for
    /// descending.
    /// </summary>
    public virtual unsafe void OnFilePaneSortAscendingExecute()
    {
        Module1.a(this._f, 273u, 12019uL, 1L);
        GC.KeepAlive(this);
    }


    public virtual unsafe void OnFilePaneSortyDescendingExecute()
    {
        Module1.a(this._f, 273u, 12019uL, 0L);
        GC.KeepAlive(this);
    }


    /// <summary>
    /// Only IDs 42 and 3 are forwarded, and any other ID does nothing beyond the KeepAlive. The ID
    /// sits in the high 16 bits of the command code itself, above 12042, with 0 as the value. For
    /// example, 42 gives 2752512 + 12042 = 2764554.
    /// </summary>
    public virtual unsafe void OnFilePaneTransform(int spid)
    {
        if (spid == 42 || spid == 3)
        {
            Module1.a(this._f, 273u, (ulong)(uint)(ushort)spid << 16 | 12042uL, 0L);
        }
        GC.KeepAlive(this);
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool ValidateQuavoTorVersionForPreview()
    {
        bool result = Module1.a(this._f, 273u, 12091uL, 0L) == 1L;
        GC.KeepAlive(this);
        return result;
    }


    public virtual unsafe void SetScrollbarShowOrHidden([MarshalAs(UnmanagedType.U1)] bool isShow)
    {
        Module1.a(this._f, 273u, 12089uL, (isShow ? 1 : 0));
        GC.KeepAlive(this);
    }


    /// <summary>
    /// Goes through Module1.b instead of Module1.a, with the same handle, 273 and 0/1 value layout.
    /// </summary>
    public virtual unsafe void OnActionPanePreviewSelectChange([MarshalAs(UnmanagedType.U1)] bool next)
    {
        int num = 0;
        if (next)
        {
            num = 1;
        }
        Module1.b(this._f, 273u, 12039uL, (long)num);
        GC.KeepAlive(this);
    }


    public virtual unsafe void OnFilePaneMoreFMOptions()
    {
        Module1.a(this._f, 273u, 12043uL, 0L);
        GC.KeepAlive(this);
    }


    public virtual unsafe void OnZipAndShareExecute()
    {
        Module1.a(this._f, 273u, 12100uL, 0L);
        GC.KeepAlive(this);
    }


    /// <summary>
    /// Narrows the forwarded result to int the same way OnActionEncryptionMethodEnable does.
    /// </summary>
    public virtual unsafe int CheckShareCloudLinkMethods()
    {
        int result = (int)Module1.a(this._f, 273u, 12101uL, 0L);
        GC.KeepAlive(this);
        return result;
    }


    public virtual unsafe void ShareCloudLinkToEmail()
    {
        Module1.a(this._f, 273u, 12102uL, 0L);
        GC.KeepAlive(this);
    }


    public virtual unsafe void ShareCloudLinkToIM()
    {
        Module1.a(this._f, 273u, 12103uL, 0L);
        GC.KeepAlive(this);
    }


    public virtual unsafe void ShareCloudLinkToSM()
    {
        Module1.a(this._f, 273u, 12104uL, 0L);
        GC.KeepAlive(this);
    }


    public virtual unsafe void ShareCloudLinkToClipboard()
    {
        Module1.a(this._f, 273u, 12105uL, 0L);
        GC.KeepAlive(this);
    }


    public virtual unsafe void OnAccountChanges()
    {
        Module1.a(this._f, 273u, 12087uL, 0L);
        GC.KeepAlive(this);
    }


    public virtual unsafe void ReplaceFilesWithZippedFiles([MarshalAs(UnmanagedType.U1)] bool isReplaceZipsWithFileContent)
    {
        int num = 0;
        if (isReplaceZipsWithFileContent)
        {
            num = 1;
        }
        Module1.a(this._f, 273u, 12045uL, (long)num);
        GC.KeepAlive(this);
    }


    /// <summary>
    /// The test is inverted compared with the other bool callbacks: true only when the call returns
    /// 0, and any nonzero value yields false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool ShowSharedFilesDialog()
    {
        bool shown = Module1.a(this._f, 273u, 12050uL, 0L) == 0L;
        GC.KeepAlive(this);
        return shown;
    }
}
