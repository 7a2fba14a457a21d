/*
 * Forwards events and queries from the WPF user interface to a native host window as Win32
 * WM_COMMAND messages (273). WpfCallbackV240 implements IWpfCallback and holds the host's window
 * handle. Each callback turns its arguments into a command ID in wParam and a value in lParam,
 * using 0/1 for flags, 16-bit halves for packed pairs, or a pointer to a marshaled struct. Most
 * calls use SendMessageW, so they block until the host has handled the message, and some return
 * the host's reply as a bool or int. A few notifications that carry only integers are posted and
 * do not wait.
 */
using System;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows;
using CloudStoragePicker.V240.WPFUI;
using System.Runtime.InteropServices;

/// <summary>
/// wParam and lParam are declared as 64-bit integers, so the Int32 and UInt32 values passed by the
/// callbacks widen implicitly. SendMessageW returns the window procedure's LRESULT, and
/// PostMessageW returns nonzero once the message is queued.
/// </summary>
internal static class NativeMethods
{
    [DllImport("user32.dll")]
    public static extern Int64 SendMessageW(IntPtr hWnd, UInt32 msg, UInt64 wParam, Int64 lParam);

    [DllImport("user32.dll")]
    public static extern Int32 PostMessageW(IntPtr hWnd, UInt32 msg, UInt64 wParam, Int64 lParam);
}

class WpfCallbackV240 : IWpfCallback
{
    /// <summary>
    /// The host window that receives every message. It is set once by the constructor and never
    /// checked, so a stale handle makes every callback a no-op on the native side.
    /// </summary>
    private unsafe IntPtr parent_;
		
		public unsafe WpfCallbackV240(IntPtr parent)
		{
		    parent_ = parent;
		}
		
		public virtual void OnFilePaneMaximizeButton([MarshalAs(UnmanagedType.U1)] Boolean expand)
		{
		    Int32 dwParam2;
		    if (expand)
		    {
		        dwParam2 = 1;
		    }
		    else
		    {
		        dwParam2 = 0;
		    }
		    // Flag callbacks map true to 1 and false to 0 in lParam. For example, expand=true
		    // sends command 9942 with lParam 1.
		    NativeMethods.SendMessageW(parent_, 273, 9942, dwParam2);
		    // Keeps this instance reachable until the native call has returned, so it cannot be
		    // collected while the host is still handling the message.
		    GC.KeepAlive(this);
		}
		
