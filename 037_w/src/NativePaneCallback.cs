/*
 * Implements IWpfCallback by turning each interface call into one call to Module1.a, or to
 * Module1.b for three methods. Each call passes the NativeHandle pointer held since construction,
 * the fixed value 273, a code chosen per method and one value. Booleans become 1 or 0, and id/flag
 * pairs are packed into the high and low 16-bit halves of one value. The three data-carrying
 * methods copy a managed object into temporary unmanaged memory and pass its address. Query
 * methods turn the returned long into a bool or int, and since the handle is the only state, the
 * class itself imposes no call order.
 */
using CloudStoragePickerPaneUI.V260.WPFUI;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Marked unsafe as a whole because every member stores or passes a raw NativeHandle pointer.
/// </summary>
unsafe class NativePaneCallback : CloudStoragePickerPaneUI.V260.WPFUI.IWpfCallback
{
    /// <summary>
    /// Raw pointer given to the constructor and passed unchanged to every call; this class never
    /// checks it for null, never changes it and never frees it, so what it points to must stay
    /// valid as long as this instance can be called.
    /// </summary>
    private NativeHandle* _handle;
    public unsafe NativePaneCallback(NativeHandle* handle)
    {
        _handle = handle;
    }

    public virtual unsafe void SetShowPreview([MarshalAs(UnmanagedType.U1)]bool enabled)
    {
        // enabled maps to 1 or 0 as the value; GC.KeepAlive(this) then keeps this instance
        // reachable until the call has returned, so it cannot be collected while a call using its
        // _handle field is still running. Every method below ends the same way.
        Module1.a(this._handle, 273, 9942, (long)(enabled ? 1 : 0));
        GC.KeepAlive(this);
    }

