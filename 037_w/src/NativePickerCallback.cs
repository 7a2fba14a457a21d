/*
 * Implements the picker's WPF callback interface by turning each call into a call to Module1.a or
 * Module1.b on a native handle captured at construction. Every such call passes the handle, the
 * constant 273, a per-operation numeric code and one value. That value is a 0/1 flag from a bool,
 * a plain int, two 16-bit fields packed into one 32-bit word, or the address of a structure
 * marshalled just for that call. Query methods read the same call's return value and compare it
 * with 1 or 0. The handle is the only shared state, and each method ends with GC.KeepAlive(this).
 */
using System;

internal unsafe class NativePickerCallback : CloudStoragePicker.V240.WPFUI.IWpfCallback
{
    /// <summary>
    /// Raw pointer that every member forwards. It is stored as given, never checked for null, and
    /// never freed or replaced by this class, so whoever supplies it must keep it valid for as long
    /// as this callback is used.
    /// </summary>
    private unsafe NativeHandle* handle;

    public unsafe NativePickerCallback(NativeHandle* nativeHandle)
    {
        // The only assignment of the pointer; no member changes it afterwards.
        handle = nativeHandle;
    }

    public virtual void SetMultiSelect(bool enabled)
    {
        int flag;
        // The bool becomes 1 or 0 because the fourth argument is numeric; the other boolean
        // setters in this class use the same mapping.
        flag = enabled?1:0;
        Module1.a(handle, 273, 9942, flag);
        // Keeps this instance reachable until the call above has returned, so the object whose
        // field supplied the pointer cannot be collected mid-call; every member ends this way.
        GC.KeepAlive(this);
    }

    public virtual void Refresh()
    {
        Module1.a(handle, 273, 12052, 0);
        GC.KeepAlive(this);
    }

    public virtual void SetShowHidden(bool show)
    {
        int flag;
        flag = show?1:0;
        Module1.a(handle, 273, 9946, flag);
        GC.KeepAlive(this);
    }

    public virtual void SetViewMode(int mode)
    {
        Module1.a(handle, 273, 9954, mode);
        GC.KeepAlive(this);
    }

    public virtual void SetButtonEnabled(CloudStoragePicker.V240.WPFUI.ActionPaneButtonID buttonId, bool enabled)
    {
        int flag;
        flag = enabled?1:0;
        // Packs two 16-bit fields into one word, with the button id in the high half and the flag
        // in the low half. For button id 3 enabled, (3<<16)|1 = 0x00030001 = 196609. The ushort
        // casts keep only the low 16 bits of each part.
        Module1.a(handle, 273, 9971, (uint)((ushort)buttonId<<16) | (uint)(ushort)flag);
        GC.KeepAlive(this);
    }

