/*
 * Forwards notifications from the WPF picker panes to a native parent window. Each IWpfCallback
 * method becomes Win32 message 0x111 (WM_COMMAND), sent to the window handle given to the
 * constructor. Each method uses a fixed command code as wParam and puts its arguments into lParam:
 * a 0/1 flag, a raw integer, two 16-bit halves, or a pointer to a struct copied into unmanaged
 * memory. Most calls use SendMessageW, which blocks until the parent has handled the message, so
 * its return value can be read back as a result. A few use PostMessageW and return at once.
 */
using System;
using System.Runtime.InteropServices;

using CloudStoragePickerPaneUI.V250.WPFUI;

/// <summary>
/// Empty type that lets the window handle be held and passed as a typed pointer.
/// </summary>
internal struct HWND__
{
}

internal static unsafe class User32
{
    /// <summary>
    /// wParam and lParam are declared 64-bit, and the result is whatever the parent window's
    /// handler returns for the message.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern long SendMessageW(HWND__* hWnd, uint msg, ulong wParam, long lParam);

    /// <summary>
    /// Queues the message and returns without waiting, so the handler's result is never seen here;
    /// the int only reports whether queuing worked.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern int PostMessageW(HWND__* hWnd, uint msg, ulong wParam, long lParam);
}

/// <summary>
/// Its only state is the parent handle, so every callback targets the same window; the handle is
/// stored as given and never checked.
/// </summary>
internal unsafe class WpfCallbackV250 : IWpfCallback
{
    unsafe public WpfCallbackV250(HWND__* parent)
    {
        parent_ = parent;
    }

    public void OnFilePaneMaximizeButton([MarshalAs(UnmanagedType.U1)] bool expand)
    {
        // The bool becomes 0 or 1 so the parent receives a plain integer flag in lParam.
        int T0 = expand ? 0x1 : 0x0;
        User32.SendMessageW(parent_, 0x111, 0x26D6, T0);
    }

    public void OnFilePaneHideButton()
    {
        User32.SendMessageW(parent_, 0x111, 0x2F14, 0x0);
    }

    public void OnFilePaneDivideWidth([MarshalAs(UnmanagedType.U1)] bool divide)
    {
        int T0 = divide ? 0x1 : 0x0;
        User32.SendMessageW(parent_, 0x111, 0x26DA, T0);
    }

    public void OnFilePaneSelectionChanged([In()] int selectedItemsCount)
    {
        User32.SendMessageW(parent_, 0x111, 0x26E2, selectedItemsCount);
    }

    public void OnActionButtonStateChange(ActionPaneButtonID id, [MarshalAs(UnmanagedType.U1)] bool state)
    {
        int T2 = state ? 0x1 : 0x0;
        // The button id goes in the high 16 bits and the flag in the low 16; for example, id 3
        // with state true gives 0x30001.
        User32.SendMessageW(parent_, 0x111, 0x26F3, (((ushort)(id)) << 16) | ((ushort)(T2)));
    }

    public void PreviewHandlerPath(PreviewData previewData)
    {
        // A null argument still sends the same command, with lParam 0, so the parent can tell that
        // there is no preview data.
        if (previewData == null)
        {
            User32.SendMessageW(parent_, 0x111, 0x26A8, 0x0);
        }
        else
        {
            // The managed object is laid out in freshly allocated unmanaged memory, and its
            // address travels as lParam.
            int T2 = Marshal.SizeOf(previewData);
            IntPtr T3 = Marshal.AllocHGlobal(T2);
            Marshal.StructureToPtr(previewData, T3, false);
            long T4 = (long)(void*)T3;
            User32.SendMessageW(parent_, 0x111, 0x26A8, T4);
            // DestroyStructure releases memory that StructureToPtr allocated for fields such as
            // strings, before the block itself is freed. Freeing here is only valid because
            // SendMessageW has already returned, so the receiver must copy anything it keeps.
            Marshal.DestroyStructure(T3, previewData.GetType());
            Marshal.FreeHGlobal(T3);
        }
    }

    public void OnPreparePreviewFullData()
    {
        User32.SendMessageW(parent_, 0x111, 0x2F40, 0x0);
    }

