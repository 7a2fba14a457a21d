/*
 * Forwards events from the WPF picker panes to a native parent window by turning each IWpfCallback
 * method into a WM_COMMAND (message 273) sent or posted to the window handle given at
 * construction. Most methods use a fixed command ID in wParam and pack their arguments into lParam
 * or into wParam's high word, often as two 16-bit halves. Most calls go through SendMessageW, so
 * they block until the parent's window procedure returns, and some read that result as a yes/no
 * answer or an integer. Three calls are posted instead and return at once. Structured arguments
 * are copied into unmanaged memory that lives only for the duration of the blocking send.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using CloudStoragePickerPaneUI.WPFUI;

internal class WpfCallback : IWpfCallback
{
    /// <summary>
    /// Target window for every message this class sends or posts; set once by the constructor and
    /// never changed.
    /// </summary>
    private unsafe HWND__* parent_;
    public unsafe WpfCallback(HWND__* parent)
    {
        parent_ = parent;
    }
    public virtual unsafe void OnFilePaneMaximizeButton([MarshalAs(UnmanagedType.U1)] bool expand)
    {
        // The bool arrives as a one-byte value from the native caller and is turned into 0 or 1
        // for lParam.
        int expand_ = expand ? 1 : 0;
        // 273 is WM_COMMAND; the command ID goes in wParam and the flag in lParam.
        Module1.SendMessageW(parent_, 273, 9942uL, (long)expand_);
        // Keeps this object reachable until the native send has returned; every method ends this
        // way.
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnFilePaneHideButton()
    {
        Module1.SendMessageW(parent_, 273, 12052uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnFilePaneCloseButton()
    {
        Module1.SendMessageW(parent_, 273, 13171uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnFilePaneDivideWidth([MarshalAs(UnmanagedType.U1)] bool divide)
    {
        int divide_ = divide ? 1 : 0;
        Module1.SendMessageW(parent_, 273, 9946uL, (long)divide_);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnFilePaneSelectionChanged(int selectedItemsCount)
    {
        // The count is passed unchanged; the widening to long keeps its sign, so a negative count
        // stays negative.
        Module1.SendMessageW(parent_, 273, 9954uL, selectedItemsCount);
        GC.KeepAlive(this);
    }
    public virtual unsafe void PreviewHandlerPath(CloudStoragePickerPaneUI.WPFUI.PreviewData previewData)
    {
        if (previewData == null)
        {
            // A null preview still sends the command, with lParam 0, so the parent can tell "no
            // preview" apart from a pointer to data.
            Module1.SendMessageW(parent_, 273, 9896uL, 0L);
        }
        else
        {
            // Allocates an unmanaged block sized for the marshalled layout of previewData, which
            // can differ from its managed size.
            IntPtr structureData_ = Marshal.AllocHGlobal(Marshal.SizeOf(previewData));
            // False because the block is freshly allocated and holds no old contents to release.
            Marshal.StructureToPtr(previewData, structureData_, false);
            // The parent receives the block's address as lParam and may read it only while the
            // send is in progress.
            long structureDataCon_ = structureData_.ToInt64();
            Module1.SendMessageW(parent_, 273, 9896uL, structureDataCon_);
            // Releases anything the marshaller allocated for nested fields such as strings; this
            // has to run before FreeHGlobal, while the block still holds those pointers.
            Marshal.DestroyStructure(structureData_, previewData.GetType());
            Marshal.FreeHGlobal(structureData_);
        }
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnPreparePreviewFullData()
    {
        Module1.SendMessageW(parent_, 273, 12096uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnSavePreviewChanges(CloudStoragePickerPaneUI.WPFUI.PreviewSaveData saveData)
    {
        // Unlike PreviewHandlerPath, a null argument sends nothing at all.
        if (saveData != null)
        {
            IntPtr structureData_ = Marshal.AllocHGlobal(Marshal.SizeOf(saveData));
            Marshal.StructureToPtr(saveData, structureData_, false);
            long structureDataCon_ = structureData_.ToInt64();
            Module1.SendMessageW(parent_, 273, 12095uL, structureDataCon_);
            Marshal.DestroyStructure(structureData_, saveData.GetType());
            Marshal.FreeHGlobal(structureData_);
        }
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnIgnorePreviewChanges()
    {
        Module1.SendMessageW(parent_, 273, 12093uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnActionPaneOpen()
    {
        Module1.SendMessageW(parent_, 273, 12094uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnActionButtonClick(CloudStoragePickerPaneUI.WPFUI.ActionPaneButtonID id)
    {
        // The id is cut to 16 bits and shifted into lParam's high word, leaving the low word 0;
        // for id 2, lParam is 131072.
        Module1.SendMessageW(parent_, 273, 9973uL, (uint)((ushort)(int)id << 16));
        GC.KeepAlive(this);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool OnOptionButtonClick(CloudStoragePickerPaneUI.WPFUI.ActionPaneButtonID id, [MarshalAs(UnmanagedType.U1)] bool shareFromFilePane)
    {
        int shareFromFilePane_ = shareFromFilePane ? 1 : 0;
        // Uses the same command as OnActionButtonClick but puts the flag in the low word; id 2
        // with shareFromFilePane true gives 131073. The result is true only when the parent
        // returns exactly 1.
        bool ret_ = Module1.SendMessageW(parent_, 273, 9973uL, (long)(uint)((ushort)(int)id << 16) | (long)(uint)(ushort)shareFromFilePane_) == 1;
        GC.KeepAlive(this);
        return ret_;
    }
    public virtual unsafe void OnPaneTabStops(int wparam, int lparam)
    {
        // Both values are passed through a uint cast, so they are zero-extended rather than
        // sign-extended; an lparam of -1 arrives as 4294967295.
        Module1.SendMessageW(parent_, 273, (uint)wparam, (uint)lparam);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnPaneGetOrientation()
    {
        Module1.SendMessageW(parent_, 273, 9924uL, 0L);
        GC.KeepAlive(this);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool OnCreateDownloadList()
    {
        // Any reply other than 1, including 0 or 2, reads as false.
        bool ret_ = Module1.SendMessageW(parent_, 273, 9956uL, 0L) == 1;
        GC.KeepAlive(this);
        return ret_;
    }
    public virtual unsafe void OnPaneUpdateRibbonCloudStates()
    {
        Module1.SendMessageW(parent_, 273, 9923uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnPaneUpdateRibbonSMStates()
    {
        Module1.SendMessageW(parent_, 273, 9960uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnPaneUpdateRibbonIMStates()
    {
        Module1.SendMessageW(parent_, 273, 9961uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnSetContextView([MarshalAs(UnmanagedType.U1)] bool isExpand, CloudStoragePickerPaneUI.WPFUI.ManageFilePanelStatus status)
    {
        int isExpand_ = isExpand ? 1 : 0;
        // status goes in the high word and isExpand in the low word; status 1 with isExpand true
        // gives 65537.
        Module1.SendMessageW(parent_, 273, 9978uL, (long)(uint)((ushort)(int)status << 16) | (long)(uint)(ushort)isExpand_);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnSetRibbonShareTab([MarshalAs(UnmanagedType.U1)] bool disableSmartShare, [MarshalAs(UnmanagedType.U1)] bool disableZipAndShare)
    {
        int disableSmartShare_ = disableSmartShare ? 1 : 0;
        int disableZipAndShare_ = disableZipAndShare ? 1 : 0;
        // disableZipAndShare goes in the high word and disableSmartShare in the low word; true and
        // false give 65536.
        Module1.SendMessageW(parent_, 273, 9980uL, (long)(uint)((ushort)disableZipAndShare_ << 16) | (long)(uint)(ushort)disableSmartShare_);
        GC.KeepAlive(this);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool OnPaneCheckNotificationRestrictions(int lparam)
    {
        // The lparam is zero-extended through uint, and the reply counts as true only when it is
        // 1.
        bool ret_ = Module1.SendMessageW(parent_, 273, 9969uL, (uint)lparam) == 1;
        GC.KeepAlive(this);
        return ret_;
    }
    public virtual unsafe void OnActionLockQuavoTor([MarshalAs(UnmanagedType.U1)] bool isLock)
    {
        int isLock_ = isLock ? 1 : 0;
        Module1.SendMessageW(parent_, 273, 9966uL, (long)isLock_);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnActionGetNoftification()
    {
        Module1.SendMessageW(parent_, 273, 9898uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnActionPaneHideButton()
    {
        Module1.SendMessageW(parent_, 273, 12108uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnActionPaneCloseButton()
    {
        Module1.SendMessageW(parent_, 273, 13170uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnUndoExecute([MarshalAs(UnmanagedType.U1)] bool canUndo)
    {
        int canUndo_ = canUndo ? 1 : 0;
        Module1.SendMessageW(parent_, 273, 12002uL, (long)canUndo_);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnActionPreviewButton([MarshalAs(UnmanagedType.U1)] bool expand)
    {
        int expand_ = expand ? 1 : 0;
        Module1.SendMessageW(parent_, 273, 12098uL, (long)expand_);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnExpandPreviewButton([MarshalAs(UnmanagedType.U1)] bool expand)
    {
        int expand_ = expand ? 1 : 0;
        Module1.SendMessageW(parent_, 273, 12110uL, (long)expand_);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnFilePaneSortColumnExecute(int sortColumn)
    {
        Module1.SendMessageW(parent_, 273, 12017uL, sortColumn);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnFilePaneSetViewExecute(int viewProperty)
    {
        Module1.SendMessageW(parent_, 273, 12036uL, viewProperty);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnFilePaneSortAscendingExecute()
    {
        // Ascending and descending share command 12019; lParam 1 means ascending.
        Module1.SendMessageW(parent_, 273, 12019uL, 1L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnFilePaneSortyDescendingExecute()
    {
        // lParam 0 selects descending on the same command as OnFilePaneSortAscendingExecute.
        Module1.SendMessageW(parent_, 273, 12019uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnFilePaneTransform(int spid)
    {
        // Only the listed spid values produce a message; any other value returns without notifying
        // the parent.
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
        {
            // spid goes in wParam's high word beside the command ID, and lParam is unused; spid 3
            // gives wParam 208650.
            Module1.SendMessageW(parent_, 273, (uint)((ushort)spid << 16) | 12042uL, 0L);
            break;
        }
        default:
        {
            break;
        }
        }
        GC.KeepAlive(this);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool ValidateQuavoTorVersionForPreview()
    {
        // The reply counts as true only when it is exactly 1.
        bool ret_ = Module1.SendMessageW(parent_, 273, 12091uL, 0L) == 1;
        GC.KeepAlive(this);
        return ret_;
    }
    public virtual unsafe void SetScrollbarShowOrHidden([MarshalAs(UnmanagedType.U1)] bool isShow)
    {
        int isShow_ = isShow ? 1 : 0;
        Module1.SendMessageW(parent_, 273, 12089uL, (uint)isShow_);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnActionPanePreviewSelectChange(int next)
    {
        // PostMessageW queues the message and returns without waiting, so the parent acts after
        // this method returns and no reply is read.
        Module1.PostMessageW(parent_, 273, 12039uL, next);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnActionPanePreviewDelete()
    {
        Module1.SendMessageW(parent_, 273, 12116uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnFilePaneMoreFMOptions()
    {
        Module1.SendMessageW(parent_, 273, 12043uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnZipAndShareExecute()
    {
        Module1.SendMessageW(parent_, 273, 12100uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnCreateAQuavoTorJobExecute()
    {
        Module1.SendMessageW(parent_, 273, 13109uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe int CheckShareCloudLinkMethods()
    {
        // The reply is narrowed to int, keeping only its low 32 bits.
        long ret_ = Module1.SendMessageW(parent_, 273, 12101uL, 0L);
        GC.KeepAlive(this);
        return (int)ret_;
    }
    public virtual unsafe void ShareCloudLinkToEmail()
    {
        Module1.SendMessageW(parent_, 273, 12102uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void ShareCloudLinkToIM()
    {
        Module1.SendMessageW(parent_, 273, 12103uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void ShareCloudLinkToSM()
    {
        Module1.SendMessageW(parent_, 273, 12104uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void ShareCloudLinkToWC()
    {
        Module1.SendMessageW(parent_, 273, 12106uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void ShareCloudLinkToClipboard()
    {
        Module1.SendMessageW(parent_, 273, 12105uL, 0L);
        GC.KeepAlive(this);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsScheduleDeletionSupport()
    {
        // This check reverses the convention used by methods such as OnCreateDownloadList: a reply
        // of 0 means true, and any other value means false.
        bool ret_ = Module1.SendMessageW(parent_, 273, 12122uL, 0L) == 0;
        GC.KeepAlive(this);
        return ret_;
    }
    public virtual unsafe void OnAccountChanges()
    {
        Module1.SendMessageW(parent_, 273, 12087uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void ReplaceFilesWithZippedFiles([MarshalAs(UnmanagedType.U1)] bool isReplaceZipsWithFileContent)
    {
        int isReplaceZipsWithFileContent_ = isReplaceZipsWithFileContent ? 1 : 0;
        Module1.SendMessageW(parent_, 273, 12045uL, (long)isReplaceZipsWithFileContent_);
        GC.KeepAlive(this);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool ShowSharedFilesDialog()
    {
        // As in IsScheduleDeletionSupport, a reply of 0 is read as true.
        bool ret_ = Module1.SendMessageW(parent_, 273, 12050uL, 0L) == 0;
        GC.KeepAlive(this);
        return ret_;
    }
    public virtual unsafe void SetZipPaneUnzipToFolder([MarshalAs(UnmanagedType.U1)] bool isShowUnzipToFolder)
    {
        int isShowUnzipToFolder_ = isShowUnzipToFolder ? 1 : 0;
        // The ushort cast leaves the 0 or 1 flag unchanged and keeps lParam's high word clear.
        Module1.SendMessageW(parent_, 273, 12140uL, (uint)(ushort)isShowUnzipToFolder_);
        GC.KeepAlive(this);
    }
    public virtual unsafe void FilePaneLoadComplete()
    {
        // Posted rather than sent, so the parent processes the load notice after this method has
        // returned.
        Module1.PostMessageW(parent_, 273, 12082uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void ActionPaneLoadComplete()
    {
        // Posted like FilePaneLoadComplete; nothing waits for the parent to handle it.
        Module1.PostMessageW(parent_, 273, 12083uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void ActionPaneLoadAlready([MarshalAs(UnmanagedType.U1)] bool isLoadAlready)
    {
        int isLoadAlready_ = isLoadAlready ? 1 : 0;
        // The 0 or 1 int is passed directly as lParam.
        Module1.SendMessageW(parent_, 273, 12114uL, isLoadAlready_);
        GC.KeepAlive(this);
    }
    public virtual unsafe void SetActionPanePreviewFileVisible()
    {
        Module1.SendMessageW(parent_, 273, 12115uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void SetManageFilesOptions(int opts)
    {
        // The opts bits are passed through unchanged as lParam.
        Module1.SendMessageW(parent_, 273, 12142uL, opts);
        GC.KeepAlive(this);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsMoveCopyToZipFileCanceled()
    {
        // A reply of 0 is read as true, matching IsScheduleDeletionSupport rather than the
        // equals-1 checks.
        bool ret_ = Module1.SendMessageW(parent_, 273, 12109uL, 0L) == 0;
        GC.KeepAlive(this);
        return ret_;
    }
    public virtual unsafe void OnSlideshowButtonPressed()
    {
        Module1.SendMessageW(parent_, 273, 12144uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void SetDeletionScheduleFlag(int flag)
    {
        Module1.SendMessageW(parent_, 273, 12125uL, flag);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnFilePaneSetColumnsExecute()
    {
        Module1.SendMessageW(parent_, 273, 12146uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void SetSearhOptions(CloudStoragePickerPaneUI.WPFUI.SearchMsgData searchMsgData)
    {
        // A null argument sends nothing; otherwise the data is copied, sent and freed in the same
        // order as in PreviewHandlerPath.
        if (searchMsgData != null)
        {
            IntPtr structureData_ = Marshal.AllocHGlobal(Marshal.SizeOf(searchMsgData));
            Marshal.StructureToPtr(searchMsgData, structureData_, false);
            long structureDataCon_ = structureData_.ToInt64();
            // The block is freed right after this call returns, so the parent has to copy any
            // search settings it keeps.
            Module1.SendMessageW(parent_, 273, 12151uL, structureDataCon_);
            Marshal.DestroyStructure(structureData_, searchMsgData.GetType());
            Marshal.FreeHGlobal(structureData_);
        }
        GC.KeepAlive(this);
    }
    public virtual unsafe void SetCurrentFolderStatus([MarshalAs(UnmanagedType.U1)] bool fEnabled)
    {
        int fEnabled_ = fEnabled ? 1 : 0;
        // Current-folder and all-subfolders states use separate commands, each carrying its flag
        // as 0 or 1 in lParam.
        Module1.SendMessageW(parent_, 273, 13110uL, (long)fEnabled_);
        GC.KeepAlive(this);
    }
    public virtual unsafe void SetAllSubfoldersStatus([MarshalAs(UnmanagedType.U1)] bool fEnabled)
    {
        int fEnabled_ = fEnabled ? 1 : 0;
        Module1.SendMessageW(parent_, 273, 13111uL, (long)fEnabled_);
        GC.KeepAlive(this);
    }
    public virtual unsafe void SetZipPaneFocus([MarshalAs(UnmanagedType.U1)] bool isFocus)
    {
        int isFocus_ = isFocus ? 1 : 0;
        // The focus flag is sent as 0 or 1 in lParam's low word.
        Module1.SendMessageW(parent_, 273, 13172uL, (uint)(ushort)isFocus_);
        GC.KeepAlive(this);
    }
    public virtual unsafe void SetFilePaneActive([MarshalAs(UnmanagedType.U1)] bool isActive)
    {
        int isActive_ = isActive ? 1 : 0;
        // The active flag is sent as 0 or 1 in lParam's low word.
        Module1.SendMessageW(parent_, 273, 13175uL, (uint)(ushort)isActive_);
        GC.KeepAlive(this);
    }
    public virtual unsafe void OnPreviewToolButtonUpdate()
    {
        Module1.SendMessageW(parent_, 273, 13176uL, 0L);
        GC.KeepAlive(this);
    }
    public virtual unsafe void SetZipPaneHighlight([MarshalAs(UnmanagedType.U1)] bool isHighlight)
    {
        int isHighlight_ = isHighlight ? 1 : 0;
        // The highlight flag is sent as 0 or 1 in lParam's low word.
        Module1.SendMessageW(parent_, 273, 13177uL, (uint)(ushort)isHighlight_);
        GC.KeepAlive(this);
    }
    public virtual unsafe void SetFilePaneOpenTabNum(int num)
    {
        // The tab count is sign-extended into lParam without any range check.
        Module1.SendMessageW(parent_, 273, 13187uL, num);
        GC.KeepAlive(this);
    }
}
