internal partial class WpfCallbackV250 : CloudStoragePickerPaneUI.V250.WPFUI.IWpfCallback {
    /// <summary>
    /// Window that receives every notification from this class. It is set once in the constructor
    /// and is the target of each SendMessageW and PostMessageW call below, which pass it on without
    /// checking it.
    /// </summary>
    private unsafe HWND__* parent_;
    /// <summary>
    /// Stores the handle as given. This class never destroys the window, so the caller keeps
    /// ownership of it and of its lifetime.
    /// </summary>
    public unsafe WpfCallbackV250(HWND__* parent) {
        parent_ = parent;
    }

    /// <summary>
    /// Gives the managed list to the native host and sends it as a WM_COMMAND message. The native
    /// list is built, its handle slot is pointed at list, and the interior pointer goes in lParam.
    /// The wParam holds operation in the high word and the command identifier 9943 in the low word,
    /// so operation 2 gives (2 &lt;&lt; 16) | 9943 = 141015.
    /// </summary>
    public virtual unsafe void OnFilePaneAddButton(CloudStoragePicker.WPFUI.MenuItemOperation operation, CloudStoragePicker.DownloadList list) {
        EldaRex.WXFDownloadList4* downloadList;
        EldaRex.CloudDownloadList* cloudList;
        // Raw block for the native list. amm constructs it in place, so this size must match that
        // type's layout.
        EldaRex.CloudDownloadList* memory = (EldaRex.CloudDownloadList*)Module1.@new((uint)sizeof(EldaRex.CloudDownloadList));
        // Both branches of the try body set this. It stays false only when amm throws, and that is
        // the one case in which the finally block frees the raw block.
        bool constructed = false;
        try {
            if (memory != null) {
                cloudList = Module1.amm(memory);
                constructed = true;
            } else {
                // A null block from @new is not treated as an error. constructed is still set, so
                // the finally block has nothing to free, and every pointer derived below stays
                // null.
                cloudList = null;
                constructed = true;
            }
        }
        finally {
            if (!constructed) {
                // Runs only when amm threw. The exception still propagates after the raw block is
                // returned to delete.
                Module1.delete((void*)memory);
            }
        }
        if (cloudList != null) {
            // The pointer sent to the host is one pointer into the object, at its
            // WXFDownloadList4 part, not at the start of the allocation.
            downloadList = (EldaRex.WXFDownloadList4*)((nint)cloudList + sizeof(nint));
        } else {
            downloadList = null;
        }
        EldaRex.WXFDownloadList4* listBase;
        if (downloadList != null) {
            // Steps back the same pointer to the start of the object. The slot two pointers in
            // below is measured from here.
            listBase = (EldaRex.WXFDownloadList4*)((nint)downloadList - sizeof(nint));
        } else {
            listBase = null;
        }
        // The slot two pointers in is read as a GCHandle. This relies on amm having stored an
        // allocated handle there.
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(System.IntPtr*)((nint)listBase + 2 * sizeof(nint)));
        // Points the native object's handle at the managed list, replacing any earlier target, so
        // the host can reach list through the pointer it receives. This must happen before the
        // send, because the host reads it while handling the message.
        handle.Target = list;
        // 273 is WM_COMMAND, the message every call in this class uses. Here the low word of
        // wParam is the command identifier, and the high word carries extra data chosen by the
        // caller.
        Module1.SendMessageW(parent_, 273u, ((uint)operation << 16) | 9943u, (void*)downloadList);
    }

    /// <summary>
    /// Builds and attaches the native list the same way as OnFilePaneAddButton, with 9941 in the
    /// low word of wParam. Returns true only when the host's handler returns 0, so any other reply,
    /// including 1, gives false.
    /// </summary>
    public virtual unsafe bool OnFilePaneOpenByQuickAccess(CloudStoragePicker.WPFUI.MenuItemOperation operation, CloudStoragePicker.DownloadList list) {
        EldaRex.WXFDownloadList4* downloadList;
        EldaRex.CloudDownloadList* cloudList;
        EldaRex.CloudDownloadList* memory = (EldaRex.CloudDownloadList*)Module1.@new((uint)sizeof(EldaRex.CloudDownloadList));
        bool constructed = false;
        try {
            if (memory != null) {
                cloudList = Module1.amm(memory);
                constructed = true;
            } else {
                cloudList = null;
                constructed = true;
            }
        }
        finally {
            if (!constructed) {
                Module1.delete((void*)memory);
            }
        }
        if (cloudList != null) {
            // On a 64-bit process sizeof(nint) is 8. This pointer is then cloudList + 8, the base
            // computed next is cloudList again, and the handle is read from cloudList + 16. On a
            // 32-bit process the offsets are 4 and 8.
            downloadList = (EldaRex.WXFDownloadList4*)((nint)cloudList + sizeof(nint));
        } else {
            downloadList = null;
        }
        EldaRex.WXFDownloadList4* listBase;
        if (downloadList != null) {
            listBase = (EldaRex.WXFDownloadList4*)((nint)downloadList - sizeof(nint));
        } else {
            listBase = null;
        }
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(System.IntPtr*)((nint)listBase + 2 * sizeof(nint)));
        handle.Target = list;
        return Module1.SendMessageW(parent_, 273u, ((uint)operation << 16) | 9941u, (void*)downloadList) == 0;
    }

    public virtual unsafe void OnFilePaneMaximizeButton(bool expand) {
        // Boolean arguments, here and in the similar methods below, travel as lParam 1 for true
        // and 0 for false. wParam holds a fixed command identifier with its high word 0.
        Module1.SendMessageW(parent_, 273u, 9942u, (expand ? 1 : 0));
    }

    public virtual unsafe void OnFilePaneHideButton() {
        // Sends only a command identifier with lParam 0. The identifier alone tells the host what
        // happened.
        Module1.SendMessageW(parent_, 273u, 12052u, 0);
    }

    public virtual unsafe void OnFilePaneDivideWidth(bool divide) {
        Module1.SendMessageW(parent_, 273u, 9946u, (divide ? 1 : 0));
    }

    public virtual unsafe void OnFilePaneSelectionChanged(int selectedItemsCount) {
        Module1.SendMessageW(parent_, 273u, 9954u, selectedItemsCount);
    }

    public virtual unsafe void OnActionButtonStateChange(CloudStoragePickerPaneUI.V250.WPFUI.ActionPaneButtonID id, bool state) {
        // The ushort cast cuts id to 16 bits before the shift. id therefore lands in the high word
        // of lParam and state in the low word, so id 3 with state true gives (3 << 16) | 1 =
        // 196609.
        Module1.SendMessageW(parent_, 273u, 9971u, (ushort)(int)id << 16 | (state ? 1 : 0));
    }

    public virtual unsafe void PreviewHandlerPath(CloudStoragePickerPaneUI.V250.WPFUI.Model.PreviewData previewData) {
        // A null argument still notifies the host, with lParam 0 in place of a data pointer, so
        // the host has to treat 0 as no preview data. OnSavePreviewChanges and SetSearhOptions
        // send nothing at all on null.
        if (previewData == null) {
            Module1.SendMessageW(parent_, 273u, 9896u, 0);
            return;
        }
        // Marshal.SizeOf on the instance requires previewData's type to have a marshalable layout.
        // The block holds the unmanaged copy made on the next step.
        System.IntPtr allocated = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf((object)previewData));
        System.IntPtr buffer = allocated;
        // fDeleteOld is false because the block was just allocated and holds no earlier structure
        // whose nested allocations would need freeing.
        System.Runtime.InteropServices.Marshal.StructureToPtr((object)previewData, allocated, fDeleteOld: false);
        void* data = buffer.ToPointer();
        // The buffer is freed right after this call. That relies on SendMessageW returning only
        // after the window has processed the message. A posted message would leave the host
        // reading freed memory.
        Module1.SendMessageW(parent_, 273u, 9896u, data);
        // DestroyStructure releases what the marshaler allocated for reference fields such as
        // strings. It must run before FreeHGlobal, because it reads those fields from the block
        // about to be freed.
        System.Runtime.InteropServices.Marshal.DestroyStructure(buffer, ((object)previewData).GetType());
        System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
    }

    public virtual unsafe void OnPreparePreviewFullData() {
        Module1.SendMessageW(parent_, 273u, 12096u, 0);
    }

    public virtual unsafe void OnSavePreviewChanges(CloudStoragePickerPaneUI.V250.WPFUI.PreviewSaveData saveData) {
        // Unlike PreviewHandlerPath, a null saveData sends no message. Otherwise the same order
        // applies with command 12095: marshal, send, destroy, then free.
        if (saveData != null) {
            System.IntPtr allocated = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf((object)saveData));
            System.IntPtr buffer = allocated;
            System.Runtime.InteropServices.Marshal.StructureToPtr((object)saveData, allocated, fDeleteOld: false);
            void* data = buffer.ToPointer();
            Module1.SendMessageW(parent_, 273u, 12095u, data);
            System.Runtime.InteropServices.Marshal.DestroyStructure(buffer, ((object)saveData).GetType());
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
        }
    }

    public virtual unsafe void OnIgnorePreviewChanges() {
        Module1.SendMessageW(parent_, 273u, 12093u, 0);
    }

    public virtual unsafe void OnActionPaneOpen() {
        Module1.SendMessageW(parent_, 273u, 12094u, 0);
    }

    /// <summary>
    /// Shares command 9973 with OnOptionButtonClick and OnActionEncryptionMethodChange, so the host
    /// tells them apart only by lParam. Here the low word is always 0, which is the same lParam
    /// that OnOptionButtonClick sends when shareFromFilePane is false.
    /// </summary>
    public virtual unsafe void OnActionButtonClick(CloudStoragePickerPaneUI.V250.WPFUI.ActionPaneButtonID id) {
        Module1.SendMessageW(parent_, 273u, 9973u, (ushort)(int)id << 16);
    }

    public virtual unsafe bool OnOptionButtonClick(CloudStoragePickerPaneUI.V250.WPFUI.ActionPaneButtonID id, bool shareFromFilePane) {
        // id goes in the high word and shareFromFilePane as 1 or 0 in the low word. Returns true
        // only when the host answers exactly 1.
        return Module1.SendMessageW(parent_, 273u, 9973u, (ushort)(int)id << 16 | (shareFromFilePane ? 1 : 0)) == 1;
    }

    public virtual unsafe void OnActionEncryptionMethodChange(CloudStoragePickerPaneUI.V250.WPFUI.ActionPaneButtonID id, int state) {
        // The ushort cast keeps only the low 16 bits of state, so -1 arrives as 0xFFFF and 65536
        // arrives as 0. id sits in the high word, as in the other 9973 messages.
        Module1.SendMessageW(parent_, 273u, 9973u, (ushort)(int)id << 16 | (ushort)state);
    }

    public virtual unsafe int OnActionEncryptionMethodEnable() {
        // Returns the host's raw result, unlike the boolean queries in this class, which compare
        // it with 0 or 1.
        return Module1.SendMessageW(parent_, 273u, 9938u, 0);
    }

    public virtual unsafe void OnPaneTabStops(int wparam, int lparam) {
        // The caller supplies the whole wParam, command identifier included. The int is
        // reinterpreted as uint, so a negative value keeps its bit pattern.
        Module1.SendMessageW(parent_, 273u, (uint)wparam, lparam);
    }

    public virtual unsafe void OnPaneGetOrientation() {
        Module1.SendMessageW(parent_, 273u, 9924u, 0);
    }

    public virtual unsafe bool OnCreateDownloadList() {
        // True only when the host returns 1. Any other reply, including 0, gives false.
        return Module1.SendMessageW(parent_, 273u, 9956u, 0) == 1;
    }

    public virtual unsafe void OnPaneUpdateRibbonCloudStates() {
        Module1.SendMessageW(parent_, 273u, 9923u, 0);
    }

    public virtual unsafe void OnPaneUpdateRibbonSMStates() {
        Module1.SendMessageW(parent_, 273u, 9960u, 0);
    }

    public virtual unsafe void OnPaneUpdateRibbonIMStates() {
        Module1.SendMessageW(parent_, 273u, 9961u, 0);
    }

    public virtual unsafe void OnSetContextView(bool isExpand, CloudStoragePickerPaneUI.V250.WPFUI.ManageFilePanelStatus status) {
        // status is cut to 16 bits and placed in the high word, and isExpand fills the low word.
        // status 2 with isExpand true gives (2 << 16) | 1 = 131073.
        Module1.SendMessageW(parent_, 273u, 9978u, (ushort)(int)status << 16 | (isExpand ? 1 : 0));
    }

    public virtual unsafe void OnSetRibbonShareTab(bool disableSmartShare, bool disableZipAndShare) {
        // disableZipAndShare goes in the high word and disableSmartShare in the low word, the
        // reverse of the parameter order. Both true gives 65537, and only disableSmartShare true
        // gives 1.
        Module1.SendMessageW(parent_, 273u, 9980u, (ushort)(disableZipAndShare ? 1 : 0) << 16 | (ushort)(disableSmartShare ? 1 : 0));
    }

    public virtual unsafe bool OnPaneCheckNotificationRestrictions(int lparam) {
        // lparam is passed through unchanged. True only when the host returns 1.
        return Module1.SendMessageW(parent_, 273u, 9969u, lparam) == 1;
    }

    /// <summary>
    /// Attaches a managed list to a native list that the host already built; nothing is allocated
    /// and no message is sent. lparam must point one pointer past the start of that object, as the
    /// pointers this class sends do. The base is found by stepping back one pointer, and the handle
    /// is read two pointers beyond it.
    /// </summary>
    public virtual unsafe void OnActionConvertFilePaneDownloadList(CloudStoragePicker.DownloadList list, System.IntPtr lparam) {
        void* downloadList = lparam.ToPointer();
        void* listBase;
        if (downloadList != null) {
            listBase = (void*)((nint)downloadList - sizeof(nint));
        } else {
            listBase = null;
        }
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(System.IntPtr*)((nint)listBase + 2 * sizeof(nint)));
        // Overwrites the handle's current target. The native object keeps the same handle; only
        // what it refers to changes.
        handle.Target = list;
    }

    public virtual unsafe void OnActionLockQuavoTor(bool isLock) {
        Module1.SendMessageW(parent_, 273u, 9966u, (isLock ? 1 : 0));
    }

    public virtual unsafe void OnActionGetNoftification() {
        Module1.SendMessageW(parent_, 273u, 9898u, 0);
    }

    public virtual unsafe void OnActionPaneHideButton() {
        Module1.SendMessageW(parent_, 273u, 12108u, 0);
    }

    public virtual unsafe void OnUndoExecute(bool canUndo) {
        Module1.SendMessageW(parent_, 273u, 12002u, (canUndo ? 1 : 0));
    }

    public virtual unsafe void OnActionPreviewButton(bool expand) {
        Module1.SendMessageW(parent_, 273u, 12098u, (expand ? 1 : 0));
    }

    public virtual unsafe void OnExpandPreviewButton(bool expand) {
        Module1.SendMessageW(parent_, 273u, 12110u, (expand ? 1 : 0));
    }

    public virtual unsafe void OnFilePaneSortColumnExecute(int sortColumn) {
        Module1.SendMessageW(parent_, 273u, 12017u, sortColumn);
    }

    public virtual unsafe void OnFilePaneSetViewExecute(int viewProperty) {
        Module1.SendMessageW(parent_, 273u, 12036u, viewProperty);
    }

    public virtual unsafe void OnFilePaneSortAscendingExecute() {
        // Ascending and descending share command 12019 and differ only in lParam: 1 for ascending,
        // 0 for descending.
        Module1.SendMessageW(parent_, 273u, 12019u, 1);
    }

    public virtual unsafe void OnFilePaneSortyDescendingExecute() {
        Module1.SendMessageW(parent_, 273u, 12019u, 0);
    }

    public virtual unsafe void OnFilePaneTransform(int spid) {
        // Only the seven listed values are forwarded, and any other spid returns without a
        // message. A forwarded spid is cut to 16 bits and placed in the high word of wParam, so 42
        // gives (42 << 16) | 12042 = 2764554.
        switch (spid) {
            default:
                return;
            case 3:
            case 5:
            case 42:
            case 50:
            case 51:
            case 65:
            case 66:
                Module1.SendMessageW(parent_, 273u, ((uint)(ushort)spid << 16) | 12042u, 0);
                break;
        }
    }

    public virtual unsafe bool ValidateQuavoTorVersionForPreview() {
        return Module1.SendMessageW(parent_, 273u, 12091u, 0) == 1;
    }

    public virtual unsafe void SetScrollbarShowOrHidden(bool isShow) {
        Module1.SendMessageW(parent_, 273u, 12089u, (isShow ? 1 : 0));
    }

    public virtual unsafe void OnActionPanePreviewSelectChange(int next) {
        // Posted rather than sent, so this returns before the host handles it. Only an integer
        // travels, so nothing has to outlive the call.
        Module1.PostMessageW(parent_, 273u, 12039u, next);
    }

    public virtual unsafe void OnActionPanePreviewDelete() {
        Module1.SendMessageW(parent_, 273u, 12116u, 0);
    }

    public virtual unsafe void OnFilePaneMoreFMOptions() {
        Module1.SendMessageW(parent_, 273u, 12043u, 0);
    }

    public virtual unsafe void OnZipAndShareExecute() {
        Module1.SendMessageW(parent_, 273u, 12100u, 0);
    }

    public virtual unsafe void OnCreateAQuavoTorJobExecute() {
        Module1.SendMessageW(parent_, 273u, 13109u, 0);
    }

    public virtual unsafe int CheckShareCloudLinkMethods() {
        // Returns the host's raw reply unchanged, so the meaning of each value is set by the
        // host's handler.
        return Module1.SendMessageW(parent_, 273u, 12101u, 0);
    }

    public virtual unsafe bool CheckShareWindowsCharmsSupport() {
        // True when the host returns 0. The boolean queries in this class mix this convention with
        // the one that tests for 1.
        return Module1.SendMessageW(parent_, 273u, 12107u, 0) == 0;
    }

    public virtual unsafe void ShareCloudLinkToEmail() {
        Module1.SendMessageW(parent_, 273u, 12102u, 0);
    }

    public virtual unsafe void ShareCloudLinkToIM() {
        Module1.SendMessageW(parent_, 273u, 12103u, 0);
    }

    public virtual unsafe void ShareCloudLinkToSM() {
        Module1.SendMessageW(parent_, 273u, 12104u, 0);
    }

    public virtual unsafe void ShareCloudLinkToWC() {
        Module1.SendMessageW(parent_, 273u, 12106u, 0);
    }

    public virtual unsafe void ShareCloudLinkToClipboard() {
        Module1.SendMessageW(parent_, 273u, 12105u, 0);
    }

    /// <summary>
    /// Builds and attaches the native list the same way as OnFilePaneAddButton, and a fresh native
    /// list is made on every call.
    /// </summary>
    public virtual unsafe void OnAddChangeScheduleDeletionExecute(CloudStoragePicker.DownloadList list, bool isAdd) {
        EldaRex.WXFDownloadList4* downloadList;
        EldaRex.CloudDownloadList* cloudList;
        EldaRex.CloudDownloadList* memory = (EldaRex.CloudDownloadList*)Module1.@new((uint)sizeof(EldaRex.CloudDownloadList));
        bool constructed = false;
        try {
            if (memory != null) {
                cloudList = Module1.amm(memory);
                constructed = true;
            } else {
                cloudList = null;
                constructed = true;
            }
        }
        finally {
            if (!constructed) {
                Module1.delete((void*)memory);
            }
        }
        if (cloudList != null) {
            downloadList = (EldaRex.WXFDownloadList4*)((nint)cloudList + sizeof(nint));
        } else {
            downloadList = null;
        }
        EldaRex.WXFDownloadList4* listBase;
        if (downloadList != null) {
            listBase = (EldaRex.WXFDownloadList4*)((nint)downloadList - sizeof(nint));
        } else {
            listBase = null;
        }
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(System.IntPtr*)((nint)listBase + 2 * sizeof(nint)));
        handle.Target = list;

        // The same interior pointer goes in lParam either way. Only the command differs: 12120
        // when adding, 12121 otherwise.
        if (isAdd) {
            Module1.SendMessageW(parent_, 273u, 12120u, (void*)downloadList);
        } else {
            Module1.SendMessageW(parent_, 273u, 12121u, (void*)downloadList);
        }
    }

    public virtual unsafe bool IsScheduleDeletionSupport() {
        // True when the host returns 0.
        return Module1.SendMessageW(parent_, 273u, 12122u, 0) == 0;
    }

    public virtual unsafe void OnAccountChanges() {
        Module1.SendMessageW(parent_, 273u, 12087u, 0);
    }

    public virtual unsafe void ReplaceFilesWithZippedFiles(bool isReplaceZipsWithFileContent) {
        Module1.SendMessageW(parent_, 273u, 12045u, (isReplaceZipsWithFileContent ? 1 : 0));
    }

    public virtual unsafe bool ShowSharedFilesDialog() {
        // True when the host returns 0. Any nonzero reply gives false.
        return Module1.SendMessageW(parent_, 273u, 12050u, 0) == 0;
    }

    public virtual unsafe void SetZipPaneUnzipToFolder(bool isShowUnzipToFolder) {
        Module1.SendMessageW(parent_, 273u, 12140u, (ushort)(isShowUnzipToFolder ? 1 : 0));
    }

    public virtual unsafe void FilePaneLoadComplete() {
        // Posted, so the pane does not wait for the host to react. ActionPaneLoadComplete does the
        // same with 12083.
        Module1.PostMessageW(parent_, 273u, 12082u, 0);
    }

    public virtual unsafe void ActionPaneLoadComplete() {
        Module1.PostMessageW(parent_, 273u, 12083u, 0);
    }

    public virtual unsafe void ActionPaneLoadAlready(bool isLoadAlready) {
        Module1.SendMessageW(parent_, 273u, 12114u, (isLoadAlready ? 1 : 0));
    }

    public virtual unsafe void SetActionPanePreviewFileVisible() {
        Module1.SendMessageW(parent_, 273u, 12115u, 0);
    }

    /// <summary>
    /// Builds and attaches a native list for list as OnFilePaneAddButton does, then queries the
    /// host with command 12051. True only when the host returns 0.
    /// </summary>
    public virtual unsafe bool IsDeletionScheduleEntry(CloudStoragePicker.DownloadList list) {
        EldaRex.WXFDownloadList4* downloadList;
        EldaRex.CloudDownloadList* cloudList;
        EldaRex.CloudDownloadList* memory = (EldaRex.CloudDownloadList*)Module1.@new((uint)sizeof(EldaRex.CloudDownloadList));
        bool constructed = false;
        try {
            if (memory != null) {
                cloudList = Module1.amm(memory);
                constructed = true;
            } else {
                cloudList = null;
                constructed = true;
            }
        }
        finally {
            if (!constructed) {
                Module1.delete((void*)memory);
            }
        }
        if (cloudList != null) {
            downloadList = (EldaRex.WXFDownloadList4*)((nint)cloudList + sizeof(nint));
        } else {
            downloadList = null;
        }
        EldaRex.WXFDownloadList4* listBase;
        if (downloadList != null) {
            listBase = (EldaRex.WXFDownloadList4*)((nint)downloadList - sizeof(nint));
        } else {
            listBase = null;
        }
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(System.IntPtr*)((nint)listBase + 2 * sizeof(nint)));
        handle.Target = list;
        return Module1.SendMessageW(parent_, 273u, 12051u, (void*)downloadList) == 0;
    }

    /// <summary>
    /// Same wrapping with command 12123. True only when the host's handler returns 0.
    /// </summary>
    public virtual unsafe bool RemoveDeletionScheduleEntry(CloudStoragePicker.DownloadList list) {
        EldaRex.WXFDownloadList4* downloadList;
        EldaRex.CloudDownloadList* cloudList;
        EldaRex.CloudDownloadList* memory = (EldaRex.CloudDownloadList*)Module1.@new((uint)sizeof(EldaRex.CloudDownloadList));
        bool constructed = false;
        try {
            if (memory != null) {
                cloudList = Module1.amm(memory);
                constructed = true;
            } else {
                cloudList = null;
                constructed = true;
            }
        }
        finally {
            if (!constructed) {
                Module1.delete((void*)memory);
            }
        }
        if (cloudList != null) {
            downloadList = (EldaRex.WXFDownloadList4*)((nint)cloudList + sizeof(nint));
        } else {
            downloadList = null;
        }
        EldaRex.WXFDownloadList4* listBase;
        if (downloadList != null) {
            listBase = (EldaRex.WXFDownloadList4*)((nint)downloadList - sizeof(nint));
        } else {
            listBase = null;
        }
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(System.IntPtr*)((nint)listBase + 2 * sizeof(nint)));
        handle.Target = list;
        return Module1.SendMessageW(parent_, 273u, 12123u, (void*)downloadList) == 0;
    }

    /// <summary>
    /// Same wrapping with command 12124. True only when the host's handler returns 0.
    /// </summary>
    public virtual unsafe bool UpdateDeletionScheduleEntry(CloudStoragePicker.DownloadList list) {
        EldaRex.WXFDownloadList4* downloadList;
        EldaRex.CloudDownloadList* cloudList;
        EldaRex.CloudDownloadList* memory = (EldaRex.CloudDownloadList*)Module1.@new((uint)sizeof(EldaRex.CloudDownloadList));
        bool constructed = false;
        try {
            if (memory != null) {
                cloudList = Module1.amm(memory);
                constructed = true;
            } else {
                cloudList = null;
                constructed = true;
            }
        }
        finally {
            if (!constructed) {
                Module1.delete((void*)memory);
            }
        }
        if (cloudList != null) {
            downloadList = (EldaRex.WXFDownloadList4*)((nint)cloudList + sizeof(nint));
        } else {
            downloadList = null;
        }
        EldaRex.WXFDownloadList4* listBase;
        if (downloadList != null) {
            listBase = (EldaRex.WXFDownloadList4*)((nint)downloadList - sizeof(nint));
        } else {
            listBase = null;
        }
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(System.IntPtr*)((nint)listBase + 2 * sizeof(nint)));
        handle.Target = list;
        return Module1.SendMessageW(parent_, 273u, 12124u, (void*)downloadList) == 0;
    }

    public virtual unsafe void SetManageFilesOptions(int opts) {
        Module1.SendMessageW(parent_, 273u, 12142u, opts);
    }

    public virtual unsafe bool IsMoveCopyToZipFileCanceled() {
        // True when the host returns 0.
        return Module1.SendMessageW(parent_, 273u, 12109u, 0) == 0;
    }

    public virtual unsafe void OnSlideshowButtonPressed() {
        Module1.SendMessageW(parent_, 273u, 12144u, 0);
    }

    public virtual unsafe void SetDeletionScheduleFlag(int flag) {
        Module1.SendMessageW(parent_, 273u, 12125u, flag);
    }

    public virtual unsafe void OnFilePaneSetColumnsExecute() {
        Module1.SendMessageW(parent_, 273u, 12146u, 0);
    }

    /// <summary>
    /// Same wrapping, with command 13108 and no extra bits in the high word of wParam. The host's
    /// reply is ignored.
    /// </summary>
    public virtual unsafe void OnFilePaneShareWithWindowsCharm(CloudStoragePicker.DownloadList list) {
        EldaRex.WXFDownloadList4* downloadList;
        EldaRex.CloudDownloadList* cloudList;
        EldaRex.CloudDownloadList* memory = (EldaRex.CloudDownloadList*)Module1.@new((uint)sizeof(EldaRex.CloudDownloadList));
        bool constructed = false;
        try {
            if (memory != null) {
                cloudList = Module1.amm(memory);
                constructed = true;
            } else {
                cloudList = null;
                constructed = true;
            }
        }
        finally {
            if (!constructed) {
                Module1.delete((void*)memory);
            }
        }
        if (cloudList != null) {
            downloadList = (EldaRex.WXFDownloadList4*)((nint)cloudList + sizeof(nint));
        } else {
            downloadList = null;
        }
        EldaRex.WXFDownloadList4* listBase;
        if (downloadList != null) {
            listBase = (EldaRex.WXFDownloadList4*)((nint)downloadList - sizeof(nint));
        } else {
            listBase = null;
        }
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(System.IntPtr*)((nint)listBase + 2 * sizeof(nint)));
        handle.Target = list;
        Module1.SendMessageW(parent_, 273u, 13108u, (void*)downloadList);
    }

    public virtual unsafe void SetSearhOptions(CloudStoragePickerPaneUI.V250.WPFUI.SearchMsgData searchMsgData) {
        // A null searchMsgData sends nothing. Otherwise the data is marshaled, sent with command
        // 12151 and freed, in the same order as PreviewHandlerPath.
        if (searchMsgData != null) {
            System.IntPtr allocated = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf((object)searchMsgData));
            System.IntPtr buffer = allocated;
            System.Runtime.InteropServices.Marshal.StructureToPtr((object)searchMsgData, allocated, fDeleteOld: false);
            void* data = buffer.ToPointer();
            Module1.SendMessageW(parent_, 273u, 12151u, data);
            System.Runtime.InteropServices.Marshal.DestroyStructure(buffer, ((object)searchMsgData).GetType());
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
        }
    }

    public virtual unsafe void SetCurrentFolderStatus(bool fEnabled) {
        Module1.SendMessageW(parent_, 273u, 13110u, (fEnabled ? 1 : 0));
    }

    public virtual unsafe void SetAllSubfoldersStatus(bool fEnabled) {
        Module1.SendMessageW(parent_, 273u, 13111u, (fEnabled ? 1 : 0));
    }

    /// <summary>
    /// Same wrapping as OnFilePaneAddButton, with operation in the high word and 13113 in the low
    /// word of wParam. Operation 1 gives 65536 + 13113 = 78649.
    /// </summary>
    public virtual unsafe void OperationIndideFileForSearch(CloudStoragePicker.WPFUI.SearchInsideZipFileOperation operation, CloudStoragePicker.DownloadList list) {
        EldaRex.WXFDownloadList4* downloadList;
        EldaRex.CloudDownloadList* cloudList;
        EldaRex.CloudDownloadList* memory = (EldaRex.CloudDownloadList*)Module1.@new((uint)sizeof(EldaRex.CloudDownloadList));
        bool constructed = false;
        try {
            if (memory != null) {
                cloudList = Module1.amm(memory);
                constructed = true;
            } else {
                cloudList = null;
                constructed = true;
            }
        }
        finally {
            if (!constructed) {
                Module1.delete((void*)memory);
            }
        }
        if (cloudList != null) {
            downloadList = (EldaRex.WXFDownloadList4*)((nint)cloudList + sizeof(nint));
        } else {
            downloadList = null;
        }
        EldaRex.WXFDownloadList4* listBase;
        if (downloadList != null) {
            listBase = (EldaRex.WXFDownloadList4*)((nint)downloadList - sizeof(nint));
        } else {
            listBase = null;
        }
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(System.IntPtr*)((nint)listBase + 2 * sizeof(nint)));
        handle.Target = list;
        Module1.SendMessageW(parent_, 273u, ((uint)operation << 16) | 13113u, (void*)downloadList);
    }
}
