/*
 * Adapts the IWpfCallback interface onto a native window handle. Nearly every method turns its
 * arguments into a command word and an argument, then passes them with nativeWindow and the fixed
 * value 273 to Module1.a; a few methods use Module1.b instead. Flags are sent as 1 or 0, and
 * paired values are packed with one part in the high 16 bits and the other in the low 16 bits.
 * Methods that carry a DownloadList first build a 12-byte block and pass a pointer 4 bytes into
 * it. Queries return the call's result, compared with 1 in some methods and with 0 in others.
 */
using System;
using System.Runtime.InteropServices;
using CloudStoragePicker.V230.WPFUI;
internal class WpfCallbackAdapter : IWpfCallback
{
    /// <summary>
    /// Set once by the constructor and passed unchanged as the first argument of each window call;
    /// nothing in this class allocates or releases it.
    /// </summary>
    unsafe private NativeWindowHandle* nativeWindow;
    unsafe public WpfCallbackAdapter(NativeWindowHandle* handle)
    {
        nativeWindow = handle;
    }
    /// <summary>
    /// Builds the block that carries a DownloadList to the window and returns a pointer to its
    /// payload part, 4 bytes past the block start.
    /// </summary>
    unsafe private static BlockPayload* CreatePayload(CloudStoragePicker.DownloadList list)
    {
        // Module1.f initialises the 12-byte allocation; if the allocation returns null, f is
        // skipped and constructed stays null.
        HandleBlock* block = (HandleBlock*)Module1.ajz(12);
        HandleBlock* constructed;
        bool done = false;
        try
        {
            constructed = (block != null ? Module1.f(block) : null);
            done = true;
        }
        finally
        {
            // done is still false only if Module1.f threw, so the raw allocation is handed to
            // Module1.c before the exception propagates.
            if (!done)
                Module1.c(block);
        }
        // The payload sits 4 bytes into the block and owner steps back by the same 4 bytes, so
        // owner equals constructed; a block at 1000 gives payload 1004 and owner 1000 again. A
        // null block keeps both null, and the null owner is still passed to Module1.a.
        BlockPayload* payload = (constructed != null ? (BlockPayload*)((byte*)constructed + 4) : null);
        HandleBlock* owner = (payload != null ? (HandleBlock*)((byte*)payload - 4) : null);
        Module1.a(owner, list);
        return payload;
    }
    /// <summary>
    /// Repeats the CreatePayload steps inline, then sends the payload together with a command word
    /// that packs the operation.
    /// </summary>
    unsafe public void NotifyMenuItemOperation(MenuItemOperation operation, CloudStoragePicker.DownloadList list)
    {
        BlockPayload* payload;
        HandleBlock* constructed;
        HandleBlock* block = (HandleBlock*)Module1.ajz(12);
        bool done = false;
        try
        {
            if (block != null)
            {
                constructed = Module1.f(block);
                done = (true);
            }
            else
            {
                constructed = (null);
                done = (true);
            }
        }
        finally
        {
            if (! done)
                Module1.c(block);
        }
        if (constructed != null)
            payload = (BlockPayload*)((byte*)constructed + 4);
        else
            payload = (null);
        BlockPayload* owner;
        if (payload != null)
            owner = (BlockPayload*)((byte*)payload - 4);
        else
            owner = (null);
        Module1.a((HandleBlock*)owner, list);
        // The operation fills the high 16 bits and 9943 the low 16, so operation 2 gives 2 << 16 |
        // 9943 = 141015.
        Module1.a(nativeWindow, 273, ((uint)((ushort)((int)operation))) << 16 | 9943, payload);
        // Keeps this adapter reachable until the native call has returned; every method ends with
        // the same call.
        GC.KeepAlive(this);
    }
    unsafe public void SetSelectionEnabled([MarshalAsAttribute(UnmanagedType.U1)] bool enabled)
    {
        int value = (enabled ? 1 : 0);
        Module1.a(nativeWindow, 273, 9942, value);
        GC.KeepAlive(this);
    }
    unsafe public void ClearSelection()
    {
        Module1.a(nativeWindow, 273, 12052, 0);
        GC.KeepAlive(this);
    }
    unsafe public void SetReadOnly([MarshalAsAttribute(UnmanagedType.U1)] bool readOnly)
    {
        int value = (readOnly ? 1 : 0);
        Module1.a(nativeWindow, 273, 9946, value);
        GC.KeepAlive(this);
    }
    unsafe public void SetRowHeight(int height)
    {
        Module1.a(nativeWindow, 273, 9954, height);
        GC.KeepAlive(this);
    }
    unsafe public void SetButtonState(ActionPaneButtonID button, [MarshalAsAttribute(UnmanagedType.U1)] bool enabled)
    {
        int state = (enabled ? 1 : 0);
        // The button goes in the high word and the 1 or 0 state in the low word, so button 5
        // enabled is sent as 327681.
        Module1.a(nativeWindow, 273, 9971, ((ushort)((int)button)) << 16 | (ushort)state);
        GC.KeepAlive(this);
    }
    unsafe public void SetPreviewData(PreviewData data)
    {
        if (data == (null) )
        {
            Module1.a(nativeWindow, 273, 9896, 0);
        }
        else
        {
            // Copies the managed structure into an unmanaged buffer sized by its marshalled
            // layout, and passes that buffer's address as the argument. A null structure sends 0
            // instead.
            global::System.IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(data));
            Marshal.StructureToPtr(data, buffer, false);
            // The address is cast to int to fit the argument slot.
            int pointer = (int)buffer.ToPointer();
            Module1.a(nativeWindow, 273, 9896, pointer);
            // The buffer is released right after the call returns, so it stays valid only for the
            // duration of Module1.a. DestroyStructure frees anything the structure's fields
            // allocated before FreeHGlobal releases the block.
            Marshal.DestroyStructure(buffer, data.GetType());
            Marshal.FreeHGlobal(buffer);
        }
        GC.KeepAlive(this);
    }
    unsafe public void ShowPreview()
    {
        Module1.a(nativeWindow, 273, 12096, 0);
        GC.KeepAlive(this);
    }
    unsafe public void SetPreviewSaveData(PreviewSaveData data)
    {
        // Unlike SetPreviewData, a null structure sends nothing at all; only the KeepAlive still
        // runs.
        if (data != (null))
        {
            global::System.IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(data));
            Marshal.StructureToPtr(data, buffer, false);
            int pointer = (int)buffer.ToPointer();
            Module1.a(nativeWindow, 273, 12095, pointer);
            Marshal.DestroyStructure(buffer, data.GetType());
            Marshal.FreeHGlobal(buffer);
        }
        GC.KeepAlive(this);
    }
    unsafe public void HidePreview()
    {
        Module1.a(nativeWindow, 273, 12093, 0);
        GC.KeepAlive(this);
    }
    unsafe public void RefreshPreview()
    {
        Module1.a(nativeWindow, 273, 12094, 0);
        GC.KeepAlive(this);
    }
    unsafe public void PressButton(ActionPaneButtonID button)
    {
        // Sends the same word that IsButtonPressed uses, with a zero low word, and ignores the
        // result.
        Module1.a(nativeWindow, 273, 9973, ((ushort)((int)button)) << 16);
        GC.KeepAlive(this);
    }
    unsafe public bool IsButtonPressed(ActionPaneButtonID button)
    {
        // A result of exactly 1 means pressed; any other value gives false.
        bool pressed = Module1.a(nativeWindow, 273, 9973, ((ushort)((int)button)) << 16) == 1;
        GC.KeepAlive(this);
        return pressed;
    }
    unsafe public void SetButtonValue(ActionPaneButtonID button, int value)
    {
        // Only the low 16 bits of value survive the ushort cast, so 70000 arrives as 4464.
        Module1.a(nativeWindow, 273, 9973, ((ushort)((int)button)) << 16 | ((ushort)value));
        GC.KeepAlive(this);
    }
    unsafe public int GetItemCount()
    {
        int count = Module1.a(nativeWindow, 273, 9938, 0);
        GC.KeepAlive(this);
        return count;
    }
    unsafe public void SendCommand(int command, int argument)
    {
        // Forwards the caller's command and argument as given, with no packing or checks.
        Module1.a(nativeWindow, 273, ((uint)command), argument);
        GC.KeepAlive(this);
    }
    unsafe public void ResetView()
    {
        Module1.a(nativeWindow, 273, 9924, 0);
        GC.KeepAlive(this);
    }
    unsafe public bool IsEnabled()
    {
        bool enabled = Module1.a(nativeWindow, 273, 9956, 0) == 1;
        GC.KeepAlive(this);
        return enabled;
    }
    unsafe public void BeginUpdate()
    {
        Module1.a(nativeWindow, 273, 9923, 0);
        GC.KeepAlive(this);
    }
    unsafe public void ShowStatusBar()
    {
        Module1.a(nativeWindow, 273, 9960, 0);
        GC.KeepAlive(this);
    }
    unsafe public void HideStatusBar()
    {
        Module1.a(nativeWindow, 273, 9961, 0);
        GC.KeepAlive(this);
    }
    unsafe public void SetDisplayFlags([MarshalAsAttribute(UnmanagedType.U1)] bool first, [MarshalAsAttribute(UnmanagedType.U1)] bool second)
    {
        int high;
        int low = (first ? 1 : 0);
        int secondValue = (second ? 1 : 0);
        high = secondValue;
        // first fills the low word and second the high word, so (true, false) sends 1 and (false,
        // true) sends 65536.
        Module1.a(nativeWindow, 273, 9978, ((ushort)high) << 16 | ((ushort)low));
        GC.KeepAlive(this);
    }
    unsafe public bool IsOptionSet(int option)
    {
        bool isSet = Module1.a(nativeWindow, 273, 9969, option) == 1;
        GC.KeepAlive(this);
        return isSet;
    }
    unsafe public void SetDownloadTarget(CloudStoragePicker.DownloadList list, global::System.IntPtr target)
    {
        // Treats target as a payload pointer and steps back 4 bytes to reach its block, matching
        // the offset used by CreatePayload. A zero target passes a null owner.
        void* pointer = target.ToPointer();
        BlockPayload* owner;
        if (pointer != (null))
            owner = (BlockPayload*)((byte*)pointer - 4);
        else
            owner = (null);
        // Only the block is updated here; nothing is sent to nativeWindow.
        Module1.a((HandleBlock*)owner, list);
        GC.KeepAlive(this);
    }
    unsafe public void SetAutoSave([MarshalAsAttribute(UnmanagedType.U1)] bool enabled)
    {
        int value = (enabled ? 1 : 0);
        Module1.a(nativeWindow, 273, 9966, value);
        GC.KeepAlive(this);
    }
    unsafe public void ApplyChanges()
    {
        Module1.a(nativeWindow, 273, 9898, 0);
        GC.KeepAlive(this);
    }
    unsafe public void OpenFolder()
    {
        Module1.a(nativeWindow, 273, 12108, 0);
        GC.KeepAlive(this);
    }
    unsafe public void SetSortEnabled([MarshalAsAttribute(UnmanagedType.U1)] bool enabled)
    {
        int value = (enabled ? 1 : 0);
        Module1.a(nativeWindow, 273, 12002, value);
        GC.KeepAlive(this);
    }
    unsafe public void SetGroupingEnabled([MarshalAsAttribute(UnmanagedType.U1)] bool enabled)
    {
        int value = (enabled ? 1 : 0);
        Module1.a(nativeWindow, 273, 12098, value);
        GC.KeepAlive(this);
    }
    unsafe public void SetCompactMode([MarshalAsAttribute(UnmanagedType.U1)] bool enabled)
    {
        int value = (enabled ? 1 : 0);
        Module1.a(nativeWindow, 273, 12110, value);
        GC.KeepAlive(this);
    }
    unsafe public void SetViewMode(int mode)
    {
        Module1.a(nativeWindow, 273, 12017, mode);
        GC.KeepAlive(this);
    }
    unsafe public void SetSortMode(int mode)
    {
        Module1.a(nativeWindow, 273, 12036, mode);
        GC.KeepAlive(this);
    }
    unsafe public void ExpandAll()
    {
        // ExpandAll and CollapseAll share command 12019 and differ only in the argument, 1 or 0.
        Module1.a(nativeWindow, 273, 12019, 1);
        GC.KeepAlive(this);
    }
    unsafe public void CollapseAll()
    {
        Module1.a(nativeWindow, 273, 12019, 0);
        GC.KeepAlive(this);
    }
    unsafe public void SetCommandSelection(int selection)
    {
        // Only 42, 3, 50 and 51 are sent; any other value returns without a window call.
        switch (selection)
        {
            case 42:
            case 3:
            case 50:
            case 51:
                // The selection goes in the high word over 12042, so 3 becomes 3 << 16 | 12042 =
                // 208650, and the argument is always 0.
                Module1.a(nativeWindow, 273, ((uint)((ushort)selection)) << 16 | 12042, 0);
                break;
        }
        GC.KeepAlive(this);
    }
    unsafe public bool IsFilterActive()
    {
        bool active = Module1.a(nativeWindow, 273, 12091, 0) == 1;
        GC.KeepAlive(this);
        return active;
    }
    unsafe public void SetFilterActive([MarshalAsAttribute(UnmanagedType.U1)] bool active)
    {
        Module1.a(nativeWindow, 273, 12089, active ? 1 : 0);
        GC.KeepAlive(this);
    }
    unsafe public void SetHighlightEnabled([MarshalAsAttribute(UnmanagedType.U1)] bool enabled)
    {
        int value = (enabled ? 1 : 0);
        // Uses Module1.b rather than Module1.a, as OpenHelp and CloseHelp also do.
        Module1.b(nativeWindow, 273, 12039, value);
        GC.KeepAlive(this);
    }
    unsafe public void ClearFilter()
    {
        Module1.a(nativeWindow, 273, 12043, 0);
        GC.KeepAlive(this);
    }
    unsafe public void ShowDetails()
    {
        Module1.a(nativeWindow, 273, 12100, 0);
        GC.KeepAlive(this);
    }
    unsafe public int GetDetailLevel()
    {
        int level = Module1.a(nativeWindow, 273, 12101, 0);
        GC.KeepAlive(this);
        return level;
    }
    unsafe public bool IsHidden()
    {
        // This check is inverted: a result of 0 means hidden. CanRefresh, IsLocked, IsEmpty and
        // the three list checks follow the same rule.
        bool hidden = Module1.a(nativeWindow, 273, 12107, 0) == 0;
        GC.KeepAlive(this);
        return hidden;
    }
    unsafe public void SelectAll()
    {
        Module1.a(nativeWindow, 273, 12102, 0);
        GC.KeepAlive(this);
    }
    unsafe public void DeselectAll()
    {
        Module1.a(nativeWindow, 273, 12103, 0);
        GC.KeepAlive(this);
    }
    unsafe public void InvertSelection()
    {
        Module1.a(nativeWindow, 273, 12104, 0);
        GC.KeepAlive(this);
    }
    unsafe public void MoveSelectionUp()
    {
        Module1.a(nativeWindow, 273, 12106, 0);
        GC.KeepAlive(this);
    }
    unsafe public void MoveSelectionDown()
    {
        Module1.a(nativeWindow, 273, 12105, 0);
        GC.KeepAlive(this);
    }
    unsafe public void SetDownloadState(CloudStoragePicker.DownloadList list, [MarshalAsAttribute(UnmanagedType.U1)] bool started)
    {
        // Builds a fresh payload on every call; the started flag picks command 12120 or 12121.
        BlockPayload* payload = CreatePayload(list);
        if (started)
            Module1.a(nativeWindow, 273, 12120, payload);
        else
            Module1.a(nativeWindow, 273, 12121, payload);
        GC.KeepAlive(this);
    }
    unsafe public bool CanRefresh()
    {
        bool canRefresh = Module1.a(nativeWindow, 273, 12122, 0) == 0;
        GC.KeepAlive(this);
        return canRefresh;
    }
    unsafe public void ResizeColumns()
    {
        Module1.a(nativeWindow, 273, 12087, 0);
        GC.KeepAlive(this);
    }
    unsafe public void SetWrapText([MarshalAsAttribute(UnmanagedType.U1)] bool enabled)
    {
        int value = (enabled ? 1 : 0);
        Module1.a(nativeWindow, 273, 12045, value);
        GC.KeepAlive(this);
    }
    unsafe public bool IsLocked()
    {
        bool locked = Module1.a(nativeWindow, 273, 12050, 0) == 0;
        GC.KeepAlive(this);
        return locked;
    }
    unsafe public void SetLocked([MarshalAsAttribute(UnmanagedType.U1)] bool locked)
    {
        int value = (locked ? 1 : 0);
        // The value is already 0 or 1, so the ushort cast leaves it unchanged.
        Module1.a(nativeWindow, 273, 12140, (int)(ushort)value);
        GC.KeepAlive(this);
    }
    unsafe public void OpenHelp()
    {
        Module1.b(nativeWindow, 273, 12082, 0);
        GC.KeepAlive(this);
    }
    unsafe public void CloseHelp()
    {
        Module1.b(nativeWindow, 273, 12083, 0);
        GC.KeepAlive(this);
    }
    unsafe public bool IsDeletable(CloudStoragePicker.DownloadList list)
    {
        BlockPayload* payload = CreatePayload(list);
        // Each check builds a new payload for the list, and a result of 0 counts as allowed.
        bool result = Module1.a(nativeWindow, 273, 12051, payload) == 0;
        GC.KeepAlive(this);
        return result;
    }
    unsafe public bool IsRenamable(CloudStoragePicker.DownloadList list)
    {
        BlockPayload* payload = CreatePayload(list);
        bool result = Module1.a(nativeWindow, 273, 12123, payload) == 0;
        GC.KeepAlive(this);
        return result;
    }
    unsafe public bool IsMovable(CloudStoragePicker.DownloadList list)
    {
        BlockPayload* payload = CreatePayload(list);
        bool result = Module1.a(nativeWindow, 273, 12124, payload) == 0;
        GC.KeepAlive(this);
        return result;
    }
    unsafe public void SetTabIndex(int index)
    {
        Module1.a(nativeWindow, 273, 12142, index);
        GC.KeepAlive(this);
    }
    unsafe public bool IsEmpty()
    {
        bool empty = Module1.a(nativeWindow, 273, 12109, 0) == 0;
        GC.KeepAlive(this);
        return empty;
    }
    unsafe public void FocusView()
    {
        Module1.a(nativeWindow, 273, 12144, 0);
        GC.KeepAlive(this);
    }
    unsafe public void SetScrollPosition(int position)
    {
        Module1.a(nativeWindow, 273, 12125, position);
        GC.KeepAlive(this);
    }
    unsafe public void RestoreLayout()
    {
        Module1.a(nativeWindow, 273, 12146, 0);
        GC.KeepAlive(this);
    }
}
