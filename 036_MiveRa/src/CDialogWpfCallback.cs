/*
 * Implements IWpfCallback by turning each call into a WM_COMMAND message addressed to one native
 * window handle given at construction. The wParam carries a command id, and some methods pack a
 * second value into its high 16 bits. The lParam carries a flag, a number or a pointer to
 * unmanaged data. Most calls go through Module1.SendWindowMessage and use its return value for
 * queries, while SetHidden and ApplyChanges use Module1.PostWindowMessage. Methods that pass a
 * DownloadList first wrap it in a native block built by CreatePayload, and each public method
 * calls GC.KeepAlive(this) after its message.
 */
using CloudStoragePicker;
using CloudStoragePicker.V225.WPFUI;
using System;
using System.Runtime.InteropServices;

unsafe class CDialogWpfCallback : IWpfCallback
{
    /// <summary>
    /// Standard Win32 WM_COMMAND message number (0x0111); every message this class sends uses it.
    /// </summary>
    private const uint WM_COMMAND = 273;

    /// <summary>
    /// Stores the pointer as given, with no null check; every later call targets it, so it must
    /// stay valid for as long as this object is used.
    /// </summary>
    public CDialogWpfCallback(NativeWindowHandle* CDialogWpf)
    {
        this.SelfCDialogWpfPtr = CDialogWpf;
    }


    public virtual unsafe void OnMenuItemOperation(MenuItemOperation operation, DownloadList list)
    {
        // The block is filled before the send, so the receiver gets a pointer to complete data;
        // this method does not release it.
        BlockPayload* payload = CreatePayload(list);
        // Operation goes in the high word and the command id in the low word: operation 2 gives (2
        // << 16) | 9943 = 141015.
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, (uint)(ushort)operation << 16 | 9943u, (int)payload);
        // Keeps this instance reachable until the native call has returned; the same call ends
        // every public method below.
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void SetPanelVisible([MarshalAs(UnmanagedType.U1)] bool p0)
    {
        // Booleans cross as 1 or 0 in lParam; the other boolean setters use the same conversion.
        int l0 = p0 ? 1 : 0;
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9942u, l0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void ResetView()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12052u, 0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void SetPanelEnabled([MarshalAs(UnmanagedType.U1)] bool p0)
    {
        int l0 = p0 ? 1 : 0;
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9946u, l0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void SetProgress(int p0)
    {
        // The integer goes in lParam unchanged, with no range check.
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9954u, p0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void SetButtonState(ActionPaneButtonID p0, [MarshalAs(UnmanagedType.U1)] bool p1)
    {
        int l1 = p1 ? 1 : 0;
        // Button id goes in the high word and the flag in the low word: button 3 enabled gives (3
        // << 16) | 1 = 196609.
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9971u, (ushort)p0 << 16 | (ushort)l1);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void ShowPreview(PreviewData PreviewData)
    {
        // A null preview still sends the command, with lParam 0.
        if (PreviewData == null)
        {
            Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9896u, 0);
        }
        else
        {
            // Copies the managed object into unmanaged memory so the native side can read it
            // through a plain pointer.
            var _lP_ = Marshal.AllocHGlobal(Marshal.SizeOf(PreviewData));
            // fDeleteOld is false because the block was just allocated and holds no earlier
            // contents to release.
            Marshal.StructureToPtr(PreviewData, _lP_, false);
            var PreviewDataPtr = _lP_.ToPointer();
            Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9896u, (int)PreviewDataPtr);
            // The copy is destroyed and freed as soon as the send call returns, so the receiver
            // must not keep the pointer past that point; DestroyStructure releases anything
            // StructureToPtr allocated for inner fields before the block itself goes.
            Marshal.DestroyStructure(_lP_, PreviewData.GetType());
            Marshal.FreeHGlobal(_lP_);
        }

        System.GC.KeepAlive(this);
    }

    public virtual unsafe void HidePreview()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12096u, 0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void ShowSavePreview(PreviewSaveData SaveData)
    {
        // Unlike ShowPreview, a null value sends nothing at all.
        if (SaveData != null)
        {
            var _lP_ = Marshal.AllocHGlobal(Marshal.SizeOf(SaveData));
            Marshal.StructureToPtr(SaveData, _lP_, false);
            var SaveDataPtr = _lP_.ToPointer();
            Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12095u, (int)SaveDataPtr);
            Marshal.DestroyStructure(_lP_, SaveData.GetType());
            Marshal.FreeHGlobal(_lP_);
        }

        System.GC.KeepAlive(this);
    }


