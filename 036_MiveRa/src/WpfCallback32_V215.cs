/*
 * Forwards events from the picker's WPF interface to a native host window as WM_COMMAND messages,
 * one method per interface callback. Every method targets the single window handle stored at
 * construction. Most put a PickerCommandID in wParam and a flag, count or packed pair in lParam.
 * Calls go through SendMessageW, which blocks until the host window procedure returns, so results
 * can be handed back and any buffer made for a call can be freed right after it; the one
 * PostMessageW call returns without waiting. A download list is a native object allocated with the
 * C++ runtime's operator new, and its third pointer-sized slot holds a GCHandle that is pointed at
 * the managed list.
 */
using System;
using System.Windows.Forms;
using CloudStoragePicker;
using CloudStoragePicker.V215.WPFUI;

using size_t = System.UIntPtr;
using HWND = System.IntPtr;
using WPARAM = System.UIntPtr;
using LRESULT = System.IntPtr;
using LPARAM = System.IntPtr;
using WXFDownloadList = System.IntPtr;
using DownloadListBytes = System.IntPtr;
using System.Runtime.InteropServices;

#region "MiveRa Method Extern"

internal unsafe partial class NativeMethods
{
    /// <summary>
    /// The standard Win32 WM_COMMAND value. Every message in this document uses it, so the host
    /// tells requests apart only by wParam and lParam.
    /// </summary>
    public const UInt32 WM_COMMAND = 0x0111;

    /// <summary>
    /// Blocks until the target window's procedure returns and yields its result, taken here as a
    /// 32-bit Int32. Methods that report success compare it with 1, or in one case with 0.
    /// </summary>
    [DllImport("user32", CallingConvention = CallingConvention.Winapi)]
    public static extern Int32 SendMessageW(
				void* hWnd, // handle to destination window
				UInt32 Msg, // message
				UInt32 wParam, // first message parameter
				void* lParam // second message parameter
				);

	/// <summary>
	/// Queues the message and returns at once, without the host's result, so anything in lParam has
	/// to stay valid after the call; every caller here passes a plain 0 or 1.
	/// </summary>
	[DllImport("user32", CallingConvention = CallingConvention.Winapi)]
    public static extern Boolean PostMessageW(
				void* hWnd, // handle to destination window
				UInt32 Msg, // message
				UInt32 wParam, // first message parameter
				void* lParam // second message parameter
				);

	/// <summary>
	/// Allocates through the C++ runtime's operator new, imported by its exported symbol name. The
	/// operator_delete import below must release blocks from this one, so the two stay paired on
	/// the same runtime.
	/// </summary>
	[DllImport("msvcr100.dll", EntryPoint = "??2@YAPAXI@Z", CallingConvention = CallingConvention.Cdecl)]
    public static extern void* operator_new(UInt32 size);

	/// <summary>
	/// Releases a block from operator_new. AllocCloudDownloadList calls it only when the native
	/// constructor did not return.
	/// </summary>
	[DllImport("msvcr100", EntryPoint = "??3@YAXPAX@Z", CallingConvention = CallingConvention.Cdecl)]
    public static extern void operator_delete(void* pUserData);
}
#endregion

