/*
 * Forwards events from the WPF pane UI to a native parent window as synchronous or posted window
 * messages. Most callbacks send one fixed message number with a command id in the low 16 bits of
 * wParam. Some also put an operation code in the high 16 bits. lParam carries a flag, an integer,
 * a pointer to a marshaled structure, or a pointer into a newly built native download list that
 * has the managed DownloadList attached through a GCHandle. Each method that returns a result
 * reads the handler's return value by its own rule: some treat 0 as true and others treat 1 as
 * true.
 */
using System;
using System.Runtime.InteropServices; // for Marshal
using CloudStoragePicker; // for DownloadList

using CloudStoragePickerPaneUI.WPFUI;

/// <summary>
/// Implements IWpfCallback by turning each call into a message to parent_. The members are virtual,
/// so a subclass can override a single callback and keep the rest.
/// </summary>
internal class WpfCallback : IWpfCallback {

    /// <summary>
    /// The one message number used by every send and post in this class; which command is meant is
    /// told by the SPID constant in wParam.
    /// </summary>
    private const uint WM_SINK_PANECMD = 273;

    /// <summary>
    /// Command ids for the low word of wParam. The largest, 13177, is below 65536, so OR-ing in an
    /// operation code shifted left by 16 never overlaps the id bits.
    /// </summary>
    private const uint SPID_PREV_PATH = 9896;
    private const uint SPID_GETS_NOTF = 9898;
    private const uint SPID_UPDT_CLOD = 9923;
    private const uint SPID_ORIENTATION = 9924;
    private const uint SPID_BUTT_FILE_QCK = 9941;
    private const uint SPID_BUTT_FILE_EXP = 9942;
    private const uint SPID_BUTT_FILE_ADD = 9943;
    private const uint SPID_DIVD_FILE = 9946;
    private const uint SPID_SELC_FILE = 9954;
    private const uint SPID_CREA_DNLD_LIST = 9956;
    private const uint SPID_UPDT_SM = 9960;
    private const uint SPID_UPDT_IM = 9961;
    private const uint SPID_LOCK_WINZ = 9966;
    private const uint SPID_CHEK_NOFT = 9969;
    private const uint SPID_BUTT_ACTN_UNI = 9973;
    private const uint SPID_CONT_VIEW = 9978;
    private const uint SPID_SET_SHARE = 9980;
    private const uint SPID_UNDO_EXST = 12002;
    private const uint SPID_SORT_FLST = 12017;
    private const uint SPID_SORT_FLTA = 12019;
    private const uint SPID_VIEW_FLST = 12036;
    private const uint SPID_CHNG_PSLC = 12039;
    private const uint SPID_TRFM_FLST = 12042;
    private const uint SPID_FILE_MORE = 12043;
    private const uint SPID_REPL_ATTA = 12045;
    private const uint SPID_CHEK_SHAR = 12050;
    private const uint SPID_IDEL_ENTY = 12051;
    private const uint SPID_EXIT_FILE_HID = 12052;
    private const uint SPID_LOAD_FINI = 12082;
    private const uint SPID_ACTN_FINI = 12083;
    private const uint SPID_CHEK_ITEM = 12087;
    private const uint SPID_SBAR_SHOW = 12089;
    private const uint SPID_VLDT_WINZ = 12091;
    private const uint SPID_IGNO_PREV = 12093;
    private const uint SPID_OPEN_ACTN = 12094;
    private const uint SPID_SAVE_PREV = 12095;
    private const uint SPID_PREP_PREV_FULL = 12096;
    private const uint SPID_BUTT_ACTN_PRV = 12098;
    private const uint SPID_ZIP_SHRE = 12100;
    private const uint SPID_SHRE_LINK = 12101;
    private const uint SPID_LINK_TOEM = 12102;
    private const uint SPID_LINK_TOIM = 12103;
    private const uint SPID_LINK_TOSM = 12104;
    private const uint SPID_LINK_TOCP = 12105;
    private const uint SPID_LINK_TOWC = 12106;
    private const uint SPID_CHEK_WCHM = 12107;
    private const uint SPID_EXIT_ACTN_HID = 12108;
    private const uint SPID_ZIP_CANC = 12109;
    private const uint SPID_EXPD_ACTN_PRV = 12110;
    private const uint SPID_ACTN_LOAD = 12114;
    private const uint SPID_ACTN_PFIL = 12115;
    private const uint SPID_PREV_DELT = 12116;
    private const uint SPID_SCHD_ADD = 12120;
    private const uint SPID_SCHD_REM = 12121;
    private const uint SPID_ISCH_DENT = 12122;
    private const uint SPID_REMV_ITEM = 12123;
    private const uint SPID_UPDT_ITEM = 12124;
    private const uint SPID_SET_SFLG = 12125;
    private const uint SPID_SET_UNZP = 12140;
    private const uint SPID_OPTN_FILK = 12142;
    private const uint SPID_ON_SLID = 12144;
    private const uint SPID_SETS_COLM = 12146;
    private const uint SPID_SEAC_INIT = 12151;
    private const uint SPID_SHRE_WNDS = 13108;
    private const uint SPID_WINZ_JOB = 13109;
    private const uint SPID_SEAC_ENAB = 13110;
    private const uint SPID_SEAC_SUBF = 13111;
    private const uint SPID_SEAC_ISZP = 13113;
    private const uint SPID_EXIT_ACTN_CLO = 13170;
    private const uint SPID_EXIT_FILE_CLO = 13171;
    private const uint SPID_SET_FCUS = 13172;
    private const uint SPID_SET_APVE = 13175;
    private const uint SPID_UPDT_PEDI = 13176;
    private const uint SPID_SET_HLIT = 13177;