    public virtual unsafe void ResetPaneLayout()
    {
        Module1.a(this._handle, 273, 12052, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void ShowPaneHelp()
    {
        Module1.a(this._handle, 273, 13171, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetPaneVisible([MarshalAs(UnmanagedType.U1)]bool enabled)
    {
        Module1.a(this._handle, 273, 9946, (long)(enabled ? 1 : 0));
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetPanePosition(int position)
    {
        // position is widened to long, so a negative value keeps its sign, unlike the uint casts
        // in SendCommandPair and QueryPaneState.
        Module1.a(this._handle, 273, 9954, (long)position);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SendPreviewData(CloudStoragePickerPaneUI.V260.WPFUI.PreviewData previewData)
    {
        if (previewData != null)
        {
            IntPtr ptr;

            // Allocates exactly the marshalled size of the object; StructureToPtr with false does
            // not try to release old contents, which fits a freshly allocated block.
            ptr = Marshal.AllocHGlobal(Marshal.SizeOf(previewData));
            Marshal.StructureToPtr(previewData, ptr, false);
            void* data = ptr.ToPointer();
            // The address is valid only during this call: the block is released right after it
            // returns, so the receiver must copy anything it needs before returning.
            Module1.a(this._handle, 273, 9896, (long)data);
            // DestroyStructure frees memory that StructureToPtr allocated for fields such as
            // marshalled strings; it has to run before FreeHGlobal because it reads the block to
            // find those allocations.
            Marshal.DestroyStructure(ptr, previewData.GetType());
            Marshal.FreeHGlobal(ptr);
        }
        else
        {
            // A null previewData still sends code 9896, with 0 as the address, whereas
            // SendPreviewSaveData and SendSearchMessage send nothing for null.
            Module1.a(this._handle, 273, 9896, 0);
        }
        GC.KeepAlive(this);
    }

    public virtual unsafe void RefreshPreview()
    {
        Module1.a(this._handle, 273, 12096, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SendPreviewSaveData(CloudStoragePickerPaneUI.V260.WPFUI.PreviewSaveData saveData)
    {
        // A null saveData sends nothing; only the KeepAlive runs.
        if (saveData != null)
        {
            IntPtr ptr;

            ptr = Marshal.AllocHGlobal(Marshal.SizeOf(saveData));
            Marshal.StructureToPtr(saveData, ptr, false);
            void* data = ptr.ToPointer();
            Module1.a(this._handle, 273, 12095, (long)data);
            Marshal.DestroyStructure(ptr, saveData.GetType());
            Marshal.FreeHGlobal(ptr);
        }
        GC.KeepAlive(this);
    }

    public virtual unsafe void CommitPreview()
    {
        Module1.a(this._handle, 273, 12093, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void CancelPreview()
    {
        Module1.a(this._handle, 273, 12094, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void PressActionButton(CloudStoragePickerPaneUI.V260.WPFUI.ActionPaneButtonID button)
    {
        // The button id goes into the high 16 bits with the low half zero, e.g. button 3 gives 3
        // << 16 = 196608; that is the same value TrySetActionButtonState sends for state false,
        // but here the result is dropped.
        Module1.a(this._handle, 273, 9973, (uint)((ushort)(int)button << 16));
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool TrySetActionButtonState(CloudStoragePickerPaneUI.V260.WPFUI.ActionPaneButtonID button, [MarshalAs(UnmanagedType.U1)]bool state)
    {
        long result;

        // Button id in the high half, state in the low half: button 3 with state true gives
        // 0x00030001 = 196609. The ushort cast truncates ids to 16 bits. Only a result of exactly
        // 1 returns true.
        result = Module1.a(this._handle, 273, 9973, (uint)((ushort)(int)button << 16) | (ushort)(state ? 1 : 0));
        GC.KeepAlive(this);
        return result == 1;
    }

    public virtual unsafe void SendCommandPair(int command, int argument)
    {
        // Both ints keep their bits but are reinterpreted as unsigned, so -1 arrives as
        // 4294967295; command fills the slot that other methods fill with a fixed code.
        Module1.a(this._handle, 273, (uint)command, (uint)argument);
        GC.KeepAlive(this);
    }

    public virtual unsafe void ClearSelection()
    {
        Module1.a(this._handle, 273, 9924, 0);
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsPaneEnabled()
    {
        long result;

        // True only for a result of exactly 1; any other result gives false.
        result = Module1.a(this._handle, 273, 9956, 0);
        GC.KeepAlive(this);
        return result == 1;
    }

    public virtual unsafe void HidePane()
    {
        Module1.a(this._handle, 273, 9923, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void ShowFileList()
    {
        Module1.a(this._handle, 273, 9960, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void HideFileList()
    {
        Module1.a(this._handle, 273, 9961, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetManageFilePanelStatus([MarshalAs(UnmanagedType.U1)]bool enabled, CloudStoragePickerPaneUI.V260.WPFUI.ManageFilePanelStatus status)
    {
        // Status in the high 16 bits, enabled in the low: status 2 with enabled true gives
        // 0x00020001 = 131073.
        Module1.a(this._handle, 273, 9978, (uint)((ushort)(int)status << 16) | (ushort)(enabled ? 1 : 0));
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetManageFileFlags([MarshalAs(UnmanagedType.U1)]bool lowFlag, [MarshalAs(UnmanagedType.U1)]bool highFlag)
    {
        // highFlag sets bit 16 and lowFlag bit 0: both true give 65537, only highFlag gives 65536,
        // only lowFlag gives 1.
        Module1.a(this._handle, 273, 9980, (uint)((ushort)(highFlag ? 1 : 0) << 16) | (ushort)(lowFlag ? 1 : 0));
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool QueryPaneState(int state)
    {
        long result;

        // state is cast to uint, so negative values arrive as large unsigned numbers; true only
        // for a result of exactly 1.
        result = Module1.a(this._handle, 273, 9969, (uint)state);
        GC.KeepAlive(this);
        return result == 1;
    }

    public virtual unsafe void SetSearchVisible([MarshalAs(UnmanagedType.U1)]bool enabled)
    {
        Module1.a(this._handle, 273, 9966, (long)(enabled ? 1 : 0));
        GC.KeepAlive(this);
    }

    public virtual unsafe void ResetSearch()
    {
        Module1.a(this._handle, 273, 9898, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void ShowSearchResults()
    {
        Module1.a(this._handle, 273, 12108, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void ShowAboutPane()
    {
        Module1.a(this._handle, 273, 13170, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetSortAscending([MarshalAs(UnmanagedType.U1)]bool enabled)
    {
        Module1.a(this._handle, 273, 12002, (long)(enabled ? 1 : 0));
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetGroupByType([MarshalAs(UnmanagedType.U1)]bool enabled)
    {
        Module1.a(this._handle, 273, 12098, (long)(enabled ? 1 : 0));
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetIncludeHidden([MarshalAs(UnmanagedType.U1)]bool enabled)
    {
        Module1.a(this._handle, 273, 12110, (long)(enabled ? 1 : 0));
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetViewMode(int mode)
    {
        Module1.a(this._handle, 273, 12017, (long)mode);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetSortColumn(int column)
    {
        Module1.a(this._handle, 273, 12036, (long)column);
        GC.KeepAlive(this);
    }

    public virtual unsafe void ShowFolderTree()
    {
        // Show and hide share code 12019 and differ only in the value, 1 here and 0 in
        // HideFolderTree.
        Module1.a(this._handle, 273, 12019, 1);
        GC.KeepAlive(this);
    }

    public virtual unsafe void HideFolderTree()
    {
        Module1.a(this._handle, 273, 12019, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetNavigationTarget(int target)
    {
        // Only the eight listed targets are sent; any other value is ignored and nothing is
        // called.
        switch (target)
        {
        case 42:
        case 3:
        case 50:
        case 5:
        case 51:
        case 65:
        case 66:
        case 70:
            // The target is packed into the high 16 bits of the code itself, above 12042, and the
            // value is 0: target 5 gives (5 << 16) | 12042 = 339722.
            Module1.a(this._handle, 273, ((uint)((ushort)target << 16)) | 12042, 0);
            break;
        default:
            break;
        }
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsNavigationAvailable()
    {
        long result;

        result = Module1.a(this._handle, 273, 12091, 0);
        GC.KeepAlive(this);
        return result == 1;
    }

    public virtual unsafe void SetNavigationEnabled([MarshalAs(UnmanagedType.U1)]bool enabled)
    {
        Module1.a(this._handle, 273, 12089, (uint)(enabled ? 1 : 0));
        GC.KeepAlive(this);
    }

    public virtual unsafe void ExecuteMenuCommand(int command)
    {
        // Goes through Module1.b rather than Module1.a, as BeginEdit and EndEdit also do; any
        // result is ignored.
        Module1.b(this._handle, 273, 12039, (long)command);
        GC.KeepAlive(this);
    }

    public virtual unsafe void OpenFolder()
    {
        Module1.a(this._handle, 273, 12116, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void GoBack()
    {
        Module1.a(this._handle, 273, 12043, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void GoForward()
    {
        Module1.a(this._handle, 273, 12100, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void GoUp()
    {
        Module1.a(this._handle, 273, 13109, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe int GetCurrentIndex()
    {
        int result;

        // The long result is cast to int, which in the default unchecked context keeps only its
        // lower 32 bits instead of throwing.
        result = (int)Module1.a(this._handle, 273, 12101, 0);
        GC.KeepAlive(this);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsAtRoot()
    {
        long result;

        result = Module1.a(this._handle, 273, 12107, 0);
        GC.KeepAlive(this);
        // Unlike the queries that test for 1, this returns true only when the result is 0; any
        // nonzero result gives false.
        return result == 0;
    }

    public virtual unsafe void ReloadFolder()
    {
        Module1.a(this._handle, 273, 12102, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void CreateFolder()
    {
        Module1.a(this._handle, 273, 12103, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void RenameItem()
    {
        Module1.a(this._handle, 273, 12104, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void DeleteItem()
    {
        Module1.a(this._handle, 273, 12106, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void CopyItem()
    {
        Module1.a(this._handle, 273, 12105, 0);
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsSelectionEmpty()
    {
        long result;

        result = Module1.a(this._handle, 273, 12122, 0);
        GC.KeepAlive(this);
        // Also true only for a result of 0.
        return result == 0;
    }

    public virtual unsafe void SelectAll()
    {
        Module1.a(this._handle, 273, 12087, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetShowHiddenFiles([MarshalAs(UnmanagedType.U1)]bool enabled)
    {
        Module1.a(this._handle, 273, 12045, (long)(enabled ? 1 : 0));
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsReadOnly()
    {
        long result;

        result = Module1.a(this._handle, 273, 12050, 0);
        GC.KeepAlive(this);
        // Also true only for a result of 0.
        return result == 0;
    }

    public virtual unsafe void SetConfirmOnDelete([MarshalAs(UnmanagedType.U1)]bool enabled)
    {
        // The ushort cast still leaves 1 or 0, so the value matches the plain bool setters;
        // SetCompactMode, SetDarkTheme and SetHighContrast work the same way.
        Module1.a(this._handle, 273, 12140, (uint)((ushort)(enabled ? 1 : 0)));
        GC.KeepAlive(this);
    }

    public virtual unsafe void BeginEdit()
    {
        Module1.b(this._handle, 273, 12082, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void EndEdit()
    {
        Module1.b(this._handle, 273, 12083, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetAutoSave([MarshalAs(UnmanagedType.U1)]bool enabled)
    {
        Module1.a(this._handle, 273, 12114, (long)(enabled ? 1 : 0));
        GC.KeepAlive(this);
    }

    public virtual unsafe void SaveDocument()
    {
        Module1.a(this._handle, 273, 12115, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetZoomLevel(int level)
    {
        Module1.a(this._handle, 273, 12142, (long)level);
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsZoomed()
    {
        long result;

        result = Module1.a(this._handle, 273, 12109, 0);
        GC.KeepAlive(this);
        // Also true only for a result of 0, so any nonzero result reports not zoomed.
        return result == 0;
    }

    public virtual unsafe void ResetZoom()
    {
        Module1.a(this._handle, 273, 12144, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetFontSize(int size)
    {
        Module1.a(this._handle, 273, 12125, (long)size);
        GC.KeepAlive(this);
    }

    public virtual unsafe void ShowStatusBar()
    {
        Module1.a(this._handle, 273, 12146, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SendSearchMessage(CloudStoragePickerPaneUI.V260.WPFUI.SearchMsgData searchData)
    {
        if (searchData != null)
        {
            IntPtr ptr;

            // Same copy, call and free sequence as SendPreviewData, with code 12151; a null
            // searchData sends nothing.
            ptr = Marshal.AllocHGlobal(Marshal.SizeOf(searchData));
            Marshal.StructureToPtr(searchData, ptr, false);
            void* data = ptr.ToPointer();
            Module1.a(this._handle, 273, 12151, (long)data);
            Marshal.DestroyStructure(ptr, searchData.GetType());
            Marshal.FreeHGlobal(ptr);
        }
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetToolbarVisible([MarshalAs(UnmanagedType.U1)]bool enabled)
    {
        // Toolbar and status bar visibility use the adjacent codes 13110 and 13111 with 1 or 0,
        // while ShowStatusBar uses a separate code, 12146, with value 0.
        Module1.a(this._handle, 273, 13110, (long)(enabled ? 1 : 0));
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetStatusBarVisible([MarshalAs(UnmanagedType.U1)]bool enabled)
    {
        Module1.a(this._handle, 273, 13111, (long)(enabled ? 1 : 0));
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetCompactMode([MarshalAs(UnmanagedType.U1)]bool enabled)
    {
        Module1.a(this._handle, 273, 13172, (uint)((ushort)(enabled ? 1 : 0)));
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetDarkTheme([MarshalAs(UnmanagedType.U1)]bool enabled)
    {
        Module1.a(this._handle, 273, 13175, (uint)((ushort)(enabled ? 1 : 0)));
        GC.KeepAlive(this);
    }

    public virtual unsafe void ApplyTheme()
    {
        // Sends code 13176 with value 0; the theme setters around it only pass their flags, and
        // nothing in this class calls ApplyTheme after them.
        Module1.a(this._handle, 273, 13176, 0);
        GC.KeepAlive(this);
    }

    public virtual unsafe void SetHighContrast([MarshalAs(UnmanagedType.U1)]bool enabled)
    {
        Module1.a(this._handle, 273, 13177, (uint)((ushort)(enabled ? 1 : 0)));
        GC.KeepAlive(this);
    }
}
