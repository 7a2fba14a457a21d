/*
 * Implements the host callback interface by turning each UI event into a WM_COMMAND sent to the
 * window handle given at construction. The command code always sits in the low word of wParam.
 * Extra data rides in the high word of wParam, is packed into lParam as flags and bit fields, or
 * is passed as the address of an unmanaged block. Most methods use SendMessage so they can return
 * the window's reply or free a temporary buffer afterwards; three use PostMessage and return
 * without a reply. One method writes into a GCHandle instead of sending a message.
 */
using System;
using CloudStoragePicker.WPFUI;
using System.Runtime.InteropServices;

using CloudStoragePicker.V240.WPFUI;

namespace MiveRa {
  partial class WpfCallbackV240 : CloudStoragePicker.V240.WPFUI.IWpfCallback {
    /// <summary>
    /// This is the only state the class keeps; every message goes to this window handle.
    /// </summary>
    private IntPtr parent_;
            /// <summary>
            /// The handle is stored as given, and nothing checks that it names a live window.
            /// </summary>
            public WpfCallbackV240(IntPtr parent) {
        parent_ = parent;
      }
      /// <summary>
      /// Wraps the list in the EldaRex download-list structure and converts it to unmanaged memory
      /// through its custom marshaler. It then sends the address, with the operation in the high
      /// word of wParam. For example, with operation value 2 the wParam is (2 &lt;&lt; 16) | 9943 =
      /// 0x000226D7. The cast to ushort keeps only the low 16 bits of the operation.
      /// </summary>
      public void OnFilePaneAddButton(CloudStoragePicker.WPFUI.MenuItemOperation operation, CloudStoragePicker.DownloadList list)
        {
        var msg = new EldaRex.WXFDownloadList4(ref list);
        IntPtr pmsg = EldaRex.WXFDownloadList4.Marshaler<EldaRex.WXFDownloadList4>.GetInstance(null).MarshalManagedToNative(msg);
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, (uint)(ushort)operation << 16 | NativeMethods.CPVC_FILEPANE_ADD_BUT, pmsg);
      
        }

