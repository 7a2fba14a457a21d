/*
 * Implements the WPF pane's callback interface by turning each UI event into a WM_COMMAND sent to
 * the parent window handle given at construction. Flags become 0 or 1. Two values are often packed
 * into one argument, with the first shifted into the high 16 bits. Data larger than a number is
 * handled in one of two ways: a structure is copied into unmanaged memory that lives only while
 * the send runs, or a managed DownloadList is placed into a GCHandle held at byte offset 16 of an
 * unmanaged download-list object. Methods returning bool report true only when the parent answers
 * exactly 1.
 */
using System;
using System.Runtime.InteropServices;

using DownloadList = CloudStoragePicker.RALMETIA.DownloadList;

using IWpfCallBack = CloudStoragePicker.RALMETIA.WPFUI.IWpfCallback;
using MenuItemOperation = CloudStoragePicker.RALMETIA.WPFUI.MenuItemOperation;

using ActionPaneButtonID = CloudStoragePicker.RALMETIA.WPFUI.ActionPaneButtonID;

namespace MiveRa
{
    unsafe class WpfCallbackRALMETIA:IWpfCallBack
    {		
            /// <summary>
            /// Target window for every message, stored as given and used unchanged by each
            /// callback.
            /// </summary>
            unsafe private HWND__* _parent;

            public unsafe WpfCallbackRALMETIA(HWND__* parent)
            {
                this._parent = parent;
            }
		