/// <summary>
/// Command identifiers sent to the host through WM_COMMAND. Each value must equal the identifier
/// the host window's handler tests for, so changing a number changes which request the host sees.
/// </summary>
internal enum PickerCommandID : uint
{
    CPMSG_PREVIEW_HANDLER_PATH = 9896,
    CPMSG_GET_NOTIFICATION = 9898,
    CPMSG_GETSELONPANE = 9923,
    CPMSG_PANE_GET_ORIENTATION = 9924,
    CPMSG_ACTION_ENCRYPTION_METHOD_ENABLE = 9938,
    CPMSG_FILEPANE_MAXIMIZE_BUTTON = 9942,
    CPMSG_FILEPANE_ADD_BUTTON = 9943,
    CPMSG_FILEPANE_DIVIDE_HALF = 9946,
    CPMSG_FILEPANE_SEL_CHANGED = 9954,
    CPMSG_CREATE_DOWNLIST = 9956,
    CPMSG_GETSUPPORTSM = 9960,
    CPMSG_GETSUPPORTIM = 9961,
    CPMSG_LOCK_QUAVOTOR = 9966,
    CPMSG_CHECK_NOTIFICATION_RESTRICTIONS = 9969,
    CPMSG_ACTION_BUTTON_CHANGE = 9971,
    CPMSG_ACTION_BUTTON_CLICKED = 9973,
    CPMSG_SWITCH_TO_SMALLPANEL_UI = 9978,
    CPMSG_UNDO_EXECUTE = 12002,
    CPMSG_FILEPANE_SORT_COLUMN = 12017,
    CPMSG_FILEPANE_ASCENDING = 12019,
    CPMSG_FILEPANE_SET_VIEW = 12036,
    CPMSG_ACTION_PREVIEW_CHANGE = 12039,
    CPMSG_FILEPANE_TRANSFORM = 12042,
    CPMSG_FILEPANE_MORE_FM_OPTIONS = 12043,
    CPMSG_FILEPANE_REPLACE_FILES_WITH_ENCRYPTED_FILES = 12045,
    CPMSG_SHOW_SHARED_FILES_DIALOG = 12050,
    CPMSG_ACTION_COMPLETE = 12083,
    CPMSG_ACCOUNT_CHANGED = 12087,
    CPMSG_PREVIEW_SET_SCROLLBAR_VISIBILITY = 12089,
    CPMSG_VALIDATE_QUAVOTOR_VERSION_FOR_PREVIEW = 12091,
    CPMSG_IGNORE_PREVIEW_CHANGES = 12093,
    CPMSG_ACTION_OPEN_BUTTON = 12094,
    CPMSG_SAVE_PREVIEW = 12095,
    CPMSG_PREVIEW_FULL_HANDLER = 12096,
    CPMSG_ACTION_PREVIEW_BUTTON = 12098,
    CPMSG_CLOUD_FILES_ON_CLIPBOARD_ZIP_AND_SHARE = 12100,
    CPMSG_SHARE_CLOUD_CHECK_METHODS = 12101,
    CPMSG_SHARE_CLOUD_LINK_EMAIL = 12102,
    CPMSG_SHARE_CLOUD_LINK_IM = 12103,
    CPMSG_SHARE_CLOUD_LINK_SM = 12104,
    CPMSG_SHARE_CLOUD_LINK_CLIPBOARD = 12105,
    CPMSG_ZIP_PANE_UNZIP_TO_FOLDER_BUTTON = 12140
}

internal partial class WpfCallbackV215 : IWpfCallback
{
    /// <summary>
    /// The window every message targets. It is set once in the constructor and never reassigned, so
    /// an instance serves exactly one host window.
    /// </summary>
    private HWND parent_;

    /// <summary>
    /// Stores the handle exactly as given, with no check.
    /// </summary>
    public unsafe WpfCallbackV215(HWND parent)
    {
        parent_ = parent;
    }

    /// <summary>
    /// Allocates a native download list (three pointer-sized slots) and runs its native constructor. The constructed
    /// flag is set only after the constructor returns. If the constructor throws, the finally block
    /// releases the raw memory, so the caller never sees a half-built object. If allocation returns
    /// null, this returns null.
    /// </summary>
    private static unsafe byte* AllocCloudDownloadList()
    {
        void* memory = NativeMethods.operator_new((UInt32)sizeof(EldaRex.CloudDownloadList));
        byte* cdlist = null;
        Boolean constructed = false;
        try
        {
            // With a null block the constructor is skipped and cdlist stays null.
            if (memory != null)
            {
                cdlist = (byte*)NativeMethods.ConstructCloudDownloadListV215(memory);
            }
            // Also reached when memory is null, so a null block is never handed to
            // operator_delete.
            constructed = true;
        }
        finally
        {
            // False only when the constructor threw. The block is freed and the exception keeps
            // propagating to the caller.
            if (!constructed)
            {
                NativeMethods.operator_delete(memory);
            }
        }
        return cdlist;
    }

    #region "IWpfCallbackV215 Implementation"