    /// <summary>
    /// P/Invoke entry points into user32 using the wide-character exports. SendMessage blocks until
    /// the parent's handler returns and hands back its result, while PostMessage only queues the
    /// message.
    /// </summary>
    private static class User32
    {
        /// <summary>
        /// Overload for callers that pass a flag or integer as lParam.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        public static extern unsafe int SendMessage(HWND__* hWnd, uint msg, uint wParam, int lParam);

        /// <summary>
        /// Overload for callers that pass an address as lParam, such as a marshaled structure or a
        /// native list view.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        public static extern unsafe int SendMessage(HWND__* hWnd, uint msg, uint wParam, void* lParam);

        /// <summary>
        /// The bool result tells whether the message was queued; every caller here ignores it.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PostMessageW")]
        public static extern unsafe bool PostMessage(HWND__* hWnd, uint msg, uint wParam, int lParam);
    }

    /// <summary>
    /// Target window for all messages; set once by the constructor and not changed afterwards.
    /// </summary>
    private unsafe HWND__* parent_;

    /// <summary>
    /// Stores the handle as given, with no check; every later call sends to it.
    /// </summary>
    public unsafe WpfCallback(HWND__* parent)
    {
        parent_ = parent;
    }

    // Creates a native download list and returns its WXFDownloadList4 part
    private static unsafe EldaRex.WXFDownloadList4 *CreateWXFDownloadList4View()
    {
        // The block follows the layout the pointer arithmetic below relies on: the
        // WXFDownloadList4 part starts one pointer in, and a GCHandle value is stored two in.
        EldaRex.CloudDownloadList *memory = (EldaRex.CloudDownloadList *)NativeHelpers.New((uint)sizeof(EldaRex.CloudDownloadList));
        // Stays null unless the allocation succeeded and the native constructor returned, so a
        // failed New leads to a null return.
        EldaRex.CloudDownloadList *created = null;
        // Set only after the try body completes, so it stays false exactly when
        // ConstructCloudDownloadList throws.
        bool constructed = false;
        try
        {
            if (memory != null)
                created = NativeHelpers.ConstructCloudDownloadList(memory);
            // This is reached even when memory was null; nothing needs freeing in that case, and
            // created stays null.
            constructed = true;
        }
        finally
        {
            // Frees the raw block only when construction threw, so a half-built object is not
            // leaked. On success the block is kept and returned through the offset pointer.
            if (!constructed)
                NativeHelpers.Delete(memory);
        }
        // Callers get a pointer to the interface part, one pointer into the object, rather than to
        // its start. Every caller steps back one pointer to get back to the object, so both offsets
        // must change together.
        return created != null ? (EldaRex.WXFDownloadList4 *)((byte *)created + sizeof(IntPtr)) : null;
    }

