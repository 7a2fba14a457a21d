/*
 * Forwards events from the WPF cloud-storage picker UI to a native parent window, turning most
 * IWpfCallback methods into a Win32 WM_COMMAND message that is sent or posted to the handle given
 * to the constructor. The low word of wParam carries a command ID from ActionCategotyType. The
 * argument rides in the high word or in lParam, as a flag, a count, packed bit fields or a
 * pointer. Preview and save data are marshalled into a temporary unmanaged buffer that lives only
 * for the synchronous send, and DownloadList objects are attached through a GCHandle inside a
 * natively allocated block whose address is passed instead. Boolean queries read the window
 * procedure's reply, some treating 1 as true and others 0.
 */
using System;
using System.Runtime.InteropServices;
using CloudStoragePicker;
using Microsoft.VisualC;

internal partial class WpfCallbackV225 : CloudStoragePicker.V225.WPFUI.IWpfCallback
{
    /// <summary>
    /// Standard Win32 message ID. By its convention the low word of wParam holds the command
    /// identifier and the high word a notification code, and every packing in this class relies on
    /// that split.
    /// </summary>
    private const uint WM_COMMAND = 0x0111;

    /// <summary>
    /// Command identifiers placed in the low word of wParam. Each must stay at or below 0xFFFF,
    /// because several methods OR a shifted value into the high word and a larger ID would spill
    /// into it; the current maximum, 12142, fits.
    /// </summary>
    private enum ActionCategotyType : uint
    {
        MaufPreview_Path = 9896,
        MaufPreview_GetNotification = 9898,
        MaufPane_PaneUpdateRibbonCloudStates = 9923,
        MaufPane_Orientation = 9924,
        MaufAction_EncryptMethodGetDefault = 9938,
        MaufFilePane_MaximizeButton = 9942,
        MaufFilePane = 9943,
        MaufFilePane_DivideWidth = 9946,
        MaufFilePane_SelectionChanged = 9954,
        MaufPane_CreateDownloadList = 9956,
        MaufPane_PaneUpdateRibbonSMStates = 9960,
        MaufPane_PaneUpdateRibbonIMStates = 9961,
        MaufAction_LockQuavoTor = 9966,
        MaufPane_CheckNotificationRestrictions = 9969,
        MaufAction_ButtonStateChange = 9971,
        MaufAction_ButtonClick = 9973,
        MaufPane_SetContextView = 9978,
        MaufAction_UndoExecute = 12002,
        MaufFilePane_SortColumn = 12017,
        MaufFilePane_SortAscending = 12019,
        MaufFilePane_SetView = 12036,
        MaufPane_PaneSelectedPreview = 12039,
        MaufFilePane_Transform = 12042,
        MaufPane_MoreFMOptions = 12043,
        MaufFilePane_ReplaceFilesWithZippedFiles = 12045,
        MaufPreview_ShowSharedFilesDialog = 12050,
        MaufPane_IsDeletionScheduleEntry = 12051,
        MaufFilePane_HideButton = 12052,
        MaufPane_ActionLoadComplete = 12083,
        MaufPane_OnAccountChanges = 12087,
        MaufPane_SetScrollbarShowOrHidden = 12089,
        MaufPreview_ValidateQuavoTorVersionForPreview = 12091,
        MaufPreview_IgnoreChanges = 12093,
        MaufPreview_ActionPaneOpen = 12094,
        MaufPreview_SaveChanges = 12095,
        MaufPreview_PreparePreviewFullData = 12096,
        MaufPreview_ActionPreviewButton = 12098,
        MaufPane_ZipAndShare = 12100,
        MaufPane_CheckShareCloudLinkMethods = 12101,
        MaufPane_ShareLinkToEmail = 12102,
        MaufPane_ShareLinkToIM = 12103,
        MaufPane_ShareLinkToSM = 12104,
        MaufPane_ShareLinkToClipboard = 12105,
        MaufPane_ShareLinkToWC = 12106,
        MaufPane_CheckShareWindowsCharmsSupport = 12107,
        MaufAction_HideButton = 12108,
        MaufPreview_ExpandPreviewButton = 12110,
        MaufFilePane_AddScheduleDeletion = 12120,
        MaufFilePane_ChangeScheduleDeletion = 12121,
        MaufPane_IsScheduleDeletionSupport = 12122,
        MaufPane_RemoveDeletionScheduleEntry = 12123,
        MaufPane_UpdateDeletionScheduleEntry = 12124,
        MaufPane_UnzipToFolder = 12140,
        MaufPane_SetManageFilesOptions = 12142,
    }

