/*
 * Bridges the managed IWpfCallback interface to a native window object. Each method becomes one
 * OnCallback call, or a PostCallback call in three methods, with message code 273, a command
 * number and a payload. Flags become 1 or 0, and pairs of small values are packed into the high
 * and low 16 bits of one argument. Structures are marshaled into temporary unmanaged memory.
 * DownloadList arguments are copied into a new 12-byte handle block, whose address plus 4 is sent.
 * Query methods turn the native int into a bool, some testing for 1 and others for 0. The only
 * state is the native pointer given to the constructor, and each method after the constructor ends
 * with GC.KeepAlive(this).
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Holds no managed state besides _ivt, so a proxy is only usable while the native object it points
/// at exists.
/// </summary>
internal class WindowCallbackProxy : CloudStoragePickerPaneUI.V260.WPFUI.IWpfCallback
{
    /// <summary>
    /// Native object that receives every forwarded call; set once by the constructor, never
    /// replaced, and never freed by this class, so its owner has to keep it alive longer than the
    /// proxy.
    /// </summary>
    private unsafe NativeWindowHandle* _ivt;

    /// <summary>
    /// Stores the pointer without checking it; every other method dereferences it.
    /// </summary>
    public unsafe WindowCallbackProxy(NativeWindowHandle* ivt)
    {
        _ivt = ivt;
    }

    public unsafe virtual void ExecuteMenuItem(CloudStoragePicker.WPFUI.MenuItemOperation op, CloudStoragePicker.DownloadList dl)
    {
        BlockPayload* dl_u;
        // ctr stays null when allocation returns null, which in turn makes both derived pointers
        // null and the payload sent below 0.
        HandleBlock* ctr = null;
        // Reserves 12 bytes for a handle block that is constructed in place and then filled from
        // dl.
        HandleBlock* unmanaged = (HandleBlock*)Win32.Interop.AllocateBlock(12u);
        bool constructed = false;
        // If ConstructHandleBlock throws, constructed stays false, so the finally frees the raw
        // block before the exception propagates; on success the block is kept.
        try
        {
            if (unmanaged != null)
            {
                ctr = Win32.Interop.ConstructHandleBlock(unmanaged);
            }
            // Set even when unmanaged is null, since there is nothing to free in that case.
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                Win32.Interop.FreeBlock(unmanaged);
            }
        }
        if (ctr != null)
        {
            // The payload starts 4 bytes into the block, and this payload address is what the
            // native side receives; a block at 0x1000 yields 0x1004.
            dl_u = (BlockPayload*)((byte*)ctr + 4);
        }
        else
        {
            dl_u = null;
        }
        BlockPayload* ptr;
        if (dl_u != null)
        {
            // Steps back the same 4 bytes, so ptr equals ctr again (or null); FillHandleBlock
            // works on the block start, not on the payload.
            ptr = (BlockPayload*)((byte*)dl_u - 4);
        }
        else
        {
            ptr = null;
        }
        // Copies dl into the block before the callback, so the native handler sees a filled list.
        Win32.Interop.FillHandleBlock((HandleBlock*)ptr, dl);
        // The second argument packs op, cut to 16 bits, into the high word and command 9943 into
        // the low word; op = 3 gives (3 << 16) | 9943 = 206551.
        _ivt->OnCallback(273u, (uint)(ushort)(int)op << 16 | 9943u, (int)dl_u);
        // Keeps this proxy reachable until the native call has returned, so it cannot be collected
        // while the call it started is running; every method below ends the same way.
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Same list marshaling as ExecuteMenuItem, but with command 9941; the bool is marshaled as one
    /// byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool TryExecuteMenuItem(CloudStoragePicker.WPFUI.MenuItemOperation op, CloudStoragePicker.DownloadList dl)
    {
        BlockPayload* dl_u;
        HandleBlock* ctr = null;
        HandleBlock* unmanaged = (HandleBlock*)Win32.Interop.AllocateBlock(12u);
        bool constructed = false;
        try
        {
            if (unmanaged != null)
            {
                ctr = Win32.Interop.ConstructHandleBlock(unmanaged);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                Win32.Interop.FreeBlock(unmanaged);
            }
        }
        if (ctr != null)
        {
            dl_u = (BlockPayload*)((byte*)ctr + 4);
        }
        else
        {
            dl_u = null;
        }
        BlockPayload* ptr;
        if (dl_u != null)
        {
            ptr = (BlockPayload*)((byte*)dl_u - 4);
        }
        else
        {
            ptr = null;
        }
        Win32.Interop.FillHandleBlock((HandleBlock*)ptr, dl);
        int num = _ivt->OnCallback(273u, (uint)(ushort)(int)op << 16 | 9941u, (int)dl_u);
        GC.KeepAlive(this);
        // Zero means success here, the reverse of the query methods below that test for 1.
        return num == 0;
    }

    /// <summary>
    /// Flag setters like this one pass 1 for true and 0 for false as the payload with a fixed
    /// command number, and ignore the result.
    /// </summary>
    public virtual unsafe void SetOptionOne([MarshalAs(UnmanagedType.U1)] bool fEnable)
    {
        _ivt->OnCallback(273u, 9942u, fEnable ? 1 : 0);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Parameterless actions send their command with a zero payload and discard the native result.
    /// </summary>
    public virtual unsafe void TriggerActionTwo()
    {
        _ivt->OnCallback(273u, 0x2F14u, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionThree()
    {
        _ivt->OnCallback(273u, 0x3373u, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetOptionFour([MarshalAs(UnmanagedType.U1)] bool fEnable)
    {
        _ivt->OnCallback(273u, 9946u, fEnable ? 1 : 0);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The count is passed through unchanged, including zero or negative values.
    /// </summary>
    public virtual unsafe void SetOptionEight(int nzPathCount)
    {
        _ivt->OnCallback(273u, 9954u, nzPathCount);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Unlike SetPreviewSaveData and SetSearchMessageData, a null data still sends command 0x26A8,
    /// with 0 as the payload.
    /// </summary>
    public virtual unsafe void SetPreviewData(CloudStoragePickerPaneUI.V260.WPFUI.PreviewData data)
    {
        if (data == null)
        {
            _ivt->OnCallback(273u, 0x26A8u, 0);
        }
        else
        {
            // Allocates exactly the marshaled size of the runtime type of data.
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf((object)data));
            // false because the buffer is new and holds no earlier structure whose fields would
            // need releasing first.
            Marshal.StructureToPtr((object)data, ptr, false);
            // The pointer is only valid during this call: it is torn down as soon as OnCallback
            // returns, so the receiver has to copy anything it keeps.
            _ivt->OnCallback(273u, 0x26A8u, (int)ptr);
            // Releases memory that marshaling allocated for the structure's fields before the
            // block itself is freed.
            Marshal.DestroyStructure(ptr, data.GetType());
            Marshal.FreeHGlobal(ptr);
        }
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionQb()
    {
        _ivt->OnCallback(273u, 0x2F40u, 0);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// A null data sends nothing at all.
    /// </summary>
    public virtual unsafe void SetPreviewSaveData(CloudStoragePickerPaneUI.V260.WPFUI.PreviewSaveData data)
    {
        if (data != null)
        {
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf((object)data));
            Marshal.StructureToPtr((object)data, ptr, false);
            _ivt->OnCallback(273u, 0x2F3Fu, (int)ptr);
            Marshal.DestroyStructure(ptr, data.GetType());
            Marshal.FreeHGlobal(ptr);
        }
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionQd()
    {
        _ivt->OnCallback(273u, 0x2F3Du, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionQe()
    {
        _ivt->OnCallback(273u, 0x2F3Eu, 0);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Uses the same command 9973 as SetActionPaneButtonState, with a low word of 0, so it sends
    /// the same argument as SetActionPaneButtonState(buttonId, false) and discards the result.
    /// </summary>
    public virtual unsafe void SetActionPaneButton(CloudStoragePickerPaneUI.V260.WPFUI.ActionPaneButtonID buttonId)
    {
        _ivt->OnCallback(273u, 9973u, (ushort)(int)buttonId << 16);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Packs buttonId into the high word and visible as 1 or 0 into the low word; buttonId 2 with
    /// visible true gives 0x20001 = 131073. The result is true only for a native result of exactly
    /// 1.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool SetActionPaneButtonState(CloudStoragePickerPaneUI.V260.WPFUI.ActionPaneButtonID buttonId, [MarshalAs(UnmanagedType.U1)] bool visible)
    {
        bool result = _ivt->OnCallback(273u, 9973u, (ushort)(int)buttonId << 16 | (ushort)(visible ? 1 : 0)) == 1;
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// zPathID becomes the whole second argument, reinterpreted as uint, so a negative id turns
    /// into a large unsigned value (-1 gives 0xFFFFFFFF); no fixed command number is combined with
    /// it.
    /// </summary>
    public virtual unsafe void SendRawCommand(int zPathID, int fNavigate)
    {
        _ivt->OnCallback(273u, (uint)zPathID, fNavigate);
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionQm()
    {
        _ivt->OnCallback(273u, 9924u, 0);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// True only when the native result is exactly 1; any other value, such as 2 or -1, reads as
    /// false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsOptionNEnabled()
    {
        bool result = _ivt->OnCallback(273u, 9956u, 0) == 1;
        GC.KeepAlive(this);
        return result;
    }

    public virtual unsafe void TriggerActionQo()
    {
        _ivt->OnCallback(273u, 9923u, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionQp()
    {
        _ivt->OnCallback(273u, 9960u, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionQq()
    {
        _ivt->OnCallback(273u, 9961u, 0);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// status goes to the high word and visible to the low word; status 3 with visible true gives
    /// 0x30001.
    /// </summary>
    public virtual unsafe void SetManageFilePanelStatus([MarshalAs(UnmanagedType.U1)] bool visible, CloudStoragePickerPaneUI.V260.WPFUI.ManageFilePanelStatus status)
    {
        _ivt->OnCallback(273u, 9978u, (ushort)(int)status << 16 | (ushort)(visible ? 1 : 0));
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Packs fSkipNoNews high and fCurrIfMarked low, the reverse of the parameter order; both true
    /// gives 0x10001 = 65537, and only fCurrIfMarked true gives 1.
    /// </summary>
    public virtual unsafe void SetDualFlags([MarshalAs(UnmanagedType.U1)] bool fCurrIfMarked, [MarshalAs(UnmanagedType.U1)] bool fSkipNoNews)
    {
        _ivt->OnCallback(273u, 9980u, (ushort)(fSkipNoNews ? 1 : 0) << 16 | (ushort)(fCurrIfMarked ? 1 : 0));
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Passes the path value as the payload and reports true only for a result of 1.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool HasStateCode(int zFPath)
    {
        bool result = _ivt->OnCallback(273u, 9969u, zFPath) == 1;
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Makes no native call. It treats pCachedItems as a payload address like the ones the
    /// list-sending methods pass on, steps back 4 bytes to the block start and refills that block
    /// from items. A zero pointer leads to FillHandleBlock being called with null.
    /// </summary>
    public virtual unsafe void ReleaseDownloadList(CloudStoragePicker.DownloadList items, IntPtr pCachedItems)
    {
        void* ptr = pCachedItems.ToPointer();
        HandleBlock* block;
        if (ptr != null)
        {
            block = (HandleBlock*)((byte*)ptr - 4);
        }
        else
        {
            block = null;
        }
        Win32.Interop.FillHandleBlock(block, items);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetOptionQw([MarshalAs(UnmanagedType.U1)] bool fDownload)
    {
        _ivt->OnCallback(273u, 9966u, fDownload ? 1 : 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionQx()
    {
        _ivt->OnCallback(273u, 0x26AAu, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionQy()
    {
        _ivt->OnCallback(273u, 0x2F4Cu, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionQz()
    {
        _ivt->OnCallback(273u, 0x3372u, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetOptionZero([MarshalAs(UnmanagedType.U1)] bool isSmallSize)
    {
        _ivt->OnCallback(273u, 12002u, isSmallSize ? 1 : 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetOptionQ1([MarshalAs(UnmanagedType.U1)] bool show)
    {
        _ivt->OnCallback(273u, 12098u, show ? 1 : 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetOptionQ2([MarshalAs(UnmanagedType.U1)] bool visible)
    {
        _ivt->OnCallback(273u, 12110u, visible ? 1 : 0);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The selected value is sent as the payload unchanged.
    /// </summary>
    public virtual unsafe void SetOptionQ3(int currentSelectedZpath)
    {
        _ivt->OnCallback(273u, 0x2EF1u, currentSelectedZpath);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetOptionQ4(int zFileCount)
    {
        _ivt->OnCallback(273u, 0x2F04u, zFileCount);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// EnableOptionQ5 and DisableOptionQ6 share command 0x2EF3 and differ only in the payload, 1 or
    /// 0.
    /// </summary>
    public virtual unsafe void EnableOptionQ5()
    {
        _ivt->OnCallback(273u, 0x2EF3u, 1);
        GC.KeepAlive(this);
    }

    public virtual unsafe void DisableOptionQ6()
    {
        _ivt->OnCallback(273u, 0x2EF3u, 0);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Forwards only the eight listed codes, packed into the high word over command 0x2F0A with a
    /// zero payload; any other value sends nothing. For example, 50 gives (50 &lt;&lt; 16) | 0x2F0A
    /// = 3276800 + 12042 = 3288842.
    /// </summary>
    public virtual unsafe void RouteCommandByCode(int enabledButtonsFlag)
    {
        switch (enabledButtonsFlag)
        {
            case 42:
            case 3:
            case 50:
            case 5:
            case 51:
            case 65:
            case 66:
            case 70:
                _ivt->OnCallback(273u, (uint)(ushort)enabledButtonsFlag << 16 | 0x2F0Au, 0);
                break;
        }
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsFlagQ9()
    {
        bool result = _ivt->OnCallback(273u, 12091u, 0) == 1;
        GC.KeepAlive(this);
        return result;
    }

    public virtual unsafe void SetFlagRa([MarshalAs(UnmanagedType.U1)] bool fShow)
    {
        _ivt->OnCallback(273u, 12089u, fShow ? 1 : 0);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Uses PostCallback instead of OnCallback and does not read a result; ShowDelayedRt and
    /// ShowDelayedRu do the same with a zero payload.
    /// </summary>
    public virtual unsafe void SendDelayedCommand(int nSelIndex)
    {
        _ivt->PostCallback(273u, 12039u, nSelIndex);
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionRc()
    {
        _ivt->OnCallback(273u, 12116u, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionRd()
    {
        _ivt->OnCallback(273u, 0x2F0Bu, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionRe()
    {
        _ivt->OnCallback(273u, 12100u, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionRf()
    {
        _ivt->OnCallback(273u, 13109u, 0);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Returns the native result unchanged, with no mapping to bool.
    /// </summary>
    public virtual unsafe int GetStatusCode()
    {
        int result = _ivt->OnCallback(273u, 12101u, 0);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Unlike IsOptionNEnabled, HasStateCode and IsFlagQ9, the IsReady methods treat 0 as true and
    /// any non-zero result as false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsReadyRh()
    {
        bool result = _ivt->OnCallback(273u, 12107u, 0) == 0;
        GC.KeepAlive(this);
        return result;
    }

    public virtual unsafe void TriggerActionRi()
    {
        _ivt->OnCallback(273u, 12102u, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionRj()
    {
        _ivt->OnCallback(273u, 0x2F47u, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionRk()
    {
        _ivt->OnCallback(273u, 12104u, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionRl()
    {
        _ivt->OnCallback(273u, 12106u, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionRm()
    {
        _ivt->OnCallback(273u, 12105u, 0);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Same list marshaling as ExecuteMenuItem; isFolderContent only picks the command, 12120 for
    /// folder content and 12121 otherwise.
    /// </summary>
    public virtual unsafe void ApplyDownloadListChoice(CloudStoragePicker.DownloadList dl, [MarshalAs(UnmanagedType.U1)] bool isFolderContent)
    {
        BlockPayload* dl_u;
        HandleBlock* ctr = null;
        HandleBlock* unmanaged = (HandleBlock*)Win32.Interop.AllocateBlock(12u);
        bool constructed = false;
        try
        {
            if (unmanaged != null)
            {
                ctr = Win32.Interop.ConstructHandleBlock(unmanaged);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                Win32.Interop.FreeBlock(unmanaged);
            }
        }
        if (ctr != null)
        {
            dl_u = (BlockPayload*)((byte*)ctr + 4);
        }
        else
        {
            dl_u = null;
        }
        BlockPayload* ptr;
        if (dl_u != null)
        {
            ptr = (BlockPayload*)((byte*)dl_u - 4);
        }
        else
        {
            ptr = null;
        }
        Win32.Interop.FillHandleBlock((HandleBlock*)ptr, dl);
        if (isFolderContent)
        {
            _ivt->OnCallback(273u, 12120u, (int)dl_u);
        }
        else
        {
            _ivt->OnCallback(273u, 12121u, (int)dl_u);
        }
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsReadyRo()
    {
        bool result = _ivt->OnCallback(273u, 12122u, 0) == 0;
        GC.KeepAlive(this);
        return result;
    }

    public virtual unsafe void TriggerActionRp()
    {
        _ivt->OnCallback(273u, 0x2F37u, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetFlagRq([MarshalAs(UnmanagedType.U1)] bool fGoTo)
    {
        _ivt->OnCallback(273u, 12045u, fGoTo ? 1 : 0);
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsReadyRr()
    {
        bool result = _ivt->OnCallback(273u, 12050u, 0) == 0;
        GC.KeepAlive(this);
        return result;
    }

    public virtual unsafe void SetFlagRs([MarshalAs(UnmanagedType.U1)] bool fShow)
    {
        _ivt->OnCallback(273u, 12140u, (int)(ushort)(fShow ? 1 : 0));
        GC.KeepAlive(this);
    }

    public virtual unsafe void ShowDelayedRt()
    {
        _ivt->PostCallback(273u, 12082u, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void ShowDelayedRu()
    {
        _ivt->PostCallback(273u, 12083u, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetFlagRv([MarshalAs(UnmanagedType.U1)] bool fShow)
    {
        _ivt->OnCallback(273u, 12114u, fShow ? 1 : 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionRw()
    {
        _ivt->OnCallback(273u, 12115u, 0);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Sends the list with command 12051 and reports true when the native result is 0; the rename
    /// and move checks below differ only in their command numbers, 12123 and 12124.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool CanRemoveDownloadItem(CloudStoragePicker.DownloadList dl)
    {
        BlockPayload* dl_u;
        HandleBlock* ctr = null;
        HandleBlock* unmanaged = (HandleBlock*)Win32.Interop.AllocateBlock(12u);
        bool constructed = false;
        try
        {
            if (unmanaged != null)
            {
                ctr = Win32.Interop.ConstructHandleBlock(unmanaged);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                Win32.Interop.FreeBlock(unmanaged);
            }
        }
        if (ctr != null)
        {
            dl_u = (BlockPayload*)((byte*)ctr + 4);
        }
        else
        {
            dl_u = null;
        }
        BlockPayload* ptr;
        if (dl_u != null)
        {
            ptr = (BlockPayload*)((byte*)dl_u - 4);
        }
        else
        {
            ptr = null;
        }
        Win32.Interop.FillHandleBlock((HandleBlock*)ptr, dl);
        bool result = _ivt->OnCallback(273u, 12051u, (int)dl_u) == 0;
        GC.KeepAlive(this);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool CanRenameDownloadItem(CloudStoragePicker.DownloadList dl)
    {
        BlockPayload* dl_u;
        HandleBlock* ctr = null;
        HandleBlock* unmanaged = (HandleBlock*)Win32.Interop.AllocateBlock(12u);
        bool constructed = false;
        try
        {
            if (unmanaged != null)
            {
                ctr = Win32.Interop.ConstructHandleBlock(unmanaged);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                Win32.Interop.FreeBlock(unmanaged);
            }
        }
        if (ctr != null)
        {
            dl_u = (BlockPayload*)((byte*)ctr + 4);
        }
        else
        {
            dl_u = null;
        }
        BlockPayload* ptr;
        if (dl_u != null)
        {
            ptr = (BlockPayload*)((byte*)dl_u - 4);
        }
        else
        {
            ptr = null;
        }
        Win32.Interop.FillHandleBlock((HandleBlock*)ptr, dl);
        bool result = _ivt->OnCallback(273u, 12123u, (int)dl_u) == 0;
        GC.KeepAlive(this);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool CanMoveDownloadItem(CloudStoragePicker.DownloadList dl)
    {
        BlockPayload* dl_u;
        HandleBlock* ctr = null;
        HandleBlock* unmanaged = (HandleBlock*)Win32.Interop.AllocateBlock(12u);
        bool constructed = false;
        try
        {
            if (unmanaged != null)
            {
                ctr = Win32.Interop.ConstructHandleBlock(unmanaged);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                Win32.Interop.FreeBlock(unmanaged);
            }
        }
        if (ctr != null)
        {
            dl_u = (BlockPayload*)((byte*)ctr + 4);
        }
        else
        {
            dl_u = null;
        }
        BlockPayload* ptr;
        if (dl_u != null)
        {
            ptr = (BlockPayload*)((byte*)dl_u - 4);
        }
        else
        {
            ptr = null;
        }
        Win32.Interop.FillHandleBlock((HandleBlock*)ptr, dl);
        bool result = _ivt->OnCallback(273u, 12124u, (int)dl_u) == 0;
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// The error value is passed through as is.
    /// </summary>
    public virtual unsafe void SetOptionR0(int hResultError)
    {
        _ivt->OnCallback(273u, 12142u, hResultError);
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsReadyR1()
    {
        bool result = _ivt->OnCallback(273u, 12109u, 0) == 0;
        GC.KeepAlive(this);
        return result;
    }

    public virtual unsafe void TriggerActionR2()
    {
        _ivt->OnCallback(273u, 12144u, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetOptionR3(int nItemsSelected)
    {
        _ivt->OnCallback(273u, 12125u, nItemsSelected);
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionR4()
    {
        _ivt->OnCallback(273u, 12146u, 0);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Sends items with command 13108 using the same 12-byte block layout as the other list
    /// methods, with the payload at offset 4.
    /// </summary>
    public virtual unsafe void SendDownloadListSelection(CloudStoragePicker.DownloadList items)
    {
        BlockPayload* pSrc_u;
        HandleBlock* ctr = null;
        HandleBlock* unmanaged = (HandleBlock*)Win32.Interop.AllocateBlock(12u);
        bool constructed = false;
        try
        {
            if (unmanaged != null)
            {
                ctr = Win32.Interop.ConstructHandleBlock(unmanaged);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                Win32.Interop.FreeBlock(unmanaged);
            }
        }
        if (ctr != null)
        {
            pSrc_u = (BlockPayload*)((byte*)ctr + 4);
        }
        else
        {
            pSrc_u = null;
        }
        BlockPayload* ptr;
        if (pSrc_u != null)
        {
            ptr = (BlockPayload*)((byte*)pSrc_u - 4);
        }
        else
        {
            ptr = null;
        }
        Win32.Interop.FillHandleBlock((HandleBlock*)ptr, items);
        _ivt->OnCallback(273u, 13108u, (int)pSrc_u);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Marshals data the same way as SetPreviewData, but skips the call entirely when data is null.
    /// </summary>
    public virtual unsafe void SetSearchMessageData(CloudStoragePickerPaneUI.V260.WPFUI.SearchMsgData data)
    {
        if (data != null)
        {
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf((object)data));
            Marshal.StructureToPtr((object)data, ptr, false);
            _ivt->OnCallback(273u, 12151u, (int)ptr);
            Marshal.DestroyStructure(ptr, data.GetType());
            Marshal.FreeHGlobal(ptr);
        }
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetFlagR8([MarshalAs(UnmanagedType.U1)] bool isSearchActive)
    {
        _ivt->OnCallback(273u, 13110u, isSearchActive ? 1 : 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetFlagR9([MarshalAs(UnmanagedType.U1)] bool isManualSelect)
    {
        _ivt->OnCallback(273u, 13111u, isManualSelect ? 1 : 0);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Same as ExecuteMenuItem, with op in the high word over command 0x3339.
    /// </summary>
    public virtual unsafe void ExecuteZipSearch(CloudStoragePicker.WPFUI.SearchInsideZipFileOperation op, CloudStoragePicker.DownloadList dl)
    {
        BlockPayload* dl_u;
        HandleBlock* ctr = null;
        HandleBlock* unmanaged = (HandleBlock*)Win32.Interop.AllocateBlock(12u);
        bool constructed = false;
        try
        {
            if (unmanaged != null)
            {
                ctr = Win32.Interop.ConstructHandleBlock(unmanaged);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                Win32.Interop.FreeBlock(unmanaged);
            }
        }
        if (ctr != null)
        {
            dl_u = (BlockPayload*)((byte*)ctr + 4);
        }
        else
        {
            dl_u = null;
        }
        BlockPayload* ptr;
        if (dl_u != null)
        {
            ptr = (BlockPayload*)((byte*)dl_u - 4);
        }
        else
        {
            ptr = null;
        }
        Win32.Interop.FillHandleBlock((HandleBlock*)ptr, dl);
        _ivt->OnCallback(273u, (uint)(ushort)(int)op << 16 | 0x3339u, (int)dl_u);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The ushort cast leaves 1 or 0 unchanged, so the payload matches a plain 1 or 0 flag.
    /// </summary>
    public virtual unsafe void SetFlagSc([MarshalAs(UnmanagedType.U1)] bool fShow)
    {
        _ivt->OnCallback(273u, 0x3374u, (int)(ushort)(fShow ? 1 : 0));
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetFlagSd([MarshalAs(UnmanagedType.U1)] bool fEnable)
    {
        _ivt->OnCallback(273u, 0x3377u, (int)(ushort)(fEnable ? 1 : 0));
        GC.KeepAlive(this);
    }

    public virtual unsafe void TriggerActionSe()
    {
        _ivt->OnCallback(273u, 0x3378u, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetFlagSf([MarshalAs(UnmanagedType.U1)] bool enable)
    {
        _ivt->OnCallback(273u, 0x3379u, (int)(ushort)(enable ? 1 : 0));
        GC.KeepAlive(this);
    }
}