    public virtual unsafe void OnFilePaneAddButton(MenuItemOperation operation, CloudStoragePicker.DownloadList list)
    {
        // Each click builds a fresh native list, and the same pointer is filled here and then sent
        // to the host.
        byte* cdlist = AllocCloudDownloadList();
        // The third pointer-sized field holds a GCHandle.
        GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)(cdlist + 2 * sizeof(IntPtr)));
        // Assigned before sending, so the managed list is in place for the whole synchronous call.
        // Setting Target replaces whatever object the handle referred to before.
        handle.Target = list;
        // The operation goes in the high word and the command in the low word. With operation 2,
        // wParam is (2 << 16) | 9943 = 141015, and lParam is the native list.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND,
            ((((UInt32)operation) << 16) | ((UInt32)PickerCommandID.CPMSG_FILEPANE_ADD_BUTTON)), cdlist);
    }

    public virtual unsafe void OnFilePaneMaximizeButton(Boolean expand)
    {
        // The Boolean becomes 1 or 0, so the host reads a plain integer from lParam.
        UInt32 flag = (expand ? 1u : 0);
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_FILEPANE_MAXIMIZE_BUTTON, (void*)flag);
    }

    public virtual unsafe void OnFilePaneDivideWidth(Boolean divide)
    {
        UInt32 flag = (divide ? 1u : 0);
        // Uses the same 1 or 0 convention as the maximize button, under the divide-half command.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_FILEPANE_DIVIDE_HALF, (void*)flag);
    }

    public virtual unsafe void OnFilePaneSelectionChanged(Int32 selectedItemsCount)
    {
        // The count goes into lParam as given, with no range check.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_FILEPANE_SEL_CHANGED, (void*)selectedItemsCount);
    }

    public virtual unsafe void OnActionButtonStateChange(ActionPaneButtonID id, Boolean state)
    {
        UInt32 state_flag = (state ? 1u : 0);
        // Button id in the high word and state in the low word of lParam, while wParam holds only
        // the command. Id 3 with state true gives 0x00030001.
        UInt32 wparam = (UInt32)((((UInt32)id) << 16) | state_flag);
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_ACTION_BUTTON_CHANGE, (void*)wparam);
    }

    public virtual unsafe void PreviewHandlerPath(PreviewData previewData)
    {
        // A null preview still sends the command, with a zero lParam in place of a buffer.
        if (previewData == null)
        {
            NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_PREVIEW_HANDLER_PATH, (void*)0);
        }
        else
        {
            // Copies the managed object into a new unmanaged buffer sized by its marshaled layout.
            // The false argument is correct because a fresh buffer has no earlier contents to
            // release.
            IntPtr previewDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(previewData));
            Marshal.StructureToPtr((object)previewData, previewDataPtr, false);
            NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_PREVIEW_HANDLER_PATH, (void*)previewDataPtr);
            // Runs only after SendMessageW has returned, so the buffer stays valid for the whole
            // call. DestroyStructure frees memory that marshaling allocated for fields, and then
            // FreeHGlobal frees the buffer itself.
            Marshal.DestroyStructure(previewDataPtr, previewData.GetType());
            Marshal.FreeHGlobal(previewDataPtr);
        }
        return;
    }

    public virtual unsafe void OnPreparePreviewFullData()
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_PREVIEW_FULL_HANDLER, (void*)0);
        return;
    }

    public virtual unsafe void OnSavePreviewChanges(PreviewSaveData saveData)
    {
        // Unlike PreviewHandlerPath, a null saveData sends nothing at all.
        if (saveData != null)
        {
            // Same order as PreviewHandlerPath: marshal, send, destroy the fields, free the
            // buffer.
            IntPtr saveDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(saveData));
            Marshal.StructureToPtr((object)saveData, saveDataPtr, false);
            NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_SAVE_PREVIEW, (void*)saveDataPtr);
            Marshal.DestroyStructure(saveDataPtr, saveData.GetType());
            Marshal.FreeHGlobal(saveDataPtr);
        }
        return;
    }

    public virtual unsafe void OnIgnorePreviewChanges()
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_IGNORE_PREVIEW_CHANGES, (void*)0);
    }

    public virtual unsafe void OnActionPaneOpen()
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_ACTION_OPEN_BUTTON, (void*)0);
    }

    public virtual unsafe void OnActionButtonClick(ActionPaneButtonID id)
    {
        // Button id in the high word of lParam with a zero low word; id 5 gives 5 << 16 = 327680.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_ACTION_BUTTON_CLICKED, (void*)((UInt32)id << 16));
    }

    public virtual unsafe Boolean OnOptionButtonClick(ActionPaneButtonID id)
    {
        // Sends the same message as OnActionButtonClick but also reports whether the host returned
        // exactly 1. Any other value gives false.
        UInt32 res = (UInt32)NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_ACTION_BUTTON_CLICKED, (void*)((UInt32)id << 16));
        return res == 1;
    }

    public virtual unsafe void OnActionEncryptionMethodChange(ActionPaneButtonID id, Int32 state)
    {
        // The state is cut to 16 bits before packing, so 70000 arrives as 4464 and -1 as 0xFFFF.
        // The packed value goes out under the button-clicked command.
        UInt32 wparam = (UInt32)((((UInt32)id) << 16) | ((UInt16)state));
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_ACTION_BUTTON_CLICKED, (void*)wparam);
    }

    public virtual unsafe Int32 OnActionEncryptionMethodEnable()
    {
        // Returns the host's raw result without interpreting it.
        return NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_ACTION_ENCRYPTION_METHOD_ENABLE, (void*)0);
    }

    public virtual unsafe void OnPaneTabStops(Int32 wparam, Int32 lparam)
    {
        // Both values pass straight through, so the caller supplies the whole wParam, command
        // identifier included.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)wparam, (void*)lparam);
    }

    public virtual unsafe void OnPaneGetOrientation()
    {
        // The host's result is not passed back to the caller.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_PANE_GET_ORIENTATION, (void*)0);
    }

    public virtual unsafe Boolean OnCreateDownloadList()
    {
        // True only for a host result of exactly 1; zero or any other value gives false.
        return NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_CREATE_DOWNLIST, (void*)0) == 1;
    }

    public virtual unsafe void OnPaneUpdateRibbonCloudStates()
    {
        // Sends the get-selection-on-pane command with no payload and ignores the result.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_GETSELONPANE, (void*)0);
    }

    public virtual unsafe void OnPaneUpdateRibbonSMStates()
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_GETSUPPORTSM, (void*)0);
    }

    public virtual unsafe void OnPaneUpdateRibbonIMStates()
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_GETSUPPORTIM, (void*)0);
    }

    public virtual unsafe void OnSetContextView(Boolean isExpand, Boolean disableManageFilePanel)
    {
        UInt32 param_isExpand = isExpand ? 1u : 0u;
        UInt32 param_disableManageFilePanel = disableManageFilePanel ? 1u : 0u;
        // The disable flag goes in the high word and expand in the low word. Both true gives
        // 0x00010001 = 65537, and expand alone gives 1.
        UInt32 wparam = (param_disableManageFilePanel << 16) | param_isExpand;

        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_SWITCH_TO_SMALLPANEL_UI, (void*)wparam);
    }

    public virtual unsafe Boolean OnPaneCheckNotificationRestrictions(Int32 lparam)
    {
        // The caller's value travels unchanged in lParam. The result is true only when the host
        // returns 1.
        return NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_CHECK_NOTIFICATION_RESTRICTIONS, (void*)lparam) == 1;
    }

    /// <summary>
    /// lparam must point to a native download list laid out like the one AllocCloudDownloadList
    /// builds. The GCHandle is read two pointers in and gets list as its target. Nothing is sent.
    /// </summary>
    public virtual unsafe void OnActionConvertFilePaneDownloadList(CloudStoragePicker.DownloadList list, IntPtr lparam)
    {
        byte* list62result = (byte*)lparam.ToPointer();
        // The offset is 8 bytes in a 32-bit process and 16 in a 64-bit one, the same slot
        // AllocCloudDownloadList's object uses.
        IntPtr* ptr = (IntPtr*)(list62result + 2 * sizeof(IntPtr));
        // The slot must hold a live handle value; FromIntPtr throws on zero.
        GCHandle handle = GCHandle.FromIntPtr(*ptr);
        handle.Target = list;
    }

    public virtual unsafe void OnActionLockQuavoTor(Boolean isLock)
    {
        UInt32 flag = isLock ? 1u : 0u;
        // Lock and unlock share one command and differ only in the 1 or 0 in lParam.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_LOCK_QUAVOTOR, (void*)flag);
    }

    public virtual unsafe void OnActionGetNoftification()
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_GET_NOTIFICATION, (void*)0);
    }

    public virtual unsafe void OnUndoExecute(Boolean canUndo)
    {
        UInt32 flag = canUndo ? 1u : 0u;
        // The command is the same whether undo is allowed or not; only the 1 or 0 in lParam
        // differs.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_UNDO_EXECUTE, (void*)flag);
    }

    public virtual unsafe void OnActionPreviewButton(Boolean expand)
    {
        UInt32 flag = expand ? 1u : 0u;
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_ACTION_PREVIEW_BUTTON, (void*)flag);
    }

    public virtual unsafe void OnFilePaneSortColumnExecute(Int32 sortColumn)
    {
        // The column value is passed in lParam without a range check.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_FILEPANE_SORT_COLUMN, (void*)sortColumn);
    }

    public virtual unsafe void OnFilePaneSetViewExecute(Int32 viewProperty)
    {
        // The view value is passed in lParam as given.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_FILEPANE_SET_VIEW, (void*)viewProperty);
    }

    public virtual unsafe void OnFilePaneSortAscendingExecute()
    {
        // Ascending and descending share one command and differ only in lParam, 1 here and 0 in
        // the descending method.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_FILEPANE_ASCENDING, (void*)1);
    }

    public virtual unsafe void OnFilePaneSortyDescendingExecute()
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_FILEPANE_ASCENDING, (void*)0);
    }

    public virtual unsafe void OnFilePaneTransform(Int32 spid)
    {
        // Any other spid sends nothing. The accepted value goes into the high word of wParam, so
        // spid 42 gives (42 << 16) | 12042 = 2764554.
        if (spid == 42 || spid == 3)
        {
            Int32 wparam = spid;
            NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (((UInt32)(UInt16)wparam) << 16) | (UInt32)PickerCommandID.CPMSG_FILEPANE_TRANSFORM, (void*)0);
        }
    }

    public virtual unsafe Boolean ValidateQuavoTorVersionForPreview()
    {
        int res = NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_VALIDATE_QUAVOTOR_VERSION_FOR_PREVIEW, (void*)0);
        // True only when the host returns exactly 1.
        return res == 1;
    }

    public virtual unsafe void SetScrollbarShowOrHidden(Boolean isShow)
    {
        // Visibility travels as 1 or 0 in lParam.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_PREVIEW_SET_SCROLLBAR_VISIBILITY, (void*)(isShow ? 1 : 0));
    }

    public virtual unsafe void OnActionPanePreviewSelectChange(Boolean next)
    {
        UInt32 flag = next ? 1u : 0u;
        // Posted rather than sent, so this returns before the host handles it. The payload is a
        // plain integer, so nothing has to outlive the call.
        NativeMethods.PostMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_ACTION_PREVIEW_CHANGE, (void*)flag);
    }

    public virtual unsafe void OnFilePaneMoreFMOptions()
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_FILEPANE_MORE_FM_OPTIONS, (void*)0);
    }

    public virtual unsafe void OnZipAndShareExecute()
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_CLOUD_FILES_ON_CLIPBOARD_ZIP_AND_SHARE, (void*)0);
    }

    public virtual unsafe int CheckShareCloudLinkMethods()
    {
        // The host's result comes back as an integer with no interpretation here.
        return NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_SHARE_CLOUD_CHECK_METHODS, (void*)0);
    }

    public virtual unsafe void ShareCloudLinkToEmail()
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_SHARE_CLOUD_LINK_EMAIL, (void*)0);
    }

    public virtual unsafe void ShareCloudLinkToIM()
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_SHARE_CLOUD_LINK_IM, (void*)0);
    }

    public virtual unsafe void ShareCloudLinkToSM()
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_SHARE_CLOUD_LINK_SM, (void*)0);
    }

    public virtual unsafe void ShareCloudLinkToClipboard()
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_SHARE_CLOUD_LINK_CLIPBOARD, (void*)0);
    }

    public virtual unsafe void OnAccountChanges()
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_ACCOUNT_CHANGED, (void*)0);
    }

    public virtual unsafe void ReplaceFilesWithZippedFiles(Boolean isReplaceZipsWithFileContent)
    {
        // The flag becomes 1 or 0 in lParam under the replace-files command.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_FILEPANE_REPLACE_FILES_WITH_ENCRYPTED_FILES, (void*)(isReplaceZipsWithFileContent ? 1 : 0));
    }

    public virtual unsafe Boolean ShowSharedFilesDialog()
    {
        // Unlike the other Boolean results here, this one is true when the host returns 0.
        return NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_SHOW_SHARED_FILES_DIALOG, (void*)0) == 0;
    }

    #endregion
}
