/*
 * Relays events from a WPF pane to a native window by mapping each IWpfCallback method to a
 * WM_COMMAND message sent to the window pointer held since construction. SendMessageW is used
 * almost everywhere, so a method can read the window's reply and can free marshaled memory as soon
 * as the call returns. OnActionPanePreviewSelectChange and ActionLoadComplete post their messages
 * instead and return without waiting. Each message puts the command id in the low word of wParam,
 * sometimes with a pane id in the high word, and a flag, count or pointer in lParam. Every method
 * ends with GC.KeepAlive(this), keeping the instance reachable until its message call has
 * finished.
 */
using CloudStoragePicker.V220;
using CloudStoragePicker.V220.WPFUI;
using CloudStoragePicker;
using System.Windows;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.Principal;
using System.Security.Permissions;


unsafe class WpfCallbackV220: IWpfCallback
{
    /// <summary>
    /// Win32 WM_COMMAND message number. Its wParam has the command in the low word and an extra
    /// code in the high word, the layout the methods here follow.
    /// </summary>
    const UInt32 WM_COMMAND = 0x0111;

    /// <summary>
    /// Command ids the receiving window dispatches on, so each must equal the number it expects.
    /// PaneActionButtonClick is reused by three methods and ToggleSortAscending by two, each time
    /// with a different lParam.
    /// </summary>
    const UInt32 IMsgV220PanePreviewHandlerExecute = 9896;
    const UInt32 IMsgV220CheckCopilotNotification = 9898;
    const UInt32 IMsgV220PaneCopilotReady = 9923;
    const UInt32 IMsgV220PaneOrientation = 9924;
    const UInt32 IMsgV220PaneGetActionButtonShowStatus = 9938;
    const UInt32 IMsgV220_215FileCtrlPaneToggleMaximizeExecute = 9942;
    const UInt32 IMsgV220PanePaneDividePaneWidthExecute = 9946;
    const UInt32 IMsgV220PanePaneSelectionCountChanged = 9954;
    const UInt32 IMsgV220PaneEnablePreviewEvent = 9956;
    const UInt32 IMsgV220ShareLockEnableSMState = 9960;
    const UInt32 IMsgV220ShareLockEnableIMState = 9961;
    const UInt32 IMsgV220LockFileExecute = 9966;
    const UInt32 IMsgV220PaneCopilotNotificationRestriction = 9969;
    const UInt32 IMsgV220_215PaneOnActionButtonStateChanged = 9971;
    const UInt32 IMsgV220PaneActionButtonClick = 9973;
    const UInt32 IMsgV220PaneDisableContextView = 9978;
    const UInt32 IMsgV220UndoIsAllowed = 12002;
    const UInt32 IMsgV220FileCtrlPaneSetFilterKeywordBySortingColumn = 12017;
    const UInt32 IMsgV220FileCtrlPaneToggleSortAscending = 12019;
    const UInt32 IMsgV220FileCtrlPaneSetListDetailsView = 12036;
    const UInt32 IMsgV220PanePreviewSelectionChanged = 12039;
    const UInt32 IMsgV220FileCtrlPaneTransformExecute = 12042;
    const UInt32 IMsgV220FileCtrlPaneMoreFMOptionsExecute = 12043;
    const UInt32 IMsgV220FileCtrlPaneShareDialogReplaceZipsWithFileContentsExecute = 12045;
    const UInt32 IMsgV220FileCtrlPaneShareDialogFileListExecute = 12050;
    const UInt32 IMsgV220PanePostLoadComplete = 12083;
    const UInt32 IMsgV220FileCtrlPaneAccountChangesExecute = 12087;
    const UInt32 IMsgV220SetScrollbarShowOrHidden = 12089;
    const UInt32 IMsgV220PaneValidateVersion = 12091;
    const UInt32 IMsgV220PanePreviewIgnoreChanges = 12093;
    const UInt32 IMsgV220PaneInitPreview = 12094;
    const UInt32 IMsgV220PanePreviewOnSaveChanges = 12095;
    const UInt32 IMsgV220PanePreparePreviewFullData = 12096;
    const UInt32 IMsgV220PanePreviewExecute = 12098;
    const UInt32 IMsgV220FileCtrlPaneStartZASProcess = 12100;
    const UInt32 IMsgV220FileCtrlPaneCheckZASMenuMethods = 12101;
    const UInt32 IMsgV220FileCtrlPaneShareCloudLinkToEmailExecute = 12102;
    const UInt32 IMsgV220FileCtrlPaneShareCloudLinkToIMExecute = 12103;
    const UInt32 IMsgV220FileCtrlPaneShareCloudLinkToSMExecute = 12104;
    const UInt32 IMsgV220FileCtrlPaneShareCloudLinkToClipboardExecute = 12105;
    const UInt32 IMsgV220FileCtrlPaneUnzipToFolderExecute = 12140;

