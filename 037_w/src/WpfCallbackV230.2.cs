/*
 * Forwards WPF pane events to a native parent window as WM_COMMAND messages. FilePaneEvent holds
 * the command ids that travel in wParam. WpfCallbackV230 implements IWpfCallback: it keeps the
 * parent handle it gets in its constructor and sends one message per callback. Most callbacks use
 * SendMessageW, which is synchronous, so the parent handles the command before the call returns
 * and any answer comes back as the LRESULT; three callbacks use PostMessageW and return at once.
 * Extra data rides in lParam as a 0/1 flag, a raw number, two packed 16-bit words, or, for the two
 * preview calls, a pointer to unmanaged memory that lives only for the send.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using CloudStoragePicker.V230.WPFUI;

/// <summary>
/// Command ids placed in wParam; each value must match what the parent window's WM_COMMAND handler
/// tests for. Every id here fits in 16 bits, which OnFilePaneTransform relies on when it puts extra
/// data in the high word.
/// </summary>
internal static class FilePaneEvent
{
    public const int PREVIEW_FILE_HANDLER_BASE = 9896;
    public const int VALIDATE_FILE_PREVIEW_HANDLER = 9896;
    public const int PANE_GET_NOTIFICATION = 9898;
    public const int UPDATE_RIBBON_CLOUD_STATES = 9923;
    public const int GET_ORIENTATION = 9924;
    public const int CHECK_ACTION_ENCRYPTION_METHOD_ENABLE = 9938;
    public const int TOOLBAR_MAXIMIZE = 9942;
    public const int TOOLBAR_DIVIDEWIDTH = 9946;
    public const int SELECTION_CHANGED = 9954;
    public const int CREATE_DOWNLOAD_LIST = 9956;
    public const int UPDATE_RIBBON_SM_STATES = 9960;
    public const int UPDATE_RIBBON_IM_STATES = 9961;
    public const int ACTION_LOCK_QUAVOTOR = 9966;
    public const int PANE_CHECK_NOTIFICATION_RESTRICTIONS = 9969;
    public const int ACTION_BUTTON_STATE_CHANGE = 9971;
    public const int ACTION_BUTTON_CLICKED = 9973;
    public const int SET_CONTEXT_VIEW = 9978;
    public const int UNDO_EXECUTE = 12002;
    public const int FILE_PANE_SORT_COLUMN_EXECUTE = 12017;
    /// <summary>
    /// Both sort-direction callbacks send this id: lParam 1 selects ascending and lParam 0 selects
    /// descending.
    /// </summary>
    public const int FILE_PANE_SORT_ASCENDING_EXECUTE = 12019;
    public const int FILE_PANE_SET_VIEW_EXECUTE = 12036;
    public const int PANE_PREVIEW_SELECT = 12039;
    public const int FILE_PANE_TRANSFORM_EXECUTE = 12042;
    public const int PANE_FILE_MANAGEMENT = 12043;
    public const int REPLACE_ZIPS_WITH_FILE_CONTENT = 12045;
    public const int SHOW_SHARED_FILES_DIALOG = 12050;
    public const int TOOLBAR_HIDE = 12052;
    public const int FILEPANE_LOAD_COMPLETE = 12082;
    public const int ACTIONPANE_LOAD_COMPLETE = 12083;
    public const int PANE_ACCOUNT_CHANGE = 12087;
    public const int SET_SCROLLBAR_SHOW_OR_HIDDEN = 12089;
    public const int VALIDATE_QUAVOTOR_VERSION_FOR_FILE_PREVIEW = 12091;
    public const int PREVIEW_IGNORE_CHANGES = 12093;
    public const int ACTION_PANE_OPEN = 12094;
    public const int PREVIEW_SAVE_CHANGES = 12095;
    public const int PREPARE_PREVIEW_FULL_DATA = 12096;
    public const int PANE_PREVIEW_BUTTON = 12098;
    public const int PANE_ZIP_AND_SHARE = 12100;
    public const int CHECK_SHARE_CLOUD_LINK_METHODS = 12101;
    public const int SHARE_CLOUD_LINK_TO_EMAIL = 12102;
    public const int SHARE_CLOUD_LINK_TO_IM = 12103;
    public const int SHARE_CLOUD_LINK_TO_SM = 12104;
    public const int SHARE_CLOUD_LINK_TO_CLIPBOARD = 12105;
    public const int SHARE_CLOUD_LINK_TO_WC = 12106;
    public const int CHECK_SHARE_WINDOWS_CHARMS_SUPPORT = 12107;
    public const int ACTION_PANE_HIDE = 12108;
    public const int IS_MOVE_COPY_CANCELED = 12109;
    public const int PANE_PREVIEW_MAXIMIZE = 12110;
    public const int IS_SCHEDULE_DELETION_SUPPORT = 12122;
    public const int SET_FLAG_FOR_DELETION = 12125;
    public const int ADD_UNZIP_TO_FOLDER = 12140;
    public const int SETMANAGEFILESOPTIONS = 12142;
    public const int SLIDESHOW_BUTTON_PRESSED = 12144;
    public const int FILE_PANE_SORT_CHOOSECOLUMN_CLICKED = 12146;
}

/// <summary>
/// Every callback ends with GC.KeepAlive(this), which keeps the instance reachable until the native
/// call has returned, even if the caller drops its last reference during the send.
/// </summary>
internal class WpfCallbackV230 : IWpfCallback
{
    /// <summary>
    /// The native window that receives every command; it is set once in the constructor and never
    /// reassigned.
    /// </summary>
    private IntPtr parent_;
    public WpfCallbackV230(IntPtr parent)
    {
        this.parent_ = parent;
    }

    public void OnFilePaneMaximizeButton(bool expand)
    {
        // lParam is 1 to expand and 0 otherwise; the LRESULT is ignored.
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.TOOLBAR_MAXIMIZE, expand ? (IntPtr)1 : (IntPtr)0);
        GC.KeepAlive(this);
    }

    public void OnFilePaneHideButton()
    {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.TOOLBAR_HIDE, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void OnFilePaneDivideWidth(bool divide)
    {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.TOOLBAR_DIVIDEWIDTH, divide ? (IntPtr)1 : (IntPtr)0);
        GC.KeepAlive(this);
    }

    public void OnFilePaneSelectionChanged(int selectedItemsCount)
    {
        // The count goes straight into lParam, so an empty selection is sent as lParam 0.
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.SELECTION_CHANGED, (IntPtr)selectedItemsCount);
        GC.KeepAlive(this);
    }

    public void OnActionButtonStateChange(ActionPaneButtonID id, bool state)
    {
        // The button id goes in the high word and the state flag in the low word; for example, id
        // 3 with state true gives (3 << 16) | 1 = 0x00030001.
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.ACTION_BUTTON_STATE_CHANGE, (IntPtr)(uint)((ushort)id << 16 | (ushort)(state ? 1 : 0)));
        GC.KeepAlive(this);
    }

    public void PreviewHandlerPath(PreviewData previewData)
    {
        // A null argument still notifies the parent, but with lParam 0 instead of a pointer, so
        // the handler has to test for zero.
        if (previewData == null)
        {
            NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.VALIDATE_FILE_PREVIEW_HANDLER, IntPtr.Zero);
        }
        else
        {
            // The unmanaged block is sized from the marshaled layout of PreviewData.
            // StructureToPtr gets false because the block is fresh and holds nothing to release.
            IntPtr ptrPreviewData = Marshal.AllocHGlobal(Marshal.SizeOf(previewData));
            Marshal.StructureToPtr(previewData, ptrPreviewData, false);
            // The pointer is valid only during this synchronous send. The parent must copy what it
            // needs before it returns, because the block is torn down right after.
            NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.VALIDATE_FILE_PREVIEW_HANDLER, ptrPreviewData);
            // DestroyStructure releases any field data that marshaling allocated, and only then is
            // the block itself freed; reversing the order would read memory that was already
            // released.
            Marshal.DestroyStructure(ptrPreviewData, previewData.GetType());
            Marshal.FreeHGlobal(ptrPreviewData);
        }
        GC.KeepAlive(this);
    }

    public void OnPreparePreviewFullData()
    {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.PREPARE_PREVIEW_FULL_DATA, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void OnSavePreviewChanges(PreviewSaveData saveData)
    {
        // Unlike PreviewHandlerPath, a null argument sends nothing at all.
        if (saveData != null)
        {
            // Follows the same allocate, copy, send, destroy and free order as PreviewHandlerPath,
            // with the same rule that the pointer lives only for the send.
            IntPtr ptrSaveData = Marshal.AllocHGlobal(Marshal.SizeOf(saveData));
            Marshal.StructureToPtr(saveData, ptrSaveData, false);
            NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.PREVIEW_SAVE_CHANGES, ptrSaveData);
            Marshal.DestroyStructure(ptrSaveData, saveData.GetType());
            Marshal.FreeHGlobal(ptrSaveData);
        }
        GC.KeepAlive(this);
    }

    public void OnIgnorePreviewChanges()
    {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.PREVIEW_IGNORE_CHANGES, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void OnActionPaneOpen()
    {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.ACTION_PANE_OPEN, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void OnActionButtonClick(ActionPaneButtonID id)
    {
        // The button id goes in the high word and the low word is 0. OnOptionButtonClick and
        // OnActionEncryptionMethodChange send this same command id; they differ only in the low
        // word or in reading the reply.
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.ACTION_BUTTON_CLICKED, (IntPtr)(uint)((ushort)id << 16));
        GC.KeepAlive(this);
    }

    public bool OnOptionButtonClick(ActionPaneButtonID id)
    {
        // Sends the same message as OnActionButtonClick but reads the parent's reply: a reply of
        // exactly 1 gives true, and any other value gives false.
        var ret = NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.ACTION_BUTTON_CLICKED, (IntPtr)(uint)((ushort)id << 16)) == (IntPtr)1;
        GC.KeepAlive(this);
        return ret;
    }

    public void OnActionEncryptionMethodChange(ActionPaneButtonID id, int state)
    {
        // state is cut to its low 16 bits and shares the word with the id; for example, id 5 with
        // state 2 gives 0x00050002.
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.ACTION_BUTTON_CLICKED, (IntPtr)(uint)((ushort)id << 16 | (ushort)(state)));
        GC.KeepAlive(this);
    }

    public int OnActionEncryptionMethodEnable()
    {
        // The LRESULT is read as a 64-bit value and truncated to its low 32 bits.
        var res = (int)NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.CHECK_ACTION_ENCRYPTION_METHOD_ENABLE, IntPtr.Zero).ToInt64();
        GC.KeepAlive(this);
        return res;
    }

    public void OnPaneTabStops(int wparam, int lparam)
    {
        // The caller supplies both values raw, and wparam is sent as the command word itself, so
        // the caller chooses the command id instead of FilePaneEvent. Casting through uint
        // zero-extends a negative int rather than sign-extending it into a 64-bit IntPtr.
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)(uint)wparam, (IntPtr)(uint)lparam);
        GC.KeepAlive(this);
    }

    public void OnPaneGetOrientation()
    {
        // Any reply the parent returns is discarded.
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.GET_ORIENTATION, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public bool OnCreateDownloadList()
    {
        // true only when the parent replies with exactly 1.
        var ret = NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.CREATE_DOWNLOAD_LIST, IntPtr.Zero) == (IntPtr)1;
        GC.KeepAlive(this);
        return ret;
    }

    public void OnPaneUpdateRibbonCloudStates()
    {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.UPDATE_RIBBON_CLOUD_STATES, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void OnPaneUpdateRibbonSMStates()
    {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.UPDATE_RIBBON_SM_STATES, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void OnPaneUpdateRibbonIMStates()
    {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.UPDATE_RIBBON_IM_STATES, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void OnSetContextView(bool isExpand, bool disableManageFilePanel)
    {
        // The disable flag goes in the high word and the expand flag in the low word; for example,
        // disable true with expand false gives 0x00010000, which is 65536.
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.SET_CONTEXT_VIEW, (IntPtr)(((ushort)(disableManageFilePanel ? 1 : 0)) << 16 | (ushort)(isExpand ? 1 : 0)));
        GC.KeepAlive(this);
    }

    public bool OnPaneCheckNotificationRestrictions(int lparam)
    {
        // The caller's value is sent as its 32-bit pattern; the result is true only for a reply of
        // 1.
        var ret = NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.PANE_CHECK_NOTIFICATION_RESTRICTIONS, (IntPtr)(uint)lparam) == (IntPtr)1;
        GC.KeepAlive(this);
        return ret;
    }

    public void OnActionLockQuavoTor(bool isLock)
    {
        // lParam is 1 to lock and 0 otherwise.
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.ACTION_LOCK_QUAVOTOR, isLock ? (IntPtr)1 : (IntPtr)0);
        GC.KeepAlive(this);
    }

    public void OnActionGetNoftification()
    {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.PANE_GET_NOTIFICATION, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void OnActionPaneHideButton()
    {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.ACTION_PANE_HIDE, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void OnUndoExecute(bool canUndo)
    {
        // The flag goes in lParam as 1 or 0, and the reply is ignored.
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.UNDO_EXECUTE, canUndo ? (IntPtr)1 : (IntPtr)0);
        GC.KeepAlive(this);
    }

    public void OnActionPreviewButton(bool expand)
    {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.PANE_PREVIEW_BUTTON, expand ? (IntPtr)1 : (IntPtr)0);
        GC.KeepAlive(this);
    }

    public void OnExpandPreviewButton(bool expand)
    {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.PANE_PREVIEW_MAXIMIZE, expand ? (IntPtr)1 : (IntPtr)0);
        GC.KeepAlive(this);
    }

    public void OnFilePaneSortColumnExecute(int sortColumn)
    {
        // The column number goes unchanged into lParam.
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.FILE_PANE_SORT_COLUMN_EXECUTE, (IntPtr)sortColumn);
        GC.KeepAlive(this);
    }

    public void OnFilePaneSetViewExecute(int viewProperty)
    {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.FILE_PANE_SET_VIEW_EXECUTE, (IntPtr)viewProperty);
        GC.KeepAlive(this);
    }

    public void OnFilePaneSortAscendingExecute()
    {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.FILE_PANE_SORT_ASCENDING_EXECUTE, (IntPtr)1);
        GC.KeepAlive(this);
    }

    public void OnFilePaneSortyDescendingExecute()
    {
        // Descending sends the ascending command with lParam 0.
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.FILE_PANE_SORT_ASCENDING_EXECUTE, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void OnFilePaneTransform(int spid)
    {
        // Only these four values reach the parent. Any other spid is dropped without a message,
        // though the KeepAlive still runs.
        switch (spid)
        {
            case 42:
            case 3:
            case 50:
            case 51:
                // spid rides in the high word of wParam, where WM_COMMAND normally carries a
                // notification code; for spid 42 that gives (42 << 16) | 12042 = 2764554.
                NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)(uint)(FilePaneEvent.FILE_PANE_TRANSFORM_EXECUTE | (ushort)spid << 16), IntPtr.Zero);
                break;
        }
        GC.KeepAlive(this);
    }

    public bool ValidateQuavoTorVersionForPreview()
    {
        // true only for a reply of exactly 1.
        var ret = NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.VALIDATE_QUAVOTOR_VERSION_FOR_FILE_PREVIEW, IntPtr.Zero) == (IntPtr)1;
        GC.KeepAlive(this);
        return ret;
    }

    public void SetScrollbarShowOrHidden(bool isShow)
    {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.SET_SCROLLBAR_SHOW_OR_HIDDEN, isShow ? (IntPtr)1 : (IntPtr)0);
        GC.KeepAlive(this);
    }

    public void OnActionPanePreviewSelectChange(bool next)
    {
        // Posted rather than sent, so the call returns before the parent handles it. lParam 1
        // means next, 0 otherwise.
        NativeMethods.PostMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.PANE_PREVIEW_SELECT, next ? (IntPtr)1 : (IntPtr)0);
        GC.KeepAlive(this);
    }

    public void OnFilePaneMoreFMOptions()
    {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.PANE_FILE_MANAGEMENT, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void OnZipAndShareExecute() {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.PANE_ZIP_AND_SHARE, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public int CheckShareCloudLinkMethods() {
        // The reply is truncated to 32 bits in the same way as in OnActionEncryptionMethodEnable.
        var ret = (int)NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.CHECK_SHARE_CLOUD_LINK_METHODS, IntPtr.Zero).ToInt64();
        GC.KeepAlive(this);
        return ret;
    }

    public bool CheckShareWindowsCharmsSupport() {
        // The sense is the reverse of the 1-means-true checks above: a reply of 0 gives true, and
        // any non-zero reply gives false.
        var ret = NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.CHECK_SHARE_WINDOWS_CHARMS_SUPPORT, IntPtr.Zero) == IntPtr.Zero;
        GC.KeepAlive(this);
        return ret;
    }

    public void ShareCloudLinkToEmail() {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.SHARE_CLOUD_LINK_TO_EMAIL, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void ShareCloudLinkToIM() {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.SHARE_CLOUD_LINK_TO_IM, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void ShareCloudLinkToSM() {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.SHARE_CLOUD_LINK_TO_SM, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void ShareCloudLinkToWC() {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.SHARE_CLOUD_LINK_TO_WC, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void ShareCloudLinkToClipboard() {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.SHARE_CLOUD_LINK_TO_CLIPBOARD, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public bool IsScheduleDeletionSupport()
    {
        // As in CheckShareWindowsCharmsSupport, a zero reply means true.
        var ret = NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.IS_SCHEDULE_DELETION_SUPPORT, IntPtr.Zero) == IntPtr.Zero;
        GC.KeepAlive(this);
        return ret;    
    }

    public void OnAccountChanges()
    {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.PANE_ACCOUNT_CHANGE, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void ReplaceFilesWithZippedFiles(bool isReplaceZipsWithFileContent)
    {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.REPLACE_ZIPS_WITH_FILE_CONTENT, isReplaceZipsWithFileContent ? (IntPtr)1 : (IntPtr)0);
        GC.KeepAlive(this);
    }

    public bool ShowSharedFilesDialog()
    {
        // Again a zero reply gives true, and any other reply gives false.
        var ret = NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.SHOW_SHARED_FILES_DIALOG, IntPtr.Zero) == IntPtr.Zero;
        GC.KeepAlive(this);
        return ret; 
    }

    public void SetZipPaneUnzipToFolder(bool isShowUnzipToFolder)
    {
        // lParam is 1 to show the unzip-to-folder entry and 0 to leave it out.
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.ADD_UNZIP_TO_FOLDER, isShowUnzipToFolder ? (IntPtr)1 : IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void FilePaneLoadComplete() {
        // Posted, so the parent learns of the load when its message loop picks the message up, not
        // during this call.
        NativeMethods.PostMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.FILEPANE_LOAD_COMPLETE, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void ActionPaneLoadComplete() {
        // Posted like FilePaneLoadComplete; the two notifications can arrive in either order
        // relative to each other.
        NativeMethods.PostMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.ACTIONPANE_LOAD_COMPLETE, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void SetManageFilesOptions(int opts)
    {
        // opts is passed unchanged as lParam; its bits mean whatever the parent's handler defines.
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.SETMANAGEFILESOPTIONS, (IntPtr)opts);
        GC.KeepAlive(this);
    }

    public bool IsMoveCopyToZipFileCanceled()
    {
        // A zero reply gives true; any non-zero reply gives false.
        var ret = NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.IS_MOVE_COPY_CANCELED, IntPtr.Zero) == IntPtr.Zero;
        GC.KeepAlive(this);
        return ret;
    }

    public void OnSlideshowButtonPressed() {
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.SLIDESHOW_BUTTON_PRESSED, IntPtr.Zero);
        GC.KeepAlive(this);
    }

    public void SetDeletionScheduleFlag(int flag)
    {
        // flag is passed unchanged as lParam.
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.SET_FLAG_FOR_DELETION, (IntPtr)flag);
        GC.KeepAlive(this);
    }

    public void OnFilePaneSetColumnsExecute() {
        // Sends the choose-column command with no lParam.
        NativeMethods.SendMessageW(this.parent_, NativeMethods.WM_COMMAND, (IntPtr)FilePaneEvent.FILE_PANE_SORT_CHOOSECOLUMN_CLICKED, IntPtr.Zero);
        GC.KeepAlive(this);
    }
}
