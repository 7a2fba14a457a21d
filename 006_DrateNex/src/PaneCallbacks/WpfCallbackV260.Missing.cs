using System;
using CloudStoragePicker.WPFUI;
using CloudStoragePickerPaneUI.V260.WPFUI;

// The V260 interface members this copy (037, the only V260 one) lacks. Those whose host command id
// stands in the module's other copies send it as those copies do (ids and packing from 036's
// PaneUI WpfCallback, the list handed over as EldaRex.WXFDownloadList4 as in MiveRa.WpfCallbackV240);
// the others have no id in any copy, so no message is sent and each call is declined, as the glue's
// own DrateNex.CloudCallback.OnPickerRecentFilesAction declines the recent-files action.
partial class WpfCallbackV260 : DeclinedPaneCallbacks
{
    public virtual void OnFilePaneAddButton(MenuItemOperation operation, CloudStoragePicker.DownloadList list)
    {
        this.SendMessage(273, new IntPtr((uint)(ushort)operation << 16 | 9943), ToNative(list));
    }

    public virtual bool OnFilePaneOpenByQuickAccess(MenuItemOperation operation, CloudStoragePicker.DownloadList list)
    {
        return this.SendMessage(273, new IntPtr((uint)(ushort)operation << 16 | 9941), ToNative(list)) == 0;
    }

    public virtual void OnActionConvertFilePaneDownloadList(CloudStoragePicker.DownloadList list, IntPtr lparam)
    {
        // lparam is the host's native list: the GCHandle it holds (one pointer in) gets the list.
        System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(
            System.Runtime.InteropServices.Marshal.ReadIntPtr(lparam, IntPtr.Size));
        handle.Target = list;
    }

    public virtual void OnSetContextView(bool isExpand, bool disableManageFilePanel)
    {
        this.SendMessage(273, new IntPtr(9978), new IntPtr((disableManageFilePanel ? 1 : 0) << 16 | (isExpand ? 1 : 0)));
    }

    public virtual void OnAddChangeScheduleDeletionExecute(CloudStoragePicker.DownloadList list, bool isAdd)
    {
        this.SendMessage(273, new IntPtr(isAdd ? 12120 : 12121), ToNative(list));
    }

    public virtual bool IsDeletionScheduleEntry(CloudStoragePicker.DownloadList list)
    {
        return this.SendMessage(273, new IntPtr(12051), ToNative(list)) == 0;
    }

    public virtual bool RemoveDeletionScheduleEntry(CloudStoragePicker.DownloadList list)
    {
        return this.SendMessage(273, new IntPtr(12123), ToNative(list)) == 0;
    }

    public virtual bool UpdateDeletionScheduleEntry(CloudStoragePicker.DownloadList list)
    {
        return this.SendMessage(273, new IntPtr(12124), ToNative(list)) == 0;
    }

    public virtual void OnFilePaneShareWithWindowsCharm(CloudStoragePicker.DownloadList list)
    {
        this.SendMessage(273, new IntPtr(13108), ToNative(list));
    }

    public virtual void OperationIndideFileForSearch(SearchInsideZipFileOperation operation, CloudStoragePicker.DownloadList list)
    {
        this.SendMessage(273, new IntPtr((uint)(ushort)operation << 16 | 13113), ToNative(list));
    }

    // A native download list holding the managed list, which the host takes over.
    static IntPtr ToNative(CloudStoragePicker.DownloadList list)
    {
        var msg = new EldaRex.WXFDownloadList4(ref list);
        return EldaRex.WXFDownloadList4.Marshaler<EldaRex.WXFDownloadList4>.GetInstance(null).MarshalManagedToNative(msg);
    }

    public void OnFilePaneRecentFilesAction(MenuItemOperation operation, string mruItemName) { }
    public void OnActionPaneOpenInFilePane(string path) { }
    public bool OnFilePaneGroupRename(RenameList list) { return false; }
    public void OnPickerCopyLink(string url) { }
    public void OnFilePaneOpenPathByQuickAccess(string filePath, bool isFile) { }
    public void UnzipIndideFileForSearch(CloudStoragePicker.DownloadList list, string path) { }
}
