/*
 * Forwards events from a WPF pane to a native window by turning them into WM_COMMAND messages
 * aimed at the window pointer given to the constructor. Most methods call SendMessageW, which
 * blocks until the window has handled the message. That lets a method read the reply as an answer
 * and free memory it passed by pointer as soon as the call returns.
 * OnActionPanePreviewSelectChange alone uses PostMessageW and returns at once, and
 * OnActionConvertFilePaneDownloadList sends nothing, filling a native list in place. The command
 * id goes in the low 16 bits of wParam, an optional extra value in the high 16 bits, and flags,
 * counts or pointers in lParam. Every method after the constructor ends with GC.KeepAlive(this),
 * so the instance stays reachable until its work is done.
 */
using CloudStoragePicker.V215;
using CloudStoragePicker.V215.WPFUI;
using CloudStoragePicker;
using System.Windows;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.Principal;
using System.Security.Permissions;

unsafe class WpfCallbackV215: IWpfCallback
{
    /// <summary>
    /// Win32 message number for WM_COMMAND. In its wParam the low word selects the command and the
    /// high word carries a further code, which is the layout these methods build.
    /// </summary>
    const UInt32 WM_COMMAND = 0x0111;

    /// <summary>
    /// Command ids for the low word of wParam, matched by number in the receiving window. Some ids
    /// serve several methods with different arguments: PaneActionButtonClick backs a plain click,
    /// an option click and an encryption method change, and ToggleSortAscending backs both sort
    /// directions.
    /// </summary>
    const UInt32 IMsg215PanePreviewHandlerExecute = 9896;
    const UInt32 IMsg215CheckCopilotNotification = 9898;
    const UInt32 IMsg215PaneCopilotReady = 9923;
    const UInt32 IMsg215PaneOrientation = 9924;
    const UInt32 IMsg215PaneGetActionButtonShowStatus = 9938;
    const UInt32 IMsg215FileCtrlPaneToggleMaximizeExecute = 9942;
    const UInt32 IMsg215PanePaneAddFilesMenuItemExecute = 9943;
    const UInt32 IMsg215PaneToggleDivideExecute = 9946;
    const UInt32 IMsg215PaneSelectionCountChanged = 9954;
    const UInt32 IMsg215PaneEnablePreviewEvent = 9956;
    const UInt32 IMsg215ShareLockEnableSMState = 9960;
    const UInt32 IMsg215ShareLockEnableIMState = 9961;
    const UInt32 IMsg215LockFileExecute = 9966;
    const UInt32 IMsg215PaneCopilotNotificationRestriction = 9969;
    const UInt32 IMsg215PaneOnActionButtonStateChanged = 9971;
    const UInt32 IMsg215PaneActionButtonClick = 9973;
    const UInt32 IMsg215PaneDisableContextView = 9978;
    const UInt32 IMsg215UndoIsAllowed = 12002;
    const UInt32 IMsg215FileCtrlPaneSetFilterKeywordBySortingColumn = 12017;
    const UInt32 IMsg215FileCtrlPaneToggleSortAscending = 12019;
    const UInt32 IMsg215FileCtrlPaneSetListDetailsView = 12036;
    const UInt32 IMsg215PanePreviewSelectionChanged = 12039;
    const UInt32 IMsg215FileCtrlPaneTransformExecute = 12042;
    const UInt32 IMsg215FileCtrlPaneMoreFMOptionsExecute = 12043;
    const UInt32 IMsg215FileCtrlPaneShareDialogReplaceZipsWithFileContentsExecute = 12045;
    const UInt32 IMsg215FileCtrlPaneShareDialogFileListExecute = 12050;
    const UInt32 IMsg215FileCtrlPaneAccountChangesExecute = 12087;
    const UInt32 IMsg215SetScrollbarShowOrHidden = 12089;
    const UInt32 IMsg215PaneValidateVersion = 12091;
    const UInt32 IMsg215PanePreviewIgnoreChanges = 12093;
    const UInt32 IMsg215PaneInitPreview = 12094;
    const UInt32 IMsg215PanePreviewOnSaveChanges = 12095;
    const UInt32 IMsg215PanePreparePreviewFullData = 12096;
    const UInt32 IMsg215PanePreviewExecute = 12098;
    const UInt32 IMsg215FileCtrlPaneStartZASProcess = 12100;
    const UInt32 IMsg215FileCtrlPaneCheckZASMenuMethods = 12101;
    const UInt32 IMsg215FileCtrlPaneShareCloudLinkToEmailExecute = 12102;
    const UInt32 IMsg215FileCtrlPaneShareCloudLinkToIMExecute = 12103;
    const UInt32 IMsg215FileCtrlPaneShareCloudLinkToSMExecute = 12104;
    const UInt32 IMsg215FileCtrlPaneShareCloudLinkToClipboardExecute = 12105;