    public virtual unsafe void ClearSavePreview()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12093u, 0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void ResetSavePreview()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12094u, 0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void PressButton(ActionPaneButtonID p0)
    {
        // Only the button id is packed, into the high word; the low word stays 0.
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9973u, (ushort)p0 << 16);
        System.GC.KeepAlive(this);
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsButtonPressed(ActionPaneButtonID p0)
    {
        // Sends the same message as PressButton and reads the reply; only exactly 1 counts as
        // true, so 0, 2 or -1 all give false.
        bool ReturnValue = Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9973u, (ushort)p0 << 16) == 1;
        System.GC.KeepAlive(this);
        return ReturnValue;
    }


    public virtual unsafe void SetButtonValue(ActionPaneButtonID p0, int p1)
    {
        // The ushort cast cuts the value to 16 bits: 70000 becomes 4464 and -1 becomes 65535.
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9973u, (ushort)p0 << 16 | (ushort)p1);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe int GetSelectedIndex()
    {
        // Returns the window's reply unchanged.
        int ReturnValue = Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9938u, 0);
        System.GC.KeepAlive(this);
        return ReturnValue;
    }


    public virtual unsafe void SendRawCommand(int p0, int p1)
    {
        // The id goes through as wParam with only a cast, so a negative id becomes a large
        // unsigned value.
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, (uint)p0, p1);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void Refresh()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9924u, 0);
        System.GC.KeepAlive(this);
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsBusy()
    {
        bool ReturnValue = Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9956u, 0) == 1;
        System.GC.KeepAlive(this);
        return ReturnValue;
    }


    public virtual unsafe void CloseDialog()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9923u, 0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void SelectAll()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9960u, 0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void ClearSelection()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9961u, 0);
        System.GC.KeepAlive(this);
    }

    public virtual unsafe void SetToggleStates([MarshalAs(UnmanagedType.U1)] bool first, [MarshalAs(UnmanagedType.U1)] bool second)
    {
        int l0 = first ? 1 : 0;
        int l1 = second ? 1 : 0;
        // Second flag goes in the high word and the first in the low word: first true and second
        // false gives 1, and the reverse gives 65536.
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9978u, (ushort)l1 << 16 | (ushort)l0);
        System.GC.KeepAlive(this);
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsItemChecked(int p0)
    {
        // The index goes in lParam as given; the result is true only when the reply is exactly 1.
        bool ReturnValue = Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9969u, p0) == 1;
        System.GC.KeepAlive(this);
        return ReturnValue;
    }


    public virtual unsafe void ApplyItemData(DownloadList p0, IntPtr p1)
    {
        var DownloadListPtrPtr = p1.ToPointer();
        // Treats p1 as a payload pointer like those from CreatePayload and steps back 4 bytes to
        // the start of its block; a null pointer stays null and is passed on as such.
        HandleBlock* target = DownloadListPtrPtr != null ? (HandleBlock*)(((byte*)DownloadListPtrPtr) - 4) : null;
        Module1.FillHandleBlock(target, p0);
        System.GC.KeepAlive(this);
    }

    public virtual unsafe void SetSortDescending([MarshalAs(UnmanagedType.U1)] bool p0)
    {
        int l0 = p0 ? 1 : 0;
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9966u, l0);
        System.GC.KeepAlive(this);
    }

    public virtual unsafe void Confirm()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 9898u, 0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void Cancel()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12108u, 0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void SetAutoSave([MarshalAs(UnmanagedType.U1)] bool p0)
    {
        int l0 = p0 ? 1 : 0;
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12002u, l0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void SetReadOnly([MarshalAs(UnmanagedType.U1)] bool p0)
    {
        int l0 = p0 ? 1 : 0;
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12098u, l0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void SetMultiSelect([MarshalAs(UnmanagedType.U1)] bool p0)
    {
        int l0 = p0 ? 1 : 0;
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12110u, l0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void SetPageSize(int p0)
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12017u, p0);
        System.GC.KeepAlive(this);
    }

    public virtual unsafe void SetPageIndex(int p0)
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12036u, p0);
        System.GC.KeepAlive(this);
    }

    public virtual unsafe void ShowProgressBar()
    {
        // Shares its command id with HideProgressBar; only lParam differs, 1 here and 0 there.
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12019u, 1);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void HideProgressBar()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12019u, 0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void NavigateToPage(int p0)
    {
        // Only the four listed values send a message; any other value just reaches the KeepAlive.
        switch (p0)
        {
            case 42:
            case 3:
            case 50:
            case 51:
                // Page value goes in the high word: 3 gives (3 << 16) | 12042 = 208650.
                Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, (uint)(ushort)p0 << 16 | 12042u, 0);
                break;
        }

        System.GC.KeepAlive(this);
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsNavigationEnabled()
    {
        bool ReturnValue = Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12091u, 0) == 1;
        System.GC.KeepAlive(this);
        return ReturnValue;
    }


    public virtual unsafe void SetExpanded([MarshalAs(UnmanagedType.U1)] bool p0)
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12089u, p0 ? 1 : 0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void SetHidden([MarshalAs(UnmanagedType.U1)] bool p0)
    {
        int l0 = p0 ? 1 : 0;
        // Uses PostWindowMessage instead of SendWindowMessage, and no reply is read.
        Module1.PostWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12039u, l0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void ExpandAll()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12043u, 0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void CollapseAll()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12100u, 0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe int GetVisibleCount()
    {
        int ReturnValue = Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12101u, 0);
        System.GC.KeepAlive(this);
        return ReturnValue;
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsEmpty()
    {
        // Inverted test: a reply of 0 means true and any nonzero reply means false;
        // HasPendingChanges, IsLocked and the three download queries use the same rule.
        bool ReturnValue = Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12107u, 0) == 0;
        System.GC.KeepAlive(this);
        return ReturnValue;
    }


    public virtual unsafe void MoveUp()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12102u, 0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void MoveDown()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12103u, 0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void MoveFirst()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12104u, 0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void MoveLast()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12106u, 0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void ReverseOrder()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12105u, 0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void InsertDownload(DownloadList _cld_list, [MarshalAs(UnmanagedType.U1)] bool _insertFirst)
    {
        // The flag only chooses between two command ids; the payload is the same in both cases.
        BlockPayload* payload = CreatePayload(_cld_list);
        if (_insertFirst)
        {
            Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12120u, (int)payload);
        }
        else
        {
            Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12121u, (int)payload);
        }

        System.GC.KeepAlive(this);
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool HasPendingChanges()
    {
        bool ReturnValue = Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12122u, 0) == 0;
        System.GC.KeepAlive(this);
        return ReturnValue;
    }


    public virtual unsafe void SaveChanges()
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12087u, 0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void SetDirty([MarshalAs(UnmanagedType.U1)] bool p0)
    {
        int l0 = p0 ? 1 : 0;
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12045u, l0);
        System.GC.KeepAlive(this);
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsLocked()
    {
        bool ReturnValue = Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12050u, 0) == 0;
        System.GC.KeepAlive(this);
        return ReturnValue;
    }


    public virtual unsafe void SetVisibleInTaskbar([MarshalAs(UnmanagedType.U1)] bool p0)
    {
        int l0 = p0 ? 1 : 0;
        // The ushort cast leaves 0 and 1 unchanged.
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12140u, (int)(ushort)l0);
        System.GC.KeepAlive(this);
    }


    public virtual unsafe void ApplyChanges()
    {
        // Posted like SetHidden, so no reply is available.
        Module1.PostWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12083u, 0);
        System.GC.KeepAlive(this);
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsDownloadPaused(DownloadList p0)
    {
        // Each query builds a new payload, and this method does not release it.
        BlockPayload* payload = CreatePayload(p0);
        bool ReturnValue = Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12051u, (int)payload) == 0;
        System.GC.KeepAlive(this);
        return ReturnValue;
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsDownloadComplete(DownloadList p0)
    {
        BlockPayload* payload = CreatePayload(p0);
        bool ReturnValue = Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12123u, (int)payload) == 0;
        System.GC.KeepAlive(this);
        return ReturnValue;
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsDownloadCancelled(DownloadList p0)
    {
        BlockPayload* payload = CreatePayload(p0);
        bool ReturnValue = Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12124u, (int)payload) == 0;
        System.GC.KeepAlive(this);
        return ReturnValue;
    }


    public virtual unsafe void SetZoom(int p0)
    {
        Module1.SendWindowMessage(SelfCDialogWpfPtr, WM_COMMAND, 12142u, p0);
        System.GC.KeepAlive(this);
    }


    /// <summary>
    /// Builds a 12-byte native HandleBlock, fills it from the list and returns a pointer 4 bytes
    /// past its start, which the callers pass as lParam.
    /// </summary>
    private static unsafe BlockPayload* CreatePayload(DownloadList list)
    {
        HandleBlock* memory = (HandleBlock*)Module1.Allocate(12u);
        HandleBlock* block;
        bool constructed = false;
        try
        {
            // If Allocate returns null, no construction happens and the null is carried through to
            // the returned payload.
            block = memory != null ? Module1.ConstructHandleBlock(memory) : null;
            // Set only after construction returns, so a throwing constructor leaves it false.
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                // Frees the raw memory only when construction threw; on success the block stays
                // allocated.
                Module1.Free(memory);
            }
        }

        BlockPayload* payload = block != null ? (BlockPayload*)((byte*)block + 4) : null;
        // Undoes the 4-byte offset, so target equals block: a block at 0x1000 gives payload 0x1004
        // and target 0x1000. FillHandleBlock is called even when both are null.
        HandleBlock* target = payload != null ? (HandleBlock*)((byte*)payload - 4) : null;
        Module1.FillHandleBlock(target, list);
        return payload;
    }


    /// <summary>
    /// Native window that every message is addressed to; set once in the constructor.
    /// </summary>
    private NativeWindowHandle* SelfCDialogWpfPtr;
}