    /// <summary>
    /// Two SendMessageW overloads bind the same export. The int form carries flags and counts, and
    /// the void* form carries addresses of buffers or blocks that the receiver reads during the
    /// call.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern unsafe int SendMessageW(HWND__* hWnd, uint msg, uint wParam, int lParam);
    [DllImport("user32.dll")]
    private static extern unsafe int SendMessageW(HWND__* hWnd, uint msg, uint wParam, void* lParam);
    /// <summary>
    /// PostMessageW queues the message and returns at once without a reply, so it is only used here
    /// with integer lParams that need no buffer kept alive.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern unsafe int PostMessageW(HWND__* hWnd, uint msg, uint wParam, int lParam);

    /// <summary>
    /// Target window for every message. It is stored once by the constructor and never changed, so
    /// it must remain valid for the object's lifetime.
    /// </summary>
    private unsafe HWND__* parent_;
    public unsafe WpfCallbackV225(HWND__ *parent)
    {
        this.parent_ = parent;
    }

    //IWpfCallback
    public unsafe virtual void OnFilePaneAddButton(CloudStoragePicker.V225.WPFUI.MenuItemOperation operation,
                                              DownloadList list)
    {
        // Three pointer-sized slots are allocated; the code then reads a handle two pointers in and
        // hands out the address one pointer in, so the layout from Construct must match this shape.
        EldaRex.CloudDownloadList* data = (EldaRex.CloudDownloadList*)Module1.@new((uint)sizeof(EldaRex.CloudDownloadList));
        // Construct runs only when the allocation returned a non-null block; otherwise data stays
        // null.
        data = data != null ? EldaRex.CloudDownloadList.Construct(data) : null;

        // The host receives the address one pointer into the block rather than its start. For
        // example, if data is at 0x1000 a 32-bit host is given 0x1004.
        EldaRex.WXFDownloadList4* wxfdownloadLst = data != null ? (EldaRex.WXFDownloadList4*)((byte*)data + sizeof(IntPtr)) : null;
        // Stepping back one pointer undoes the offset above, so dataPtr equals data. When data is
        // null this stays null, and the read below then dereferences a small address.
        byte* dataPtr = wxfdownloadLst != null ? (byte*)wxfdownloadLst - sizeof(IntPtr) : null;
        // The slot two pointers in is taken as a GCHandle that Construct is expected to have allocated.
        // Setting Target reuses that handle instead of allocating a second one, so the native side
        // keeps its own reference.
        GCHandle dataHLst = (GCHandle)(*(IntPtr*)(dataPtr + 2 * sizeof(IntPtr)));
        dataHLst.Target = list;

        // The high word of wParam carries the menu operation and the low word the MaufFilePane ID.
        // For example, operation 2 gives 0x00020000 | 0x26D7 = 0x000226D7. The block and its
        // handle are not released here after the send returns.
        SendMessageW(parent_, WM_COMMAND, (uint)(int)operation << 16 | (uint)ActionCategotyType.MaufFilePane, wxfdownloadLst);
    }

