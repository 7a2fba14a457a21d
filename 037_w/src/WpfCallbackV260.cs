/*
 * Forwards UI pane events to a native parent window as Win32 WM_COMMAND (273) messages, one method
 * per event. Each public method packs its arguments into wParam and lParam and calls the private
 * SendMessage or PostMessage helper, which target the single window handle stored at construction.
 * Sent messages block until the window's handler returns and give back its result, which some
 * methods turn into a bool; posted messages return at once. Methods that pass a structure marshal
 * it to unmanaged memory, send it synchronously and free it afterwards, so the receiver may read
 * that buffer only during its handler.
 */
using CloudStoragePickerPaneUI.V260.WPFUI;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using System;
using System.Runtime.InteropServices;

partial class WpfCallbackV260 : IWpfCallback
{
    /// <summary>
    /// Stores the handle without checking it; every message this class sends or posts goes to this
    /// one window.
    /// </summary>
    unsafe public WpfCallbackV260(HWND__* parent)
    {
        parent_ = parent;
    }

    unsafe public virtual void OnFilePaneMaximizeButton(
        bool expand)
    {
        // The boolean travels in lParam as 1 or 0, while wParam carries only the command ID with a
        // zero high word.
        this.SendMessage(
            273u,
            new IntPtr(9942L),
            new IntPtr(expand ? 1 : 0));
    }

    unsafe public virtual void OnFilePaneHideButton()
    {
        this.SendMessage(
            273u,
            new IntPtr(12052L),
            new IntPtr(0));
    }

    unsafe public virtual void OnFilePaneCloseButton()
    {
        this.SendMessage(
            273u,
            new IntPtr(13171L),
            new IntPtr(0));
    }

    unsafe public virtual void OnFilePaneDivideWidth(
        bool divide)
    {
        this.SendMessage(
            273u,
            new IntPtr(9946L),
            new IntPtr(divide ? 1 : 0));
    }

    unsafe public virtual void OnFilePaneSelectionChanged(
        int selectedItemsCount)
    {
        // The count is passed as-is in lParam; an int sign-extends when widened, so a negative
        // count would arrive negative.
        this.SendMessage(
            273u,
            new IntPtr(9954L),
            new IntPtr(selectedItemsCount));
    }

