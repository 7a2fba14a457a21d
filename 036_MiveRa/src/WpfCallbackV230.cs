/*
 * Turns calls from the picker UI into WM_COMMAND messages for the one native parent window whose
 * handle is given at construction. Most methods put a MessageCode in the low word of wParam and a
 * flag, count or packed id in lParam; a few also pack an id into the high word of wParam. Methods
 * that hand over a download list follow the same steps each time. They ask the native module for a
 * fresh list, store the managed list in the GCHandle inside it, and send the address one pointer
 * into that list. Sent messages block until the window answers, and the boolean methods read that
 * answer as true on 1 or, for others, on 0. Three methods post instead, and those return at once.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Policy;
using CloudStoragePicker;
using CloudStoragePicker.V230.WPFUI;
using EldaRex;
using wparam = System.UInt32;
using lparam = System.Int32;

// This is a private interop class used to contain methods that are provided by the main
// window to the Windows Picker.  These functions are wrapped by the C++ IWpfCallback interface.
// We should never provide dependency on Windows Forms library, or similar.
partial class WpfCallbackV230 : IWpfCallback
{
    /// <summary>
    /// Every message this class sends goes to this window. It is set once in the constructor and
    /// never changed, so all calls on one instance reach the same window.
    /// </summary>
    unsafe private HWND__* parent_;

    /// <summary>
    /// The handle is stored as given with no check, so the window it names must outlive every later
    /// call on this instance.
    /// </summary>
    unsafe public WpfCallbackV230(HWND__* parent)
    {
        this.parent_ = parent;
    }

    
    public unsafe void OnFilePaneAddButton(MenuItemOperation operation, DownloadList list)
    {
        // The high word carries the operation and the low word carries WM_ONADD. For operation 2
        // this gives (2 << 16) | 9943 = 141015. The ushort casts keep each part to 16 bits, so an
        // operation above 0xFFFF loses its upper bits.
        wparam w = (wparam)(((uint)((ushort)operation) << 16) | (ushort)MessageCode.WM_ONADD);
        // Each call asks the native module for a new list. The window receives a pointer one
        // pointer into it, and the object at that offset is what it reads.
        CloudDownloadList* pList = NativeModule.CreateCloudDownloadList();
        WXFDownloadList4* downloadContainer = (pList != null) ? (WXFDownloadList4*)((byte*)pList + sizeof(IntPtr)) : null;

        // Steps back the same pointer to the start of the list. When the container is null this
        // stays null, and the read on the next line then dereferences a small address.
        CloudDownloadList* l = (downloadContainer != null) ? (CloudDownloadList*)((byte*)downloadContainer - sizeof(IntPtr)) : null;

        // The pointer-sized value two pointers into the list is taken as a GCHandle.
        System.IntPtr p = *(System.IntPtr*)((byte*)l + 2 * sizeof(IntPtr));
        // FromIntPtr turns the stored value back into a handle. If the slot holds zero, it throws
        // instead of returning an empty handle.
        GCHandle gchd = GCHandle.FromIntPtr(p);
        // GCHandle is a struct, but setting Target writes to the handle's shared slot. Native code
        // holding the same handle value therefore sees this list after the assignment.
        gchd.Target = (CloudStoragePicker.DownloadList)list;
        // The container pointer goes whole in lParam. SendMessage does not return until the window
        // has handled it.
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, downloadContainer);
    }

    public unsafe void OnFilePaneMaximizeButton(bool expand)
    {
        // Only the low word is set, so the window sees a zero high word. lParam carries the flag
        // as 1 or 0.
        wparam w = 0;
        w |= ((uint)MessageCode.WM_ONMAXIMIZE);
        lparam l = expand ? 1 : 0;

        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }
    
    public unsafe void OnFilePaneHideButton()
    {
        wparam w = 0;
        w |= ((uint)MessageCode.WM_ACTIONPANETOGGLEHIDE);
        lparam l = 0;

        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }
    
    public unsafe void OnFilePaneDivideWidth(bool divide)
    {
        wparam w = 0;
        w |= ((uint)MessageCode.WM_ONDIVIDEWIDTH);
        lparam l = divide ? 1 : 0;

        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }
    
    public unsafe void OnFilePaneSelectionChanged(int selectedItemsCount)
    {
        wparam w = 0;
        w |= ((uint)MessageCode.WM_ONSELECTIONCHANGED);

        // The count goes through unchanged as a signed 32-bit value, so the window gets negative
        // values as they are.
        lparam l = selectedItemsCount;

        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }
    
    public unsafe void OnActionButtonStateChange(ActionPaneButtonID id, bool state)
    {
        wparam w = 0;
        w |= ((uint)MessageCode.WM_ACTIONBUTTONSTATUS);

        ushort s = (ushort)(state ? 1 : 0);
        // The id goes in the high word and the state in the low word. For example, id 5 with state
        // true gives (5 << 16) | 1 = 327681.
        lparam l = ((ushort)id << 16) | s;

        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, (int)l);
    }

    public unsafe void PreviewHandlerPath(PreviewData previewData)
    {
        // A null argument still sends WM_GETPREVIEWHANDLE, with lParam 0, so the window must
        // accept a zero pointer for this code.
        if (previewData == null)
        {
            PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, (uint)MessageCode.WM_GETPREVIEWHANDLE, 0);
        }
        else
        {
            // Marshal.SizeOf on the instance gives the unmanaged size of its type. That type needs
            // a sequential or explicit layout, or the call throws.
            IntPtr previewDataBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(previewData));
            // fDeleteOld is false because the fresh buffer holds no earlier structure whose fields
            // could be freed.
            Marshal.StructureToPtr(previewData, previewDataBuffer, false);
            void* param = previewDataBuffer.ToPointer();
            // The buffer stays valid during this call only because SendMessage does not return
            // until the window has handled the message. Posting this pointer would let the window
            // read memory freed two lines later.
            PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, (uint)MessageCode.WM_GETPREVIEWHANDLE, param);
            // DestroyStructure frees any memory that StructureToPtr allocated for reference fields
            // such as strings. It must run before FreeHGlobal, because it reads those field
            // pointers from the buffer.
            Marshal.DestroyStructure(previewDataBuffer, previewData.GetType());
            Marshal.FreeHGlobal(previewDataBuffer);
        }
    }

    public unsafe void OnPreparePreviewFullData()
    {
        wparam w = 0;
        w |= ((uint)MessageCode.WM_ONPREPAREPREVIEWDATA);
        lparam l = 0;

        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe void OnSavePreviewChanges(PreviewSaveData saveData)
    {

        // Unlike PreviewHandlerPath, a null argument here sends no message at all.
        if (saveData != null)
        {
            // This follows the same marshal, send, destroy and free order as PreviewHandlerPath,
            // for the same reasons.
            IntPtr saveDataBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(saveData));
            Marshal.StructureToPtr(saveData, saveDataBuffer, false);
            void* param = saveDataBuffer.ToPointer();

            PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, (uint)MessageCode.WM_ONSAVEPREVIEW, param);

            Marshal.DestroyStructure(saveDataBuffer, saveData.GetType());
            Marshal.FreeHGlobal(saveDataBuffer);
        }
    }


    public unsafe void OnIgnorePreviewChanges()
    {
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, (uint)MessageCode.WM_ONIGNOREPREVIEW, 0);
    }

    public unsafe void OnActionPaneOpen()
    {
        wparam w = 0;
        w |= ((uint)MessageCode.WM_ONACTIONPANEOPEN);
        lparam l = 0;

        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }
    public unsafe void OnActionButtonClick(ActionPaneButtonID id)
    {
        wparam w = 0;
        w |= ((uint)MessageCode.WM_ONACTIONBUTTONCLICK);

        // The button id fills the high word and the low word stays 0. For example, id 7 gives 7 <<
        // 16 = 458752.
        lparam l = (ushort)id << 16;

        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    /// <summary>
    /// This sends the same code and lParam as OnActionButtonClick but returns the window's reply.
    /// The result is true only when the reply is exactly 1, so a reply of 2 gives false.
    /// </summary>
    public unsafe bool OnOptionButtonClick(ActionPaneButtonID id)
    {
        wparam w = 0;
        w |= ((uint)MessageCode.WM_ONACTIONBUTTONCLICK);

        lparam l = (ushort)id << 16;

        bool ret = ((int)PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l)) == 1;

        return ret;
    }

    public unsafe void OnActionEncryptionMethodChange(ActionPaneButtonID id, int state)
    {
        wparam w = 0;
        w |= ((uint)MessageCode.WM_ONACTIONBUTTONCLICK);

        // This uses the same code as a button click, with the state in the low word. The ushort
        // cast keeps only the low 16 bits, so state 65537 arrives as 1.
        lparam l = ((ushort)id << 16) | (ushort)state;

        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe int OnActionEncryptionMethodEnable()
    {
        wparam w = 0;
        w |= ((uint)MessageCode.WM_ENABLEENCRYPTIONMETHOD);
        lparam l = 0;

        // The window's reply is returned unchanged, with no mapping to true or false.
        int result = (int)PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
        return result;
    }

    public unsafe void OnPaneTabStops(int wparam, int lparam)
    {
        // Both values pass through without a MessageCode. The int parameters shadow the wparam and
        // lparam aliases. A negative wparam wraps in the unchecked cast, so -1 becomes 0xFFFFFFFF.
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, (uint)wparam, (int)lparam);
    }

    public unsafe void OnPaneGetOrientation()
    {
        wparam w = 0;
        w |= ((uint)MessageCode.WM_ORIENTATION);
        lparam l = 0;

        // The method returns void, so any reply from the window is dropped.
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe bool OnCreateDownloadList()
    {
        wparam w = 0;
        w |= ((uint)MessageCode.WM_ONCREATEDOWNLOADLIST);
        lparam l = 0;

        // The result is true only for a reply of exactly 1; 0 and every other value give false.
        bool ret = ((int)PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l)) == 1;
        return ret;
    }


    public unsafe void OnPaneUpdateRibbonCloudStates()
    {
        wparam w = 0;
        w |= ((uint)MessageCode.WM_ONUPDATERIBBONCLOUDSTATES);
        lparam l = 0;

        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }
    public unsafe void OnPaneUpdateRibbonSMStates()
    {
        wparam w = 0;
        w |= ((uint)MessageCode.WM_ONUPDATERIBBONSMSTATES);
        lparam l = 0;

        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);

    }
    public unsafe void OnPaneUpdateRibbonIMStates()
    {
        wparam w = 0;
        w |= ((uint)MessageCode.WM_ONUPDATERIBBONIMSTATES);
        lparam l = 0;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe void OnSetContextView(bool isExpand, bool disableManageFilePanel)
    {
        wparam w = 0;
        lparam l = 0;

        ushort sExpand = (ushort)(isExpand ? 1 : 0);
        ushort sManagePanel = (ushort)(disableManageFilePanel ? 1 : 0);

        w |= (uint)MessageCode.WMPi_ONSETCONTEXTVIEW;
        // The disable flag goes in the high word and the expand flag in the low word. With both
        // flags true, lParam is (1 << 16) | 1 = 65537; with only isExpand true, it is 1.
        l = (lparam)(((uint)sManagePanel << 16) | sExpand);

        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe bool OnPaneCheckNotificationRestrictions(int lparam)
    {
        wparam w = 0;
        w |= ((uint)MessageCode.WMPi_ONCHECKPANENOTIFICATIONLIMIT);

        // The caller's value goes through as lParam. The result is true only for a reply of
        // exactly 1.
        bool ret = ((int)PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, (int)lparam)) == 1;
        return ret;
    }

    /// <summary>
    /// This receives a container pointer such as the one sent in OnFilePaneAddButton, which points
    /// one pointer into a CloudDownloadList. It stores the list back into that list's GCHandle and
    /// sends no message.
    /// </summary>
    public unsafe void OnActionConvertFilePaneDownloadList(DownloadList list, System.IntPtr lparam)
    {
        void* param = lparam.ToPointer();
        // A null lParam leaves pList null, and the read on the next line then dereferences a small
        // address.
        CloudDownloadList* pList = (param != null) ? (CloudDownloadList*)((byte*)param - sizeof(IntPtr)) : null;

        System.IntPtr p = *(System.IntPtr*)((byte*)pList + 2 * sizeof(IntPtr));
        // This explicit conversion does the same as GCHandle.FromIntPtr, including throwing on a
        // zero value.
        System.Runtime.InteropServices.GCHandle gchd = (System.Runtime.InteropServices.GCHandle)p;
        // The list is written into the shared handle slot, so the native list that owns this
        // handle now refers to the given list.
        gchd.Target = (CloudStoragePicker.DownloadList)(list);
    }

    public unsafe void OnActionLockQuavoTor(bool isLock)
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_NOTIFICATIONAREALOCKPRIVATEFILELIST;
        lparam l = isLock ? 1 : 0;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }
    public unsafe void OnActionGetNoftification()
    {
        // The literal 0 binds to the int overload, so lParam is the number zero, not a pointer.
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, (uint)MessageCode.WM_ACTIONGETNOTIFICATION, 0);
    }
    public unsafe void OnActionPaneHideButton()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_ACTIONPANEHIDE;
        lparam l = 0;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe void OnUndoExecute(bool canUndo)
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_UNDOEXECUTE;
        lparam l = canUndo ? 1 : 0;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe void OnActionPreviewButton(bool expand)
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_ONACTIONPREVIEWBUTTON;
        lparam l = expand ? 1 : 0;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe void OnExpandPreviewButton(bool expand)
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_ONEXPANDPREVIEW;
        lparam l = expand ? 1 : 0;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe void OnFilePaneSortColumnExecute(int sortColumn)
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_DETAILSVIEWCOLUMNSORTEXEC;
        lparam l = (int)(sortColumn);
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe void OnFilePaneSetViewExecute(int viewProperty)
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_FILEPANE_SETVIEW;
        lparam l = (int)(viewProperty);
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe void OnFilePaneSortAscendingExecute()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_FILEPANE_SORTASC;
        // Ascending and descending sorts share WM_FILEPANE_SORTASC and differ only in lParam: 1
        // here and 0 in OnFilePaneSortyDescendingExecute.
        lparam l = 1;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe void OnFilePaneSortyDescendingExecute()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_FILEPANE_SORTASC;
        lparam l = 0;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }
    public unsafe void OnFilePaneTransform(int spid)
    {
        wparam w = 0;

        // Only the four listed ids send a message. Any other id returns without sending anything.
        switch((uint)spid)
        {
        case 42:		//ZF_ID_ZIP
        case 3:			//ZF_ID_COPYTOZIP
        case 50:		//ZF_ID_REPLACEFILESANDCREATEZIP
        case 51:		//ZF_ID_REPLACEFILESWITH
                // The id goes in the high word, so spid 42 gives (42 << 16) | 12042 = 2764554.
                w |= (uint)((uint)spid << 16); //Transform ID shift left 16 bit. Bits 16-31
                w |= (uint)MessageCode.WM_TRANSFORM; //Low word, bits 0-15
                lparam l = 0;
                PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
                break;
        default:
            break;
        }


    }

    public unsafe bool ValidateQuavoTorVersionForPreview()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_ONCHECKVERSIONFORPREIEW;
        lparam l = 0;
        // The result is true only for a reply of exactly 1.
        return (((int)PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l)) == 1);
    }

    public unsafe void SetScrollbarShowOrHidden(bool isShow)
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_SETSCROLLBARSHOWORHIDDEN;
        lparam l = (isShow ? 1 : 0);
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }
    public unsafe void OnActionPanePreviewSelectChange(bool next)
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_ONACTIONPANEPREVIEWSELECTCHANGE;
        lparam l = next ? 1 : 0;
        // This message is posted, not sent: the call returns before the window handles it, and no
        // reply comes back. Only integer lParams can be posted here, because PostMessage has no
        // pointer overload.
        PInvoke.PostMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe void OnFilePaneMoreFMOptions()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_ONAPAUSERUNMANAGE;
        lparam l = 0;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }
    
    public unsafe void OnZipAndShareExecute()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_ZIPANDSAREEXECUTE;
        lparam l = 0;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    #region begin share
    public unsafe int CheckShareCloudLinkMethods()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_CHECKSHARECLOUDLINKMETHODS;
        lparam l = 0;
        // The window's reply is returned as it is, with no mapping to true or false.
        return (int)PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe bool CheckShareWindowsCharmsSupport()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_CHECKSHARECHARMSSUPPORT;
        lparam l = 0;
        // Here a reply of 0 means true, the reverse of the methods that test for 1. Any other
        // value gives false.
        return (((int)PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l)) == 0);
    }
    public unsafe void ShareCloudLinkToEmail()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_SHARECLOUDLINKTOEMAIL;
        lparam l = 0;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe void ShareCloudLinkToIM()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_SHARECLOUDLINKTOIM;
        lparam l = 0;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe void ShareCloudLinkToSM()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_SHARECLOUDLINKTOSM;
        lparam l = 0;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe void ShareCloudLinkToWC()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_SHARECLOUDLINKTOWC;
        lparam l = 0;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe void ShareCloudLinkToClipboard()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_SHARECLOUDLINKTOCLIPBOARD;
        lparam l = 0;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    #endregion //share

    public unsafe void OnAddChangeScheduleDeletionExecute(DownloadList list, bool isAdd)
    {
        // This uses the same list setup as OnFilePaneAddButton: a fresh native list, the managed
        // list stored in its handle, and the address one pointer in sent whole.
        CloudDownloadList* pList = NativeModule.CreateCloudDownloadList();
        WXFDownloadList4* downloadContainer = (pList != null) ? (WXFDownloadList4*)((byte*)pList + sizeof(IntPtr)) : null;

        CloudDownloadList* l = (downloadContainer != null) ? (CloudDownloadList*)((byte*)downloadContainer - sizeof(IntPtr)) : null;

        System.IntPtr p = *(System.IntPtr*)((byte*)l + 2 * sizeof(IntPtr));
        GCHandle gchd = GCHandle.FromIntPtr(p);
        gchd.Target = (CloudStoragePicker.DownloadList)list;

        // isAdd picks between the add and remove codes. The container sent is the same in both
        // cases, and the reply is ignored.
        if (isAdd)
        {
            PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, (uint)MessageCode.WM_SECOND_DELETION_SCHEDULE_ADD, downloadContainer);
        }
        else
        {
            PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, (uint)MessageCode.WM_SECOND_DELETION_SCHEDULE_REMOVE, downloadContainer);
        }
    }

    public unsafe bool IsScheduleDeletionSupport()
    {
        // A reply of 0 means true and any other value means false.
        return (((int)PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, (uint)MessageCode.WM_SECOND_ISSCHEDULEDELETIONSUPPORT, 0)) == 0);
    }

    public unsafe void OnAccountChanges()
    {
        // The literal 0 binds to the int overload, so no data travels with this code.
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, (uint)MessageCode.WM_SECOND_ONACCOUNTHCHANGED, 0);
    }

    public unsafe void ReplaceFilesWithZippedFiles(bool isReplaceZipsWithFileContent)
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_REPLACEFILESWITHZIPPEDFILES;
        // The flag is sent as 1 or 0 in lParam.
        lparam l = isReplaceZipsWithFileContent ? 1 : 0;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe bool ShowSharedFilesDialog()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_SHOWSHAREDFILESDIALOG;
        lparam l = 0;
        // A reply of 0 means true here.
        return ((int)PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l)) == 0;
    }
    public unsafe void SetZipPaneUnzipToFolder(bool isShowUnzipToFolder)
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_SETZIPPANEUNZIPTTOSTATUS;
        lparam l = isShowUnzipToFolder ? 1 : 0;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe void FilePaneLoadComplete()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_FILEPANE_LOAD_COMPLETE;
        lparam l = 0;
        // This message is posted, so the method returns before the window has handled it.
        PInvoke.PostMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe void ActionPaneLoadComplete()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_ACTIONPANE_LOAD_COMPLETE;
        lparam l = 0;
        // This message is posted like the one in FilePaneLoadComplete, so the window's return
        // value is lost.
        PInvoke.PostMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe bool IsDeletionScheduleEntry(DownloadList list)
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_ISSCHEDULEDELETIONENTRY;

        // This uses the same list setup as OnFilePaneAddButton, and the window receives the
        // container address whole.
        CloudDownloadList* pList = NativeModule.CreateCloudDownloadList();
        WXFDownloadList4* downloadContainer = (pList != null) ? (WXFDownloadList4*)((byte*)pList + sizeof(IntPtr)) : null;

        CloudDownloadList* l = (downloadContainer != null) ? (CloudDownloadList*)((byte*)downloadContainer - sizeof(IntPtr)) : null;

        System.IntPtr p = *(System.IntPtr*)((byte*)l + 2 * sizeof(IntPtr));
        GCHandle gchd = GCHandle.FromIntPtr(p);
        gchd.Target = (CloudStoragePicker.DownloadList)list;

        // A reply of 0 means true, so this method follows the zero-is-true rule, unlike the
        // 1-is-true methods.
        return ((int)PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, downloadContainer)) == 0;
    }

    public unsafe bool RemoveDeletionScheduleEntry(DownloadList list)
    {
        wparam w = 0;
        CloudDownloadList* pList = NativeModule.CreateCloudDownloadList();
        WXFDownloadList4* downloadContainer = (pList != null) ? (WXFDownloadList4*)((byte*)pList + sizeof(IntPtr)) : null;

        CloudDownloadList* l = (downloadContainer != null) ? (CloudDownloadList*)((byte*)downloadContainer - sizeof(IntPtr)) : null;

        System.IntPtr p = *(System.IntPtr*)((byte*)l + 2 * sizeof(IntPtr));
        GCHandle gchd = GCHandle.FromIntPtr(p);
        gchd.Target = (CloudStoragePicker.DownloadList)list;
        // The code is OR-ed into wParam after the handle is set. The order does not matter,
        // because wParam is only read when the message is sent.
        w |= (uint)MessageCode.WM_SECOND_NOTIFICATIONAREAREMOVEFILESCHEDULEFINISHED;
        // A reply of 0 means true.
        return ((int)PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, downloadContainer)) == 0;
    }

    public unsafe bool UpdateDeletionScheduleEntry(DownloadList list)
    {
        wparam w = 0;
        CloudDownloadList* pList = NativeModule.CreateCloudDownloadList();
        WXFDownloadList4* downloadContainer = (pList != null) ? (WXFDownloadList4*)((byte*)pList + sizeof(IntPtr)) : null;

        CloudDownloadList* l = (downloadContainer != null) ? (CloudDownloadList*)((byte*)downloadContainer - sizeof(IntPtr)) : null;

        System.IntPtr p = *(System.IntPtr*)((byte*)l + 2 * sizeof(IntPtr));
        GCHandle gchd = GCHandle.FromIntPtr(p);
        gchd.Target = (CloudStoragePicker.DownloadList)list;
        w |= (uint)MessageCode.WM_SECOND_NOTIFICATIONAREAUPDATEDELETIONFILESCHEDULEENTRY;
        // A reply of 0 means true, as in RemoveDeletionScheduleEntry.
        return ((int)PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, downloadContainer)) == 0;
    }
    public unsafe void SetManageFilesOptions(int opts)
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_SETMANAGEFILESOPTIONS;
        // The options value goes through unchanged as lParam.
        lparam l = opts;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe bool IsMoveCopyToZipFileCanceled()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_ISSCHEDULEDONCANCEL;
        lparam l = 0;
        // A reply of 0 means true and any other value means false.
        return ((int)PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l)) == 0;
    }

    public unsafe void OnSlideshowButtonPressed()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_ACTIONPAUSE_SLIDESHOW_BUTTONPRESSED;
        lparam l = 0;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe void SetDeletionScheduleFlag(int flag)
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_SETDELETESSTATE;
        // The flag goes through unchanged as lParam.
        lparam l = flag;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    public unsafe void OnFilePaneSetColumnsExecute()
    {
        wparam w = 0;
        w |= (uint)MessageCode.WM_SECOND_SETFILELISTCOLUMN;
        lparam l = 0;
        PInvoke.SendMessage(parent_, (uint)PI.WM_COMMAND, w, l);
    }

    /// <summary>
    /// Only the standard WM_COMMAND value is needed, since every message here travels as WM_COMMAND
    /// with the real meaning in wParam.
    /// </summary>
    private enum PI : uint
    {
        WM_COMMAND = 0x0111
    }

    /// <summary>
    /// These are the command codes placed in the low word of wParam. Their values must match what
    /// the parent window's handler expects, since nothing here checks them. All of them fit in 16
    /// bits, which the packing in OnFilePaneAddButton and OnFilePaneTransform relies on.
    /// </summary>
    private enum MessageCode : uint
    {
        WM_GETPREVIEWHANDLE = 9896,
        WM_ACTIONGETNOTIFICATION = 9898,
        WM_ONUPDATERIBBONCLOUDSTATES = 9923,
        WM_ORIENTATION = 9924,
        WM_ENABLEENCRYPTIONMETHOD = 9938,
        WM_ONMAXIMIZE = 9942,
        WM_ONADD = 9943,
        WM_ONDIVIDEWIDTH = 9946,
        WM_ONSELECTIONCHANGED = 9954,
        WM_ONCREATEDOWNLOADLIST = 9956,
        WM_ONUPDATERIBBONSMSTATES = 9960,
        WM_ONUPDATERIBBONIMSTATES = 9961,
        WM_NOTIFICATIONAREALOCKPRIVATEFILELIST = 9966,
        WMPi_ONCHECKPANENOTIFICATIONLIMIT = 9969,
        WM_ACTIONBUTTONSTATUS = 9971,
        WM_ONACTIONBUTTONCLICK = 9973,
        WMPi_ONSETCONTEXTVIEW = 9978,
        WM_UNDOEXECUTE = 12002,
        WM_DETAILSVIEWCOLUMNSORTEXEC = 12017,
        WM_FILEPANE_SORTASC = 12019,
        WM_FILEPANE_SETVIEW = 12036,
        WM_SECOND_ONACTIONPANEPREVIEWSELECTCHANGE = 12039,
        WM_TRANSFORM = 12042,
        WM_SECOND_ONAPAUSERUNMANAGE = 12043,
        WM_SECOND_REPLACEFILESWITHZIPPEDFILES = 12045,
        WM_SECOND_SHOWSHAREDFILESDIALOG = 12050,
        WM_SECOND_ISSCHEDULEDELETIONENTRY = 12051,
        WM_ACTIONPANETOGGLEHIDE = 12052,
        WM_SECOND_FILEPANE_LOAD_COMPLETE = 12082,
        WM_SECOND_ACTIONPANE_LOAD_COMPLETE = 12083,
        WM_SECOND_ONACCOUNTHCHANGED = 12087,
        WM_SECOND_SETSCROLLBARSHOWORHIDDEN = 12089,
        WM_ONCHECKVERSIONFORPREIEW = 12091,
        WM_ONIGNOREPREVIEW = 12093,
        WM_ONACTIONPANEOPEN = 12094,
        WM_ONSAVEPREVIEW = 12095,
        WM_ONPREPAREPREVIEWDATA = 12096,
        WM_ONACTIONPREVIEWBUTTON = 12098,
        WM_SECOND_ZIPANDSAREEXECUTE = 12100,
        WM_SECOND_CHECKSHARECLOUDLINKMETHODS = 12101,
        WM_SECOND_SHARECLOUDLINKTOEMAIL = 12102,
        WM_SECOND_SHARECLOUDLINKTOIM = 12103,
        WM_SECOND_SHARECLOUDLINKTOSM = 12104,
        WM_SECOND_SHARECLOUDLINKTOCLIPBOARD = 12105,
        WM_SECOND_SHARECLOUDLINKTOWC = 12106,
        WM_SECOND_CHECKSHARECHARMSSUPPORT = 12107,
        WM_ACTIONPANEHIDE = 12108,
        WM_SECOND_ISSCHEDULEDONCANCEL = 12109,
        WM_ONEXPANDPREVIEW = 12110,
        WM_SECOND_DELETION_SCHEDULE_ADD = 12120,
        WM_SECOND_DELETION_SCHEDULE_REMOVE = 12121,
        WM_SECOND_ISSCHEDULEDELETIONSUPPORT = 12122,
        WM_SECOND_NOTIFICATIONAREAREMOVEFILESCHEDULEFINISHED = 12123,
        WM_SECOND_NOTIFICATIONAREAUPDATEDELETIONFILESCHEDULEENTRY = 12124,
        WM_SECOND_SETDELETESSTATE = 12125,
        WM_SECOND_SETZIPPANEUNZIPTTOSTATUS = 12140,
        WM_SECOND_SETMANAGEFILESOPTIONS = 12142,
        WM_SECOND_ACTIONPAUSE_SLIDESHOW_BUTTONPRESSED = 12144,
        WM_SECOND_SETFILELISTCOLUMN = 12146
    }

    /// <summary>
    /// The int lParam overload carries values; the pointer overload carries addresses whole.
    /// </summary>
    private static class PInvoke
    {
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        public static extern unsafe int SendMessage(HWND__* hWnd, uint msg, uint wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        public static extern unsafe int SendMessage(HWND__* hWnd, uint msg, uint wParam, void* lParam);

        /// <summary>
        /// Win32 PostMessage returns nonzero when the message was queued. Every caller here ignores
        /// that result.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PostMessageW")]
        public static extern unsafe int PostMessage(HWND__* hWnd, uint msg, uint wParam, int lParam);
    }
}