    /// <summary>
    /// Builds a native list, attaches the managed list to it through the handle slot, and sends it
    /// with the operation code as a single synchronous command.
    /// </summary>
    public virtual unsafe void OnFilePaneAddButton(CloudStoragePicker.WPFUI.MenuItemOperation operation, CloudStoragePicker.DownloadList list)
    {
        EldaRex.WXFDownloadList4 *p;
        EldaRex.CloudDownloadList *q;
        p = CreateWXFDownloadList4View();
        // This undoes the step from CreateWXFDownloadList4View to reach the start of the
        // CloudDownloadList.
        q = p != null ? (EldaRex.CloudDownloadList *)((byte *)p - sizeof(IntPtr)) : null;
        // The slot two pointers into the object is read as a GCHandle value. Replacing its Target hands
        // the managed list to the native side without copying it.
        GCHandle gch = GCHandle.FromIntPtr(*(IntPtr *)((byte *)q + 2 * sizeof(IntPtr)));
        gch.Target = list;

        // wParam packs the operation into the high word and the command id into the low word. For
        // example, operation 2 gives (2 << 16) | 9943 = 131072 + 9943 = 141015. The cast to ushort
        // keeps only the low 16 bits of the operation.
        User32.SendMessage(parent_, WM_SINK_PANECMD, ((uint)(ushort)operation << 16) | SPID_BUTT_FILE_ADD, p);
    }

    /// <summary>
    /// Same steps as OnFilePaneAddButton with a different command id. Returns true only when the
    /// handler returns 0.
    /// </summary>
    public virtual unsafe bool OnFilePaneOpenByQuickAccess(CloudStoragePicker.WPFUI.MenuItemOperation operation, CloudStoragePicker.DownloadList list)
    {
        EldaRex.WXFDownloadList4 *p;
        EldaRex.CloudDownloadList *q;
        p = CreateWXFDownloadList4View();
        q = p != null ? (EldaRex.CloudDownloadList *)((byte *)p - sizeof(IntPtr)) : null;
        GCHandle gch = GCHandle.FromIntPtr(*(IntPtr *)((byte *)q + 2 * sizeof(IntPtr)));
        gch.Target = list;

        // Any nonzero handler result, not just 1, makes this return false.
        return User32.SendMessage(parent_, WM_SINK_PANECMD, ((uint)(ushort)operation << 16) | SPID_BUTT_FILE_QCK, p) == 0;
    }

