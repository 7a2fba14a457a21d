/*
 * Mirrors the V215 bridge for the V220 interface: each callback becomes a WM_COMMAND message to
 * the one host window stored at construction, with the same command identifiers and the same
 * wParam and lParam packing. The transform callback accepts two more values than in V215. Two
 * extra callbacks report the unzip-to-folder button state and, through a posted message, the end
 * of loading. Download lists are allocated as before, but OnFilePaneAddButton adds one
 * pointer-size to the address it sends, and OnActionConvertFilePaneDownloadList subtracts it again
 * before reading the GCHandle slot.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using CloudStoragePicker;
using CloudStoragePicker.V220.WPFUI;

using size_t = System.UIntPtr;
using HWND = System.IntPtr;
using WPARAM = System.UIntPtr;
using LRESULT = System.IntPtr;
using LPARAM = System.IntPtr;
using WXFDownloadList = System.IntPtr;
using DownloadListBytes = System.IntPtr;
using System.Runtime.InteropServices;


#region "IWpfCallbackV220 Implementation"
/// <summary>
/// Same host message protocol as WpfCallbackV215. The difference is that download-list pointers
/// handed to the host point one pointer into the native object.
/// </summary>
internal partial class WpfCallbackV220 : IWpfCallback
{
    /// <summary>
    /// The only state an instance holds. Set in the constructor and used by every method as the
    /// message target.
    /// </summary>
    private HWND parent_;

    /// <summary>
    /// Stores the handle as given, with no check.
    /// </summary>
    public unsafe WpfCallbackV220(HWND parent)
    {
        parent_ = parent;
    }

    /// <summary>
    /// Allocates a native download list block with the same C++ runtime operator new and runs the V220 native
    /// constructor. If the constructor throws, the raw memory is released in finally, and a failed
    /// allocation returns null.
    /// </summary>
    private static unsafe byte* AllocCloudDownloadList()
    {
        void* memory = NativeMethods.operator_new((UInt32)sizeof(EldaRex.CloudDownloadList));
        byte* cdlist = null;
        Boolean constructed = false;
        try
        {
            // A null block skips construction and leaves cdlist null.
            if (memory != null)
            {
                // Calls the V220 native constructor. The block size still comes from
                // EldaRex.CloudDownloadList, so both versions allocate the same amount.
                cdlist = (byte*)NativeMethods.ConstructCloudDownloadListV220(memory);
            }
            // Also set when memory is null, so operator_delete never receives null.
            constructed = true;
        }
        finally
        {
            // Reached with constructed false only when the constructor threw. The block is freed
            // and the exception propagates.
            if (!constructed)
            {
                NativeMethods.operator_delete(memory);
            }
        }
        return cdlist;
    }

    public virtual unsafe void OnFilePaneAddButton(MenuItemOperation operation, CloudStoragePicker.DownloadList list)
    {
        byte* cdlist = AllocCloudDownloadList();
        // The host receives the address one pointer past the object start. Null stays null instead
        // of becoming a small address.
        byte* wxf = cdlist == null ? null : cdlist + sizeof(IntPtr);
        // Steps back to the object start, so the handle below is read two pointers into the full
        // object.
        byte* downlist = wxf == null ? null : wxf - sizeof(IntPtr);
        // In a 32-bit process with cdlist at address A, wxf is A+4, downlist is A again, and the
        // handle slot is at A+8, the same slot V215 reads.
        GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)(downlist + 2 * sizeof(IntPtr)));
        // Set before the synchronous send, so the managed list is already in place while the host
        // handles the message.
        handle.Target = list;
        // Sends wxf, not the object start. The host's handler expects the interior pointer that
        // begins one pointer in.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND,
            ((((UInt32)operation) << 16) | ((UInt32)PickerCommandID.CPMSG_FILEPANE_ADD_BUTTON)), wxf);
    }

    public virtual unsafe void OnFilePaneMaximizeButton(Boolean expand)
    {
        // The Boolean goes into lParam as 1 or 0.
        UInt32 flag = (expand ? 1u : 0);
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_FILEPANE_MAXIMIZE_BUTTON, (void*)flag);
    }

    public virtual unsafe void OnFilePaneDivideWidth(Boolean divide)
    {
        UInt32 flag = (divide ? 1u : 0);
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_FILEPANE_DIVIDE_HALF, (void*)flag);
    }

    public virtual unsafe void OnFilePaneSelectionChanged(Int32 selectedItemsCount)
    {
        // The count is sent as given, without a range check.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_FILEPANE_SEL_CHANGED, (void*)selectedItemsCount);
    }

    public virtual unsafe void OnActionButtonStateChange(ActionPaneButtonID id, Boolean state)
    {
        UInt32 state_flag = (state ? 1u : 0);
        // Id in the high word, state in the low word; id 3 with state false gives 0x00030000.
        UInt32 wparam = (UInt32)((((UInt32)id) << 16) | state_flag);
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_ACTION_BUTTON_CHANGE, (void*)wparam);
    }

    public virtual unsafe void PreviewHandlerPath(PreviewData previewData)
    {
        // A null preview still sends the command, with lParam 0.
        if (previewData == null)
        {
            NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_PREVIEW_HANDLER_PATH, (void*)0);
        }
        else
        {
            // The buffer size comes from the marshaled layout, not the managed object size.
            IntPtr previewDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(previewData));
            Marshal.StructureToPtr((object)previewData, previewDataPtr, false);
            NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_PREVIEW_HANDLER_PATH, (void*)previewDataPtr);
            // Runs only after SendMessageW returns, so the host gets a valid buffer for the whole
            // call. Field memory is released before the buffer itself is freed.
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
        // A null saveData sends nothing, unlike a null preview.
        if (saveData != null)
        {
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
        // lParam is the id shifted into the high word; id 2 gives 131072.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_ACTION_BUTTON_CLICKED, (void*)((UInt32)id << 16));
    }

    public virtual unsafe Boolean OnOptionButtonClick(ActionPaneButtonID id)
    {
        // Same message as OnActionButtonClick; true only for a host result of 1.
        UInt32 res = (UInt32)NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_ACTION_BUTTON_CLICKED, (void*)((UInt32)id << 16));
        return res == 1;
    }

    public virtual unsafe void OnActionEncryptionMethodChange(ActionPaneButtonID id, Int32 state)
    {
        // The 16-bit cast keeps only the low word of state, so it cannot spill into the id bits.
        UInt32 wparam = (UInt32)((((UInt32)id) << 16) | ((UInt16)state));
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_ACTION_BUTTON_CLICKED, (void*)wparam);
    }

    public virtual unsafe Int32 OnActionEncryptionMethodEnable()
    {
        // The host's integer result is returned unchanged.
        return NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_ACTION_ENCRYPTION_METHOD_ENABLE, (void*)0);
    }

    public virtual unsafe void OnPaneTabStops(Int32 wparam, Int32 lparam)
    {
        // The caller supplies the whole wParam, including the command identifier.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)wparam, (void*)lparam);
    }

    public virtual unsafe void OnPaneGetOrientation()
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_PANE_GET_ORIENTATION, (void*)0);
    }

    public virtual unsafe Boolean OnCreateDownloadList()
    {
        // True only when the host returns exactly 1.
        return NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_CREATE_DOWNLIST, (void*)0) == 1;
    }

    public virtual unsafe void OnPaneUpdateRibbonCloudStates()
    {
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
        // Disable flag high, expand low: disable alone gives 0x00010000 = 65536.
        UInt32 wparam = (param_disableManageFilePanel << 16) | param_isExpand;

        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_SWITCH_TO_SMALLPANEL_UI, (void*)wparam);
    }

    public virtual unsafe Boolean OnPaneCheckNotificationRestrictions(Int32 lparam)
    {
        // The caller's value is passed unchanged; true only for a result of 1.
        return NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_CHECK_NOTIFICATION_RESTRICTIONS, (void*)lparam) == 1;
    }

    /// <summary>
    /// The host passes the interior pointer one pointer in, so this steps back one pointer to the
    /// object start before reading the handle two pointers in. That mirrors the adjustment in
    /// OnFilePaneAddButton.
    /// </summary>
    public virtual unsafe void OnActionConvertFilePaneDownloadList(CloudStoragePicker.DownloadList list, IntPtr lparam)
    {
        void* list62result = lparam.ToPointer();
        // A null lparam stays null instead of being moved back one pointer.
        void* downlistptr = list62result == null ? null : (byte*)list62result - sizeof(IntPtr);
        // For lparam = A+4 in a 32-bit process, downlistptr is A and the slot is read at A+8.
        IntPtr* ptr = (IntPtr*)((byte*)downlistptr + 2 * sizeof(IntPtr));
        // FromIntPtr throws if the slot holds zero.
        GCHandle handle = GCHandle.FromIntPtr(*ptr);
        handle.Target = list;
    }

    public virtual unsafe void OnActionLockQuavoTor(Boolean isLock)
    {
        UInt32 flag = isLock ? 1u : 0u;
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_LOCK_QUAVOTOR, (void*)flag);
    }

    public virtual unsafe void OnActionGetNoftification()
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_GET_NOTIFICATION, (void*)0);
    }

    public virtual unsafe void OnUndoExecute(Boolean canUndo)
    {
        UInt32 flag = canUndo ? 1u : 0u;
        // Allowed and not-allowed undo share one command; only the 1 or 0 differs.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_UNDO_EXECUTE, (void*)flag);
    }

    public virtual unsafe void OnActionPreviewButton(Boolean expand)
    {
        UInt32 flag = expand ? 1u : 0u;
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_ACTION_PREVIEW_BUTTON, (void*)flag);
    }

    public virtual unsafe void OnFilePaneSortColumnExecute(Int32 sortColumn)
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_FILEPANE_SORT_COLUMN, (void*)sortColumn);
    }

    public virtual unsafe void OnFilePaneSetViewExecute(Int32 viewProperty)
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_FILEPANE_SET_VIEW, (void*)viewProperty);
    }

    public virtual unsafe void OnFilePaneSortAscendingExecute()
    {
        // Ascending sends 1 and descending sends 0 under the same command.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_FILEPANE_ASCENDING, (void*)1);
    }

    public virtual unsafe void OnFilePaneSortyDescendingExecute()
    {
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_FILEPANE_ASCENDING, (void*)0);
    }

    public virtual unsafe void OnFilePaneTransform(Int32 spid)
    {
        // Accepts four spid values. Any other sends nothing.
        switch (spid) {
        case 42:
        case 3:
        case 50:
        case 51:
            // -------------------------------------------------------------------------------------------------
            // Convert wparam from integer to word size, and left shift by 16 bits to use only the high word size of wparam.
            // -------------------------------------------------------------------------------------------------
            UInt32 wparam = (UInt16)spid;
            // For spid 50, wParam is (50 << 16) | 12042 = 3288842.
            NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (wparam << 16) | (UInt32)PickerCommandID.CPMSG_FILEPANE_TRANSFORM, (void*)0);
            break;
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
        // Visibility goes in lParam as 1 or 0.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_PREVIEW_SET_SCROLLBAR_VISIBILITY, (void*)(isShow ? 1 : 0));
    }

    public virtual unsafe void OnActionPanePreviewSelectChange(Boolean next)
    {
        UInt32 flag = next ? 1u : 0u;
        // Posted, so this returns before the host reacts. The 1 or 0 payload needs nothing kept
        // alive.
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
        // The raw host result is handed back.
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
        // The flag becomes 1 or 0 in lParam.
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_FILEPANE_REPLACE_FILES_WITH_ENCRYPTED_FILES, (void*)(isReplaceZipsWithFileContent ? 1 : 0));
    }

    public virtual unsafe Boolean ShowSharedFilesDialog()
    {
        // True when the host returns 0, the reverse of the other Boolean results.
        return NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_SHOW_SHARED_FILES_DIALOG, (void*)0) == 0;
    }

    public virtual unsafe void SetZipPaneUnzipToFolder(Boolean isShowUnzipToFolder)
    {
        // The UInt16 cast leaves 1 or 0 unchanged, and the value goes into lParam.
        UInt32 wparam = (UInt16)(isShowUnzipToFolder ? 1 : 0);
        NativeMethods.SendMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_ZIP_PANE_UNZIP_TO_FOLDER_BUTTON, (void*)wparam);
    }

    public virtual unsafe void ActionLoadComplete()
    {
        // Posted, so this returns before the host processes the completion. lParam is 0 and wParam
        // carries only the command.
        NativeMethods.PostMessageW(parent_.ToPointer(), NativeMethods.WM_COMMAND, (UInt32)PickerCommandID.CPMSG_ACTION_COMPLETE, (void*)0);
    }
}
#endregion