    /// <summary>
    /// Raw pointer to the native target window. The constructor sets it once, every message goes to
    /// it, and the class never releases it.
    /// </summary>
    HWND__* parent_;

    public WpfCallbackV215(HWND__* parent)
    {
        parent_ = parent;
    }
    /// <summary>
    /// Creates a native CloudDownloadList with DrateNex, fills it from the managed list, and sends
    /// its pointer as lParam. Because SendMessageW waits, the window has handled the list before
    /// this method returns. This method does not free nm.
    /// </summary>
    public void OnFilePaneAddButton(MenuItemOperation operation, DownloadList list)
    {        
        var nm = DrateNex.CloudDownloadList_new();
        unsafe{
            DrateNex.CloudDownloadList_set_CloudDownloadList(nm,list);
        }
        // The menu operation goes in the high word and the command id in the low word. For
        // operation 2: (2 << 16) | 9943 = 131072 + 9943 = 141015. The operation is cut to 16 bits
        // first, so any upper bits are lost.
        Module1.SendMessageW(parent_,WM_COMMAND,(UInt32)((UInt16)operation<<16)|IMsg215PanePaneAddFilesMenuItemExecute,(Int64)nm);
        GC.KeepAlive(this);        
    }
    /// <summary>
    /// Booleans travel as 1 or 0 in lParam, the same encoding the other flag methods in this class
    /// use.
    /// </summary>
    public void OnFilePaneMaximizeButton(bool expand)
    {
        Int32 e;
        if(expand==true)
            e = 1;
        else e = 0;
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215FileCtrlPaneToggleMaximizeExecute,e);
        GC.KeepAlive(this);
    }
    public void OnFilePaneDivideWidth(bool divide)
    {
        Int32 e;
        if(divide == true)
            e = 1;
        else
            e = 0;
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PaneToggleDivideExecute,e);
        GC.KeepAlive(this);        
    }
    public void OnFilePaneSelectionChanged(Int32 selectedItemsCount)
    {  
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PaneSelectionCountChanged,selectedItemsCount);
        GC.KeepAlive(this);        
    }
    /// <summary>
    /// lParam packs the button id in the high word and the state flag in the low word. For id 3 and
    /// state true it is (3 &lt;&lt; 16) | 1 = 196609.
    /// </summary>
    public void OnActionButtonStateChange(ActionPaneButtonID id, bool state)
    {
        Int32 s;
        if(state == true)
            s = 1;
        else
            s = 0;
                
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PaneOnActionButtonStateChanged,(UInt32)((UInt16)id<<16)|(UInt16)s);
        GC.KeepAlive(this);        
    }
    /// <summary>
    /// Sends preview data by pointer, or lParam 0 when previewData is null, so the receiver can
    /// tell the two cases apart by testing for zero.
    /// </summary>
    public void PreviewHandlerPath(PreviewData previewData)
    {
        System.IntPtr pnt;
        if(previewData==null)
            Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PanePreviewHandlerExecute,0);
        else
        {
            // Copies the managed object into a block of unmanaged memory sized by Marshal.SizeOf,
            // so the native side reads a fixed-layout block rather than a managed reference.
            pnt = Marshal.AllocHGlobal(Marshal.SizeOf(previewData));
            Marshal.StructureToPtr(previewData,pnt,false);
            Int64 ptrValue= pnt.ToInt64();
            Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PanePreviewHandlerExecute,ptrValue);
            // These two calls run only after SendMessageW has returned, when the window has
            // finished reading the block. DestroyStructure releases what the marshaler allocated
            // for fields such as strings, and FreeHGlobal then frees the block itself. Posting the
            // message instead would let the memory be freed before it was read.
            Marshal.DestroyStructure(pnt,previewData.GetType());
            Marshal.FreeHGlobal(pnt);
        }
        GC.KeepAlive(this);
    }
    
    public void OnPreparePreviewFullData()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PanePreparePreviewFullData,0);
        GC.KeepAlive(this);
    }
        
    /// <summary>
    /// Uses the same copy, send, destroy and free sequence as PreviewHandlerPath, but a null
    /// saveData sends no message at all.
    /// </summary>
    public void OnSavePreviewChanges(PreviewSaveData saveData)
    {
        System.IntPtr pnt;
        if(saveData!=null)
        {
            pnt = Marshal.AllocHGlobal(Marshal.SizeOf(saveData));
            Marshal.StructureToPtr(saveData,pnt,false);
            Int64 ptrValue= pnt.ToInt64();
            Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PanePreviewOnSaveChanges,ptrValue);
            Marshal.DestroyStructure(pnt,saveData.GetType());
            Marshal.FreeHGlobal(pnt);
        }
        GC.KeepAlive(this);
    }

    public void OnIgnorePreviewChanges()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PanePreviewIgnoreChanges,0);
        GC.KeepAlive(this);
    }
        
    public void OnActionPaneOpen()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PaneInitPreview,0);
        GC.KeepAlive(this);
    }

    public void OnActionButtonClick(ActionPaneButtonID id)
    {
        // lParam carries only the button id in its high word, with 0 in the low word. For id 3
        // that is 196608.
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PaneActionButtonClick,(UInt32)((UInt16)id<<16));
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Sends the same command and lParam as OnActionButtonClick but reads the window's reply. Only
    /// a result of exactly 1 gives true; 0, negatives and any other value give false.
    /// </summary>
    public Boolean OnOptionButtonClick(ActionPaneButtonID id)
    {
        var r = Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PaneActionButtonClick,(UInt32)((UInt16)id<<16));
        
        Boolean go;
        if(r==1)
            go = true;
        else go = false;
        
        GC.KeepAlive(this);
        return go;
    }
    /// <summary>
    /// Shares the button click command, with the encryption state in the low word. For id 5 and
    /// state 2: (5 &lt;&lt; 16) | 2 = 327682. The state is truncated to 16 bits, so -1 becomes
    /// 65535.
    /// </summary>
    public void OnActionEncryptionMethodChange(ActionPaneButtonID id, Int32 state)
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PaneActionButtonClick,(UInt32)((UInt16)id<<16)|(UInt16)state);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Returns the window's reply to the show-status query, cast to Int32 without further
    /// interpretation.
    /// </summary>
    public Int32 OnActionEncryptionMethodEnable()
    {
        Int32 n;
      
        n = (Int32)Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PaneGetActionButtonShowStatus,0);        
        GC.KeepAlive(this);
        return n;
    }
    /// <summary>
    /// Sends the caller's wparam and lparam as they are, so the caller picks the command id. The
    /// casts reinterpret a negative value as a large unsigned number.
    /// </summary>
    public void OnPaneTabStops(Int32 wparam, Int32 lparam)
    {
        Module1.SendMessageW(parent_,WM_COMMAND,(UInt32)wparam,(UInt32)lparam);
        GC.KeepAlive(this);
    }

    public void OnPaneGetOrientation()
    {        
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PaneOrientation,0);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Returns true only when the window answers 1 to the enable-preview command.
    /// </summary>
    public Boolean OnCreateDownloadList()
    {
        Boolean result;
        var rsl = Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PaneEnablePreviewEvent,0);
        if(rsl==1)
            result = true;
        else result = false;
        GC.KeepAlive(this);
        return result;
    }
    
    public void OnPaneUpdateRibbonCloudStates()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PaneCopilotReady,0);
        GC.KeepAlive(this);
    }
        
    public void OnPaneUpdateRibbonSMStates()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215ShareLockEnableSMState,0);
        GC.KeepAlive(this);
    }
    
    public void OnPaneUpdateRibbonIMStates()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215ShareLockEnableIMState,0);
        GC.KeepAlive(this);
    }
        
    /// <summary>
    /// Packs two flags into lParam: disableManageFilePanel in the high word and isExpand in the low
    /// word. Expand true with disable false gives 1; both true gives (1 &lt;&lt; 16) | 1 = 65537.
    /// </summary>
    public void OnSetContextView(Boolean isExpand, Boolean disableManageFilePanel)
    {
        Int32 ie;
        if(isExpand == true)
            ie = 1;
        else
            ie = 0;

        Int32 md;
        if(disableManageFilePanel == true)
            md = 1;
        else md =0;

        Module1.SendMessageW(parent_,WM_COMMAND,
            IMsg215PaneDisableContextView,
            (UInt32)md<<16|(UInt16)ie);

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Passes lparam through unchanged and returns true only when the window answers 1.
    /// </summary>
    public Boolean OnPaneCheckNotificationRestrictions(Int32 lparam)
    {
        Boolean a;
        var n = Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PaneCopilotNotificationRestriction, (UInt32)lparam);
        if(n==1)
            a = true;
        else
            a = false;
            
        GC.KeepAlive(this);
        return a;
    }
        
    /// <summary>
    /// Sends no message. It treats lparam as a pointer to an existing native CloudDownloadList and
    /// fills that list from list in place, so the caller must pass a valid pointer to such a list.
    /// </summary>
    public void OnActionConvertFilePaneDownloadList(DownloadList list, System.IntPtr lparam)
    {
        var nl = (DrateNex.CloudDownloadList*)lparam.ToPointer();
        DrateNex.CloudDownloadList_set_CloudDownloadList(nl,list);
        GC.KeepAlive(this);
    }

    public void OnActionLockQuavoTor(Boolean isLock)
    {
        Int32 lockValue;
        if(isLock==true)
            lockValue = 1;
        else
            lockValue = 0;
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215LockFileExecute,lockValue);
        GC.KeepAlive(this);
    }
    
    public void OnActionGetNoftification()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215CheckCopilotNotification,0);
        GC.KeepAlive(this);
    }
    
    public void OnUndoExecute(Boolean canUndo)
    {     
        Int32 yes;
        if(canUndo==true)
            yes = 1;
        else
            yes = 0;
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215UndoIsAllowed,yes);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Uses the same 1 or 0 encoding as the if/else methods, written as a conditional expression.
    /// </summary>
    public void OnActionPreviewButton(bool expand)
    {        
        var tg = expand ? 1:0;
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PanePreviewExecute,tg);
        GC.KeepAlive(this);
    }
    
    public void OnFilePaneSortColumnExecute(int sortColumn)
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215FileCtrlPaneSetFilterKeywordBySortingColumn, sortColumn);
        GC.KeepAlive(this);
    }
    
    public void OnFilePaneSetViewExecute(int viewProperty)
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215FileCtrlPaneSetListDetailsView, viewProperty);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Both sort methods share one command and differ only in lParam: 1 here, 0 in
    /// OnFilePaneSortyDescendingExecute.
    /// </summary>
    public void OnFilePaneSortAscendingExecute()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215FileCtrlPaneToggleSortAscending,1);
        GC.KeepAlive(this);
    }
    
    public void OnFilePaneSortyDescendingExecute()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215FileCtrlPaneToggleSortAscending,0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Forwards only the redo and undo pane ids, placing spid in the high word above the transform
    /// command id. Any other spid is dropped without sending a message.
    /// </summary>
    public void OnFilePaneTransform(int spid)
    {
        switch(spid)
        {
        case (int)StaticPaneID.spidActionRedo:
        case (int)StaticPaneID.spidActionUndo:
            Module1.SendMessageW(parent_,WM_COMMAND,(UInt32)((UInt16)spid<<16)|IMsg215FileCtrlPaneTransformExecute,0);
        break;
        }
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Returns true only when the window answers 1 to the version check.
    /// </summary>
    public Boolean ValidateQuavoTorVersionForPreview()
    {
        Boolean x;
        var t = Module1.SendMessageW(parent_,WM_COMMAND,IMsg215PaneValidateVersion,0);
        if(t==1)
            x = true;
        else
            x = false;
        GC.KeepAlive(this);
        return x;
    }
    
    public void SetScrollbarShowOrHidden(Boolean isShow)
    {
        Int32 n;
        if(isShow==true)
            n = 1;
        else
            n = 0;
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215SetScrollbarShowOrHidden,(UInt32)n);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// PostMessageW queues the message and returns before the window handles it, so there is no
    /// reply to read. Only an integer is passed, so no memory has to outlive the call.
    /// </summary>
    public void OnActionPanePreviewSelectChange(Boolean next)
    {
        Int32 n;
        if(next==true)
            n = 1;
        else
            n = 0;
        Module1.PostMessageW(parent_,WM_COMMAND,IMsg215PanePreviewSelectionChanged,n);
        GC.KeepAlive(this);
    }
        
    public void OnFilePaneMoreFMOptions()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215FileCtrlPaneMoreFMOptionsExecute,0);
        GC.KeepAlive(this);
    }
    
    public void OnZipAndShareExecute()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215FileCtrlPaneStartZASProcess,0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Returns the window's reply cast to Int32, without interpreting its bits.
    /// </summary>
    public Int32 CheckShareCloudLinkMethods()
    {
        Int32 n;
        var rsl = Module1.SendMessageW(parent_,WM_COMMAND,IMsg215FileCtrlPaneCheckZASMenuMethods,0);
        
        n = (Int32)rsl;
        
        GC.KeepAlive(this);
        return n;
    }
    
    public void ShareCloudLinkToEmail()
    {
       Module1.SendMessageW(parent_,WM_COMMAND,IMsg215FileCtrlPaneShareCloudLinkToEmailExecute,0); 
       GC.KeepAlive(this);
    }
    
    public void ShareCloudLinkToIM()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215FileCtrlPaneShareCloudLinkToIMExecute,0);
        GC.KeepAlive(this);
    }
    
    public void ShareCloudLinkToSM()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215FileCtrlPaneShareCloudLinkToSMExecute,0);
        GC.KeepAlive(this);
    }
    
    public void ShareCloudLinkToClipboard()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215FileCtrlPaneShareCloudLinkToClipboardExecute,0);
        GC.KeepAlive(this);
    }
    
    public void OnAccountChanges()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215FileCtrlPaneAccountChangesExecute,0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// lParam is 1 when zips are to be replaced with their file contents, otherwise 0.
    /// </summary>
    public void ReplaceFilesWithZippedFiles(Boolean isReplaceZipsWithFileContent)
    {
        int i;
        if(isReplaceZipsWithFileContent==true)
            i=1;
        else i=0;
        Module1.SendMessageW(parent_,WM_COMMAND,IMsg215FileCtrlPaneShareDialogReplaceZipsWithFileContentsExecute,i);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Unlike the other Boolean methods, this returns true when the window answers 0 and false for
    /// any other reply, including 1.
    /// </summary>
    public Boolean ShowSharedFilesDialog()
    {
        Boolean su;
        var i = Module1.SendMessageW(parent_,WM_COMMAND,IMsg215FileCtrlPaneShareDialogFileListExecute,0);
        if(i==0)
            su = true;
        else su = false;
        GC.KeepAlive(this);
        return su;
    }
}