    public virtual unsafe void OnFilePaneMaximizeButton(bool expand)
    {
        // The bool becomes 1 or 0 in lParam; the other bool-taking callbacks below use the same
        // encoding.
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_BUTT_FILE_EXP, expand ? 1 : 0);
    }

    public virtual unsafe void OnFilePaneHideButton()
    {
        // Hide and close are separate commands, so the parent can tell the two apart.
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_EXIT_FILE_HID, 0);
    }

    public virtual unsafe void OnFilePaneCloseButton()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_EXIT_FILE_CLO, 0);
    }

    public virtual unsafe void OnFilePaneDivideWidth(bool divide)
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_DIVD_FILE, divide ? 1 : 0);
    }

    public virtual unsafe void OnFilePaneSelectionChanged(int selectedItemsCount)
    {
        // The count goes to the handler unchanged as the signed lParam.
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SELC_FILE, selectedItemsCount);
    }

    /// <summary>
    /// Copies previewData into a block on the unmanaged heap and sends its address. SendMessage
    /// returns only after the handler has finished, so the block is released right after the call,
    /// and the handler must not keep the pointer. A null argument still sends the command, with
    /// lParam 0.
    /// </summary>
    public virtual unsafe void PreviewHandlerPath(PreviewData previewData)
    {
        if (previewData != null)
        {
            IntPtr previewDataPtr;
            // The size comes from the marshaled layout of the object's type, not from its managed
            // size.
            previewDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(previewData));
            // fDeleteOld is false because the block is freshly allocated and holds no earlier
            // structure to release.
            Marshal.StructureToPtr(previewData, previewDataPtr, false);
            User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_PREV_PATH, previewDataPtr.ToPointer());
            // Releases anything StructureToPtr allocated separately for reference fields before
            // the block itself is freed; freeing the block first would lose those pointers.
            Marshal.DestroyStructure(previewDataPtr, previewData.GetType());
            Marshal.FreeHGlobal(previewDataPtr);
        }
        else
        {
            User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_PREV_PATH, 0);
        }
    }

    public virtual unsafe void OnPreparePreviewFullData()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_PREP_PREV_FULL, 0);
    }

    /// <summary>
    /// Unlike PreviewHandlerPath, a null saveData sends no message at all.
    /// </summary>
    public virtual unsafe void OnSavePreviewChanges(PreviewSaveData saveData)
    {
        // Almost same code as PreviewHandlerPath.

        if (saveData != null)
        {
            IntPtr saveDataPtr;
            saveDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(saveData));
            Marshal.StructureToPtr(saveData, saveDataPtr, false);
            User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SAVE_PREV, saveDataPtr.ToPointer());
            Marshal.DestroyStructure(saveDataPtr, saveData.GetType());
            Marshal.FreeHGlobal(saveDataPtr);
        }
    }

    public virtual unsafe void OnIgnorePreviewChanges()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_IGNO_PREV, 0);
    }

    public virtual unsafe void OnActionPaneOpen()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_OPEN_ACTN, 0);
    }

    public virtual unsafe void OnActionButtonClick(ActionPaneButtonID id)
    {
        // wParam holds only the command id, and the button id travels in the high word of lParam
        // with the low word 0. For example, id 3 gives 3 << 16 = 196608.
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_BUTT_ACTN_UNI, (ushort)id << 16);
    }

    public virtual unsafe bool OnOptionButtonClick(ActionPaneButtonID id, bool shareFromFilePane)
    {
        // Uses the same command as OnActionButtonClick, with bit 0 of lParam set when
        // shareFromFilePane is true. The shift binds tighter than |, so id 3 with sharing gives
        // 196609. Returns true only for a handler result of 1.
        return User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_BUTT_ACTN_UNI, (ushort)id << 16 | (shareFromFilePane ? 1 : 0)) == 1;
    }

    public virtual unsafe void OnPaneTabStops(int wparam, int lparam)
    {
        // Passes both values through unchanged, so the caller supplies the command id, and any
        // high word, in wparam itself.
        User32.SendMessage(parent_, WM_SINK_PANECMD, (uint)wparam, lparam);
    }

    public virtual unsafe void OnPaneGetOrientation()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_ORIENTATION, 0);
    }

    public virtual unsafe bool OnCreateDownloadList()
    {
        // True only when the handler returns exactly 1.
        return User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_CREA_DNLD_LIST, 0) == 1;
    }

    public virtual unsafe void OnPaneUpdateRibbonCloudStates()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_UPDT_CLOD, 0);
    }

    public virtual unsafe void OnPaneUpdateRibbonSMStates()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_UPDT_SM, 0);
    }

    public virtual unsafe void OnPaneUpdateRibbonIMStates()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_UPDT_IM, 0);
    }

    public virtual unsafe void OnSetContextView(bool isExpand, ManageFilePanelStatus status)
    {
        // status goes in the high word and isExpand in bit 0. For example, status 2 with isExpand
        // true gives 131073.
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_CONT_VIEW, ((ushort)status << 16) | (isExpand ? 1 : 0));
    }

    public virtual unsafe void OnSetRibbonShareTab(bool disableSmartShare, bool disableZipAndShare)
    {
        // The zip-and-share flag sits in bit 16 and the smart-share flag in bit 0. With both true,
        // lParam is 65536 | 1 = 65537.
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SET_SHARE, ((disableZipAndShare ? 1 : 0) << 16) |
                                                                      (disableSmartShare ? 1 : 0));
    }

    public virtual unsafe bool OnPaneCheckNotificationRestrictions(int lparam)
    {
        // The caller's lparam is forwarded as is; the result is true only when the handler returns
        // 1.
        return User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_CHEK_NOFT, lparam) == 1;
    }

    public virtual unsafe void OnActionConvertFilePaneDownloadList(CloudStoragePicker.DownloadList list, IntPtr lparam)
    {
        // lparam points at the WXFDownloadList4 part of an existing native list, with the same
        // layout CreateWXFDownloadList4View produces. Stepping back one pointer reaches the object
        // start.
        void *p = (void *)lparam;
        // Arithmetic on an IntPtr pointer moves in whole pointer widths, so "- 1" here equals the
        // sizeof(IntPtr) byte offset used in the other methods.
        if (p != null)
            p = (void *)((IntPtr *)lparam - 1);
        // Pointer index 2 from the object start is where the GCHandle value is stored. Only the
        // handle's Target changes; no message is sent.
        GCHandle gch = GCHandle.FromIntPtr(*((IntPtr *)p + 2)); // gch.Target = list
        // Unlike the methods that build a new list, this one sends nothing; the native list's
        // owner sees the new Target the next time it reads the handle.
        gch.Target = list;
    }

    public virtual unsafe void OnActionLockQuavoTor(bool isLock)
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_LOCK_WINZ, isLock ? 1 : 0);
    }

    public virtual unsafe void OnActionGetNoftification()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_GETS_NOTF, 0);
    }

    public virtual unsafe void OnActionPaneHideButton()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_EXIT_ACTN_HID, 0);
    }

    public virtual unsafe void OnActionPaneCloseButton()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_EXIT_ACTN_CLO, 0);
    }

    public virtual unsafe void OnUndoExecute(bool canUndo)
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_UNDO_EXST, canUndo ? 1 : 0);
    }

    public virtual unsafe void OnActionPreviewButton(bool expand)
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_BUTT_ACTN_PRV, expand ? 1 : 0);
    }

    public virtual unsafe void OnExpandPreviewButton(bool expand)
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_EXPD_ACTN_PRV, expand ? 1 : 0);
    }

    public virtual unsafe void OnFilePaneSortColumnExecute(int sortColumn)
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SORT_FLST, sortColumn);
    }

    public virtual unsafe void OnFilePaneSetViewExecute(int viewProperty)
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_VIEW_FLST, viewProperty);
    }

    /// <summary>
    /// Ascending and descending share one command id and differ only in lParam: 1 here, 0 in the
    /// next method.
    /// </summary>
    public virtual unsafe void OnFilePaneSortAscendingExecute()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SORT_FLTA, 1);
    }

    public virtual unsafe void OnFilePaneSortyDescendingExecute()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SORT_FLTA, 0);
    }

    /// <summary>
    /// Only the eight listed values are forwarded; any other value returns without sending. An
    /// accepted spid goes into the high word of wParam, so 42 gives (42 &lt;&lt; 16) | 12042 =
    /// 2752512 + 12042 = 2764554, and lParam is 0.
    /// </summary>
    public virtual unsafe void OnFilePaneTransform(int spid)
    {
        switch (spid)
        {
        case 42:
        case 3:
        case 50:
        case 5:
        case 51:
        case 65:
        case 66:
        case 70:
            User32.SendMessage(parent_, WM_SINK_PANECMD, ((uint)spid << 16) | SPID_TRFM_FLST, 0);
            break;
        default:
            break;
        }
    }


    // verifying whether current QuavoTor version supports previews on zip file or not.
    public virtual unsafe bool ValidateQuavoTorVersionForPreview()
    {
        // True only when the handler returns 1.
        return User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_VLDT_WINZ, 0) == 1;
    }

    // to show or hide scroll bar
    public virtual unsafe void SetScrollbarShowOrHidden(bool isShow)
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SBAR_SHOW, isShow ? 1 : 0);
    }

    public virtual unsafe void OnActionPanePreviewSelectChange(int next)
    {
        // Posted instead of sent, so this returns at once and the parent handles the change later
        // on its own message loop. next is delivered as lParam.
        User32.PostMessage(parent_, WM_SINK_PANECMD, SPID_CHNG_PSLC, next);
    }

    public virtual unsafe void OnActionPanePreviewDelete()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_PREV_DELT, 0);
    }

    public virtual unsafe void OnFilePaneMoreFMOptions()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_FILE_MORE, 0);
    }

    public virtual unsafe void OnZipAndShareExecute()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_ZIP_SHRE, 0);
    }

    public virtual unsafe void OnCreateAQuavoTorJobExecute()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_WINZ_JOB, 0);
    }

    // check share cloud link methods

    /// <returns> methods support of sharing cloud link </returns>
    public virtual unsafe int CheckShareCloudLinkMethods()
    {
        // The handler's result is returned unchanged; the caller reads the value as the supported
        // methods.
        return (int)User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SHRE_LINK, 0);
    }

    public virtual unsafe bool CheckShareWindowsCharmsSupport()
    {
        // This check and the others below that compare with 0 treat a handler result of 0 as yes.
        // Swapping the comparison would invert the answer.
        return User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_CHEK_WCHM, 0) == 0;
    }

    public virtual unsafe void ShareCloudLinkToEmail()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_LINK_TOEM, 0);
    }

    public virtual unsafe void ShareCloudLinkToIM()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_LINK_TOIM, 0);
    }

    public virtual unsafe void ShareCloudLinkToSM()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_LINK_TOSM, 0);
    }

    public virtual unsafe void ShareCloudLinkToWC()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_LINK_TOWC, 0);
    }

    public virtual unsafe void ShareCloudLinkToClipboard()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_LINK_TOCP, 0);
    }

    // add/change schedule deletion
    public virtual unsafe void OnAddChangeScheduleDeletionExecute(CloudStoragePicker.DownloadList list, bool isAdd)
    {
        EldaRex.WXFDownloadList4 *p;
        EldaRex.CloudDownloadList *q;
        p = CreateWXFDownloadList4View();
        q = p != null ? (EldaRex.CloudDownloadList *)((byte *)p - sizeof(IntPtr)) : null;
        GCHandle gch = GCHandle.FromIntPtr(*(IntPtr *)((byte *)q + 2 * sizeof(IntPtr)));
        gch.Target = list;

        // Both branches send the same native list pointer; only the command id differs between
        // adding and changing the schedule.
        if (isAdd)
            User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SCHD_ADD, p);     // add
        else
            User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SCHD_REM, p);     // change
    }

    public virtual unsafe bool IsScheduleDeletionSupport()
    {
        // True when the handler returns 0.
        return User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_ISCH_DENT, 0) == 0;
    }

    public virtual unsafe void OnAccountChanges()
    {
        // Uses the SPID_CHEK_ITEM command with no data, so the parent learns only that a change
        // happened.
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_CHEK_ITEM, 0);
    }

    public virtual unsafe void ReplaceFilesWithZippedFiles(bool isReplaceZipsWithFileContent)
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_REPL_ATTA, isReplaceZipsWithFileContent ? 1 : 0);
    }

    public virtual unsafe bool ShowSharedFilesDialog()
    {
        // True when the handler returns 0.
        return User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_CHEK_SHAR, 0) == 0;
    }

    public virtual unsafe void SetZipPaneUnzipToFolder(bool isShowUnzipToFolder)
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SET_UNZP, isShowUnzipToFolder ? 1 : 0);
    }

    public virtual unsafe void FilePaneLoadComplete()
    {
        // Posted so the pane's load path is not blocked waiting for the parent; the notice is
        // handled after the current message finishes.
        User32.PostMessage(parent_, WM_SINK_PANECMD, SPID_LOAD_FINI, 0);
    }

    public virtual unsafe void ActionPaneLoadComplete()
    {
        // Posted for the same reason as FilePaneLoadComplete.
        User32.PostMessage(parent_, WM_SINK_PANECMD, SPID_ACTN_FINI, 0);
    }

    public virtual unsafe void ActionPaneLoadAlready(bool isLoadAlready)
    {
        // Sent, not posted, so the parent has processed the state before this returns.
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_ACTN_LOAD, isLoadAlready ? 1 : 0);
    }


    // set action pane preview file visible
    public virtual unsafe void SetActionPanePreviewFileVisible()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_ACTN_PFIL, 0);
    }


    /// <summary>
    /// Sends a freshly built native list carrying the managed list and returns true when the
    /// handler answers 0. The remove and update methods that follow use the same steps with their
    /// own command ids.
    /// </summary>
    public virtual unsafe bool IsDeletionScheduleEntry(CloudStoragePicker.DownloadList list)
    {
        EldaRex.WXFDownloadList4 *p;
        EldaRex.CloudDownloadList *q;
        p = CreateWXFDownloadList4View();
        q = p != null ? (EldaRex.CloudDownloadList *)((byte *)p - sizeof(IntPtr)) : null;
        GCHandle gch = GCHandle.FromIntPtr(*(IntPtr *)((byte *)q + 2 * sizeof(IntPtr)));
        gch.Target = list;

        return User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_IDEL_ENTY, p) == 0;
    }

    /// <summary>
    /// True when the handler returns 0 for SPID_REMV_ITEM.
    /// </summary>
    public virtual unsafe bool RemoveDeletionScheduleEntry(CloudStoragePicker.DownloadList list)
    {
        EldaRex.WXFDownloadList4 *p;
        EldaRex.CloudDownloadList *q;
        p = CreateWXFDownloadList4View();
        q = p != null ? (EldaRex.CloudDownloadList *)((byte *)p - sizeof(IntPtr)) : null;
        GCHandle gch = GCHandle.FromIntPtr(*(IntPtr *)((byte *)q + 2 * sizeof(IntPtr)));
        gch.Target = list;

        return User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_REMV_ITEM, p) == 0;
    }

    /// <summary>
    /// True when the handler returns 0 for SPID_UPDT_ITEM.
    /// </summary>
    public virtual unsafe bool UpdateDeletionScheduleEntry(CloudStoragePicker.DownloadList list)
    {
        EldaRex.WXFDownloadList4 *p;
        EldaRex.CloudDownloadList *q;
        p = CreateWXFDownloadList4View();
        q = p != null ? (EldaRex.CloudDownloadList *)((byte *)p - sizeof(IntPtr)) : null;
        GCHandle gch = GCHandle.FromIntPtr(*(IntPtr *)((byte *)q + 2 * sizeof(IntPtr)));
        gch.Target = list;

        return User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_UPDT_ITEM, p) == 0;
    }

    public virtual unsafe void SetManageFilesOptions(int opts)
    {
        // The options value goes to the handler unchanged as lParam.
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_OPTN_FILK, opts);
    }

    public virtual unsafe bool IsMoveCopyToZipFileCanceled()
    {
        // True when the handler returns 0.
        return User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_ZIP_CANC, 0) == 0;
    }

    public virtual unsafe void OnSlideshowButtonPressed()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_ON_SLID, 0);
    }

    public virtual unsafe void SetDeletionScheduleFlag(int flag)
    {
        // The flag value goes through unchanged as lParam.
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SET_SFLG, flag);
    }

    public virtual unsafe void OnFilePaneSetColumnsExecute()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SETS_COLM, 0);
    }

    /// <summary>
    /// Attaches the managed list to a new native list and sends it; the handler's result is not
    /// read.
    /// </summary>
    public virtual unsafe void OnFilePaneShareWithWindowsCharm(CloudStoragePicker.DownloadList list)
    {
        EldaRex.WXFDownloadList4 *p;
        EldaRex.CloudDownloadList *q;
        p = CreateWXFDownloadList4View();
        q = p != null ? (EldaRex.CloudDownloadList *)((byte *)p - sizeof(IntPtr)) : null;
        GCHandle gch = GCHandle.FromIntPtr(*(IntPtr *)((byte *)q + 2 * sizeof(IntPtr)));
        gch.Target = list;

        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SHRE_WNDS, p);
    }

    /// <summary>
    /// Uses the same allocate, send, destroy and free sequence as PreviewHandlerPath. A null
    /// argument sends nothing.
    /// </summary>
    public virtual unsafe void SetSearhOptions(SearchMsgData searchMsgData)
    {
        // almost same code as IWpfCallback.PreviewHandlerPath

        if (searchMsgData != null)
        {
            IntPtr searchMsgDataPtr;
            searchMsgDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(searchMsgData));
            Marshal.StructureToPtr(searchMsgData, searchMsgDataPtr, false);
            User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SEAC_INIT, searchMsgDataPtr.ToPointer());
            Marshal.DestroyStructure(searchMsgDataPtr, searchMsgData.GetType());
            Marshal.FreeHGlobal(searchMsgDataPtr);
        }
    }

    public virtual unsafe void SetCurrentFolderStatus(bool fEnabled)
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SEAC_ENAB, fEnabled ? 1 : 0);
    }

    public virtual unsafe void SetAllSubfoldersStatus(bool fEnabled)
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SEAC_SUBF, fEnabled ? 1 : 0);
    }

    /// <summary>
    /// The search operation is packed into the high word of wParam, as in OnFilePaneAddButton.
    /// </summary>
    public virtual unsafe void OperationIndideFileForSearch(CloudStoragePicker.WPFUI.SearchInsideZipFileOperation operation, CloudStoragePicker.DownloadList list)
    {
        EldaRex.WXFDownloadList4 *p;
        EldaRex.CloudDownloadList *q;
        p = CreateWXFDownloadList4View();
        q = p != null ? (EldaRex.CloudDownloadList *)((byte *)p - sizeof(IntPtr)) : null;
        GCHandle gch = GCHandle.FromIntPtr(*(IntPtr *)((byte *)q + 2 * sizeof(IntPtr)));
        gch.Target = list;

        User32.SendMessage(parent_, WM_SINK_PANECMD, ((uint)(ushort)operation << 16) | SPID_SEAC_ISZP, p);
    }

    public virtual unsafe void SetZipPaneFocus(bool isFocus)
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SET_FCUS, isFocus ? 1 : 0);
    }

    public virtual unsafe void SetFilePaneActive(bool isActive)
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SET_APVE, isActive ? 1 : 0);
    }

    public virtual unsafe void OnPreviewToolButtonUpdate()
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_UPDT_PEDI, 0);
    }

    public virtual unsafe void SetZipPaneHighlight(bool isHighlight)
    {
        User32.SendMessage(parent_, WM_SINK_PANECMD, SPID_SET_HLIT, isHighlight ? 1 : 0);
    }

    // The pane's own root page and data manager call these three; no copy of the module gives
    // them a command id (the other versions' callbacks decline them too), so no message is sent.
    public void OnFilePaneRecentFilesAction(CloudStoragePicker.WPFUI.MenuItemOperation operation, string mruItemName) { }

    /// <summary>
    /// Always returns null, with no message sent.
    /// </summary>
    public string OnFileGetOriginalArchivePath() { return null; }

    /// <summary>
    /// Always reports failure, setting folder to null so the out parameter is assigned.
    /// </summary>
    public bool OnFilePaneGetFrequentFolder(int index, out CloudStoragePicker.PickerEntry.FrequentFolder folder) { folder = null; return false; }
}