    unsafe public virtual void PreviewHandlerPath(
        PreviewData previewData)
    {
        if (previewData != null)
        {
            // Allocates exactly the marshalled size of the object; this method owns the block and
            // frees it below.
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(previewData));
            // fDeleteOld is false because the block is freshly allocated and holds nothing to
            // release.
            Marshal.StructureToPtr(previewData, ptr, false);
            var dataPtr = ptr.ToPointer();

            // This must stay a sent message: SendMessage returns only after the window has handled
            // it, so the buffer is still valid while the handler reads it, whereas a posted
            // message would reach the window after the memory was freed.
            this.SendMessage(
                273u,
                new IntPtr(9896L),
                new IntPtr(dataPtr));

            // Releases any unmanaged memory the marshaller allocated for nested fields before the
            // block itself is freed; calling FreeHGlobal first would leave DestroyStructure
            // reading freed memory.
            Marshal.DestroyStructure(ptr, previewData.GetType());
            Marshal.FreeHGlobal(ptr);
        }
        else
        {
            // A null argument still notifies the window, with lParam 0, unlike
            // OnSavePreviewChanges and SetSearhOptions, which send nothing on null.
            this.SendMessage(
                273u,
                new IntPtr(9896L),
                new IntPtr(0));
        }
    }

    unsafe public virtual void OnPreparePreviewFullData()
    {
        this.SendMessage(
            273u,
            new IntPtr(12096L),
            new IntPtr(0));
    }

    unsafe public virtual void OnSavePreviewChanges(
        PreviewSaveData saveData)
    {
        // Null sends no message at all; otherwise the same allocate, send, destroy and free
        // sequence as PreviewHandlerPath applies.
        if (saveData != null)
        {
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(saveData));
            Marshal.StructureToPtr(saveData, ptr, false);
            var dataPtr = ptr.ToPointer();

            this.SendMessage(
                273u,
                new IntPtr(12095L),
                new IntPtr(dataPtr));

            Marshal.DestroyStructure(ptr, saveData.GetType());
            Marshal.FreeHGlobal(ptr);
        }
    }

    unsafe public virtual void OnIgnorePreviewChanges()
    {
        this.SendMessage(
            273u,
            new IntPtr(12093L),
            new IntPtr(0));
    }

    unsafe public virtual void OnActionPaneOpen()
    {
        this.SendMessage(
            273u,
            new IntPtr(12094L),
            new IntPtr(0));
    }

    unsafe public virtual void OnActionButtonClick(
        ActionPaneButtonID id)
    {
        // The button ID fills the high word of lParam and the low word is 0, so id 3 gives
        // 0x00030000 = 196608; casting through uint keeps the value non-negative even when the ID
        // sets bit 15.
        this.SendMessage(
            273u,
            new IntPtr(9973L),
            new IntPtr((long)(uint)((ushort)id << 16)));
    }

    unsafe public virtual bool OnOptionButtonClick(
        ActionPaneButtonID id,
        bool shareFromFilePane)
    {
        // Uses the same command ID 9973 as OnActionButtonClick but puts the share flag in the low
        // word of lParam: id 3 with shareFromFilePane true gives 196609. The result is true only
        // when the window returns exactly 1.
        return this.SendMessage(
            273u,
            new IntPtr(9973L),
            new IntPtr((long)(uint)((ushort)id << 16) | (ushort)(shareFromFilePane ? 1 : 0))) == 1;
    }

    unsafe public virtual void OnPaneTabStops(int wparam, int lparam)
    {
        // Both values come from the caller, so this can send any command ID; casting to uint first
        // widens without sign extension, so -1 goes out as 4294967295.
        this.SendMessage(
            273u,
            new IntPtr((uint)wparam),
            new IntPtr((uint)lparam));
    }

    unsafe public virtual void OnPaneGetOrientation()
    {
        this.SendMessage(
            273u,
            new IntPtr(9924L),
            new IntPtr(0));
    }

    unsafe public virtual bool OnCreateDownloadList()
    {
        // True only when the handler returns exactly 1; 0 or any other value gives false.
        return this.SendMessage(
            273u,
            new IntPtr(9956L),
            new IntPtr(0)) == 1;
    }

    unsafe public virtual void OnPaneUpdateRibbonCloudStates()
    {
        this.SendMessage(
            273u,
            new IntPtr(9923L),
            new IntPtr(0));
    }

    unsafe public virtual void OnPaneUpdateRibbonSMStates()
    {
        this.SendMessage(
            273u,
            new IntPtr(9960L),
            new IntPtr(0));
    }

    unsafe public virtual void OnPaneUpdateRibbonIMStates()
    {
        this.SendMessage(
            273u,
            new IntPtr(9961L),
            new IntPtr(0));
    }

    public virtual void OnSetContextView(
        bool isExpand,
        ManageFilePanelStatus status)
    {
        // status occupies the high word of lParam and isExpand the low word, so status 2 with
        // isExpand true gives 0x00020001 = 131073.
        this.SendMessage(
            273u,
            new IntPtr(9978L),
            new IntPtr((long)(uint)((ushort)status << 16) | (ushort)(isExpand ? 1 : 0)));
    }

    public virtual void OnSetRibbonShareTab(
        bool disableSmartShare,
        bool disableZipAndShare)
    {
        // disableZipAndShare fills the high word and disableSmartShare the low word, so both true
        // gives 0x00010001 = 65537 and disableSmartShare alone gives 1.
        this.SendMessage(
            273u,
            new IntPtr(9980L),
            new IntPtr((long)(uint)((ushort)(disableZipAndShare ? 1 : 0) << 16) | (ushort)(disableSmartShare ? 1 : 0)));
    }

    public virtual bool OnPaneCheckNotificationRestrictions(int lparam)
    {
        // The uint cast widens lparam without sign extension, as in OnPaneTabStops; the result is
        // true only for a return of exactly 1.
        return this.SendMessage(
            273u,
            new IntPtr(9969L),
            new IntPtr((uint)lparam)) == 1;
    }

    public virtual void OnActionLockQuavoTor(bool isLock)
    {
        this.SendMessage(
            273u,
            new IntPtr(9966L),
            new IntPtr(isLock ? 1 : 0));
    }

    public virtual void OnActionGetNoftification()
    {
        this.SendMessage(
            273u,
            new IntPtr(9898L),
            new IntPtr(0));
    }

    public virtual void OnActionPaneHideButton()
    {
        this.SendMessage(
            273u,
            new IntPtr(12108L),
            new IntPtr(0));
    }

    public virtual void OnActionPaneCloseButton()
    {
        this.SendMessage(
            273u,
            new IntPtr(13170L),
            new IntPtr(0));
    }

    public virtual void OnUndoExecute(
        bool canUndo)
    {
        this.SendMessage(
            273u,
            new IntPtr(12002L),
            new IntPtr(canUndo ? 1 : 0));
    }

    public virtual void OnActionPreviewButton(
        bool expand)
    {
        this.SendMessage(
            273u,
            new IntPtr(12098L),
            new IntPtr(expand ? 1 : 0));
    }

    public virtual void OnExpandPreviewButton(
        bool expand)
    {
        this.SendMessage(
            273u,
            new IntPtr(12110L),
            new IntPtr(expand ? 1 : 0));
    }

    public virtual void OnFilePaneSortColumnExecute(
        int sortColumn)
    {
        this.SendMessage(
            273u,
            new IntPtr(12017L),
            new IntPtr(sortColumn));
    }

    public virtual void OnFilePaneSetViewExecute(
        int viewProperty)
    {
        this.SendMessage(
            273u,
            new IntPtr(12036L),
            new IntPtr(viewProperty));
    }

    public virtual void OnFilePaneSortAscendingExecute()
    {
        // Ascending and descending sorting share command 12019, and lParam 1 selects ascending.
        this.SendMessage(
            273u,
            new IntPtr(12019L),
            new IntPtr(1));
    }

    public virtual void OnFilePaneSortyDescendingExecute()
    {
        // lParam 0 selects descending on the same command as OnFilePaneSortAscendingExecute.
        this.SendMessage(
            273u,
            new IntPtr(12019L),
            new IntPtr(0));
    }

    public virtual void OnFilePaneTransform(int spid)
    {
        // Only the listed transform IDs are forwarded; any other spid returns without sending a
        // message.
        switch (spid)
        {
            case 3:    // CommonData::FileTransform::FtShareByEmailFile
            case 5:    // CommonData::FileTransform::FtSendFileViaEmail
            case 42:    // CommonData::FileTransform::FtToPDF
            case 50:    // CommonData::FileTransform::FtTo7z
            case 51:    // CommonData::FileTransform::FtToZip
            case 65:    // CommonData::FileTransform::FtAddPasswordProtection
            case 66:    // CommonData::FileTransform::FtAddPasswordProtectionShareByEmailFile
            case 70:    // CommonData::FileTransform::FtAddToSmartZip
                // The transform ID fills the high word of wParam above command 12042, so spid 42
                // gives 42 × 65536 + 12042 = 2764554.
                this.SendMessage(
                    273u,
                    new IntPtr((long)(uint)((ushort)spid << 16) | 12042L),
                    new IntPtr(0));
                break;
            default:
                break;
        }
    }

    public virtual bool ValidateQuavoTorVersionForPreview()
    {
        // True only for a return of exactly 1.
        return this.SendMessage(
            273u,
            new IntPtr(12091L),
            new IntPtr(0)) == 1;
    }

    public virtual void SetScrollbarShowOrHidden(
        bool isShow)
    {
        this.SendMessage(
            273u,
            new IntPtr(12089L),
            new IntPtr(isShow ? 1 : 0));
    }

    public virtual void OnActionPanePreviewSelectChange(
        int next)
    {
        // Posted rather than sent, so this returns before the window handles it and any reply is
        // discarded; next travels by value in lParam, so nothing needs freeing afterwards.
        PostMessage(
            273u,
            new IntPtr(12039L),    // ID_FP_SYNCHRONIZING_PREVIEW_HANDLER_END
            new IntPtr(next));
    }

    public virtual void OnActionPanePreviewDelete()
    {
        this.SendMessage(
            273u,
            new IntPtr(12116L),
            new IntPtr(0));
    }

    public virtual void OnFilePaneMoreFMOptions()
    {
        this.SendMessage(
            273u,
            new IntPtr(12043L),    // ID_RIBBON_FM_MOREOPTIONS
            new IntPtr(0));
    }

    public virtual void OnZipAndShareExecute()
    {
        this.SendMessage(
            273u,
            new IntPtr(12100L),
            new IntPtr(0));
    }

    public virtual void OnCreateAQuavoTorJobExecute()
    {
        this.SendMessage(
            273u,
            new IntPtr(13109L),
            new IntPtr(0));
    }

    public virtual int CheckShareCloudLinkMethods()
    {
        // Narrows the 64-bit result to int, keeping only its low 32 bits.
        return (int)(this.SendMessage(
            273u,
            new IntPtr(12101L),    // ID_RIBBON_ACTIONPANE_SHARELINK
            new IntPtr(0)));
    }

    public virtual bool CheckShareWindowsCharmsSupport()
    {
        // The sense is reversed from the checks above: true here means the window returned 0, and
        // any non-zero result gives false.
        return this.SendMessage(
            273u,
            new IntPtr(12107L),
            new IntPtr(0)) == 0;
    }

    public virtual void ShareCloudLinkToEmail()
    {
        this.SendMessage(
            273u,
            new IntPtr(12102L),
            new IntPtr(0));
    }

    public virtual void ShareCloudLinkToIM()
    {
        this.SendMessage(
            273u,
            new IntPtr(12103L),
            new IntPtr(0));
    }

    public virtual void ShareCloudLinkToSM()
    {
        this.SendMessage(
            273u,
            new IntPtr(12104L),
            new IntPtr(0));
    }

    public virtual void ShareCloudLinkToWC()
    {
        this.SendMessage(
            273u,
            new IntPtr(12106L),
            new IntPtr(0));
    }

    public virtual void ShareCloudLinkToClipboard()
    {
        this.SendMessage(
            273u,
            new IntPtr(12105L),
            new IntPtr(0));
    }

    public virtual bool IsScheduleDeletionSupport()
    {
        // True only when the window returns 0, the same convention as
        // CheckShareWindowsCharmsSupport.
        return this.SendMessage(
            273u,
            new IntPtr(12122L),
            new IntPtr(0)) == 0;
    }

    public virtual void OnAccountChanges()
    {
        this.SendMessage(
            273u,
            new IntPtr(12087L),
            new IntPtr(0));
    }

    public virtual void ReplaceFilesWithZippedFiles(
        bool isReplaceZipsWithFileContent)
    {
        this.SendMessage(
            273u,
            new IntPtr(12045L),    // ID_FP_UNSECURE_DECISION_REPLACE
            new IntPtr(isReplaceZipsWithFileContent ? 1 : 0));
    }

    public virtual bool ShowSharedFilesDialog()
    {
        // True only when the window returns 0; any non-zero result gives false.
        return this.SendMessage(
            273u,
            new IntPtr(12050L),
            new IntPtr(0)) == 0;
    }

    public virtual void SetZipPaneUnzipToFolder(
        bool isShowUnzipToFolder)
    {
        this.SendMessage(
            273u,
            new IntPtr(12140L),   // ID_ZP_ACTIONPANE_UNZIPTOFOLDER
            new IntPtr((ushort)(isShowUnzipToFolder ? 1 : 0)));
    }

    public virtual void FilePaneLoadComplete()
    {
        // PostMessage queues the command and returns at once, so the window handles the load
        // notice after this call has finished.
        this.PostMessage(
            273u,
            new IntPtr(12082L),    // ID_LOADING_FILEPANE_OK
            new IntPtr(0));
    }

    public virtual void ActionPaneLoadComplete()
    {
        this.PostMessage(
            273u,
            new IntPtr(12083L),    // ID_LOADING_ACTIONPANE_OK
            new IntPtr(0));
    }

    public virtual void ActionPaneLoadAlready(
        bool isLoadAlready)
    {
        this.SendMessage(
            273u,
            new IntPtr(12114L),
            new IntPtr(isLoadAlready ? 1 : 0));
    }

    public virtual void SetActionPanePreviewFileVisible()
    {
        this.SendMessage(
            273u,
            new IntPtr(12115L),
            new IntPtr(0));
    }

    public virtual void SetManageFilesOptions(int opts)
    {
        this.SendMessage(
            273u,
            new IntPtr(12142L),    // ID_ZP_RIBON_MANAGE_FILES
            new IntPtr(opts));
    }

    public virtual bool IsMoveCopyToZipFileCanceled()
    {
        // True only when the window returns 0, the reverse of the methods that test for 1.
        return this.SendMessage(
            273u,
            new IntPtr(12109L),
            new IntPtr(0)) == 0;
    }

    public virtual void OnSlideshowButtonPressed()
    {
        this.SendMessage(
            273u,
            new IntPtr(12144L),    // ID_ACTIONPANE_SLIDESHOW_ENABLE
            new IntPtr(0));
    }

    public virtual void SetDeletionScheduleFlag(int flag)
    {
        this.SendMessage(
            273u,
            new IntPtr(12125L),
            new IntPtr(flag));
    }

    public virtual void OnFilePaneSetColumnsExecute()
    {
        this.SendMessage(
            273u,
            new IntPtr(12146L),    // ID_FP_SP_QUAVOTOR_SE_SET_COLUMNS
            new IntPtr(0));
    }

    unsafe public virtual void SetSearhOptions(SearchMsgData searchMsgData)
    {
        if (searchMsgData != null)
        {
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(searchMsgData));
            Marshal.StructureToPtr(searchMsgData, ptr, false);
            var dataPtr = ptr.ToPointer();

            // The search data buffer lives only for this synchronous call, as in
            // PreviewHandlerPath; a null argument sends nothing.
            this.SendMessage(
                273u,
                new IntPtr(12151L),    // ID_FP_SEARCH_EXECUTE
                new IntPtr(dataPtr));

            Marshal.DestroyStructure(ptr, searchMsgData.GetType());
            Marshal.FreeHGlobal(ptr);
        }
    }

    public virtual void SetCurrentFolderStatus(bool fEnabled)
    {
        this.SendMessage(
            273u,
            new IntPtr(13110L),   // ID_FP_SP_SET_CURRENT_FOLDER,
            new IntPtr(fEnabled ? 1 : 0));
    }

    public virtual void SetAllSubfoldersStatus(bool fEnabled)
    {
        this.SendMessage(
            273u,
            new IntPtr(13111L),   // ID_FP_SP_SET_ALL_SUBFOLDERS,
            new IntPtr(fEnabled ? 1 : 0));
    }

    public virtual void SetZipPaneFocus(bool isFocus)
    {
        this.SendMessage(
            273,
            new IntPtr(13172),  // ID_ZP_SET_FOCUS
            new IntPtr((ushort)(isFocus ? 1 : 0)));
    }

    public virtual void SetFilePaneActive(bool isActive)
    {
        this.SendMessage(
            273,
            new IntPtr(13175),  // ID_FP_SET_ACTIVE
            new IntPtr((ushort)(isActive ? 1 : 0)));
    }

    public virtual void OnPreviewToolButtonUpdate()
    {
        this.SendMessage(
            273,
            new IntPtr(13176),  // ID_ACTIONPANE_PREVIEW_BUTTON_UPDATE
            new IntPtr(0));
    }

    public virtual void SetZipPaneHighlight(bool isHighlight)
    {
        this.SendMessage(
            273,
            new IntPtr(13177),  // ID_ZP_SET_HIGHLIGHT
            new IntPtr((ushort)(isHighlight ? 1 : 0)));
    }

    /// <summary>
    /// All synchronous commands pass through here, and the raw result is widened to long for the
    /// callers' comparisons; GC.KeepAlive keeps this object reachable until the native call has
    /// returned.
    /// </summary>
    unsafe private long SendMessage(uint msg, IntPtr wParam, IntPtr lParam)
    {
        long result = SendMessageW(parent_, msg, wParam, lParam).ToInt64();
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// The BOOL from PostMessageW is discarded, so callers cannot tell whether the message was
    /// queued.
    /// </summary>
    unsafe private void PostMessage(uint msg, IntPtr wParam, IntPtr lParam)
    {
        PostMessageW(parent_, msg, wParam, lParam);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// HWND__* is passed as a raw pointer, so the handle needs no marshalling.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    unsafe private static extern IntPtr SendMessageW(HWND__* hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// MarshalAs Bool maps the 4-byte Win32 BOOL result to a managed bool.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    [return: MarshalAs(UnmanagedType.Bool)]
    unsafe private static extern bool PostMessageW(HWND__* hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Raw window handle set once in the constructor and never reassigned; it is the only
    /// destination for messages.
    /// </summary>
    private unsafe HWND__* parent_;
}