            public virtual void OnFilePaneAddButton (MenuItemOperation operation, DownloadList list)
            {
                unsafe
                {
                    // Create some unmanaged memory to pass data to the parent window
                    EldaRex.CloudDownloadListRALMETIA* unmanagedList = (EldaRex.CloudDownloadListRALMETIA*)Common.new_(20);
                    // Set only after construction returns. The finally block therefore frees the
                    // raw 20-byte allocation when the constructor throws, and leaves it allocated
                    // on success because the pointer is then sent to the parent.
                    bool constructed = false;
                    try
                    {
                        if (unmanagedList != null)
                            unmanagedList = Common.ConstructCloudDownloadList(unmanagedList);
                        constructed = true;
                    }
                    finally 
                    {
                        if (!constructed)
                            Common.delete((void*)unmanagedList); 
                    }
                    // Reads the 32-bit handle value stored at byte offset 16 of the constructed
                    // object. This layout must match what ConstructCloudDownloadList writes, or
                    // FromIntPtr receives a value that is not a handle.
                    IntPtr ptr = new IntPtr(*(Int32*)((byte*)unmanagedList + 16));
                    // Put the managed list into the handle held by the unmanaged object
                    GCHandle gch = GCHandle.FromIntPtr(ptr);
                    gch.Target = list;
                    // The operation goes in the high word of wParam and the command ID in the low
                    // word, with the object pointer as lParam. For example, an operation value of
                    // 2 gives wParam 0x000226D7 (2 << 16 | 9943). The ushort cast keeps only the
                    // low 16 bits of the operation.
                    Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)((uint)(ushort)operation << 16 | ShareCommands.PM_ACTIONCONVERTFILEPANEDOWNLOADLIST), (IntPtr)unmanagedList);
                }
            }

            public virtual void OnFilePaneMaximizeButton([MarshalAs(UnmanagedType.U1)] bool expand)
            {
                // The flag travels as lParam 1 or 0, while the command ID alone fills wParam.
                IntPtr ptr = new IntPtr(expand?1:0);
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_ACTIONCLICKPLUSBUTTON), ptr);
            }

            public virtual void OnFilePaneDivideWidth([MarshalAs(UnmanagedType.U1)] bool divide)
            {
                IntPtr ptr = new IntPtr(divide?1:0);
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_UPDATEFILEPANECOLUMNWIDTH), ptr);            
            }

            public virtual void OnFilePaneSelectionChanged(Int32 selectedItemsCount)
            {
                // The count is sent unchanged as lParam, so a count of 0 still produces a message.
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)ShareCommands.PM_OFFPANECHANGESELECTION, (IntPtr)selectedItemsCount);
            }

            public virtual void OnActionButtonStateChange (ActionPaneButtonID id, [MarshalAs(UnmanagedType.U1)] bool state)
            {
                Int32 buttonState = state?1:0;
                // Packs the button ID into the high word and the state into the low word of
                // lParam. ID 5 with state true gives 0x00050001. IDs above 0xFFFF lose their upper
                // bits through the ushort cast.
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_ACTIONPANEBUTTONSTATECHANGE), (IntPtr)((ushort)id << 16 | (ushort)buttonState));
            }

            public unsafe virtual void PreviewHandlerPath(CloudStoragePicker.RALMETIA.WPFUI.PreviewData previewData)
            {
                // A null preview still sends the command, with lParam 0, and allocates nothing.
                // The parent sees 0 instead of a structure pointer.
                if (previewData == null)
                {
                    Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_ONPREVIEWHANDLERPATH), (IntPtr)(0));
                    return;
                }
                // Copies the structure into unmanaged memory sized by its marshalled layout, so
                // PreviewData must have a layout that Marshal.SizeOf accepts.
                IntPtr memIntPtr = Marshal.AllocHGlobal(Marshal.SizeOf(previewData));
                Marshal.StructureToPtr(previewData, memIntPtr, false);
                void* ptr1 = memIntPtr.ToPointer();
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_ONPREVIEWHANDLERPATH), (IntPtr)ptr1);
                    
                // First frees any unmanaged fields the marshaller allocated, such as strings, then
                // the block itself. Both steps run after the send returns, so the parent has to
                // copy anything it keeps.
                Marshal.DestroyStructure(memIntPtr, previewData.GetType());
                Marshal.FreeHGlobal(memIntPtr);
            }

            public virtual void OnPreparePreviewFullData()
            {
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_ONPREPAREPREVIEWFULLDATA), (IntPtr)(0));
            }

            public unsafe virtual void OnSavePreviewChanges (CloudStoragePicker.RALMETIA.WPFUI.PreviewSaveData saveData)
            {
                // Unlike PreviewHandlerPath, a null save request sends nothing at all.
                if (saveData == null)
                    return;
                // Follows the same copy, send, destroy and free order as PreviewHandlerPath. The
                // parent can read the data only while it handles the message.
                IntPtr memIntPtr = Marshal.AllocHGlobal(Marshal.SizeOf(saveData));
                Marshal.StructureToPtr(saveData, memIntPtr, false);
                void* ptr1 = memIntPtr.ToPointer();
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_ONSAVEPREVIEWCHANGES), (IntPtr)ptr1);
                
                Marshal.DestroyStructure(memIntPtr, saveData.GetType());
                Marshal.FreeHGlobal(memIntPtr);
            }

            public virtual void OnIgnorePreviewChanges()
            {
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_ONIGNOREPREVIEWCHANGES), (IntPtr)(0));
            }

            public virtual void OnActionPaneOpen ()
            {
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_ONACTIONPANEOPEN), (IntPtr)(0));
            }

            public virtual void OnActionButtonClick(ActionPaneButtonID id)
            {
                // The ID goes in the high word of lParam and the low word stays 0.
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_ACTIONPANEBUTTONCLICK), (IntPtr)((ushort)id << 16));
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool OnOptionButtonClick (ActionPaneButtonID id)
            {
                // Sends exactly the same command and lParam as OnActionButtonClick, but also
                // returns whether the parent answered 1.
                return (Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_ACTIONPANEBUTTONCLICK), (IntPtr)((ushort)id << 16)) == 1);
            }

            public virtual void OnActionEncryptionMethodChange(ActionPaneButtonID id, Int32 state)
            {
                // Reuses the button-click command with the method state in the low word: ID 3 with
                // state 2 gives lParam 0x00030002. A state of -1 becomes 0xFFFF through the ushort
                // cast.
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_ACTIONPANEBUTTONCLICK), (IntPtr)((ushort)id << 16 | (ushort)state));
            }

            public virtual Int32 OnActionEncryptionMethodEnable()
            {
                // Returns the parent's raw answer without comparing it to 1, so any value the
                // parent uses is passed back.
                return Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_ACTIONGETENCRYPTIONENABLE), (IntPtr)(0));
            }

            public virtual void OnPaneTabStops(Int32 wparam, Int32 lparam)
            {
                // Both arguments pass through unchanged, so the caller supplies the full wParam,
                // including the command ID, instead of a PM_ constant.
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(wparam), (IntPtr)(lparam));
            }

            public virtual void OnPaneGetOrientation()
            {
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_GETWZPROPERTY), (IntPtr)(0));
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool OnCreateDownloadList()
            {
                // True only for a reply of exactly 1. A reply of 0 or any other value reads as
                // false.
                return (Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_CREATEDOWNLOADLIST), (IntPtr)(0)) ==1);
            }

            public virtual void OnPaneUpdateRibbonCloudStates()
            {
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_UPDATEFILEPANECLOUDRIBBONSTATE), (IntPtr)(0));
            }

            public virtual void OnPaneUpdateRibbonSMStates()
            {
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_UPDATEFILEPANESMRIBBONSTATE), (IntPtr)(0));
            }

            public virtual void OnPaneUpdateRibbonIMStates()
            {
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_UPDATEFILEPANEIMRIBBONSTATE), (IntPtr)(0));
            }

            public virtual void OnSetContextView([MarshalAs(UnmanagedType.U1)] bool isExpand, [MarshalAs(UnmanagedType.U1)] bool disableManageFilePanel)
            {
                Int32 expand=isExpand?1:0;
                Int32 enableManageFilePanel = disableManageFilePanel ? 1 : 0;
                // The disableManageFilePanel flag goes in the high word and isExpand in the low
                // word. Expanding with the panel disabled gives 0x00010001, and expanding alone
                // gives 0x00000001.
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_SETCONTEXTVIEW), (IntPtr)(enableManageFilePanel << 16 | expand));
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool OnPaneCheckNotificationRestrictions(Int32 lparam)
            {
                // lparam is forwarded unchanged, and the result is true only for a reply of 1.
                return Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_CHECKNOTIFICATIONRESTRICTIONS), (IntPtr)(lparam))==1;
            }

            public unsafe virtual void OnActionConvertFilePaneDownloadList(DownloadList list, IntPtr lparam)
            {
                // lparam must point to an unmanaged download-list object with the layout used in
                // OnFilePaneAddButton, whose 32-bit GCHandle value sits at byte offset 16. No
                // message is sent; the list is only attached to that handle.
                void* ptr = ((byte*)(lparam.ToPointer()) + 16);
                IntPtr unmanagedList = new IntPtr(*(Int32*)(ptr));
                // Put the managed list into the handle held by the unmanaged object
                GCHandle gch = GCHandle.FromIntPtr(unmanagedList);
                gch.Target=list;
            }

            public virtual void OnActionLockQuavoTor([MarshalAs(UnmanagedType.U1)] bool isLock)
            {
                Int32 isAnyAppSelected=isLock?1:0;
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_POSTLOCKWINZIP), (IntPtr)(isAnyAppSelected));
            }

            public virtual void OnActionGetNoftification()
            {
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_ONGETNOTIFICATION), (IntPtr)(0));
            }

            public virtual void OnUndoExecute([MarshalAs(UnmanagedType.U1)] bool canUndo)
            {
                Int32 canundo = (canUndo) ? 1 : 0;
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_UNDOEXECUTE), (IntPtr)(canundo));
            }

            public virtual void OnActionPreviewButton([MarshalAs(UnmanagedType.U1)] bool expand)
            {
                Int32 isExpanded = expand ? 1 : 0;
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_ACTIONPREVIEWBUTTON), (IntPtr)(isExpanded));
            }

            public virtual void OnFilePaneSortColumnExecute(Int32 sortColumn)
            {
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_FILEPANE_SORT_COLUMN_EXECUTE), (IntPtr)(sortColumn));
            }

            public virtual void OnFilePaneSetViewExecute(Int32 viewProperty)
            {
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_FILEPANE_SETVIEW_EXECUTE), (IntPtr)(viewProperty));
            }

            public virtual void OnFilePaneSortAscendingExecute()
            {
                // Ascending and descending share one command and differ only in lParam: 1 for
                // ascending and 0 for descending.
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_FILEPANE_ASC_DESC_EXECUTE), (IntPtr)(1));
            }

            public virtual void OnFilePaneSortyDescendingExecute()
            {
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_FILEPANE_ASC_DESC_EXECUTE), (IntPtr)(0));
            }

            public virtual void OnFilePaneTransform(Int32 spid)
            {
                // Only spid values 42 and 3 are forwarded, and any other value returns without a
                // message. The spid goes in the high word of wParam, so 3 gives 0x00032F0A (3 <<
                // 16 | 12042), and lParam stays 0.
                if (spid == 42 || spid == 3)
                {
                    Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(((uint)(ushort)spid << 16) | (ShareCommands.PM_TRANSFORMATION)), (IntPtr)(0));
                }
            }
       
            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool ValidateQuavoTorVersionForPreview()
            {
                return Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_VALIDATECLIENTVERSIONFORPREVIEW), (IntPtr)(0))==1;
            }
            public virtual void SetScrollbarShowOrHidden([MarshalAs(UnmanagedType.U1)] bool isShow)
            {
                int show = isShow ? 1 : 0;
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, 
                    (IntPtr)(ShareCommands.PM_CHANGESCROLLBARVISIBILITY), 
                    (IntPtr)show);
            }  

            public virtual void OnActionPanePreviewSelectChange([MarshalAs(UnmanagedType.U1)] bool next)
            {
                Int32 isNext = next ? 1 : 0;
                // The only callback here that uses PostMessage instead of SendMessage. lParam is 1
                // for next and 0 for previous.
                Common.PostMessage(this._parent,ShareCommands.WM_COMMAND,(IntPtr)(ShareCommands.PM_ACTIONPREVIEWSELECTPREV),(IntPtr)(isNext));
            }
            public virtual void OnFilePaneMoreFMOptions()
            {
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_ACTIONFILEMANAGEROPTION), (IntPtr)(0));
            }
            public virtual void OnZipAndShareExecute()
            {
                Common.SendMessage(this._parent, ShareCommands.WM_COMMAND, (IntPtr)(ShareCommands.PM_ZIPANDSHAREEXECUTE), IntPtr.Zero);
            }
     }  
}
