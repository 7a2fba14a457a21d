/*
 * Drives a native window by turning each IWpfCallback call into a message with one fixed message
 * id, sent to the handle given at construction. The command code goes in the wParam and any
 * argument in the lParam. Small arguments are packed two to a value by PackParams. Structured
 * payloads are copied to unmanaged memory by SendStructure, which frees that memory as soon as the
 * send returns. Most calls use SendMessage and may read its reply. SetTimeout, Pause and Resume
 * use PostMessage and ignore any result.
 */
using System;
using System.Runtime.InteropServices;
using CloudStoragePickerPaneUI.V250.WPFUI;

internal unsafe class WpfCallbackAdapter : IWpfCallback
{
    /// <summary>
    /// 273 is the Win32 WM_COMMAND value. Every message from this class uses it, so the action is
    /// chosen only by the command code in the wParam.
    /// </summary>
    private const uint WmCommand = 273;

    /// <summary>
    /// Kept exactly as passed in. No method here frees it or checks it for null, so it must stay
    /// valid for as long as the adapter is used.
    /// </summary>
    private NativeHandle* handle;

    public WpfCallbackAdapter(NativeHandle* handle)
    {
        this.handle = handle;
    }

    /// <summary>
    /// Each value is truncated to 16 bits, and high is shifted into bits 16–31. For example, high=3
    /// and low=1 give 0x30001 (196609). High=-1 becomes 0xFFFF, giving 0xFFFF0000. A value above
    /// 65535 loses its upper bits, so 70000 arrives as 4464.
    /// </summary>
    private static long PackParams(int high, int low)
    {
        return ((long)(ushort)high << 16) | (ushort)low;
    }

