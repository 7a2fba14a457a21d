/*
 * Adapts the IWpfCallback interface to a native window. Nearly every method makes one call to
 * Module1.a, or to Module1.b in a few cases, passing the stored window pointer, the constant 273u,
 * a numeric command word and an argument. It then returns nothing, the raw integer result, or a
 * bool from comparing that result with 0 or 1. Methods taking a DownloadList first build a 12-byte
 * block and pass its interior address as the argument. Methods taking preview or search data copy
 * it into unmanaged memory for the length of one call. The window pointer given at construction is
 * the only shared state.
 */
using System;
using System.Runtime.InteropServices;
using CloudStoragePicker;
using CloudStoragePicker.V240.WPFUI;

/// <summary>
/// Each method ends with GC.KeepAlive(this). This keeps the instance reachable until the native
/// call has returned, so nothing can reclaim it while the raw pointer it holds is still in use.
/// </summary>
class NativeWpfCallback : IWpfCallback
{
    /// <summary>
    /// Raw pointer used as the first argument of every window call. It is set once in the
    /// constructor and never changed, so its target must stay valid for as long as this instance is
    /// used.
    /// </summary>
    private unsafe NativeWindowHandle* hwnd;
    /// <summary>
    /// Stores the pointer as given, with no null check and no copy of what it points to.
    /// </summary>
    public unsafe NativeWpfCallback(NativeWindowHandle* hwnd)
    {
        this.hwnd = hwnd;
    }
    public void ExecuteMenuItem(CloudStoragePicker.WPFUI.MenuItemOperation operation, DownloadList operations)
    {
        unsafe
        {
            // Requests 12 bytes from Module1.ajz. A null result is not an error: block and payload
            // both stay null, and a null payload is passed on.
            var memory = (HandleBlock*)Module1.ajz(12u);
            HandleBlock* block;
            try
            {
                if (memory != null)
                {
                    block = Module1.f(memory);
                }
                else
                {
                    block = null;
                }
            }
            catch
            {
                // If Module1.f throws, the raw memory is handed to Module1.c and the exception is
                // rethrown, so the method never continues with a half-built block.
                Module1.c(memory);
                throw;
            }
            // Payload is the address 4 bytes into the block, and owner steps back 4 bytes, so
            // owner is the block address again. For example, a block at 0x1000 gives payload
            // 0x1004 and owner 0x1000. A null block gives null for both.
            var payload = block != null ? (BlockPayload*)((byte*)block + 4) : null;
            var owner = payload != null ? (HandleBlock*)((byte*)payload - 4) : null;
            // The list is attached to the block before the command is issued, so the callee
            // receives a pointer to already-filled data.
            Module1.a(owner, operations);
            // The operation is packed into the high 16 bits and the command 9943 into the low 16
            // bits. For example, operation 2 gives 0x20000 | 9943 = 141015. Only the low 16 bits
            // of the operation survive the ushort cast.
            Module1.a(hwnd, 273u, ((uint)(ushort)operation << 16) | 9943u, payload);
            GC.KeepAlive(this);
        }
    }
    /// <summary>
    /// Same block setup and packing as ExecuteMenuItem, but with command 9941 in the low word. It
    /// reports success when the call returns 0.
    /// </summary>
    public bool TryExecuteMenuItem(CloudStoragePicker.WPFUI.MenuItemOperation operation, DownloadList operations)
    {
        unsafe
        {
            var memory = (HandleBlock*)Module1.ajz(12u);
            HandleBlock* block;
            try
            {
                if (memory != null)
                {
                    block = Module1.f(memory);
                }
                else
                {
                    block = null;
                }
            }
            catch
            {
                Module1.c(memory);
                throw;
            }
            var payload = block != null ? (BlockPayload*)((byte*)block + 4) : null;
            var owner = payload != null ? (HandleBlock*)((byte*)payload - 4) : null;
            Module1.a(owner, operations);
            var result = Module1.a(hwnd, 273u, ((uint)(ushort)operation << 16) | 9941u, payload);
            GC.KeepAlive(this);
            return result == 0;
        }
    }
    /// <summary>
    /// Sends 1 for true and 0 for false with command 9942.
    /// </summary>
    public void SetFlagA(bool clear)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 9942u, clear ? 1 : 0);
            GC.KeepAlive(this);
        }
    }
    public void ClearSelection()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12052u, 0);
            GC.KeepAlive(this);
        }
    }
    public void SetFlagC(bool disable)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 9946u, disable ? 1 : 0);
            GC.KeepAlive(this);
        }
    }
    public void SetValueG(int status)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 9954u, status);
            GC.KeepAlive(this);
        }
    }
    /// <summary>
    /// The button ID goes in the high word and the flag (1 or 0) in the low word. For example, ID 3
    /// with true gives 0x30001 = 196609.
    /// </summary>
    public void SetButtonFlag(ActionPaneButtonID buttonStatusId, bool data)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 9971u, (ushort)buttonStatusId << 16 | (ushort)(data ? 1 : 0));
            GC.KeepAlive(this);
        }
    }
    public void SetPreviewData(CloudStoragePicker.V240.WPFUI.PreviewData data)
    {
        unsafe
        {
            // A null argument still issues command 9896, with 0 in place of an address.
            if (data == null)
            {
                Module1.a(hwnd, 273u, 9896u, 0);
            }
            else
            {
                // The structure is copied into an unmanaged buffer sized by Marshal.SizeOf.
                // DestroyStructure then frees any unmanaged memory the copy created for its
                // fields, and FreeHGlobal frees the buffer itself. The address is therefore only
                // meaningful while the call on 126 is running.
                var buffer = Marshal.AllocHGlobal(Marshal.SizeOf(data));
                Marshal.StructureToPtr(data, buffer, false);
                int address = (int)buffer.ToPointer();
                Module1.a(hwnd, 273u, 9896u, address);
                Marshal.DestroyStructure(buffer, data.GetType());
                Marshal.FreeHGlobal(buffer);
            }
            GC.KeepAlive(this);
        }
    }
    public void ClearPreview()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12096u, 0);
            GC.KeepAlive(this);
        }
    }
    public void SetPreviewSaveData(CloudStoragePicker.V240.WPFUI.PreviewSaveData data)
    {
        unsafe
        {
            // Unlike SetPreviewData, a null argument sends nothing at all.
            if (data != null)
            {
                var buffer = Marshal.AllocHGlobal(Marshal.SizeOf(data));
                Marshal.StructureToPtr(data, buffer, false);
                int address = (int)buffer.ToPointer();
                Module1.a(hwnd, 273u, 12095u, address);
                Marshal.DestroyStructure(buffer, data.GetType());
                Marshal.FreeHGlobal(buffer);
            }
            GC.KeepAlive(this);
        }
    }
    public void StartPreview()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12093u, 0);
            GC.KeepAlive(this);
        }
    }
    public void StopPreview()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12094u, 0);
            GC.KeepAlive(this);
        }
    }
    /// <summary>
    /// Sends the same command and word as SetButtonState(buttonStatusId, 0): the low word is zero.
    /// </summary>
    public void DisableButton(ActionPaneButtonID buttonStatusId)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 9973u, (ushort)buttonStatusId << 16);
            GC.KeepAlive(this);
        }
    }
    public bool IsButtonEnabled(ActionPaneButtonID buttonStatusId)
    {
        unsafe
        {
            // Uses the same command word as DisableButton, and reports enabled only when the call
            // returns exactly 1.
            var enabled = Module1.a(hwnd, 273u, 9973u, (ushort)buttonStatusId << 16) == 1;
            GC.KeepAlive(this);
            return enabled;
        }
    }
    public void SetButtonState(ActionPaneButtonID buttonStatusId, int data)
    {
        unsafe
        {
            // Only the low 16 bits of data are kept. For example, 65537 becomes 1.
            Module1.a(hwnd, 273u, 9973u, (ushort)buttonStatusId << 16 | (ushort)data);
            GC.KeepAlive(this);
        }
    }
    /// <summary>
    /// Returns the call's result unchanged, with no interpretation.
    /// </summary>
    public int GetStatus()
    {
        unsafe
        {
            var status = Module1.a(hwnd, 273u, 9938u, 0);
            GC.KeepAlive(this);
            return status;
        }
    }
    /// <summary>
    /// The command word is taken straight from the caller. A negative cmdParam becomes a large
    /// unsigned value through the uint cast, for example -1 becomes 4294967295.
    /// </summary>
    public void SendRawCommand(int cmdParam, int data)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, (uint)cmdParam, data);
            GC.KeepAlive(this);
        }
    }
    public void ResetView()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 9924u, 0);
            GC.KeepAlive(this);
        }
    }
    public bool IsActive()
    {
        unsafe
        {
            // True only when the call returns exactly 1.
            var active = Module1.a(hwnd, 273u, 9956u, 0) == 1;
            GC.KeepAlive(this);
            return active;
        }
    }
    public void Activate()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 9923u, 0);
            GC.KeepAlive(this);
        }
    }
    public void Maximize()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 9960u, 0);
            GC.KeepAlive(this);
        }
    }
    public void Restore()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 9961u, 0);
            GC.KeepAlive(this);
        }
    }
    public void SetDualFlags(bool hideOpenCompleteButton, bool hideSelectCompleteButton)
    {
        unsafe
        {
            // The select flag goes in the high word and the open flag in the low word. For
            // example, both true gives 0x10001 = 65537, and only hideOpenCompleteButton true gives
            // 1.
            Module1.a(hwnd, 273u, 9978u, (ushort)(hideSelectCompleteButton ? 1 : 0) << 16 | (ushort)(hideOpenCompleteButton ? 1 : 0));
            GC.KeepAlive(this);
        }
    }
    public bool HasOption(int buttonID)
    {
        unsafe
        {
            // Passes buttonID unchanged as the argument, rather than shifted as the
            // ActionPaneButtonID methods do.
            var present = Module1.a(hwnd, 273u, 9969u, buttonID) == 1;
            GC.KeepAlive(this);
            return present;
        }
    }
    /// <summary>
    /// Makes no window call. It treats the handle as a payload address and steps back 4 bytes to
    /// the owning block, matching the +4 offset used where blocks are built. A zero handle gives a
    /// null owner.
    /// </summary>
    public void RemoveDownloadEntry(DownloadList operations, IntPtr searchHandle)
    {
        unsafe
        {
            var pointer = searchHandle.ToPointer();
            var owner = pointer != null ? (HandleBlock*)((byte*)pointer - 4) : null;
            Module1.a(owner, operations);
            GC.KeepAlive(this);
        }
    }
    public void SetSortDescending(bool displayStatus)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 9966u, displayStatus ? 1 : 0);
            GC.KeepAlive(this);
        }
    }
    public void ClearFilter()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 9898u, 0);
            GC.KeepAlive(this);
        }
    }
    public void Refresh()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12108u, 0);
            GC.KeepAlive(this);
        }
    }
    public void SetAutoSave(bool state)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12002u, state ? 1 : 0);
            GC.KeepAlive(this);
        }
    }
    public void SetMultiSelect(bool state)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12098u, state ? 1 : 0);
            GC.KeepAlive(this);
        }
    }
    public void SetReadOnly(bool state)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12110u, state ? 1 : 0);
            GC.KeepAlive(this);
        }
    }
    public void SetLayout(int result)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12017u, result);
            GC.KeepAlive(this);
        }
    }
    public void SetZoom(int status)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12036u, status);
            GC.KeepAlive(this);
        }
    }
    public void ShowStatusBar()
    {
        unsafe
        {
            // ShowStatusBar and HideStatusBar share command 12019 and differ only in the argument,
            // 1 or 0.
            Module1.a(hwnd, 273u, 12019u, 1);
            GC.KeepAlive(this);
        }
    }
    public void HideStatusBar()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12019u, 0);
            GC.KeepAlive(this);
        }
    }
    /// <summary>
    /// Only the six listed codes produce a call; any other value does nothing except the KeepAlive.
    /// The code goes in the high word with 12042 in the low word. For example, 5 gives 0x50000 |
    /// 12042 = 339722.
    /// </summary>
    public void HandleKey(int error)
    {
        switch (error)
        {
            case 42:
            case 3:
            case 50:
            case 5:
            case 51:
            case 65:
                unsafe
                {
                    Module1.a(hwnd, 273u, (uint)(ushort)error << 16 | 12042u, 0);
                }
                break;
        }
        GC.KeepAlive(this);
    }
    public bool IsDirty()
    {
        unsafe
        {
            // True only when the call returns exactly 1.
            var dirty = Module1.a(hwnd, 273u, 12091u, 0) == 1;
            GC.KeepAlive(this);
            return dirty;
        }
    }
    public void SetModified(bool clearAll)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12089u, clearAll ? 1 : 0);
            GC.KeepAlive(this);
        }
    }
    /// <summary>
    /// Uses Module1.b rather than Module1.a, with the same argument layout as the other commands.
    /// </summary>
    public void PostNotification(int processStatus)
    {
        unsafe
        {
            Module1.b(hwnd, 273u, 12039u, processStatus);
            GC.KeepAlive(this);
        }
    }
    public void Save()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12043u, 0);
            GC.KeepAlive(this);
        }
    }
    public void Reload()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12100u, 0);
            GC.KeepAlive(this);
        }
    }
    public void Undo()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 13109u, 0);
            GC.KeepAlive(this);
        }
    }
    public int GetItemCount()
    {
        unsafe
        {
            // Returns the call's raw result, with no check for negative values.
            var count = Module1.a(hwnd, 273u, 12101u, 0);
            GC.KeepAlive(this);
            return count;
        }
    }
    public bool IsReady()
    {
        unsafe
        {
            // The return convention is inverted here compared with IsDirty: a result of 0 means
            // true.
            var ready = Module1.a(hwnd, 273u, 12107u, 0) == 0;
            GC.KeepAlive(this);
            return ready;
        }
    }
    public void Cut()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12102u, 0);
            GC.KeepAlive(this);
        }
    }
    public void Copy()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12103u, 0);
            GC.KeepAlive(this);
        }
    }
    public void Paste()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12104u, 0);
            GC.KeepAlive(this);
        }
    }
    public void SelectAll()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12106u, 0);
            GC.KeepAlive(this);
        }
    }
    public void Delete()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12105u, 0);
            GC.KeepAlive(this);
        }
    }
    public void SetSelectedDownload(DownloadList url, bool isHave)
    {
        unsafe
        {
            var memory = (HandleBlock*)Module1.ajz(12u);
            HandleBlock* block;
            try
            {
                if (memory != null)
                {
                    block = Module1.f(memory);
                }
                else
                {
                    block = null;
                }
            }
            catch
            {
                Module1.c(memory);
                throw;
            }
            var payload = block != null ? (BlockPayload*)((byte*)block + 4) : null;
            var owner = payload != null ? (HandleBlock*)((byte*)payload - 4) : null;
            Module1.a(owner, url);
            // The list is attached to the block the same way in both branches. The flag only
            // chooses between commands 12120 and 12121.
            if (isHave)
            {
                Module1.a(hwnd, 273u, 12120u, payload);
            }
            else
            {
                Module1.a(hwnd, 273u, 12121u, payload);
            }
            GC.KeepAlive(this);
        }
    }
    public bool IsBusy()
    {
        unsafe
        {
            // True when the call returns 0, the same convention as IsReady and IsFinished.
            var busy = Module1.a(hwnd, 273u, 12122u, 0) == 0;
            GC.KeepAlive(this);
            return busy;
        }
    }
    public void Cancel()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12087u, 0);
            GC.KeepAlive(this);
        }
    }
    public void SetConfirmOnExit(bool state)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12045u, state ? 1 : 0);
            GC.KeepAlive(this);
        }
    }
    public bool IsFinished()
    {
        unsafe
        {
            var finished = Module1.a(hwnd, 273u, 12050u, 0) == 0;
            GC.KeepAlive(this);
            return finished;
        }
    }
    public void SetWrap(bool state)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12140u, state ? 1 : 0);
            GC.KeepAlive(this);
        }
    }
    public void BeginEdit()
    {
        unsafe
        {
            // BeginEdit and EndEdit both go through Module1.b, with commands 12082 and 12083
            // respectively.
            Module1.b(hwnd, 273u, 12082u, 0);
            GC.KeepAlive(this);
        }
    }
    public void EndEdit()
    {
        unsafe
        {
            Module1.b(hwnd, 273u, 12083u, 0);
            GC.KeepAlive(this);
        }
    }
    public void SetVisible(bool state)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12114u, state ? 1 : 0);
            GC.KeepAlive(this);
        }
    }
    public void Hide()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12115u, 0);
            GC.KeepAlive(this);
        }
    }
    public bool IsDownloadAvailable(DownloadList downloads)
    {
        unsafe
        {
            // Same block setup as ExecuteMenuItem. The bool is true when command 12051 returns 0.
            var memory = (HandleBlock*)Module1.ajz(12u);
            HandleBlock* block;
            try
            {
                if (memory != null)
                {
                    block = Module1.f(memory);
                }
                else
                {
                    block = null;
                }
            }
            catch
            {
                Module1.c(memory);
                throw;
            }
            var payload = block != null ? (BlockPayload*)((byte*)block + 4) : null;
            var owner = payload != null ? (HandleBlock*)((byte*)payload - 4) : null;
            Module1.a(owner, downloads);
            var available = Module1.a(hwnd, 273u, 12051u, payload) == 0;
            GC.KeepAlive(this);
            return available;
        }
    }
    public bool CanDownload(DownloadList downloads)
    {
        unsafe
        {
            // Same block setup as ExecuteMenuItem. The bool is true when command 12123 returns 0.
            var memory = (HandleBlock*)Module1.ajz(12u);
            HandleBlock* block;
            try
            {
                if (memory != null)
                {
                    block = Module1.f(memory);
                }
                else
                {
                    block = null;
                }
            }
            catch
            {
                Module1.c(memory);
                throw;
            }
            var payload = block != null ? (BlockPayload*)((byte*)block + 4) : null;
            var owner = payload != null ? (HandleBlock*)((byte*)payload - 4) : null;
            Module1.a(owner, downloads);
            var allowed = Module1.a(hwnd, 273u, 12123u, payload) == 0;
            GC.KeepAlive(this);
            return allowed;
        }
    }
    public bool CanRemove(DownloadList downloads)
    {
        unsafe
        {
            // Same block setup as ExecuteMenuItem. The bool is true when command 12124 returns 0.
            var memory = (HandleBlock*)Module1.ajz(12u);
            HandleBlock* block;
            try
            {
                if (memory != null)
                {
                    block = Module1.f(memory);
                }
                else
                {
                    block = null;
                }
            }
            catch
            {
                Module1.c(memory);
                throw;
            }
            var payload = block != null ? (BlockPayload*)((byte*)block + 4) : null;
            var owner = payload != null ? (HandleBlock*)((byte*)payload - 4) : null;
            Module1.a(owner, downloads);
            var allowed = Module1.a(hwnd, 273u, 12124u, payload) == 0;
            GC.KeepAlive(this);
            return allowed;
        }
    }
    public void SetTimeout(int timeout)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12142u, timeout);
            GC.KeepAlive(this);
        }
    }
    public bool IsOpen()
    {
        unsafe
        {
            // True when the call returns 0.
            var open = Module1.a(hwnd, 273u, 12109u, 0) == 0;
            GC.KeepAlive(this);
            return open;
        }
    }
    public void Open()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12144u, 0);
            GC.KeepAlive(this);
        }
    }
    public void SetSortOrder(int error)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12125u, error);
            GC.KeepAlive(this);
        }
    }
    public void Collapse()
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 12146u, 0);
            GC.KeepAlive(this);
        }
    }
    public void ShowDownloadDetails(DownloadList url)
    {
        unsafe
        {
            // Same block setup as ExecuteMenuItem. The resulting address goes with command 13108,
            // and the result is ignored.
            var memory = (HandleBlock*)Module1.ajz(12u);
            HandleBlock* block;
            try
            {
                if (memory != null)
                {
                    block = Module1.f(memory);
                }
                else
                {
                    block = null;
                }
            }
            catch
            {
                Module1.c(memory);
                throw;
            }
            var payload = block != null ? (BlockPayload*)((byte*)block + 4) : null;
            var owner = payload != null ? (HandleBlock*)((byte*)payload - 4) : null;
            Module1.a(owner, url);
            Module1.a(hwnd, 273u, 13108u, payload);
            GC.KeepAlive(this);
        }
    }
    public void SetSearchMessage(CloudStoragePicker.V240.WPFUI.SearchMsgData data)
    {
        unsafe
        {
            // A null argument sends nothing. Otherwise the same copy, call and free sequence as
            // SetPreviewData is used, with command 12151.
            if (data != null)
            {
                var buffer = Marshal.AllocHGlobal(Marshal.SizeOf(data));
                Marshal.StructureToPtr(data, buffer, false);
                int address = (int)buffer.ToPointer();
                Module1.a(hwnd, 273u, 12151u, address);
                Marshal.DestroyStructure(buffer, data.GetType());
                Marshal.FreeHGlobal(buffer);
            }
            GC.KeepAlive(this);
        }
    }
    public void SetHighlight(bool state)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 13110u, state ? 1 : 0);
            GC.KeepAlive(this);
        }
    }
    public void SetCompact(bool state)
    {
        unsafe
        {
            Module1.a(hwnd, 273u, 13111u, state ? 1 : 0);
            GC.KeepAlive(this);
        }
    }
}
/// <summary>
/// May be applied to the assembly more than once, because AllowMultiple is true.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
class AssemblyInfoAttribute2 : Attribute
{
    /// <summary>
    /// The name argument is accepted but not stored, so the attribute carries no data beyond its
    /// presence.
    /// </summary>
    public AssemblyInfoAttribute2(string name)
    {
    }
}