    public void OnSavePreviewChanges(PreviewSaveData saveData)
    {
        // Unlike PreviewHandlerPath, a null argument sends nothing at all.
        if (saveData != null)
        {
            int T2 = Marshal.SizeOf(saveData);
            IntPtr T3 = Marshal.AllocHGlobal(T2);
            Marshal.StructureToPtr(saveData, T3, false);
            long T4 = (long)(void*)T3;
            User32.SendMessageW(parent_, 0x111, 0x2F3F, T4);
            Marshal.DestroyStructure(T3, saveData.GetType());
            Marshal.FreeHGlobal(T3);
        }
    }

    public void OnIgnorePreviewChanges()
    {
        User32.SendMessageW(parent_, 0x111, 0x2F3D, 0x0);
    }

    public void OnActionPaneOpen()
    {
        User32.SendMessageW(parent_, 0x111, 0x2F3E, 0x0);
    }

    public void OnActionButtonClick(ActionPaneButtonID id)
    {
        // The id sits in the high word and the low word is 0; command 0x26F5 is shared with the
        // next two methods.
        User32.SendMessageW(parent_, 0x111, 0x26F5, ((ushort)(id)) << 16);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool OnOptionButtonClick(ActionPaneButtonID id, [MarshalAs(UnmanagedType.U1)] bool shareFromFilePane)
    {
        int T2 = shareFromFilePane ? 0x1 : 0x0;
        // The flag rides in the low word beside the id. Only a handler result of exactly 1 yields
        // true.
        return (User32.SendMessageW(parent_, 0x111, 0x26F5, (((ushort)(id)) << 16) | ((ushort)(T2))) == 0x1);
    }

    public void OnActionEncryptionMethodChange(ActionPaneButtonID id, [In()] int state)
    {
        // The ushort cast keeps only the low 16 bits of state, so 0x10002 arrives as 2.
        User32.SendMessageW(parent_, 0x111, 0x26F5, (((ushort)(id)) << 16) | ((ushort)(state)));
    }

    public int OnActionEncryptionMethodEnable()
    {
        return (int)User32.SendMessageW(parent_, 0x111, 0x26D2, 0x0);
    }

    public void OnPaneTabStops([In()] int wparam, [In()] int lparam)
    {
        // The caller supplies the command code itself. Because lparam is cast to uint before
        // widening, -1 arrives as 0xFFFFFFFF rather than -1.
        User32.SendMessageW(parent_, 0x111, (uint)(wparam), (uint)(lparam));
    }

    public void OnPaneGetOrientation()
    {
        User32.SendMessageW(parent_, 0x111, 0x26C4, 0x0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool OnCreateDownloadList()
    {
        return (User32.SendMessageW(parent_, 0x111, 0x26E4, 0x0) == 0x1);
    }

    public void OnPaneUpdateRibbonCloudStates()
    {
        User32.SendMessageW(parent_, 0x111, 0x26C3, 0x0);
    }

    public void OnPaneUpdateRibbonSMStates()
    {
        User32.SendMessageW(parent_, 0x111, 0x26E8, 0x0);
    }

    public void OnPaneUpdateRibbonIMStates()
    {
        User32.SendMessageW(parent_, 0x111, 0x26E9, 0x0);
    }

    public void OnSetContextView([MarshalAs(UnmanagedType.U1)] bool isExpand, ManageFilePanelStatus status)
    {
        int T2 = isExpand ? 0x1 : 0x0;
        User32.SendMessageW(parent_, 0x111, 0x26FA, (((ushort)(status)) << 16) | ((ushort)(T2)));
    }

    public void OnSetRibbonShareTab([MarshalAs(UnmanagedType.U1)] bool disableSmartShare, [MarshalAs(UnmanagedType.U1)] bool disableZipAndShare)
    {
        int T4 = disableSmartShare ? 0x1 : 0x0;
        int T5 = disableZipAndShare ? 0x1 : 0x0;
        // The zip flag goes high and the smart-share flag goes low; disableSmartShare true with
        // disableZipAndShare false gives 0x1.
        User32.SendMessageW(parent_, 0x111, 0x26FC, (((ushort)(T5)) << 16) | ((ushort)(T4)));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool OnPaneCheckNotificationRestrictions([In()] int lparam)
    {
        // As in OnPaneTabStops, lparam is widened through uint. A handler result of 1 means true.
        return (User32.SendMessageW(parent_, 0x111, 0x26F1, (uint)(lparam)) == 0x1);
    }

    public void OnActionLockQuavoTor([MarshalAs(UnmanagedType.U1)] bool isLock)
    {
        int T2 = isLock ? 0x1 : 0x0;
        User32.SendMessageW(parent_, 0x111, 0x26EE, T2);
    }

    public void OnActionGetNoftification()
    {
        User32.SendMessageW(parent_, 0x111, 0x26AA, 0x0);
    }

    public void OnActionPaneHideButton()
    {
        User32.SendMessageW(parent_, 0x111, 0x2F4C, 0x0);
    }

    public void OnUndoExecute([MarshalAs(UnmanagedType.U1)] bool canUndo)
    {
        int T2 = canUndo ? 0x1 : 0x0;
        User32.SendMessageW(parent_, 0x111, 0x2EE2, T2);
    }

    public void OnActionPreviewButton([MarshalAs(UnmanagedType.U1)] bool expand)
    {
        int T2 = expand ? 0x1 : 0x0;
        User32.SendMessageW(parent_, 0x111, 0x2F42, T2);
    }

    public void OnExpandPreviewButton([MarshalAs(UnmanagedType.U1)] bool expand)
    {
        int T2 = expand ? 0x1 : 0x0;
        User32.SendMessageW(parent_, 0x111, 0x2F4E, T2);
    }

    public void OnFilePaneSortColumnExecute([In()] int sortColumn)
    {
        User32.SendMessageW(parent_, 0x111, 0x2EF1, sortColumn);
    }

    public void OnFilePaneSetViewExecute([In()] int viewProperty)
    {
        User32.SendMessageW(parent_, 0x111, 0x2F04, viewProperty);
    }

    public void OnFilePaneSortAscendingExecute()
    {
        // Ascending and descending share one command, told apart by lParam: 1 here, 0 in the next
        // method.
        User32.SendMessageW(parent_, 0x111, 0x2EF3, 0x1);
    }

    public void OnFilePaneSortyDescendingExecute()
    {
        User32.SendMessageW(parent_, 0x111, 0x2EF3, 0x0);
    }

    public void OnFilePaneTransform([In()] int spid)
    {
        // Only the seven listed spid values produce a message; any other value returns without
        // notifying the parent.
        switch (spid)
        {
        case 0x2A:
        case 0x3:
        case 0x32:
        case 0x5:
        case 0x33:
        case 0x41:
        case 0x42:
            // The spid goes in the high word of wParam and the command code in the low word; spid
            // 0x2A gives wParam 0x2A2F0A.
            User32.SendMessageW(parent_, 0x111, (uint)((ushort)(spid)) << 16 | (uint)(0x2F0A), 0x0);
            break;
        default:
            return;
        }

    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool ValidateQuavoTorVersionForPreview()
    {
        return (User32.SendMessageW(parent_, 0x111, 0x2F3B, 0x0) == 0x1);
    }

    public void SetScrollbarShowOrHidden([MarshalAs(UnmanagedType.U1)] bool isShow)
    {
        User32.SendMessageW(parent_, 0x111, 0x2F39, isShow ? 0x1 : 0x0);
    }

    public void OnActionPanePreviewSelectChange(int next)
    {
        // Posted rather than sent, so this returns before the parent has acted on the new
        // selection.
        User32.PostMessageW(parent_, 0x111, 0x2F07, next);
    }

    public void OnActionPanePreviewDelete()
    {
        User32.SendMessageW(parent_, 0x111, 0x2F54, 0x0);
    }

    public void OnFilePaneMoreFMOptions()
    {
        User32.SendMessageW(parent_, 0x111, 0x2F0B, 0x0);
    }

    public void OnZipAndShareExecute()
    {
        User32.SendMessageW(parent_, 0x111, 0x2F44, 0x0);
    }

    public void OnCreateAQuavoTorJobExecute()
    {
        User32.SendMessageW(parent_, 0x111, 0x3335, 0x0);
    }

    public int CheckShareCloudLinkMethods()
    {
        return (int)User32.SendMessageW(parent_, 0x111, 0x2F45, 0x0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool CheckShareWindowsCharmsSupport()
    {
        // Here a handler result of 0 means true, the reverse of the methods that compare with 1.
        return (User32.SendMessageW(parent_, 0x111, 0x2F4B, 0x0) == 0x0);
    }

    public void ShareCloudLinkToEmail()
    {
        User32.SendMessageW(parent_, 0x111, 0x2F46, 0x0);
    }

    public void ShareCloudLinkToIM()
    {
        User32.SendMessageW(parent_, 0x111, 0x2F47, 0x0);
    }

    public void ShareCloudLinkToSM()
    {
        User32.SendMessageW(parent_, 0x111, 0x2F48, 0x0);
    }

    public void ShareCloudLinkToWC()
    {
        User32.SendMessageW(parent_, 0x111, 0x2F4A, 0x0);
    }

    public void ShareCloudLinkToClipboard()
    {
        User32.SendMessageW(parent_, 0x111, 0x2F49, 0x0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsScheduleDeletionSupport()
    {
        // A result of 0 means supported.
        return (User32.SendMessageW(parent_, 0x111, 0x2F5A, 0x0) == 0x0);
    }

    public void OnAccountChanges()
    {
        User32.SendMessageW(parent_, 0x111, 0x2F37, 0x0);
    }

    public void ReplaceFilesWithZippedFiles([MarshalAs(UnmanagedType.U1)] bool isReplaceZipsWithFileContent)
    {
        int T2 = isReplaceZipsWithFileContent ? 0x1 : 0x0;
        User32.SendMessageW(parent_, 0x111, 0x2F0D, T2);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool ShowSharedFilesDialog()
    {
        // A result of 0 yields true.
        return (User32.SendMessageW(parent_, 0x111, 0x2F12, 0x0) == 0x0);
    }

    public void SetZipPaneUnzipToFolder([MarshalAs(UnmanagedType.U1)] bool isShowUnzipToFolder)
    {
        int T2 = isShowUnzipToFolder ? 0x1 : 0x0;
        // The ushort cast leaves the 0/1 value unchanged.
        User32.SendMessageW(parent_, 0x111, 0x2F6C, (ushort)(T2));
    }

    public void FilePaneLoadComplete()
    {
        // Posted, so the caller is not blocked while the parent reacts to the file pane finishing
        // its load.
        User32.PostMessageW(parent_, 0x111, 0x2F32, 0x0);
    }

    public void ActionPaneLoadComplete()
    {
        // Posted for the same reason as FilePaneLoadComplete.
        User32.PostMessageW(parent_, 0x111, 0x2F33, 0x0);
    }

    public void ActionPaneLoadAlready([MarshalAs(UnmanagedType.U1)] bool isLoadAlready)
    {
        int T2 = isLoadAlready ? 0x1 : 0x0;
        User32.SendMessageW(parent_, 0x111, 0x2F52, T2);
    }

    public void SetActionPanePreviewFileVisible()
    {
        User32.SendMessageW(parent_, 0x111, 0x2F53, 0x0);
    }

    public void SetManageFilesOptions([In()] int opts)
    {
        User32.SendMessageW(parent_, 0x111, 0x2F6E, opts);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsMoveCopyToZipFileCanceled()
    {
        // A result of 0 yields true.
        return (User32.SendMessageW(parent_, 0x111, 0x2F4D, 0x0) == 0x0);
    }

    public void OnSlideshowButtonPressed()
    {
        User32.SendMessageW(parent_, 0x111, 0x2F70, 0x0);
    }

    public void SetDeletionScheduleFlag([In()] int flag)
    {
        User32.SendMessageW(parent_, 0x111, 0x2F5D, flag);
    }

    public void OnFilePaneSetColumnsExecute()
    {
        User32.SendMessageW(parent_, 0x111, 0x2F72, 0x0);
    }

    public void SetSearhOptions(SearchMsgData searchMsgData)
    {
        // Uses the same copy, send, destroy and free sequence as PreviewHandlerPath; a null
        // argument sends nothing.
        if (searchMsgData != null)
        {
            int T2 = Marshal.SizeOf(searchMsgData);
            IntPtr T3 = Marshal.AllocHGlobal(T2);
            Marshal.StructureToPtr(searchMsgData, T3, false);
            long T4 = (long)(void*)T3;
            User32.SendMessageW(parent_, 0x111, 0x2F77, T4);
            Marshal.DestroyStructure(T3, searchMsgData.GetType());
            Marshal.FreeHGlobal(T3);
        }
    }

    public void SetCurrentFolderStatus([MarshalAs(UnmanagedType.U1)] bool fEnabled)
    {
        int T2 = fEnabled ? 0x1 : 0x0;
        User32.SendMessageW(parent_, 0x111, 0x3336, T2);
    }

    public void SetAllSubfoldersStatus([MarshalAs(UnmanagedType.U1)] bool fEnabled)
    {
        int T2 = fEnabled ? 0x1 : 0x0;
        User32.SendMessageW(parent_, 0x111, 0x3337, T2);
    }

    /// <summary>
    /// Native parent window handle that receives every message this class sends.
    /// </summary>
    unsafe HWND__* parent_;
}