    public virtual void ShowPreview(CloudStoragePicker.V240.WPFUI.PreviewData previewData)
    {
        // A null preview is sent as the value 0 rather than skipped, unlike SavePreview and
        // StartSearch, which make no call on null.
        if (previewData is null)
        {
            Module1.a(handle, 273, 9896, 0);
        }
        else
        {
            IntPtr buffer;
            // Unmanaged block sized from the marshalled layout of the instance, so its address can
            // be passed below as a 64-bit integer.
            buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf<CloudStoragePicker.V240.WPFUI.PreviewData>(previewData));
            // false tells the marshaller the block is fresh, so there is no earlier content to
            // free before copying.
            System.Runtime.InteropServices.Marshal.StructureToPtr<CloudStoragePicker.V240.WPFUI.PreviewData>(previewData, buffer, false);
            Module1.a(handle, 273, 9896, buffer.ToInt64());
            // Frees any memory the marshaller allocated for the structure's fields. It reads the
            // block, so it must run before FreeHGlobal; the address passed above is usable only
            // until this point.
            System.Runtime.InteropServices.Marshal.DestroyStructure(buffer, previewData.GetType());
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
        }
        GC.KeepAlive(this);
    }

    public virtual void HidePreview()
    {
        Module1.a(handle, 273, 12096, 0);
        GC.KeepAlive(this);
    }

    public virtual void SavePreview(CloudStoragePicker.V240.WPFUI.PreviewSaveData saveData)
    {
        // Null save data produces no call at all; only the keep-alive runs.
        if (!(saveData is null))
        {
            IntPtr buffer;
            buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf<CloudStoragePicker.V240.WPFUI.PreviewSaveData>(saveData));
            System.Runtime.InteropServices.Marshal.StructureToPtr<CloudStoragePicker.V240.WPFUI.PreviewSaveData>(saveData, buffer, false);
            Module1.a(handle, 273, 12095, buffer.ToInt64());
            System.Runtime.InteropServices.Marshal.DestroyStructure(buffer, saveData.GetType());
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
        }

        GC.KeepAlive(this);
    }

    public virtual void NavigateUp()
    {
        Module1.a(handle, 273, 12093, 0);
        GC.KeepAlive(this);
    }

    public virtual void NavigateHome()
    {
        Module1.a(handle, 273, 12094, 0);
        GC.KeepAlive(this);
    }

    public virtual void ClickButton(CloudStoragePicker.V240.WPFUI.ActionPaneButtonID buttonId)
    {
        // Only the high half carries the button id and the low half is 0; for button id 2 the
        // value is 2<<16 = 131072.
        Module1.a(handle, 273, 9973, (uint)((ushort)buttonId<<16));
        GC.KeepAlive(this);
    }

    public virtual bool IsButtonChecked(CloudStoragePicker.V240.WPFUI.ActionPaneButtonID buttonId)
    {
        bool result;
        // Passes exactly the arguments ClickButton passes; the result is true only when the
        // returned value equals 1.
        result = Module1.a(handle, 273, 9973, (uint)((ushort)buttonId<<16)) == 1;
        GC.KeepAlive(this);
        return result;
    }

    public virtual void SetButtonState(CloudStoragePicker.V240.WPFUI.ActionPaneButtonID buttonId, int state)
    {
        // Same packing as SetButtonEnabled but with the caller's state in the low half. The state
        // is cut to 16 bits, so 65537 becomes 1 and -1 becomes 0xFFFF.
        Module1.a(handle, 273, 9973, (uint)((ushort)buttonId<<16) | (uint)(ushort)state);
        GC.KeepAlive(this);
    }

    public virtual int GetViewMode()
    {
        int result;
        // The returned value is cast to int and handed back unchanged.
        result = (int)(Module1.a(handle, 273, 9938, 0));
        GC.KeepAlive(this);
        return result;
    }

    public virtual void SetItemState(int command, int value)
    {
        // The caller chooses the code directly. A negative command or value wraps when cast to
        // uint, so -1 becomes 4294967295.
        Module1.a(handle, 273, (uint)command, (uint)value);
        GC.KeepAlive(this);
    }

    public virtual void ToggleSort()
    {
        Module1.a(handle, 273, 9924, 0);
        GC.KeepAlive(this);
    }

    public virtual bool IsSearchActive()
    {
        bool result;
        result = Module1.a(handle, 273, 9956, 0) == 1;
        GC.KeepAlive(this);
        return result;
    }

    public virtual void CloseSearch()
    {
        Module1.a(handle, 273, 9923, 0);
        GC.KeepAlive(this);
    }

    public virtual void OpenSearch()
    {
        Module1.a(handle, 273, 9960, 0);
        GC.KeepAlive(this);
    }

    public virtual void ShowMenu()
    {
        Module1.a(handle, 273, 9961, 0);
        GC.KeepAlive(this);
    }

    public virtual void SetPaneLayout(bool firstPane, bool secondPane)
    {
        int secondFlag;
        int firstFlag;
        firstFlag = firstPane?1:0;
        secondFlag = secondPane?1:0;
        // The second pane's flag goes in the high half and the first's in the low half. Both true
        // gives 0x00010001 = 65537, and only firstPane true gives 1.
        Module1.a(handle, 273, 9978, (uint)((ushort)secondFlag<<16) | (uint)(ushort)firstFlag);
        GC.KeepAlive(this);
    }

    public virtual bool IsItemVisible(int item)
    {
        bool result;
        // item is cast to uint, so negative values wrap; the result is true only for a returned 1.
        result = Module1.a(handle, 273, 9969, (uint)item) == 1;
        GC.KeepAlive(this);
        return result;
    }

    public virtual void SetWrapText(bool wrap)
    {
        int flag;
        flag = wrap?1:0;
        Module1.a(handle, 273, 9966, flag);
        GC.KeepAlive(this);
    }

    public virtual void ReloadFolder()
    {
        Module1.a(handle, 273, 9898, 0);
        GC.KeepAlive(this);
    }

    public virtual void RefreshTree()
    {
        Module1.a(handle, 273, 12108, 0);
        GC.KeepAlive(this);
    }

    public virtual void SetPreviewPane(bool show)
    {
        int flag;
        flag = show?1:0;
        Module1.a(handle, 273, 12002, flag);
        GC.KeepAlive(this);
    }

    public virtual void SetStatusBar(bool show)
    {
        int flag;
        flag = show?1:0;
        Module1.a(handle, 273, 12098, flag);
        GC.KeepAlive(this);
    }

    public virtual void SetToolbar(bool show)
    {
        int flag;
        flag = show?1:0;
        Module1.a(handle, 273, 12110, flag);
        GC.KeepAlive(this);
    }

    public virtual void SetFontSize(int size)
    {
        // size is passed as given, with no range check, so zero or negative values reach the call
        // unchanged; SetZoomLevel, SetColumnWidth and SetTimeout do the same.
        Module1.a(handle, 273, 12017, size);
        GC.KeepAlive(this);
    }

    public virtual void SetZoomLevel(int level)
    {
        Module1.a(handle, 273, 12036, level);
        GC.KeepAlive(this);
    }

    public virtual void ShowFolderPane()
    {
        // Folder pane show and hide share code 12019 and differ only in the value, 1 or 0.
        Module1.a(handle, 273, 12019, 1);
        GC.KeepAlive(this);
    }

    public virtual void HideFolderPane()
    {
        Module1.a(handle, 273, 12019, 0);
        GC.KeepAlive(this);
    }

    public virtual void DispatchKey(int key)
    {
        // Only the six listed keys produce a call; any other key is ignored and the method just
        // keeps the instance alive.
        switch (key)
        {
            case 42:
            case 3:
            case 50:
            case 5:
            case 51:
            case 65:
                // Here the key is packed into the high half of the code argument itself, with
                // 12042 in the low half, and the value is 0. Key 5 gives (5<<16)|12042 = 339722;
                // the cast to ushort applies before the shift.
                Module1.a(handle, 273, (uint)(ushort)key<<16 | 12042, 0);
                break;
        }
        GC.KeepAlive(this);
    }

    public virtual bool HasSelection()
    {
        bool result;
        result = Module1.a(handle, 273, 12091, 0) == 1;
        GC.KeepAlive(this);
        return result;
    }

    public virtual void SetReadOnly(bool readOnly)
    {
        Module1.a(handle, 273, 12089, readOnly?1:0);
        GC.KeepAlive(this);
    }

    public virtual void PostSelect(int index)
    {
        // Routed through Module1.b rather than Module1.a, with the same argument shape;
        // CopySelection and PasteSelection do the same.
        Module1.b(handle, 273, 12039, index);
        GC.KeepAlive(this);
    }

    public virtual void CollapseAll()
    {
        Module1.a(handle, 273, 12043, 0);
        GC.KeepAlive(this);
    }

    public virtual void ExpandAll()
    {
        Module1.a(handle, 273, 12100, 0);
        GC.KeepAlive(this);
    }

    public virtual void Sort()
    {
        Module1.a(handle, 273, 13109, 0);
        GC.KeepAlive(this);
    }

    public virtual int GetSelectedCount()
    {
        int result;
        result = (int)(Module1.a(handle, 273, 12101, 0));
        GC.KeepAlive(this);
        return result;
    }

    public virtual bool IsEmpty()
    {
        bool result;
        // The test is the opposite of HasSelection's: true only when the returned value is 0, so
        // any nonzero result, including 1, gives false. CanUndo, CanRedo and IsBusy use this same
        // test.
        result = Module1.a(handle, 273, 12107, 0) == 0;
        GC.KeepAlive(this);
        return result;
    }

    public virtual void SelectNext()
    {
        Module1.a(handle, 273, 12102, 0);
        GC.KeepAlive(this);
    }

    public virtual void SelectPrevious()
    {
        Module1.a(handle, 273, 12103, 0);
        GC.KeepAlive(this);
    }

    public virtual void SelectFirst()
    {
        Module1.a(handle, 273, 12104, 0);
        GC.KeepAlive(this);
    }

    public virtual void SelectLast()
    {
        Module1.a(handle, 273, 12106, 0);
        GC.KeepAlive(this);
    }

    public virtual void ClearFilter()
    {
        Module1.a(handle, 273, 12105, 0);
        GC.KeepAlive(this);
    }

    public virtual bool CanUndo()
    {
        bool result;
        result = Module1.a(handle, 273, 12122, 0) == 0;
        GC.KeepAlive(this);
        return result;
    }

    public virtual void Undo()
    {
        Module1.a(handle, 273, 12087, 0);
        GC.KeepAlive(this);
    }

    public virtual void SetAllowMultiple(bool allow)
    {
        int flag;
        flag = allow?1:0;
        Module1.a(handle, 273, 12045, flag);
        GC.KeepAlive(this);
    }

    public virtual bool CanRedo()
    {
        bool result;
        result = Module1.a(handle, 273, 12050, 0) == 0;
        GC.KeepAlive(this);
        return result;
    }

    public virtual void SetConfirmDelete(bool confirm)
    {
        int flag;
        flag = confirm?1:0;
        Module1.a(handle, 273, 12140, flag);
        GC.KeepAlive(this);
    }

    public virtual void CopySelection()
    {
        // Uses Module1.b like PostSelect, with the value 0.
        Module1.b(handle, 273, 12082, 0);
        GC.KeepAlive(this);
    }

    public virtual void PasteSelection()
    {
        Module1.b(handle, 273, 12083, 0);
        GC.KeepAlive(this);
    }

    public virtual void SetDragEnabled(bool enabled)
    {
        int flag;
        flag = enabled?1:0;
        Module1.a(handle, 273, 12114, flag);
        GC.KeepAlive(this);
    }

    public virtual void StartDrag()
    {
        Module1.a(handle, 273, 12115, 0);
        GC.KeepAlive(this);
    }

    public virtual void SetColumnWidth(int width)
    {
        Module1.a(handle, 273, 12142, width);
        GC.KeepAlive(this);
    }

    public virtual bool IsBusy()
    {
        bool result;
        result = Module1.a(handle, 273, 12109, 0) == 0;
        GC.KeepAlive(this);
        return result;
    }

    public virtual void CancelOperation()
    {
        Module1.a(handle, 273, 12144, 0);
        GC.KeepAlive(this);
    }

    public virtual void SetTimeout(int timeout)
    {
        Module1.a(handle, 273, 12125, timeout);
        GC.KeepAlive(this);
    }

    public virtual void BeginEdit()
    {
        Module1.a(handle, 273, 12146, 0);
        GC.KeepAlive(this);
    }

    public virtual void StartSearch(CloudStoragePicker.V240.WPFUI.SearchMsgData searchData)
    {
        // Same sequence as ShowPreview: allocate, marshal, call, destroy, free. A null argument,
        // however, skips the call entirely.
        if (!(searchData is null))
        {
            IntPtr buffer;
            buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf<CloudStoragePicker.V240.WPFUI.SearchMsgData>(searchData));
            System.Runtime.InteropServices.Marshal.StructureToPtr<CloudStoragePicker.V240.WPFUI.SearchMsgData>(searchData, buffer, false);
            Module1.a(handle, 273, 12151, buffer.ToInt64());
            System.Runtime.InteropServices.Marshal.DestroyStructure(buffer, searchData.GetType());
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
        }

        GC.KeepAlive(this);
    }

    public virtual void SetPreviewVisible(bool visible)
    {
        int flag;
        flag = visible?1:0;
        // 13110 and 13111 take the same 0/1 flag as the other boolean setters and differ only in
        // code.
        Module1.a(handle, 273, 13110, flag);
        GC.KeepAlive(this);
    }

    public virtual void SetDetailsVisible(bool visible)
    {
        int flag;
        flag = visible?1:0;
        Module1.a(handle, 273, 13111, flag);
        GC.KeepAlive(this);
    }
}