    /// <summary>
    /// Native window pointer stored by the constructor. It is the destination of every message, and
    /// the class does not release it.
    /// </summary>
    HWND__* parent_;

    public WpfCallbackV220(HWND__* parent)
    {
        parent_ = parent;
    }

    /// <summary>
    /// Sends the expand flag as 1 or 0 in lParam. The other Boolean-argument methods below use the
    /// same encoding.
    /// </summary>
    public void OnFilePaneMaximizeButton(bool expand)
    {
        Int32 e;
        if(expand==true)
            e = 1;
        else e = 0;
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220_215FileCtrlPaneToggleMaximizeExecute,e);
        GC.KeepAlive(this);
    }
    public void OnFilePaneDivideWidth(bool divide)
    {
        Int32 e;
        if(divide == true)
            e = 1;
        else
            e = 0;
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220PanePaneDividePaneWidthExecute,e);
        GC.KeepAlive(this);        
    }
    
    public void OnFilePaneSelectionChanged(Int32 selectedItemsCount)
    {  
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220PanePaneSelectionCountChanged,selectedItemsCount);
        GC.KeepAlive(this);        
    }
    public void OnActionButtonStateChange(ActionPaneButtonID id, bool state)
    {
        Int32 s;
        if(state == true)
            s = 1;
        else
            s = 0;
                
        // The button id sits in the high word of lParam and the state flag in the low word. Id 4
        // with state true gives (4 << 16) | 1 = 262145.
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220_215PaneOnActionButtonStateChanged,(UInt32)((UInt16)id<<16)|(UInt16)s);
        GC.KeepAlive(this);        
    }
    /// <summary>
    /// A null previewData sends lParam 0. Otherwise the data goes by pointer to a temporary
    /// unmanaged copy.
    /// </summary>
    public void PreviewHandlerPath(PreviewData previewData)
    {
        System.IntPtr pnt;
        if(previewData==null)
            Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220PanePreviewHandlerExecute,0);
        else
        {
            // Marshal.SizeOf gives the unmanaged size of the object, and StructureToPtr writes a
            // fixed-layout copy into the new block.
            pnt = Marshal.AllocHGlobal(Marshal.SizeOf(previewData));
            Marshal.StructureToPtr(previewData,pnt,false);
            Int64 ptrValue= pnt.ToInt64();
            Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220PanePreviewHandlerExecute,ptrValue);
            // These calls must come after SendMessageW returns, because only then has the window
            // finished reading the block. DestroyStructure frees memory the marshaler created for
            // the copy's fields, then FreeHGlobal frees the block.
            Marshal.DestroyStructure(pnt,previewData.GetType());
            Marshal.FreeHGlobal(pnt);
        }
        GC.KeepAlive(this);
    }
    
    public void OnPreparePreviewFullData()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220PanePreparePreviewFullData,0);
        GC.KeepAlive(this);
    }
        
    /// <summary>
    /// Follows PreviewHandlerPath's allocate, send and free sequence, but when saveData is null
    /// nothing is sent.
    /// </summary>
    public void OnSavePreviewChanges(PreviewSaveData saveData)
    {
        System.IntPtr pnt;
        if(saveData!=null)
        {
            pnt = Marshal.AllocHGlobal(Marshal.SizeOf(saveData));
            Marshal.StructureToPtr(saveData,pnt,false);
            Int64 ptrValue= pnt.ToInt64();
            Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220PanePreviewOnSaveChanges,ptrValue);
            Marshal.DestroyStructure(pnt,saveData.GetType());
            Marshal.FreeHGlobal(pnt);
        }
        GC.KeepAlive(this);
    }

    public void OnIgnorePreviewChanges()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220PanePreviewIgnoreChanges,0);
        GC.KeepAlive(this);
    }
        
    public void OnActionPaneOpen()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220PaneInitPreview,0);
        GC.KeepAlive(this);
    }

    public void OnActionButtonClick(ActionPaneButtonID id)
    {
        // The low word of lParam is 0 and the high word holds the button id, so id 2 yields
        // 131072.
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220PaneActionButtonClick,(UInt32)((UInt16)id<<16));
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Reuses the click command with the same lParam and turns the reply into a Boolean: exactly 1
    /// gives true, and every other value gives false.
    /// </summary>
    public Boolean OnOptionButtonClick(ActionPaneButtonID id)
    {
        var r = Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220PaneActionButtonClick,(UInt32)((UInt16)id<<16));
        
        Boolean go;
        if(r==1)
            go = true;
        else go = false;
        
        GC.KeepAlive(this);
        return go;
    }
    /// <summary>
    /// Also uses the click command, adding the encryption state in the low word. Id 2 with state 1
    /// gives (2 &lt;&lt; 16) | 1 = 131073; a state outside 0 to 65535 keeps only its low 16 bits.
    /// </summary>
    public void OnActionEncryptionMethodChange(ActionPaneButtonID id, Int32 state)
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220PaneActionButtonClick,(UInt32)((UInt16)id<<16)|(UInt16)state);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Returns the window's reply as an Int32 without interpreting it.
    /// </summary>
    public Int32 OnActionEncryptionMethodEnable()
    {
        Int32 n;
      
        n = (Int32)Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220PaneGetActionButtonShowStatus,0);        
        GC.KeepAlive(this);
        return n;
    }
    /// <summary>
    /// Forwards both caller values unchanged, so the command id is whatever wparam holds. Negative
    /// inputs become large unsigned numbers through the casts.
    /// </summary>
    public void OnPaneTabStops(Int32 wparam, Int32 lparam)
    {
        Module1.SendMessageW(parent_,WM_COMMAND,(UInt32)wparam,(UInt32)lparam);
        GC.KeepAlive(this);
    }

    public void OnPaneGetOrientation()
    {        
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220PaneOrientation,0);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Returns true only when the window replies 1 to the enable-preview command.
    /// </summary>
    public Boolean OnCreateDownloadList()
    {
        Boolean result;
        var rsl = Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220PaneEnablePreviewEvent,0);
        if(rsl==1)
            result = true;
        else result = false;
        GC.KeepAlive(this);
        return result;
    }
    
    public void OnPaneUpdateRibbonCloudStates()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220PaneCopilotReady,0);
        GC.KeepAlive(this);
    }
        
    public void OnPaneUpdateRibbonSMStates()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220ShareLockEnableSMState,0);
        GC.KeepAlive(this);
    }
    
    public void OnPaneUpdateRibbonIMStates()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220ShareLockEnableIMState,0);
        GC.KeepAlive(this);
    }
        
    /// <summary>
    /// disableManageFilePanel goes in the high word of lParam and isExpand in the low word. Expand
    /// false with disable true gives 65536; both true gives 65537.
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
            IMsgV220PaneDisableContextView,
            (UInt32)md<<16|(UInt16)ie);

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Passes lparam straight through and returns true only for a reply of 1.
    /// </summary>
    public Boolean OnPaneCheckNotificationRestrictions(Int32 lparam)
    {
        Boolean a;
        var n = Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220PaneCopilotNotificationRestriction, (UInt32)lparam);
        if(n==1)
            a = true;
        else
            a = false;
            
        GC.KeepAlive(this);
        return a;
    }

    public void OnActionLockQuavoTor(Boolean isLock)
    {
        Int32 lockValue;
        if(isLock==true)
            lockValue = 1;
        else
            lockValue = 0;
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220LockFileExecute,lockValue);
        GC.KeepAlive(this);
    }
    
    public void OnActionGetNoftification()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220CheckCopilotNotification,0);
        GC.KeepAlive(this);
    }
    
    public void OnUndoExecute(Boolean canUndo)
    {     
        Int32 yes;
        if(canUndo==true)
            yes = 1;
        else
            yes = 0;
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220UndoIsAllowed,yes);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Same 1 or 0 flag encoding, written with a conditional expression.
    /// </summary>
    public void OnActionPreviewButton(bool expand)
    {        
        var tg = expand ? 1:0;
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220PanePreviewExecute,tg);
        GC.KeepAlive(this);
    }
    
    public void OnFilePaneSortColumnExecute(int sortColumn)
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220FileCtrlPaneSetFilterKeywordBySortingColumn, sortColumn);
        GC.KeepAlive(this);
    }
    
    public void OnFilePaneSetViewExecute(int viewProperty)
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220FileCtrlPaneSetListDetailsView, viewProperty);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Ascending sends lParam 1 and OnFilePaneSortyDescendingExecute sends 0 with the same command
    /// id.
    /// </summary>
    public void OnFilePaneSortAscendingExecute()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220FileCtrlPaneToggleSortAscending,1);
        GC.KeepAlive(this);
    }
    
    public void OnFilePaneSortyDescendingExecute()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220FileCtrlPaneToggleSortAscending,0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Only the four listed pane ids are forwarded. Any other spid produces no message, though
    /// GC.KeepAlive still runs.
    /// </summary>
    public void OnFilePaneTransform(int spid)
    {
        switch(spid)
        {
        case (int)StaticPaneID.spidActionRedo:
        case (int)StaticPaneID.spidActionUndo:
        // v220
        case (int)StaticPaneID.spidFileCtrlPaneArchivesReset:
        case (int)StaticPaneID.spidFileCtrlPaneMoveDownArchivesBackToOriginal:
            // The pane id is cut to 16 bits and placed above the command id. For example, an id of
            // 7 would give (7 << 16) | 12042 = 458752 + 12042 = 470794.
            Module1.SendMessageW(parent_,WM_COMMAND,(UInt32)((UInt16)spid<<16)|IMsgV220FileCtrlPaneTransformExecute,0);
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
        var t = Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220PaneValidateVersion,0);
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
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220SetScrollbarShowOrHidden,(UInt32)n);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Posts rather than sends, so this method returns before the window processes the message and
    /// gets no reply. Only an integer flag is passed, so nothing has to stay allocated.
    /// </summary>
    public void OnActionPanePreviewSelectChange(Boolean next)
    {
        Int32 n;
        if(next==true)
            n = 1;
        else
            n = 0;
        Module1.PostMessageW(parent_,WM_COMMAND,IMsgV220PanePreviewSelectionChanged,n);
        GC.KeepAlive(this);
    }
    
    public void OnFilePaneMoreFMOptions()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220FileCtrlPaneMoreFMOptionsExecute,0);
        GC.KeepAlive(this);
    }
    
    public void OnZipAndShareExecute()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220FileCtrlPaneStartZASProcess,0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Returns the window's reply to the menu-methods query as an Int32, leaving its meaning to the
    /// caller.
    /// </summary>
    public Int32 CheckShareCloudLinkMethods()
    {
        Int32 n;
        var rsl = Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220FileCtrlPaneCheckZASMenuMethods,0);
        
        n = (Int32)rsl;
        
        GC.KeepAlive(this);
        return n;
    }
    
    public void ShareCloudLinkToEmail()
    {
       Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220FileCtrlPaneShareCloudLinkToEmailExecute,0); 
       GC.KeepAlive(this);
    }
    
    public void ShareCloudLinkToIM()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220FileCtrlPaneShareCloudLinkToIMExecute,0);
        GC.KeepAlive(this);
    }
    
    public void ShareCloudLinkToSM()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220FileCtrlPaneShareCloudLinkToSMExecute,0);
        GC.KeepAlive(this);
    }
    
    public void ShareCloudLinkToClipboard()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220FileCtrlPaneShareCloudLinkToClipboardExecute,0);
        GC.KeepAlive(this);
    }
    
    public void OnAccountChanges()
    {
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220FileCtrlPaneAccountChangesExecute,0);
        GC.KeepAlive(this);
    }
    
    public void ReplaceFilesWithZippedFiles(Boolean isReplaceZipsWithFileContent)
    {
        int i;
        if(isReplaceZipsWithFileContent==true)
            i=1;
        else i=0;
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220FileCtrlPaneShareDialogReplaceZipsWithFileContentsExecute,i);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Inverts the usual test: a reply of 0 gives true and any other value gives false.
    /// </summary>
    public Boolean ShowSharedFilesDialog()
    {
        Boolean su;
        var i = Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220FileCtrlPaneShareDialogFileListExecute,0);
        if(i==0)
            su = true;
        else su = false;
        GC.KeepAlive(this);
        return su;
    }
    
    /// <summary>
    /// Sends 1 when the unzip-to-folder option is to be shown, else 0. The UInt16 cast leaves these
    /// two values unchanged.
    /// </summary>
    public void SetZipPaneUnzipToFolder(Boolean isShowUnzipToFolder)
    {        
        Int32 ixy;
        if(isShowUnzipToFolder==true)
            ixy = 1;
        else ixy = 0;
        
        Module1.SendMessageW(parent_,WM_COMMAND,IMsgV220FileCtrlPaneUnzipToFolderExecute,(UInt16)ixy);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Posted like OnActionPanePreviewSelectChange, so the call returns at once without a reply.
    /// lParam is 0, so nothing has to outlive the call.
    /// </summary>
    public void ActionLoadComplete()
    {
        Module1.PostMessageW(parent_,WM_COMMAND,IMsgV220PanePostLoadComplete,0);
        GC.KeepAlive(this);
    }
}