    /// <summary>
    /// The buffer lives only for the duration of the SendMessage call, so the receiver must read
    /// the payload before returning.
    /// </summary>
    private void SendStructure<T>(ulong command, T data)
    {
        // SizeOf(data) measures the runtime type of data, which matches the data.GetType() used
        // when the buffer is destroyed.
        IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf<T>(data));
        // fDeleteOld is false because the buffer is freshly allocated and holds nothing to
        // release.
        Marshal.StructureToPtr<T>(data, buffer, false);
        NativeMethods.SendMessage(handle, WmCommand, command, buffer.ToInt64());
        // Frees any unmanaged memory that StructureToPtr allocated for fields such as strings. It
        // has to run before FreeHGlobal because it reads the buffer.
        Marshal.DestroyStructure(buffer, data.GetType());
        Marshal.FreeHGlobal(buffer);
    }

    public virtual void SetEnabled([MarshalAs(UnmanagedType.U1)] bool enabled)
    {
        NativeMethods.SendMessage(handle, WmCommand, 9942UL, enabled ? 1L : 0L);
    }

    public virtual void Refresh()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12052UL, 0L);
    }

    public virtual void SetVisible([MarshalAs(UnmanagedType.U1)] bool visible)
    {
        NativeMethods.SendMessage(handle, WmCommand, 9946UL, visible ? 1L : 0L);
    }

    public virtual void SetPosition(int position)
    {
        NativeMethods.SendMessage(handle, WmCommand, 9954UL, position);
    }

    public virtual void SetButtonState(ActionPaneButtonID buttonId, [MarshalAs(UnmanagedType.U1)] bool state)
    {
        // The button id goes in the high word and the state (1 or 0) in the low word.
        NativeMethods.SendMessage(handle, WmCommand, 9971UL, PackParams((int)buttonId, state ? 1 : 0));
    }

    public virtual void ShowPreview(PreviewData data)
    {
        // A null preview still sends the command, with lParam 0, so the receiver gets a null
        // pointer. ShowSavePreview and Search instead send nothing for null.
        if (data == null)
        {
            NativeMethods.SendMessage(handle, WmCommand, 9896UL, 0L);
        }
        else
        {
            SendStructure(9896UL, data);
        }
    }

    public virtual void ClosePreview()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12096UL, 0L);
    }

    public virtual void ShowSavePreview(PreviewSaveData data)
    {
        if (data != null)
        {
            SendStructure(12095UL, data);
        }
    }

    public virtual void BeginRename()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12093UL, 0L);
    }

    public virtual void EndRename()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12094UL, 0L);
    }

    /// <summary>
    /// PressButton, ProbeButton and SetButtonValue share command 9973 and differ only in the low
    /// word. PressButton always sends 0 there, which is the same message as ProbeButton with state
    /// false.
    /// </summary>
    public virtual void PressButton(ActionPaneButtonID buttonId)
    {
        NativeMethods.SendMessage(handle, WmCommand, 9973UL, PackParams((int)buttonId, 0));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool ProbeButton(ActionPaneButtonID buttonId, [MarshalAs(UnmanagedType.U1)] bool state)
    {
        // Returns true only when the reply is exactly 1. Any other value counts as false.
        return NativeMethods.SendMessage(handle, WmCommand, 9973UL, PackParams((int)buttonId, state ? 1 : 0)) == 1L;
    }

    public virtual void SetButtonValue(ActionPaneButtonID buttonId, int value)
    {
        NativeMethods.SendMessage(handle, WmCommand, 9973UL, PackParams((int)buttonId, value));
    }

    public virtual int GetCount()
    {
        // The reply is narrowed to int, so any bits above 32 are dropped.
        return (int)NativeMethods.SendMessage(handle, WmCommand, 9938UL, 0L);
    }

    public virtual void SendCommand(int command, int argument)
    {
        // Both values are cast to uint. A negative argument therefore arrives as an unsigned
        // 32-bit value, so -1 becomes 0xFFFFFFFF rather than being sign-extended.
        NativeMethods.SendMessage(handle, WmCommand, (uint)command, (uint)argument);
    }

    public virtual void Activate()
    {
        NativeMethods.SendMessage(handle, WmCommand, 9924UL, 0L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsReady()
    {
        return NativeMethods.SendMessage(handle, WmCommand, 9956UL, 0L) == 1L;
    }

    public virtual void Deactivate()
    {
        NativeMethods.SendMessage(handle, WmCommand, 9923UL, 0L);
    }

    public virtual void ShowDialog()
    {
        NativeMethods.SendMessage(handle, WmCommand, 9960UL, 0L);
    }

    public virtual void HideDialog()
    {
        NativeMethods.SendMessage(handle, WmCommand, 9961UL, 0L);
    }

    public virtual void SetFileStatus([MarshalAs(UnmanagedType.U1)] bool flag, ManageFilePanelStatus status)
    {
        // The packing order differs from the parameter order: status goes in the high word and
        // flag in the low word.
        NativeMethods.SendMessage(handle, WmCommand, 9978UL, PackParams((int)status, flag ? 1 : 0));
    }

    public virtual void SetFlags([MarshalAs(UnmanagedType.U1)] bool first, [MarshalAs(UnmanagedType.U1)] bool second)
    {
        // The order is swapped here too: second goes in the high word and first in the low word.
        NativeMethods.SendMessage(handle, WmCommand, 9980UL, PackParams(second ? 1 : 0, first ? 1 : 0));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool HasItem(int item)
    {
        // The reply is true only when it equals 1, following the same convention as IsReady and
        // IsBusy.
        return NativeMethods.SendMessage(handle, WmCommand, 9969UL, (uint)item) == 1L;
    }

    public virtual void SetLoading([MarshalAs(UnmanagedType.U1)] bool loading)
    {
        NativeMethods.SendMessage(handle, WmCommand, 9966UL, loading ? 1L : 0L);
    }

    public virtual void Reset()
    {
        NativeMethods.SendMessage(handle, WmCommand, 9898UL, 0L);
    }

    public virtual void Cancel()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12108UL, 0L);
    }

    public virtual void SetSorting([MarshalAs(UnmanagedType.U1)] bool sorting)
    {
        NativeMethods.SendMessage(handle, WmCommand, 12002UL, sorting ? 1L : 0L);
    }

    public virtual void SetFiltering([MarshalAs(UnmanagedType.U1)] bool filtering)
    {
        NativeMethods.SendMessage(handle, WmCommand, 12098UL, filtering ? 1L : 0L);
    }

    public virtual void SetMultiSelect([MarshalAs(UnmanagedType.U1)] bool multiSelect)
    {
        NativeMethods.SendMessage(handle, WmCommand, 12110UL, multiSelect ? 1L : 0L);
    }

    public virtual void SetFocusIndex(int index)
    {
        NativeMethods.SendMessage(handle, WmCommand, 12017UL, index);
    }

    public virtual void SetZoom(int zoom)
    {
        NativeMethods.SendMessage(handle, WmCommand, 12036UL, zoom);
    }

    /// <summary>
    /// ShowHidden and HideHidden share command 12019 and differ only in lParam: 1 here, 0 in
    /// HideHidden.
    /// </summary>
    public virtual void ShowHidden()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12019UL, 1L);
    }

    public virtual void HideHidden()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12019UL, 0L);
    }

    public virtual void Navigate(int target)
    {
        // Only the seven listed targets send anything. Any other value returns without a message.
        switch (target)
        {
            case 3:
            case 5:
            case 42:
            case 50:
            case 51:
            case 65:
            case 66:
                // This is the only method that packs a value into the wParam itself. The target
                // goes in the high word and 12042 in the low word. For example, target 5 gives (5
                // << 16) | 12042 = 339722, and lParam stays 0.
                NativeMethods.SendMessage(handle, WmCommand, ((ulong)(ushort)target << 16) | 12042UL, 0L);
                break;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsBusy()
    {
        return NativeMethods.SendMessage(handle, WmCommand, 12091UL, 0L) == 1L;
    }

    public virtual void SetReadOnly([MarshalAs(UnmanagedType.U1)] bool readOnly)
    {
        NativeMethods.SendMessage(handle, WmCommand, 12089UL, readOnly ? 1L : 0L);
    }

    public virtual void SetTimeout(int timeout)
    {
        // Posted rather than sent, so this returns without waiting for the window and gets no
        // reply. Pause and Resume do the same.
        NativeMethods.PostMessage(handle, WmCommand, 12039UL, timeout);
    }

    public virtual void Save()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12116UL, 0L);
    }

    public virtual void Undo()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12043UL, 0L);
    }

    public virtual void Redo()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12100UL, 0L);
    }

    public virtual void Exit()
    {
        NativeMethods.SendMessage(handle, WmCommand, 13109UL, 0L);
    }

    public virtual int GetState()
    {
        // As in GetCount, the reply is narrowed to int.
        return (int)NativeMethods.SendMessage(handle, WmCommand, 12101UL, 0L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsEmpty()
    {
        // This check is true when the reply is 0, the reverse of the == 1 test used by IsReady,
        // IsBusy and HasItem. IsDirty, IsVisible and IsOpen use this same == 0 test.
        return NativeMethods.SendMessage(handle, WmCommand, 12107UL, 0L) == 0L;
    }

    public virtual void MoveFirst()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12102UL, 0L);
    }

    public virtual void MoveLast()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12103UL, 0L);
    }

    public virtual void MoveNext()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12104UL, 0L);
    }

    public virtual void MovePrevious()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12106UL, 0L);
    }

    public virtual void SelectAll()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12105UL, 0L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsDirty()
    {
        return NativeMethods.SendMessage(handle, WmCommand, 12122UL, 0L) == 0L;
    }

    public virtual void ClearAll()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12087UL, 0L);
    }

    public virtual void SetCompact([MarshalAs(UnmanagedType.U1)] bool compact)
    {
        NativeMethods.SendMessage(handle, WmCommand, 12045UL, compact ? 1L : 0L);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsVisible()
    {
        return NativeMethods.SendMessage(handle, WmCommand, 12050UL, 0L) == 0L;
    }

    public virtual void SetWrap([MarshalAs(UnmanagedType.U1)] bool wrap)
    {
        NativeMethods.SendMessage(handle, WmCommand, 12140UL, wrap ? 1L : 0L);
    }

    public virtual void Pause()
    {
        NativeMethods.PostMessage(handle, WmCommand, 12082UL, 0L);
    }

    public virtual void Resume()
    {
        NativeMethods.PostMessage(handle, WmCommand, 12083UL, 0L);
    }

    public virtual void SetHighlight([MarshalAs(UnmanagedType.U1)] bool highlight)
    {
        NativeMethods.SendMessage(handle, WmCommand, 12114UL, highlight ? 1L : 0L);
    }

    public virtual void Confirm()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12115UL, 0L);
    }

    public virtual void SetLimit(int limit)
    {
        NativeMethods.SendMessage(handle, WmCommand, 12142UL, limit);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsOpen()
    {
        return NativeMethods.SendMessage(handle, WmCommand, 12109UL, 0L) == 0L;
    }

    public virtual void CloseAll()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12144UL, 0L);
    }

    public virtual void SetSortOrder(int order)
    {
        NativeMethods.SendMessage(handle, WmCommand, 12125UL, order);
    }

    public virtual void Open()
    {
        NativeMethods.SendMessage(handle, WmCommand, 12146UL, 0L);
    }

    public virtual void Search(SearchMsgData data)
    {
        // A null search is dropped without sending anything.
        if (data != null)
        {
            SendStructure(12151UL, data);
        }
    }

    public virtual void SetPreviewEnabled([MarshalAs(UnmanagedType.U1)] bool enabled)
    {
        NativeMethods.SendMessage(handle, WmCommand, 13110UL, enabled ? 1L : 0L);
    }

    public virtual void SetAutoSave([MarshalAs(UnmanagedType.U1)] bool autoSave)
    {
        NativeMethods.SendMessage(handle, WmCommand, 13111UL, autoSave ? 1L : 0L);
    }
}