		public virtual void OnFilePaneHideButton()
		{
		    NativeMethods.SendMessageW(parent_, 273, 12052, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnFilePaneDivideWidth([MarshalAs(UnmanagedType.U1)] Boolean divide)
		{
		    Int32 dwParam2;
		    if (divide)
		    {
		        dwParam2 = 1;
		    }
		    else
		    {
		        dwParam2 = 0;
		    }
		    NativeMethods.SendMessageW(parent_, 273, 9946, dwParam2);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnFilePaneSelectionChanged(Int32 selectedItemsCount)
		{
		    // The count is passed unchanged as lParam, and a negative Int32 sign-extends to the
		    // 64-bit parameter.
		    NativeMethods.SendMessageW(parent_, 273, 9954, selectedItemsCount);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnActionButtonStateChange(ActionPaneButtonID id, [MarshalAs(UnmanagedType.U1)] Boolean state)
		{
		    Int32 dwParam2;
		    if (state)
		    {
		        dwParam2 = 1;
		    }
		    else
		    {
		        dwParam2 = 0;
		    }
		    // Packs the button ID into the high 16 bits and the flag into the low 16 bits. For
		    // example, id=3 and state=true give (3 << 16) | 1 = 196609. IDs wider than 16 bits are
		    // truncated by the UInt16 cast.
		    NativeMethods.SendMessageW(parent_, 273, 9971, (UInt32) ((UInt16) id << 16) | (UInt16) dwParam2);
		    GC.KeepAlive(this);
		}
		
		public virtual unsafe void PreviewHandlerPath(PreviewData previewData)
		{
		    // A null argument still sends 9896, with lParam 0, so the host must accept a zero
		    // pointer as "no preview".
		    if (previewData == null)
		    {
		        NativeMethods.SendMessageW(parent_, 273, 9896, 0);
		    }
		    else
		    {
		        // Copies the managed object into a newly allocated unmanaged block sized by
		        // Marshal.SizeOf. fDeleteOld is false because the block holds no earlier structure
		        // to release.
		        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(previewData));
		        Marshal.StructureToPtr(previewData, ptr, false);
		        IntPtr lParam = (IntPtr) ptr.ToPointer();
		        // The pointer is only valid during this call. That is why SendMessageW is used
		        // here: a posted message would reach the host after the block is freed below.
		        NativeMethods.SendMessageW(parent_, 273, 9896, (Int64) lParam);
		        // DestroyStructure releases any memory the marshaler allocated for the struct's
		        // fields, and it must run before FreeHGlobal releases the block that holds those
		        // references.
		        Marshal.DestroyStructure(ptr, previewData.GetType());
		        Marshal.FreeHGlobal(ptr);
		    }
		    GC.KeepAlive(this);
		}
		
		public virtual void OnPreparePreviewFullData()
		{
		    NativeMethods.SendMessageW(parent_, 273, 12096, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual unsafe void OnSavePreviewChanges(PreviewSaveData saveData)
		{
		    // Unlike PreviewHandlerPath, a null argument sends nothing at all.
		    if (saveData != null)
		    {
		        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(saveData));
		        Marshal.StructureToPtr(saveData, ptr, false);
		        IntPtr lParam = (IntPtr) ptr.ToPointer();
		        NativeMethods.SendMessageW(parent_, 273, 12095, (Int64) lParam);
		        Marshal.DestroyStructure(ptr, saveData.GetType());
		        Marshal.FreeHGlobal(ptr);
		    }
		    GC.KeepAlive(this);
		}
		
		public virtual void OnIgnorePreviewChanges()
		{
		    NativeMethods.SendMessageW(parent_, 273, 12093, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnActionPaneOpen()
		{
		    NativeMethods.SendMessageW(parent_, 273, 12094, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnActionButtonClick(ActionPaneButtonID id)
		{
		    // Shares command 9973 with OnOptionButtonClick and OnActionEncryptionMethodChange. The
		    // button ID is in the high word and the low word is 0, so the host tells them apart
		    // only by ID and low word.
		    NativeMethods.SendMessageW(parent_, 273, 9973, (UInt32) ((UInt16) id << 16));
		    GC.KeepAlive(this);
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual Boolean OnOptionButtonClick(ActionPaneButtonID id)
		{
		    // True only when the host returns exactly 1. Any other reply, including other nonzero
		    // values, gives false.
		    Boolean result = NativeMethods.SendMessageW(parent_, 273, 9973, (UInt32) ((UInt16) id << 16)) == 1;
		    GC.KeepAlive(this);
		    return result;
		}
		
		public virtual void OnActionEncryptionMethodChange(ActionPaneButtonID id, Int32 state)
		{
		    // The state is cut to its low 16 bits. For example, state 70000 becomes 4464 in the
		    // low word.
		    NativeMethods.SendMessageW(parent_, 273, 9973, (UInt32) ((UInt16) id << 16) | (UInt16) state);
		    GC.KeepAlive(this);
		}
		
		public virtual Int32 OnActionEncryptionMethodEnable()
		{
		    // Keeps only the low 32 bits of the 64-bit reply.
		    Int32 result = (Int32) NativeMethods.SendMessageW(parent_, 273, 9938, 0);
		    GC.KeepAlive(this);
		    return result;
		}
		
		public virtual void OnPaneTabStops(Int32 wparam, Int32 lparam)
		{
		    // The caller supplies the command ID itself as wParam. Both values are reinterpreted
		    // as UInt32 before widening, so -1 arrives as 4294967295 rather than sign-extended.
		    NativeMethods.SendMessageW(parent_, 273, (UInt32) wparam, (UInt32) lparam);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnPaneGetOrientation()
		{
		    NativeMethods.SendMessageW(parent_, 273, 9924, 0);
		    GC.KeepAlive(this);
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual Boolean OnCreateDownloadList()
		{
		    Boolean result = NativeMethods.SendMessageW(parent_, 273, 9956, 0) == 1;
		    GC.KeepAlive(this);
		    return result;
		}
		
		public virtual void OnPaneUpdateRibbonCloudStates()
		{
		    NativeMethods.SendMessageW(parent_, 273, 9923, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnPaneUpdateRibbonSMStates()
		{
		    NativeMethods.SendMessageW(parent_, 273, 9960, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnPaneUpdateRibbonIMStates()
		{
		    NativeMethods.SendMessageW(parent_, 273, 9961, 0);
		    GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Packs two flags into lParam: disableManageFilePanel goes in the high word and isExpand
		/// in the low word.
		/// </summary>
		public virtual void OnSetContextView([MarshalAs(UnmanagedType.U1)] Boolean isExpand, [MarshalAs(UnmanagedType.U1)] Boolean disableManageFilePanel)
		{
		    Int32 s;
		    Int32 t;
		    if (isExpand)
		    {
		        t = 1;
		    }
		    else
		    {
		        t = 0;
		    }
		    if (disableManageFilePanel)
		    {
		        s = 1;
		    }
		    else
		    {
		        s = 0;
		    }
		    // Casts bind tighter than the shift, so s is shifted after widening to Int32. For
		    // example, s=1 and t=1 give 65536 | 1 = 65537, and s=0 and t=1 give 1.
		    NativeMethods.SendMessageW(parent_, 273, 9978, (Int32) (Int16) s << 16 | (UInt32) (UInt16) t);
		    GC.KeepAlive(this);
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual Boolean OnPaneCheckNotificationRestrictions(Int32 lparam)
		{
		    // lParam is reinterpreted as UInt32, so a negative value reaches the host
		    // zero-extended.
		    Boolean result = NativeMethods.SendMessageW(parent_, 273, 9969, (UInt32) lparam) == 1;
		    GC.KeepAlive(this);
		    return result;
		}
		
		public virtual void OnActionLockQuavoTor([MarshalAs(UnmanagedType.U1)] Boolean isLock)
		{
		    Int32 dwParam2;
		    if (isLock)
		    {
		        dwParam2 = 1;
		    }
		    else
		    {
		        dwParam2 = 0;
		    }
		    NativeMethods.SendMessageW(parent_, 273, 9966, dwParam2);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnActionGetNoftification()
		{
		    NativeMethods.SendMessageW(parent_, 273, 9898, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnActionPaneHideButton()
		{
		    NativeMethods.SendMessageW(parent_, 273, 12108, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnUndoExecute([MarshalAs(UnmanagedType.U1)] Boolean canUndo)
		{
		    Int32 dwParam2;
		    if (canUndo)
		    {
		        dwParam2 = 1;
		    }
		    else
		    {
		        dwParam2 = 0;
		    }
		    NativeMethods.SendMessageW(parent_, 273, 12002, dwParam2);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnActionPreviewButton([MarshalAs(UnmanagedType.U1)] Boolean expand)
		{
		    Int32 dwParam2;
		    if (expand)
		    {
		        dwParam2 = 1;
		    }
		    else
		    {
		        dwParam2 = 0;
		    }
		    NativeMethods.SendMessageW(parent_, 273, 12098, dwParam2);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnExpandPreviewButton([MarshalAs(UnmanagedType.U1)] Boolean expand)
		{
		    Int32 dwParam2;
		    if (expand)
		    {
		        dwParam2 = 1;
		    }
		    else
		    {
		        dwParam2 = 0;
		    }
		    NativeMethods.SendMessageW(parent_, 273, 12110, dwParam2);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnFilePaneSortColumnExecute(Int32 sortColumn)
		{
		    NativeMethods.SendMessageW(parent_, 273, 12017, sortColumn);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnFilePaneSetViewExecute(Int32 viewProperty)
		{
		    NativeMethods.SendMessageW(parent_, 273, 12036, viewProperty);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnFilePaneSortAscendingExecute()
		{
		    // Ascending and descending share command 12019 and differ only in lParam, which is 1
		    // for ascending and 0 for descending.
		    NativeMethods.SendMessageW(parent_, 273, 12019, 1);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnFilePaneSortyDescendingExecute()
		{
		    NativeMethods.SendMessageW(parent_, 273, 12019, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnFilePaneTransform(Int32 spid)
		{
		    // Only these six spid values reach the host, and any other value returns without
		    // sending.
		    if ((spid == 42) || (spid == 3) || (spid == 50) || (spid == 5) || (spid == 51) || (spid == 65))
		    {
		        // Here the spid goes into the high word of wParam alongside command 12042, and
		        // lParam is 0. For example, spid=3 gives wParam (3 << 16) | 12042 = 208650.
		        NativeMethods.SendMessageW(parent_, 273, (UInt32) ((UInt16) spid << 16) | 12042, 0);
		    }
		    GC.KeepAlive(this);
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual Boolean ValidateQuavoTorVersionForPreview()
		{
		    Boolean result = NativeMethods.SendMessageW(parent_, 273, 12091, 0) == 1;
		    GC.KeepAlive(this);
		    return result;
		}
		
		public virtual void SetScrollbarShowOrHidden([MarshalAs(UnmanagedType.U1)] Boolean isShow)
		{
		    Int32 dwParam;
		    if (isShow)
		    {
		        dwParam = 1;
		    }
		    else
		    {
		        dwParam = 0;
		    }
		    NativeMethods.SendMessageW(parent_, 273, 12089, dwParam);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnActionPanePreviewSelectChange(Int32 next)
		{
		    // Posted rather than sent, so this returns before the host reacts. That works because
		    // only an integer travels with the message.
		    NativeMethods.PostMessageW(parent_, 273, 12039, next);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnFilePaneMoreFMOptions()
		{
		    NativeMethods.SendMessageW(parent_, 273, 12043, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnZipAndShareExecute()
		{
		    NativeMethods.SendMessageW(parent_, 273, 12100, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnCreateAQuavoTorJobExecute()
		{
		    NativeMethods.SendMessageW(parent_, 273, 13109, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual Int32 CheckShareCloudLinkMethods()
		{
		    // The host's reply is truncated to 32 bits and returned unchanged, with no mapping to
		    // a bool.
		    Int32 result = (Int32) NativeMethods.SendMessageW(parent_, 273, 12101, 0);
		    GC.KeepAlive(this);
		    return result;
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual Boolean CheckShareWindowsCharmsSupport()
		{
		    // The test is inverted compared with the ==1 queries: the result is true only when the
		    // host replies 0.
		    Boolean result = NativeMethods.SendMessageW(parent_, 273, 12107, 0) == 0;
		    GC.KeepAlive(this);
		    return result;
		}
		
		public virtual void ShareCloudLinkToEmail()
		{
		    NativeMethods.SendMessageW(parent_, 273, 12102, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual void ShareCloudLinkToIM()
		{
		    NativeMethods.SendMessageW(parent_, 273, 12103, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual void ShareCloudLinkToSM()
		{
		    NativeMethods.SendMessageW(parent_, 273, 12104, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual void ShareCloudLinkToWC()
		{
		    NativeMethods.SendMessageW(parent_, 273, 12106, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual void ShareCloudLinkToClipboard()
		{
		    NativeMethods.SendMessageW(parent_, 273, 12105, 0);
		    GC.KeepAlive(this);
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual Boolean IsScheduleDeletionSupport()
		{
		    // True only when the host returns 0, the same as CheckShareWindowsCharmsSupport.
		    Boolean result = NativeMethods.SendMessageW(parent_, 273, 12122, 0) == 0;
		    GC.KeepAlive(this);
		    return result;
		}
		
		public virtual void OnAccountChanges()
		{
		    NativeMethods.SendMessageW(parent_, 273, 12087, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual void ReplaceFilesWithZippedFiles([MarshalAs(UnmanagedType.U1)] Boolean isReplaceZipsWithFileContent)
		{
		    Int32 dwParam2;
		    if (isReplaceZipsWithFileContent)
		    {
		        dwParam2 = 1;
		    }
		    else
		    {
		        dwParam2 = 0;
		    }
		    NativeMethods.SendMessageW(parent_, 273, 12045, dwParam2);
		    GC.KeepAlive(this);
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual Boolean ShowSharedFilesDialog()
		{
		    // Also true only on a zero reply, so a nonzero host result reads as false.
		    Boolean result = NativeMethods.SendMessageW(parent_, 273, 12050, 0) == 0;
		    GC.KeepAlive(this);
		    return result;
		}
		
		public virtual void SetZipPaneUnzipToFolder([MarshalAs(UnmanagedType.U1)] Boolean isShowUnzipToFolder)
		{
		    Int32 dwParam;
		    if (isShowUnzipToFolder)
		    {
		        dwParam = 1;
		    }
		    else
		    {
		        dwParam = 0;
		    }
		    NativeMethods.SendMessageW(parent_, 273, 12140, dwParam);
		    GC.KeepAlive(this);
		}
		
		public virtual void FilePaneLoadComplete()
		{
		    // Posted, so the host sees load completion asynchronously. If it must run in order
		    // with later sent messages, note that sent messages to the same thread are handled
		    // before queued ones.
		    NativeMethods.PostMessageW(parent_, 273, 12082, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual void ActionPaneLoadComplete()
		{
		    NativeMethods.PostMessageW(parent_, 273, 12083, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual void ActionPaneLoadAlready([MarshalAs(UnmanagedType.U1)] Boolean isLoadAlready)
		{
		    Int32 dwParam;
		    if (isLoadAlready)
		    {
		        dwParam = 1;
		    }
		    else
		    {
		        dwParam = 0;
		    }
		    NativeMethods.SendMessageW(parent_, 273, 12114, dwParam);
		    GC.KeepAlive(this);
		}
		
		public virtual void SetActionPanePreviewFileVisible()
		{
		    NativeMethods.SendMessageW(parent_, 273, 12115, 0);
		    GC.KeepAlive(this);
		}
		
		/// <summary>
		/// The options value is passed through untouched as lParam.
		/// </summary>
		public virtual void SetManageFilesOptions(Int32 opts)
		{
		    NativeMethods.SendMessageW(parent_, 273, 12142, opts);
		    GC.KeepAlive(this);
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual Boolean IsMoveCopyToZipFileCanceled()
		{
		    // Returns true when the host replies 0, so a host that returns nonzero to mean
		    // "canceled" would be read as not canceled.
		    Boolean result = NativeMethods.SendMessageW(parent_, 273, 12109, 0) == 0;
		    GC.KeepAlive(this);
		    return result;
		}
		
		public virtual void OnSlideshowButtonPressed()
		{
		    NativeMethods.SendMessageW(parent_, 273, 12144, 0);
		    GC.KeepAlive(this);
		}
		
		public virtual void SetDeletionScheduleFlag(Int32 flag)
		{
		    NativeMethods.SendMessageW(parent_, 273, 12125, flag);
		    GC.KeepAlive(this);
		}
		
		public virtual void OnFilePaneSetColumnsExecute()
		{
		    NativeMethods.SendMessageW(parent_, 273, 12146, 0);
		    GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Follows the same allocate, marshal, send, destroy and free sequence as
		/// OnSavePreviewChanges. A null argument sends nothing, and the unmanaged block lives only
		/// for the duration of the synchronous send.
		/// </summary>
		public virtual unsafe void SetSearhOptions(SearchMsgData searchMsgData)
		{
		    if (searchMsgData != null)
		    {
		        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(searchMsgData));
		        Marshal.StructureToPtr(searchMsgData, ptr, false);
		        IntPtr lParam = (IntPtr) ptr.ToPointer();
		        NativeMethods.SendMessageW(parent_, 273, 12151, (Int64) lParam);
		        Marshal.DestroyStructure(ptr, searchMsgData.GetType());
		        Marshal.FreeHGlobal(ptr);
		    }
		    GC.KeepAlive(this);
		}
		
		public virtual void SetCurrentFolderStatus([MarshalAs(UnmanagedType.U1)] Boolean fEnabled)
		{
		    Int32 dwParam;
		    if (fEnabled)
		    {
		        dwParam = 1;
		    }
		    else
		    {
		        dwParam = 0;
		    }
		    // The current-folder flag (13110) and the all-subfolders flag (13111) are separate
		    // commands, so setting one does not change the other on the host side.
		    NativeMethods.SendMessageW(parent_, 273, 13110, dwParam);
		    GC.KeepAlive(this);
		}
		
		public virtual void SetAllSubfoldersStatus([MarshalAs(UnmanagedType.U1)] Boolean fEnabled)
		{
		    Int32 dwParam;
		    if (fEnabled)
		    {
		        dwParam = 1;
		    }
		    else
		    {
		        dwParam = 0;
		    }
		    NativeMethods.SendMessageW(parent_, 273, 13111, dwParam);
		    GC.KeepAlive(this);
		}
};
