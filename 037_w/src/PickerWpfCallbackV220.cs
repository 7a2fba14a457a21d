/*
 * Adapts the V220 picker UI callback interface to a native handle, using the same encoding as the
 * V215 adapter. Each callback packs flags, IDs or counts into a command code and a 64-bit value,
 * then forwards them with the stored handle and 273, usually through Module1.a. Unlike the V215
 * adapter, it has no callbacks that build or convert native download lists. It also adds a preview
 * flag setter and a reset, and its transform filter accepts two more IDs. Every method ends with
 * GC.KeepAlive(this), so the instance outlives the native call.
 */
using System;
using System.Runtime.InteropServices;
using CloudStoragePicker;


// ReSharper disable InconsistentNaming

class PickerWpfCallbackV220 : CloudStoragePicker.V220.WPFUI.IWpfCallback
{
    /// <summary>
    /// Set once by the constructor and passed first to every forwarding call. This class never
    /// frees it, so the native object must remain valid while callbacks can still arrive.
    /// </summary>
    unsafe private NativeHandle* _f;

    /// <summary>
    /// The pointer is kept as given, with no null check.
    /// </summary>
    public unsafe PickerWpfCallbackV220(NativeHandle* pf2)
    {
        this._f = pf2;
    }

    /// <summary>
    /// Sends 1 for expand and 0 otherwise under code 9942.
    /// </summary>
    public unsafe virtual void OnFilePaneMaximizeButton([MarshalAs(UnmanagedType.U1)] bool expand) {
        int num = 0;
        if (expand) {
            num = 1;
        }
        Module1.a(this._f, 273u, 9942uL, (long)num);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Sends the divide flag as 1 or 0 under code 9946.
    /// </summary>
    public unsafe virtual void OnFilePaneDivideWidth([MarshalAs(UnmanagedType.U1)] bool divide) {
        int num = 0;
        if (divide) {
            num = 1;
        }
        Module1.a(this._f, 273u, 9946uL, (long)num);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The count is widened to long with its sign kept, so -1 arrives as -1.
    /// </summary>
    public unsafe virtual void OnFilePaneSelectionChanged(int selectedItemsCount) {
        Module1.a(this._f, 273u, 9954uL, (long)selectedItemsCount);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// High word is the button ID and low word is the flag. For example, ID 7 with state false is
    /// sent as 458752, and with true as 458753.
    /// </summary>
    public unsafe virtual void OnActionButtonStateChange(CloudStoragePicker.V220.WPFUI.ActionPaneButtonID id, [MarshalAs(UnmanagedType.U1)] bool state) {
        long num = (int)(uint)(ushort)(int)id;
        int stateValue = 0;
        if (state) {
            stateValue = 1;
        }
        long lparam = num << 16 | (long)(uint)((ushort)stateValue);
        Module1.a(this._f, 273u, 9971uL, lparam);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// A null argument forwards 0. Otherwise the object is marshalled into a new unmanaged block
    /// and that block's address is sent.
    /// </summary>
    public unsafe virtual void PreviewHandlerPath(CloudStoragePicker.V220.WPFUI.PreviewData previewData)
    {
        if (previewData == null)
        {
            Module1.a(this._f, 273u, 9896uL, 0L);
        }
        else
        {
            IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(previewData));
            Marshal.StructureToPtr(previewData, intPtr, false);
            void* intPtr2 = intPtr.ToPointer();

            Module1.a(this._f, 273u, 9896uL, (long)intPtr2);
            // Both release calls run right after the forwarding call returns, so the receiver can
            // use the block only while that call is in progress.
            Marshal.DestroyStructure(intPtr, previewData.GetType());
            Marshal.FreeHGlobal(intPtr);
        }
        GC.KeepAlive(this);
    }

    public unsafe virtual void OnPreparePreviewFullData() {
        Module1.a(this._f, 273u, 12096uL, 0L);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// When the argument is null, no command is sent and only the KeepAlive runs.
    /// </summary>
    public unsafe virtual void OnSavePreviewChanges(CloudStoragePicker.V220.WPFUI.PreviewSaveData saveData) {
        if (saveData != null)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(saveData));
            Marshal.StructureToPtr(saveData, intPtr, false);
            void* intPtr2 = intPtr.ToPointer();
            Module1.a(this._f, 273u, 12095uL, (long)intPtr2);
            Marshal.DestroyStructure(intPtr, saveData.GetType());
            Marshal.FreeHGlobal(intPtr);
        }
        GC.KeepAlive(this);
    }

    public unsafe virtual void OnIgnorePreviewChanges() {
        Module1.a(this._f, 273u, 12093uL, 0L);
        GC.KeepAlive(this);
    }

    public unsafe virtual void OnActionPaneOpen() {
        Module1.a(this._f, 273u, 12094uL, 0L);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The ID goes in the high 16 bits and the low word stays zero, so ID 4 becomes 262144.
    /// </summary>
    public unsafe virtual void OnActionButtonClick(CloudStoragePicker.V220.WPFUI.ActionPaneButtonID id) {
        long lparam = (long)(uint)(ushort)(int)id << 16;
        Module1.a(this._f, 273u, 9973uL, lparam);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Forwards the same code and value as a button click, and reports true only when the call
    /// returns exactly 1.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe virtual bool OnOptionButtonClick(CloudStoragePicker.V220.WPFUI.ActionPaneButtonID id)
    {
        long lparam = (long)(uint)(ushort)(int)id << 16;
        bool result = Module1.a(this._f, 273u, 9973uL, lparam) == 1L;
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Shares code 9973 with the click callbacks. The state keeps only its low 16 bits, so ID 1
    /// with state 2 gives 65538, and state -1 becomes 65535.
    /// </summary>
    public unsafe virtual void OnActionEncryptionMethodChange(CloudStoragePicker.V220.WPFUI.ActionPaneButtonID id, int state) {
        long lparam = (long)(uint)(ushort)(int)id << 16 | (long)(uint)(ushort)state;
        Module1.a(this._f, 273u, 9973uL, lparam);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The forwarded 64-bit result is truncated to its low 32 bits by the unchecked cast.
    /// </summary>
    public unsafe virtual int OnActionEncryptionMethodEnable()
    {
        int result = (int)Module1.a(this._f, 273u, 9938uL, 0L);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Both arguments go through uint, so negative values arrive as large positives. wparam serves
    /// directly as the command code.
    /// </summary>
    public unsafe virtual void OnPaneTabStops(int wparam, int lparam)
    {
        Module1.a(this._f, 273u, (ulong)(uint)wparam, (long)(uint)lparam);
        GC.KeepAlive(this);
    }

    public unsafe virtual void OnPaneGetOrientation() {
        Module1.a(this._f, 273u, 9924uL, 0L);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Any forwarded result other than exactly 1 yields false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe virtual bool OnCreateDownloadList() {
        bool created = Module1.a(this._f, 273u, 9956uL, 0L) == 1L;
        GC.KeepAlive(this);
        return created;
    }

    public unsafe virtual void OnPaneUpdateRibbonCloudStates() {
        Module1.a(this._f, 273u, 9923uL, 0L);
        GC.KeepAlive(this);
    }

    public unsafe virtual void OnPaneUpdateRibbonSMStates() {
        Module1.a(this._f, 273u, 9960uL, 0L);
        GC.KeepAlive(this);
    }

    public unsafe virtual void OnPaneUpdateRibbonIMStates() {
        Module1.a(this._f, 273u, 9961uL, 0L);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The disable flag is placed in bits 16 and up and the expand flag in the low word. With both
    /// set, the value is 65537.
    /// </summary>
    public unsafe virtual void OnSetContextView([MarshalAs(UnmanagedType.U1)] bool isExpand, [MarshalAs(UnmanagedType.U1)] bool disableManageFilePanel) {
        int expandValue = 0;
        if (isExpand) {
            expandValue = 1;
        }
        int disableValue = 0;
        if (disableManageFilePanel) {
            disableValue = 1;
        }
        Module1.a(this._f, 273u, 9978uL, (long)(uint)((ushort)disableValue << 16 | (ushort)expandValue));
        GC.KeepAlive(this);
    }

    /// <summary>
    /// A negative argument is reinterpreted as unsigned before widening, so -2 becomes 4294967294.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe virtual bool OnPaneCheckNotificationRestrictions(int lparam) {
        bool result = Module1.a(this._f, 273u, 9969uL, (long)(uint)lparam) == 1L;
        GC.KeepAlive(this);
        return result;
    }

    public unsafe virtual void OnActionLockQuavoTor([MarshalAs(UnmanagedType.U1)] bool isLock) {
        int num = 0;
        if (isLock) {
            num = 1;
        }
        Module1.a(this._f, 273u, 9966uL, (long)num);
        GC.KeepAlive(this);
    }

    public unsafe virtual void OnActionGetNoftification() {
        Module1.a(this._f, 273u, 9898uL, 0L);
        GC.KeepAlive(this);
    }

    public unsafe virtual void OnUndoExecute([MarshalAs(UnmanagedType.U1)] bool canUndo) {
        int num = 0;
        if (canUndo) {
            num = 1;
        }
        Module1.a(this._f, 273u, 12002uL, (long)num);
        GC.KeepAlive(this);
    }

    public unsafe virtual void OnActionPreviewButton([MarshalAs(UnmanagedType.U1)] bool expand) {
        int num = 0;
        if (expand) {
            num = 1;
        }
        Module1.a(this._f, 273u, 12098uL, (long)num);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The column number is sent sign-extended under code 12017.
    /// </summary>
    public unsafe virtual void OnFilePaneSortColumnExecute(int sortColumn) {
        Module1.a(this._f, 273u, 12017uL, (long)sortColumn);
        GC.KeepAlive(this);
    }

    public unsafe virtual void OnFilePaneSetViewExecute(int viewProperty) {
        Module1.a(this._f, 273u, 12036uL, (long)viewProperty);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Shares code 12019 with the descending sort, and the value 1 selects ascending.
    /// </summary>
    public unsafe virtual void OnFilePaneSortAscendingExecute() {
        Module1.a(this._f, 273u, 12019uL, 1L);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Sends 0 under the code shared with the ascending sort.
    /// </summary>
    public unsafe virtual void OnFilePaneSortyDescendingExecute() {
        Module1.a(this._f, 273u, 12019uL, 0L);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Only IDs 42, 3, 50 and 51 are forwarded, and all others are dropped. The ID forms the high
    /// 16 bits of the command code above 12042, so 50 gives 3276800 + 12042 = 3288842.
    /// </summary>
    public unsafe virtual void OnFilePaneTransform(int spid) {
        if (spid == 42 || spid == 3 || spid == 50 || spid == 51)
        {
            Module1.a(this._f, 273u, (ulong)(uint)(ushort)spid << 16 | 12042uL, 0L);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// True only when the forwarded result is exactly 1.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe virtual bool ValidateQuavoTorVersionForPreview()
    {
        bool result = Module1.a(this._f, 273u, 12091uL, 0L) == 1L;
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// The conditional yields an int of 1 or 0, which widens to the long value.
    /// </summary>
    public unsafe virtual void SetScrollbarShowOrHidden([MarshalAs(UnmanagedType.U1)] bool isShow)
    {
        Module1.a(this._f, 273u, 12089uL, (isShow ? 1 : 0));
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Uses Module1.b in place of Module1.a, passing 1 when next is true and 0 otherwise.
    /// </summary>
    public unsafe virtual void OnActionPanePreviewSelectChange([MarshalAs(UnmanagedType.U1)] bool next) {
        int num = 0;
        if (next) {
            num = 1;
        }
        Module1.b(this._f, 273u, 12039uL, (long)num);
        GC.KeepAlive(this);
    }

    public unsafe virtual void OnFilePaneMoreFMOptions() {
        Module1.a(this._f, 273u, 12043uL, 0L);
        GC.KeepAlive(this);
    }

    public unsafe virtual void OnZipAndShareExecute() {
        Module1.a(this._f, 273u, 12100uL, 0L);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Only the low 32 bits of the forwarded result are returned.
    /// </summary>
    public unsafe virtual int CheckShareCloudLinkMethods() {
        int result = (int)Module1.a(this._f, 273u, 12101uL, 0L);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe virtual void ShareCloudLinkToEmail() {
        Module1.a(this._f, 273u, 12102uL, 0L);
        GC.KeepAlive(this);
    }

    public unsafe virtual void ShareCloudLinkToIM() {
        Module1.a(this._f, 273u, 12103uL, 0L);
        GC.KeepAlive(this);
    }

    public unsafe virtual void ShareCloudLinkToSM() {
        Module1.a(this._f, 273u, 12104uL, 0L);
        GC.KeepAlive(this);
    }

    public unsafe virtual void ShareCloudLinkToClipboard() {
        Module1.a(this._f, 273u, 12105uL, 0L);
        GC.KeepAlive(this);
    }

    public unsafe virtual void OnAccountChanges() {
        Module1.a(this._f, 273u, 12087uL, 0L);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Sends 1 or 0 under code 12045.
    /// </summary>
    public unsafe virtual void ReplaceFilesWithZippedFiles([MarshalAs(UnmanagedType.U1)] bool isReplaceZipsWithFileContent) {
        int num = 0;
        if (isReplaceZipsWithFileContent) {
            num = 1;
        }
        Module1.a(this._f, 273u, 12045uL, (long)num);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Succeeds on 0 instead of 1: any nonzero forwarded result returns false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe virtual bool ShowSharedFilesDialog() {
        bool shown = Module1.a(this._f, 273u, 12050uL, 0L) == 0L;
        GC.KeepAlive(this);
        return shown;
    }

    /// <summary>
    /// The ushort cast leaves 0 and 1 unchanged, so the value sent under code 12140 is 1 when flag
    /// is true and 0 otherwise.
    /// </summary>
    public unsafe virtual void SetPreviewFlag([MarshalAs(UnmanagedType.U1)] bool flag) {
        long lparam = (long)(uint)(ushort)((!flag) ? 0 : 1);
        Module1.a(this._f, 273u, 12140uL, lparam);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Like OnActionPanePreviewSelectChange, this goes through Module1.b, here with code 12083 and
    /// value 0.
    /// </summary>
    public unsafe virtual void ResetPreviewState() {
        Module1.b(this._f, 273u, 12083uL, 0L);
        GC.KeepAlive(this);
    }
}