    public unsafe virtual void OnFilePaneMaximizeButton(bool expand)
    {
        // Boolean arguments are sent as lParam 1 or 0, and the other single-flag methods below use
        // the same convention.
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufFilePane_MaximizeButton, expand ? 1 : 0);
    }
    public unsafe virtual void OnFilePaneHideButton()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufFilePane_HideButton, 0);
    }
    public unsafe virtual void OnFilePaneDivideWidth(bool divide)
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufFilePane_DivideWidth, divide ? 1 : 0);
    }
    public unsafe virtual void OnFilePaneSelectionChanged(int selectedItemsCount)
    {
        // The count goes straight into lParam with no packing, so the host sees the raw value,
        // including zero when nothing is selected.
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufFilePane_SelectionChanged, selectedItemsCount);
    }
    public unsafe virtual void OnActionButtonStateChange(CloudStoragePicker.V225.WPFUI.ActionPaneButtonID id, bool state)
    {
        // The button ID is shifted into the high 16 bits of lParam and the state flag fills bit 0.
        // For example, id 5 with state true gives 0x00050001, or 327681.
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufAction_ButtonStateChange, (int)((uint)(int)id << 16 | (state ? 1u : 0u)));
    }
    public unsafe virtual void PreviewHandlerPath(CloudStoragePicker.V225.WPFUI.PreviewData previewData)
    {
        // A null preview is still reported, as lParam 0. Compare OnSavePreviewChanges, which sends
        // nothing for null.
        if (previewData == null)
        {
            SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPreview_Path, 0);
        }
        else
        {
            IntPtr nativeData;
            IntPtr ptrImageHWND = Marshal.AllocHGlobal(Marshal.SizeOf(previewData));
            nativeData = ptrImageHWND;
            // Passing false tells the marshaller the buffer holds no earlier structure to free,
            // which fits a block just returned by AllocHGlobal.
            Marshal.StructureToPtr(previewData, ptrImageHWND, false);
            void* IparamPreviewData = nativeData.ToPointer();
            // SendMessageW returns only after the window procedure has handled the message, so the
            // buffer is still valid while the host reads it. The host must copy anything it needs
            // before returning, because the buffer is freed right after.
            SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPreview_Path, IparamPreviewData);

            // DestroyStructure releases memory the marshaller allocated for fields such as
            // strings. It must come before FreeHGlobal, since it reads those field pointers out of
            // the buffer that is about to be freed.
            Marshal.DestroyStructure(nativeData, previewData.GetType());
            Marshal.FreeHGlobal(nativeData);
        }
    }
    public unsafe virtual void OnPreparePreviewFullData()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPreview_PreparePreviewFullData, 0);
    }

    public unsafe virtual void OnSavePreviewChanges(CloudStoragePicker.V225.WPFUI.PreviewSaveData saveData)
    {
        // When saveData is null, no message is sent at all.
        if (null != saveData)
        {
            IntPtr nativeData;
            IntPtr ptrImageHWND = Marshal.AllocHGlobal(Marshal.SizeOf(saveData));
            nativeData = ptrImageHWND;
            Marshal.StructureToPtr(saveData, ptrImageHWND, false);
            void* IparamSave = nativeData.ToPointer();
            SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPreview_SaveChanges, IparamSave);

            Marshal.DestroyStructure(nativeData, saveData.GetType());
            Marshal.FreeHGlobal(nativeData);
        }
    }

    public unsafe virtual void OnIgnorePreviewChanges()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPreview_IgnoreChanges, 0);
    }

    public unsafe virtual void OnActionPaneOpen()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPreview_ActionPaneOpen, 0);
    }
    public unsafe virtual void OnActionButtonClick(CloudStoragePicker.V225.WPFUI.ActionPaneButtonID id)
    {
        // The ID sits in the high word of lParam and the low word is left 0, so the click carries
        // no state bits.
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufAction_ButtonClick, (int)((uint)(int)id << 16));
    }
    public unsafe virtual bool OnOptionButtonClick(CloudStoragePicker.V225.WPFUI.ActionPaneButtonID id)
    {
        // Sends the same command and lParam layout as OnActionButtonClick, but reports whether the
        // host returned exactly 1. Any other reply, including 0 or -1, yields false.
        return SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufAction_ButtonClick, (int)((uint)(int)id << 16)) == 1;
    }
    public unsafe virtual void OnActionEncryptionMethodChange(CloudStoragePicker.V225.WPFUI.ActionPaneButtonID id, int state)
    {
        // Reuses the ButtonClick command with state in the low 16 bits. state must lie in
        // 0..0xFFFF, because the OR would otherwise set bits of the ID field; a negative state
        // sets all the high bits.
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufAction_ButtonClick, (int)((uint)(int)id << 16 | (uint)state));
    }
    public unsafe virtual int OnActionEncryptionMethodEnable()
    {
        // The host's reply is returned unchanged as an int.
        return SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufAction_EncryptMethodGetDefault, 0);
    }
    public unsafe virtual void OnPaneTabStops(int wparam, int lparam)
    {
        // Both arguments are forwarded raw. The caller supplies the whole wParam, command ID
        // included, so no ActionCategotyType value is involved.
        SendMessageW(parent_, WM_COMMAND, (uint)wparam, lparam);
    }
    public unsafe virtual void OnPaneGetOrientation()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_Orientation, 0);
    }
    public unsafe virtual bool OnCreateDownloadList()
    {
        // Returns true only when the host replies exactly 1.
        return SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_CreateDownloadList, 0) == 1;
    }
    public unsafe virtual void OnPaneUpdateRibbonCloudStates()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_PaneUpdateRibbonCloudStates, 0);
    }
    public unsafe virtual void OnPaneUpdateRibbonSMStates()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_PaneUpdateRibbonSMStates, 0);
    }
    public unsafe virtual void OnPaneUpdateRibbonIMStates()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_PaneUpdateRibbonIMStates, 0);
    }
    public unsafe virtual void OnSetContextView(bool isExpand, bool disableManageFilePanel)
    {
        // Packs two flags, disableManageFilePanel in bit 16 and isExpand in bit 0. Both true gives
        // 0x00010001 (65537), and only isExpand gives 1.
        UInt32 value = ((disableManageFilePanel ? 1u : 0u) << 16 | (isExpand ? 1u : 0u));
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_SetContextView, (int)value);
    }
    public unsafe virtual bool OnPaneCheckNotificationRestrictions(int lparam)
    {
        // lparam is passed through unchanged, and the reply is compared with 1.
        return SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_CheckNotificationRestrictions, lparam) == 1;
    }
    public unsafe virtual void OnActionConvertFilePaneDownloadList(DownloadList list, IntPtr lparam)
    {
        // lparam is a pointer the host made earlier, already one pointer into its block. Stepping
        // back one pointer gets back to the base, and the handle is two pointers past it. A zero
        // lparam gives null, and the read that follows then dereferences a small address.
        byte* wxftDownload = lparam != IntPtr.Zero ? (byte*)lparam.ToPointer() - sizeof(IntPtr) : null;
        GCHandle itemDatdownloadListHWND = (GCHandle)(*(IntPtr*)(wxftDownload + 2 * sizeof(IntPtr)));
        // No message is sent here. The host's existing handle now refers to list, replacing
        // whatever object it held, so any later read through that handle sees list.
        itemDatdownloadListHWND.Target = list;
    }
    public unsafe virtual void OnActionLockQuavoTor(bool isLock)
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufAction_LockQuavoTor, isLock ? 1 : 0);
    }
    public unsafe virtual void OnActionGetNoftification()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPreview_GetNotification, 0);
    }
    public unsafe virtual void OnActionPaneHideButton()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufAction_HideButton, 0);
    }
    public unsafe virtual void OnUndoExecute(bool canUndo)
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufAction_UndoExecute, canUndo ? 1 : 0);
    }
    public unsafe virtual void OnActionPreviewButton(bool expand)
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPreview_ActionPreviewButton, expand ? 1 : 0);
    }
    public unsafe virtual void OnExpandPreviewButton(bool expand)
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPreview_ExpandPreviewButton, expand ? 1 : 0);
    }
    public unsafe virtual void OnFilePaneSortColumnExecute(int sortColumn)
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufFilePane_SortColumn, sortColumn);
    }
    public unsafe virtual void OnFilePaneSetViewExecute(int viewProperty)
    {
        // viewProperty passes through as lParam unchanged.
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufFilePane_SetView, viewProperty);
    }
    public unsafe virtual void OnFilePaneSortAscendingExecute()
    {
        // Ascending and descending share one command ID. lParam 1 selects ascending and 0
        // descending, as in OnFilePaneSortyDescendingExecute below.
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufFilePane_SortAscending, 1);
    }
    public unsafe virtual void OnFilePaneSortyDescendingExecute()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufFilePane_SortAscending, 0);
    }
    public unsafe virtual void OnFilePaneTransform(int spid)
    {
        // Only the four listed spid values reach the host; any other value returns without sending
        // a message.
        switch (spid)
        {
            case 42:
            case 3:
            case 50:
            case 51:
                // spid goes into the high word beside the Transform ID in the low word, with
                // lParam 0. For example, spid 42 gives 0x002A0000 | 0x2F0A = 0x002A2F0A.
                SendMessageW(parent_, WM_COMMAND, ((uint)spid << 16) | (uint)ActionCategotyType.MaufFilePane_Transform, 0);
                break;
            default:
                break;
        }

    }
    public unsafe virtual bool ValidateQuavoTorVersionForPreview()
    {
        return SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPreview_ValidateQuavoTorVersionForPreview, 0) == 1;
    }
    public unsafe virtual void SetScrollbarShowOrHidden(bool isShow)
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_SetScrollbarShowOrHidden, isShow ? 1 : 0);
    }
    public unsafe virtual void OnActionPanePreviewSelectChange(bool next)
    {
        // Posted rather than sent, so this returns before the host acts on it and no reply is
        // read. lParam is 1 when next is true and 0 otherwise.
        PostMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_PaneSelectedPreview, next ? 1 : 0);
    }
    public unsafe virtual void OnFilePaneMoreFMOptions()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_MoreFMOptions, 0);
    }
    public unsafe virtual void OnZipAndShareExecute()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_ZipAndShare, 0);
    }
    public unsafe virtual int CheckShareCloudLinkMethods()
    {
        // Returns the host's reply unchanged, unlike the boolean checks around it.
        return SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_CheckShareCloudLinkMethods, 0);
    }
    public unsafe virtual bool CheckShareWindowsCharmsSupport()
    {
        // Here a reply of 0 means supported. This differs from the "== 1" checks used elsewhere.
        return SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_CheckShareWindowsCharmsSupport, 0) == 0;
    }
    public unsafe virtual void ShareCloudLinkToEmail()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_ShareLinkToEmail, 0);
    }
    public unsafe virtual void ShareCloudLinkToIM()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_ShareLinkToIM, 0);
    }
    public unsafe virtual void ShareCloudLinkToSM()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_ShareLinkToSM, 0);
    }
    public unsafe virtual void ShareCloudLinkToWC()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_ShareLinkToWC, 0);
    }
    public unsafe virtual void ShareCloudLinkToClipboard()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_ShareLinkToClipboard, 0);
    }
    public unsafe virtual void OnAddChangeScheduleDeletionExecute(DownloadList list, bool isAdd)
    {
        // Builds the same three-slot block as OnFilePaneAddButton and attaches list through the
        // handle in its third slot before the send.
        EldaRex.CloudDownloadList* data = (EldaRex.CloudDownloadList*)Module1.@new((uint)sizeof(EldaRex.CloudDownloadList));
        data = data != null ? EldaRex.CloudDownloadList.Construct(data) : null;

        EldaRex.WXFDownloadList4* wxfdownloadLst = data != null ? (EldaRex.WXFDownloadList4*)((byte*)data + sizeof(IntPtr)) : null;
        byte* dataPtr = wxfdownloadLst != null ? (byte*)wxfdownloadLst - sizeof(IntPtr) : null;
        GCHandle dataHLst = (GCHandle)(*(IntPtr*)(dataPtr + 2 * sizeof(IntPtr)));
        dataHLst.Target = list;

        // isAdd only picks the command ID; the same block pointer is sent either way.
        if (isAdd)
            SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufFilePane_AddScheduleDeletion, wxfdownloadLst);
        else
            SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufFilePane_ChangeScheduleDeletion, wxfdownloadLst);
    }
    public unsafe virtual bool IsScheduleDeletionSupport()
    {
        // As with CheckShareWindowsCharmsSupport, a reply of 0 maps to true and any other reply to
        // false.
        return SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_IsScheduleDeletionSupport, 0) == 0;
    }
    public unsafe virtual void OnAccountChanges()
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_OnAccountChanges, 0);
    }
    public unsafe virtual void ReplaceFilesWithZippedFiles(bool isReplaceZipsWithFileContent)
    {
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufFilePane_ReplaceFilesWithZippedFiles, isReplaceZipsWithFileContent ? 1 : 0);
    }
    public unsafe virtual bool ShowSharedFilesDialog()
    {
        // A reply of 0 is reported as true, and any non-zero reply as false.
        return SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPreview_ShowSharedFilesDialog, 0) == 0;
    }
    public unsafe virtual void SetZipPaneUnzipToFolder(bool isShowUnzipToFolder)
    {
        // The ushort cast keeps the value at 0 or 1, which then widens back to int for lParam.
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_UnzipToFolder, (ushort)(isShowUnzipToFolder ? 1 : 0));
    }
    public unsafe virtual void ActionLoadComplete()
    {
        // Posted, so the caller is not blocked by the host's handling and nothing is returned.
        PostMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_ActionLoadComplete, 0);
    }
    public unsafe virtual bool IsDeletionScheduleEntry(DownloadList list)
    {
        // Same block construction as OnFilePaneAddButton. The host can reach list through the
        // handle in the block while handling the send.
        EldaRex.CloudDownloadList* data = (EldaRex.CloudDownloadList*)Module1.@new((uint)sizeof(EldaRex.CloudDownloadList));
        data = data != null ? EldaRex.CloudDownloadList.Construct(data) : null;

        EldaRex.WXFDownloadList4* wxfdownloadLst = data != null ? (EldaRex.WXFDownloadList4*)((byte*)data + sizeof(IntPtr)) : null;
        byte* dataPtr = wxfdownloadLst != null ? (byte*)wxfdownloadLst - sizeof(IntPtr) : null;
        GCHandle dataHLst = (GCHandle)(*(IntPtr*)(dataPtr + 2 * sizeof(IntPtr)));
        dataHLst.Target = list;

        // A zero reply maps to true, which is the opposite of the "== 1" convention used by the
        // other boolean queries.
        return SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_IsDeletionScheduleEntry, wxfdownloadLst) == 0;
    }
    public unsafe virtual bool RemoveDeletionScheduleEntry(DownloadList list)
    {
        // Same block construction and handle assignment as the other DownloadList methods. The
        // result is true when the host replies 0.
        EldaRex.CloudDownloadList* data = (EldaRex.CloudDownloadList*)Module1.@new((uint)sizeof(EldaRex.CloudDownloadList));
        data = data != null ? EldaRex.CloudDownloadList.Construct(data) : null;

        EldaRex.WXFDownloadList4* wxfdownloadLst = data != null ? (EldaRex.WXFDownloadList4*)((byte*)data + sizeof(IntPtr)) : null;
        byte* dataPtr = wxfdownloadLst != null ? (byte*)wxfdownloadLst - sizeof(IntPtr) : null;
        GCHandle dataHLst = (GCHandle)(*(IntPtr*)(dataPtr + 2 * sizeof(IntPtr)));
        dataHLst.Target = list;

        return SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_RemoveDeletionScheduleEntry, wxfdownloadLst) == 0;
    }
    public unsafe virtual bool UpdateDeletionScheduleEntry(DownloadList list)
    {
        // Identical to RemoveDeletionScheduleEntry apart from the command ID sent.
        EldaRex.CloudDownloadList* data = (EldaRex.CloudDownloadList*)Module1.@new((uint)sizeof(EldaRex.CloudDownloadList));
        data = data != null ? EldaRex.CloudDownloadList.Construct(data) : null;

        EldaRex.WXFDownloadList4* wxfdownloadLst = data != null ? (EldaRex.WXFDownloadList4*)((byte*)data + sizeof(IntPtr)) : null;
        byte* dataPtr = wxfdownloadLst != null ? (byte*)wxfdownloadLst - sizeof(IntPtr) : null;
        GCHandle dataHLst = (GCHandle)(*(IntPtr*)(dataPtr + 2 * sizeof(IntPtr)));
        dataHLst.Target = list;

        return SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_UpdateDeletionScheduleEntry, wxfdownloadLst) == 0;
    }

    public unsafe virtual void SetManageFilesOptions(int opts)
    {
        // opts is forwarded unchanged as lParam, and its bit layout is left to the host.
        SendMessageW(parent_, WM_COMMAND, (uint)ActionCategotyType.MaufPane_SetManageFilesOptions, opts);
    }
};