      /// <summary>
      /// Uses the same marshaling and packing as the add button, but reports true only when the
      /// window replies 0.
      /// </summary>
      public bool OnFilePaneOpenByQuickAccess(CloudStoragePicker.WPFUI.MenuItemOperation operation, CloudStoragePicker.DownloadList list)
      {
        var msg = new EldaRex.WXFDownloadList4(ref list);
        IntPtr pmsg = EldaRex.WXFDownloadList4.Marshaler<EldaRex.WXFDownloadList4>.GetInstance(null).MarshalManagedToNative(msg);
         
        return NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, (uint)(ushort)operation << 16 | NativeMethods.CPVC_FILEPANE_OPEN_BY_QUICK_ACCESS, pmsg) == 0;
      }

        public void OnFilePaneMaximizeButton(bool expand)
        {
          // The flag travels as lParam 1 or 0, and this pattern is repeated by every bool-taking
          // method below.
          NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_FILEPANE_MAX_BUT, expand ? 1 : 0);
        }

        public void OnFilePaneHideButton()
        {
          NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_FILEPANE_HIDE_BUT, 0);
        }

        public void OnFilePaneDivideWidth(bool divide)
        {
            NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_FILEPANE_DIVIDE_WIDTH, divide ? 1 : 0);
        }

        public void OnFilePaneSelectionChanged(int selectedItemsCount)
        {
           NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_FILEPANE_SELECTIONCHANGED, selectedItemsCount);
        }

      public void OnActionButtonStateChange(ActionPaneButtonID id, bool state)
      {
        // Packs the button id into the high 16 bits of lParam and the state into bit 0. For
        // example, id 3 with state true gives (3 << 16) | 1 = 0x30001.
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_ACTIONPANE_BUTTONSTATE_CHANGED, ((ushort)id) << 16 | (state ? 1 : 0));
      }

      /// <summary>
      /// Copies the preview structure into a fresh HGlobal block sized by Marshal.SizeOf, sends its
      /// address synchronously, and then releases it. DestroyStructure must run before FreeHGlobal
      /// because it reads the block to release any memory that StructureToPtr allocated for the
      /// fields. Passing false to StructureToPtr is correct because the new block holds no earlier
      /// data. A null argument still notifies the window, with lParam 0.
      /// </summary>
      public void PreviewHandlerPath(PreviewData previewData)
      {

                if (previewData != null) {
                    IntPtr messageData = Marshal.AllocHGlobal(Marshal.SizeOf(previewData));
                    Marshal.StructureToPtr(previewData, messageData, false);
                    NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_PREPARE_PREVIEW_HANDLE_DATA, messageData);
                    Marshal.DestroyStructure(messageData, previewData.GetType());
                    Marshal.FreeHGlobal(messageData);
                } else {
                    NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_PREPARE_PREVIEW_HANDLE_DATA, 0);
                }
      }

      public void OnPreparePreviewFullData()
      {
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_PREPARE_PREVIEW_FULL_DATA, 0);
      }

      /// <summary>
      /// Follows the same allocate, send and release steps as PreviewHandlerPath. Unlike that
      /// method, a null argument sends no message at all.
      /// </summary>
      public void OnSavePreviewChanges(PreviewSaveData saveData)
    {
      if (saveData != null)
      {
        IntPtr messageData = Marshal.AllocHGlobal(Marshal.SizeOf(saveData));
        Marshal.StructureToPtr(saveData, messageData, false);
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_PREPARE_PREVIEW_SAVECHANGES_DATA, messageData);
        Marshal.DestroyStructure(messageData, saveData.GetType());
        Marshal.FreeHGlobal(messageData);
      }
    }

    public void OnIgnorePreviewChanges()
    {
      NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_ACTIONPANE_PREVIEW_IGNORE, 0);
    }

    public void OnActionPaneOpen()
    {
      NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_ACTIONPANE_PREPARE_FOR_OPEN, 0);
    }

    public void OnActionButtonClick(ActionPaneButtonID id)
    {
      // Sends the button id in the high word of lParam and leaves the low word 0, so it sends the
      // same message as OnActionEncryptionMethodChange with state 0.
      NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_WPF_ACTION_BUTTON_CLICKED, ((ushort)id) << 16);
    }

    public bool OnOptionButtonClick(ActionPaneButtonID id)
    {
      // Sends the same message as OnActionButtonClick, but reads the window's reply, and only a
      // reply of 1 counts as true.
      return NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_WPF_ACTION_BUTTON_CLICKED, ((ushort)id) << 16) == 1;
    }

    public void OnActionEncryptionMethodChange(ActionPaneButtonID id, int state)
    {
      // The state is cut to 16 bits and placed in the low word. For example, id 4 with state 2
      // gives 0x40002.
      NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_WPF_ACTION_BUTTON_CLICKED, ((ushort)id) << 16 | (ushort)state);
    }

    public int OnActionEncryptionMethodEnable()
    {
      // The window's reply is returned unchanged, with no mapping to bool.
      return NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_WPF_ACTION_PREPARE_ENCRYPTION, 0);
    }

    public void OnPaneTabStops(Int32 wparam, Int32 lparam)
    {
      // The caller chooses the command code itself; the cast to uint keeps the same bit pattern,
      // so a negative value arrives as a large unsigned number.
      NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, (uint)wparam, lparam);
    }

    public void OnPaneGetOrientation()
    {
      NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_GET_FILEPANE_ORIENTATION, 0);
    }

    public bool OnCreateDownloadList()
    {
      return NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CREATE_DOWNLOAD_LIST, 0) == 1;
    }

    public void OnPaneUpdateRibbonCloudStates()
    {
      NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_RPANE_SET_CLOUD_COMMANDS, 0);
    }

    public void OnPaneUpdateRibbonSMStates()
    {
      NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_RPANE_SET_SM_COMMANDS, 0);
    }

    public void OnPaneUpdateRibbonIMStates()
    {
      NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_RPANE_SET_IM_COMMANDS, 0);
    }

    public void OnSetContextView(bool isExpand, bool disableManageFilePanel)
    {
        // The order here is the reverse of OnActionButtonStateChange: isExpand takes bit 0 and
        // disableManageFilePanel takes bit 16. For example, true and true give 0x10001.
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CLOUD_PANE_GET_CONTEXT_VIEW, (isExpand ? 1 : 0) | ((disableManageFilePanel ? 1 : 0) << 16));
    }

    public bool OnPaneCheckNotificationRestrictions(Int32 lparam)
    {
        return NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_PANE_CHECK_NOTIFICATION_RESTRICTIONS, lparam) == 1;
    }

    /// <summary>
    /// Sends no message. Instead it hands the list back through a GCHandle owned by the caller, so
    /// lparam must point to at least two pointer-sized fields, and the second must hold a value
    /// made by GCHandle.ToIntPtr for a handle that is still allocated.
    /// </summary>
    public void OnActionConvertFilePaneDownloadList(CloudStoragePicker.DownloadList list, IntPtr lparam)
    {
      // The host passes a structure whose pointer-sized field one pointer in is a GCHandle value.
      GCHandle handle = GCHandle.FromIntPtr(Marshal.ReadIntPtr(lparam, IntPtr.Size));
      // Setting Target makes the list reachable through the caller's handle, and the caller reads
      // it from there once this method returns.
      handle.Target = list;
    }

    public void OnActionLockQuavoTor(bool isLock)
    {
      NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CLOUD_PANE_LOCK_QUAVOTOR, isLock ? 1 : 0);
    }

    public void OnActionGetNoftification()
    {
      NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_NOTIF_GET_NOTIFICATION, 0);
    }

    public void OnActionPaneHideButton()
    {
      NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CLOUD_PANE_HIDE_BUT, 0);
    }

    public void OnUndoExecute(bool canUndo)
    {
      NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_UNDO_EXECUTE, canUndo ? 1 : 0);
    }

    public void OnActionPreviewButton(bool expand)
    {
      NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CLOUD_PANE_PREVIEW_EXPAND, expand ? 1 : 0);
    }

    public void OnExpandPreviewButton(bool expand)
    {
        // Sends the collapse command code together with the expand flag, so the window decides the
        // meaning from the flag value.
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CLOUD_PANE_PREVIEW_COLLAPSE, expand ? 1 : 0);
    }

    public void OnFilePaneSortColumnExecute(int sortColumn)
    {
       NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_FILE_PANE_SORT_COLUMN_EXECUTE, sortColumn);
    }

    public void OnFilePaneSetViewExecute(int viewProperty)
    {
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_FILE_PANE_VIEW_CHANGED_EXECUTE, viewProperty);
    }

    public void OnFilePaneSortAscendingExecute()
    {
        // Ascending and descending share one command code and differ only by lParam: 1 here and 0
        // in the descending method.
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_FILE_PANE_SORT_ORDER_CHANGED_EXECUTE, 1);
    }

    public void OnFilePaneSortyDescendingExecute()
    {
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_FILE_PANE_SORT_ORDER_CHANGED_EXECUTE, 0);
    }

    /// <summary>
    /// Forwards only the six listed spid values and silently ignores any other value. An accepted
    /// value goes in the high word of wParam. For example, spid 50 gives (50 &lt;&lt; 16) | 12042 =
    /// 0x00322F0A, with lParam 0.
    /// </summary>
    public void OnFilePaneTransform(int spid)
    {
        switch (spid)
        {
            case 42:
            case 3:
            case 50:
            case 5:
            case 51:
            case 65:
                NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, (uint)(ushort)spid << 16 | NativeMethods.CPVC_FILE_PANE_TRANSFORM, 0);
                break;
            default:
                break;
        }
    }

    public bool ValidateQuavoTorVersionForPreview()
    {
      // Returns true only when the window replies 1.
      return NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_PREVIEW_VALIDATE_WINZIPVERSION, 0) == 1;
    }

    public void SetScrollbarShowOrHidden(bool isShow) {
      NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_SCROLLBAR_SHOWORHIDDEN,   isShow? 1: 0);
    }

        public void OnActionPanePreviewSelectChange(Int32 next)
        {
                // Posted rather than sent, so the method returns before the window sees the new
                // index. This works only because lParam is a plain integer and no buffer has to
                // stay alive.
                NativeMethods.PostMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_FILE_PANE_PREVIEW_SELECT_CHANGED, next);
        }

    public void OnFilePaneMoreFMOptions() {
      NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_APP_MORE_FENCE_MANAGER_OPTIONS,0);
    }

    public void OnZipAndShareExecute()
    {
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CLOUD_PANE_ZIP_AND_SHARE_EXECUTE, 0);
    }

    public void OnCreateAQuavoTorJobExecute()
    {
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CLOUD_PANE_CREATE_QUAVOTOR_JOB_EXECUTE, 0);
    }

    /// <summary>
    /// Returns the window's reply as an int and does not interpret it.
    /// </summary>
    public int CheckShareCloudLinkMethods()
    {
        return NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CLOUD_PANE_CHECK_SHARE_METHODS, 0);
    }

    public bool CheckShareWindowsCharmsSupport()
    {
        // Here a reply of 0 means true, while several methods above treat 1 as true. Each method's
        // convention has to match its handler in the window.
        return NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CLOUD_PANE_CHECK_SHARE_WC_SUPPORT, 0) == 0;
    }

    public void ShareCloudLinkToEmail()
    {
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CLOUD_PANE_EMAIL_CLOUDLINK, 0);
    }

    public void ShareCloudLinkToIM()
    {
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CLOUD_PANE_IM_CLOUDLINK, 0);
    }

    public void ShareCloudLinkToSM()
    {
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CLOUD_PANE_SM_CLOUDLINK, 0);
    }

    public void ShareCloudLinkToWC()
    {
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CLOUD_PANE_WC_CLOUDLINK, 0);
    }

    public void ShareCloudLinkToClipboard()
    {
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CLOUD_PANE_CLIPBOARD_CLOUDLINK, 0);
    }

    /// <summary>
    /// Marshals the list once, and isAdd only selects which of the two schedule command codes is
    /// sent.
    /// </summary>
    public void OnAddChangeScheduleDeletionExecute(CloudStoragePicker.DownloadList list, Boolean isAdd)
    {
        var msg = new EldaRex.WXFDownloadList4(ref list);
        IntPtr pmsg = EldaRex.WXFDownloadList4.Marshaler<EldaRex.WXFDownloadList4>.GetInstance(null).MarshalManagedToNative(msg);
        if (isAdd)
        {
            NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CLOUD_PANE_ADD_SCHEDULETOBEDELETED_EXECUTE, pmsg);
        }
        else
        {
            NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CLOUD_PANE_CHANGE_SCHEDULETOBEDELETED_EXECUTE, pmsg);
        }
    }

    public bool IsScheduleDeletionSupport()
    {
        // Returns true when the window replies 0.
        return NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_IS_SCHEDULE_DELETE_ENTRY_CAPABLE, 0)==0;
    }

    public void OnAccountChanges()
    {
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_ON_ACCOUNT_CHANGE, 0);
    }

    public void ReplaceFilesWithZippedFiles(bool isReplaceZipsWithFileContent)
    {
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_REPLACE_FILES_WITH_ZIPPED_FILES, isReplaceZipsWithFileContent ? 1 : 0);
    }

    public bool ShowSharedFilesDialog()
    {
        // Returns true when the window replies 0.
        return NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_SHOW_SHAREDFILES_DIALOG, 0)==0;
    }

    public void SetZipPaneUnzipToFolder(bool isShowUnzipToFolder)
    {
      NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_WPF_ZIPPANE_UNZIPTOFOLDER, isShowUnzipToFolder ? 1 : 0);
    }

    public void FilePaneLoadComplete()
    {
      // Posted, so the window learns of the load after this returns, and a failure to queue goes
      // unnoticed because the bool is dropped.
      NativeMethods.PostMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_WPF_FILEPANE_LOAD_COMPLETE, 0);
    }

    public void ActionPaneLoadComplete()
    {
      // Posted for the same reason as FilePaneLoadComplete, and the result is likewise ignored.
      NativeMethods.PostMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_WPF_ACTIONPANE_LOAD_COMPLETE, 0);
    }

    public void ActionPaneLoadAlready(bool isLoadAlready)
    {
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_WPF_ACTIONPANE_LOAD_ALREADY, isLoadAlready ? 1 : 0);
    }

    public void SetActionPanePreviewFileVisible()
    {
        NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_WPF_ACTIONPANE_SHOW_PREVIEW_FILE, 0);
    }

    /// <summary>
    /// This and the next two methods marshal the list the same way as the add button. Each reports
    /// true when the window replies 0.
    /// </summary>
    public bool IsDeletionScheduleEntry(CloudStoragePicker.DownloadList list)
    {
        var msg = new EldaRex.WXFDownloadList4(ref list);
        IntPtr pmsg = EldaRex.WXFDownloadList4.Marshaler<EldaRex.WXFDownloadList4>.GetInstance(null).MarshalManagedToNative(msg);

        return NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_IS_SCHEDULE_DELETE_ENTRY_CAPABLE_ON_FILE, pmsg) == 0;
    }

    public bool RemoveDeletionScheduleEntry(CloudStoragePicker.DownloadList list)
    {
        var msg = new EldaRex.WXFDownloadList4(ref list);
        IntPtr pmsg = EldaRex.WXFDownloadList4.Marshaler<EldaRex.WXFDownloadList4>.GetInstance(null).MarshalManagedToNative(msg);

        return NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_REMOVE_SCHEDULE_DELETE_ENTRY, pmsg) == 0;
    }

    public bool UpdateDeletionScheduleEntry(CloudStoragePicker.DownloadList list)
    {
        var msg = new EldaRex.WXFDownloadList4(ref list);
        IntPtr pmsg = EldaRex.WXFDownloadList4.Marshaler<EldaRex.WXFDownloadList4>.GetInstance(null).MarshalManagedToNative(msg);

        return NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_UPDATE_SCHEDULE_DELETE_ENTRY, pmsg) == 0;
    }
        public void SetManageFilesOptions(Int32 opts)
        {
            NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CLOUD_PANE_MANAGE_FILES_OPTIONS, opts);
        }

        public bool IsMoveCopyToZipFileCanceled() {
          // Returns true when the window replies 0.
          return NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_IS_MOVECOPY_ZIPFILE_CANCELED, 0) == 0;
        }

        public void OnSlideshowButtonPressed() {
          NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_BROWSE_PANE_SLIDHSHOW_BUTTON_PRESSED, 0);
        }
       public void SetDeletionScheduleFlag(Int32 flag){
         NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_CLOUD_PANE_SET_DELETION_SCHEDULE_FLAG, flag);
       }
        public void OnFilePaneSetColumnsExecute() {
          NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_FILE_PANE_SETCOLUMNS_EXECUTE,0);
        }

        /// <summary>
        /// Marshals the list as the other list-carrying methods do and sends its address; the
        /// window's reply is ignored.
        /// </summary>
        public void OnFilePaneShareWithWindowsCharm(CloudStoragePicker.DownloadList list)
        {
            var msg = new EldaRex.WXFDownloadList4(ref list);
            IntPtr pmsg = EldaRex.WXFDownloadList4.Marshaler<EldaRex.WXFDownloadList4>.GetInstance(null).MarshalManagedToNative(msg);

            NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_FILE_PANE_SHAREWITH_WINDOWSCHARM_EXECUTE, pmsg);
        }

        /// <summary>
        /// Uses the same allocate, send, destroy and free steps as the preview data, in the same
        /// order. A null argument sends nothing.
        /// </summary>
        public void SetSearhOptions(SearchMsgData searchMsgData) {

            if (searchMsgData != null) {
                IntPtr messageData = Marshal.AllocHGlobal(Marshal.SizeOf(searchMsgData));
                Marshal.StructureToPtr(searchMsgData, messageData, false);
                NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_SEARCHOPTIONS, messageData);
                Marshal.DestroyStructure(messageData, searchMsgData.GetType());
                Marshal.FreeHGlobal(messageData);
            }
        }

        public void SetCurrentFolderStatus(bool fEnabled) {
          // Sends the enabled state as lParam 1 or 0; the next method does the same for the
          // subfolder setting.
          NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_SEARCH_CURRENTFOLDER_CHANGED, fEnabled ? 1 : 0);
        }

        public void SetAllSubfoldersStatus(bool fEnabled) {
          NativeMethods.SendMessage(parent_, NativeMethods.WM_COMMAND, NativeMethods.CPVC_SEARCH_SUBFOLDERSELECTED_CHANGED, fEnabled ? 1 : 0);
        } 
    }
}
