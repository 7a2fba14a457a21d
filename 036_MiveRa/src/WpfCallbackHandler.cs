/*
 * Implements the WPF callback interface by turning each call into message 273 aimed at the native
 * window given at construction, with a command id as the third argument and a value or pointer as
 * the fourth. Small settings travel as 0/1 flags or as two 16-bit halves packed into one int. Most
 * methods that take a DownloadList first build a 12-byte native block, have FillBlock copy the
 * list into it, and pass a pointer 4 bytes into it. Structured data is marshalled into a temporary
 * unmanaged buffer that is freed after the send returns. Queries turn the reply into a bool or a
 * count. Every method calls GC.KeepAlive(this) after its native work.
 */
using System;
using System.Runtime.InteropServices;
using CloudStoragePickerPaneUI.V250.WPFUI;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;

internal class WpfCallbackHandler : IWpfCallback
{
    
    /// <summary>
    /// Pointer to the native window handle given to the constructor. Every SendMessage and
    /// PostMessage in this class targets it, and the class neither allocates nor frees what it
    /// points to.
    /// </summary>
    private unsafe NativeWindowHandle* windowHandle;
    
    /// <summary>
    /// Stores the pointer as given, with no null check, so a null handle is passed unchanged to
    /// every native call.
    /// </summary>
    public unsafe WpfCallbackHandler(NativeWindowHandle* handle)
    {
        this.windowHandle = handle;
    }
    
    /// <summary>
    /// Sends a menu command that carries a DownloadList. The list is copied into a fresh native
    /// block, and the operation code is packed into the high 16 bits above the base id 9943.
    /// </summary>
    public virtual unsafe void ExecuteMenuItem(MenuItemOperation operation, DownloadList downloadList)
    {
        // Allocates 12 raw bytes, which ConstructBlock then initializes in place as a HandleBlock.
        HandleBlock* allocated = (HandleBlock*)NativeMethods.AllocateBlock(12);
        HandleBlock* block;
        try
        {
            // A null allocation is not treated as an error: block, payload and blockStart all stay
            // null, and FillBlock then receives null.
            if ((allocated != null))
            {
                block = NativeMethods.ConstructBlock(allocated);
            }
            else
            {
                block = null;
            }
        }
        catch (System.Exception )
        {
            // If ConstructBlock throws, the raw allocation is released here before the exception
            // is rethrown, so the half-built block does not outlive the call.
            NativeMethods.FreeBlock(allocated);
            throw;
        }
        BlockPayload* payload;
        if ((block != null))
        {
            // The pointer handed to the window lies 4 bytes past the block start; for example, a
            // block at 0x1000 gives a payload of 0x1004.
            payload = (BlockPayload*)((byte*)block + 4);
        }
        else
        {
            payload = null;
        }
        BlockPayload* blockStart;
        if ((payload != null))
        {
            // Steps back the same 4 bytes, so blockStart equals block again.
            // ApplyDownloadListFromHandle, which receives only a payload pointer, recovers the
            // start the same way.
            blockStart = (BlockPayload*)((byte*)payload - 4);
        }
        else
        {
            blockStart = null;
        }
        // Copies the DownloadList into the block before the send, so the window reads a filled
        // payload.
        NativeMethods.FillBlock((HandleBlock*)blockStart, downloadList);
        // Packs the operation into the high word: operation 2 gives (2 << 16) + 9943 = 141015. The
        // ushort cast keeps only the low 16 bits of the operation value.
        NativeMethods.SendMessage(this.windowHandle, 273, (unchecked(((uint)((ushort)operation)) << 16) + 9943), payload);
        // Keeps this handler reachable until the native call has returned, so the GC cannot
        // collect it, or run any finalizer, while windowHandle is still in use.
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Uses the same block-building steps as ExecuteMenuItem but with base id 9941; operation 3
    /// gives 196608 + 9941 = 206549. It reports success only when the window returns 0, and any
    /// other reply gives false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool TryExecuteMenuItem(MenuItemOperation operation, DownloadList downloadList)
    {
        HandleBlock* allocated = (HandleBlock*)NativeMethods.AllocateBlock(12);
        HandleBlock* block;
        try
        {
            if ((allocated != null))
            {
                block = NativeMethods.ConstructBlock(allocated);
            }
            else
            {
                block = null;
            }
        }
        catch (System.Exception )
        {
            NativeMethods.FreeBlock(allocated);
            throw;
        }
        BlockPayload* payload;
        if ((block != null))
        {
            payload = (BlockPayload*)((byte*)block + 4);
        }
        else
        {
            payload = null;
        }
        BlockPayload* blockStart;
        if ((payload != null))
        {
            blockStart = (BlockPayload*)((byte*)payload - 4);
        }
        else
        {
            blockStart = null;
        }
        NativeMethods.FillBlock((HandleBlock*)blockStart, downloadList);
        int result = NativeMethods.SendMessage(this.windowHandle, 273, (unchecked(((uint)((ushort)operation)) << 16) + 9941), payload);
        GC.KeepAlive(this);
        return (result == 0);
    }
    
    /// <summary>
    /// Sends id 9942 with 1 for true and 0 for false; the reply is ignored.
    /// </summary>
    public virtual unsafe void SetOption9942([MarshalAsAttribute(UnmanagedType.U1)]
    bool enabled)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 9942, enabled ? 1 : 0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Sends command 12052 with a zero argument and does not read anything back.
    /// </summary>
    public virtual unsafe void ResetView()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12052, 0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Same 0/1 pattern as SetOption9942, but with id 9946.
    /// </summary>
    public virtual unsafe void SetOptionFlag([MarshalAsAttribute(UnmanagedType.U1)]
    bool enabled)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 9946, enabled ? 1 : 0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Passes value through unchanged, negative numbers included; no range check is made here.
    /// </summary>
    public virtual unsafe void SetIntOption(int value)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 9954, value);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Packs buttonId into the high word and the flag into the low word, so button 2 enabled gives
    /// (2 &lt;&lt; 16) | 1 = 131073. It uses id 9971, not the 9973 used by the other action-button
    /// methods.
    /// </summary>
    public virtual unsafe void SetActionButtonState(ActionPaneButtonID buttonId, [MarshalAsAttribute(UnmanagedType.U1)]
    bool enabled)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 9971, ((((ushort)buttonId) << 16) | ((ushort)(enabled ? 1 : 0))));
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// A null previewData still sends id 9896, with 0 as the argument. Otherwise the object is
    /// marshalled into a temporary unmanaged buffer and that buffer's address is sent.
    /// </summary>
    public virtual unsafe void SetPreviewData(PreviewData previewData)
    {
        if ((previewData == null))
        {
            NativeMethods.SendMessage(this.windowHandle, 273, 9896, 0);
        }
        else
        {
            // The buffer is sized from the marshalled layout of previewData, not from its managed
            // size.
            IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(previewData));
            Marshal.StructureToPtr(previewData, buffer, false);
            int address = buffer.ToInt32();
            NativeMethods.SendMessage(this.windowHandle, 273, 9896, address);
            // Runs only after SendMessage has returned. DestroyStructure releases any memory that
            // StructureToPtr allocated for reference fields, and FreeHGlobal then releases the
            // buffer itself.
            Marshal.DestroyStructure(buffer, previewData.GetType());
            Marshal.FreeHGlobal(buffer);
        }
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void ClosePreview()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12096, 0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Unlike SetPreviewData, a null saveData sends nothing, and only GC.KeepAlive runs.
    /// </summary>
    public virtual unsafe void SetPreviewSaveData(PreviewSaveData saveData)
    {
        if ((saveData != null))
        {
            // Follows the same marshal, send, destroy and free sequence as SetPreviewData, but
            // with id 12095.
            IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(saveData));
            Marshal.StructureToPtr(saveData, buffer, false);
            int address = buffer.ToInt32();
            NativeMethods.SendMessage(this.windowHandle, 273, 12095, address);
            Marshal.DestroyStructure(buffer, saveData.GetType());
            Marshal.FreeHGlobal(buffer);
        }
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void ShowSaveDialog()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12093, 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void CancelPreviewSave()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12094, 0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Puts only the button in the high word and leaves the low word zero, so button 3 gives 196608
    /// under id 9973.
    /// </summary>
    public virtual unsafe void ClickActionButton(ActionPaneButtonID buttonId)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 9973, (((ushort)buttonId) << 16));
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Shares id 9973 and the packing of SetActionButtonState, but returns true only when the
    /// window answers exactly 1.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool TrySetActionButtonState(ActionPaneButtonID buttonId, [MarshalAsAttribute(UnmanagedType.U1)]
    bool enabled)
    {
        int result = NativeMethods.SendMessage(this.windowHandle, 273, 9973, ((((ushort)buttonId) << 16) | ((ushort)(enabled ? 1 : 0))));
        GC.KeepAlive(this);
        return (result == 1);
    }
    
    /// <summary>
    /// The value is cut to its low 16 bits before packing: 70000 becomes 4464, and -1 becomes
    /// 65535.
    /// </summary>
    public virtual unsafe void SetActionButtonValue(ActionPaneButtonID buttonId, int value)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 9973, ((((ushort)buttonId) << 16) | ((ushort)value)));
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Returns the raw reply to id 9938 without any validation.
    /// </summary>
    public virtual unsafe int GetSelectionCount()
    {
        int result = NativeMethods.SendMessage(this.windowHandle, 273, 9938, 0);
        GC.KeepAlive(this);
        return result;
    }
    
    /// <summary>
    /// Forwards any command id and argument unchanged. The int-to-uint cast turns a negative
    /// command into a large unsigned id; for example, -1 becomes 4294967295.
    /// </summary>
    public virtual unsafe void SendRawCommand(int command, int parameter)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, ((uint)(command)), parameter);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void RefreshView()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 9924, 0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// True only when the reply to 9956 is exactly 1; a reply of 0 or any other value counts as not
    /// ready.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsReadyState()
    {
        bool result = (NativeMethods.SendMessage(this.windowHandle, 273, 9956, 0) == 1);
        GC.KeepAlive(this);
        return result;
    }
    
    public virtual unsafe void NavigateBack()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 9923, 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void OpenFolder()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 9960, 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void CloseFolder()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 9961, 0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Puts status in the high word and visible in the low word, so status 1 with visible set gives
    /// 65537.
    /// </summary>
    public virtual unsafe void SetManageFilePanelStatus([MarshalAsAttribute(UnmanagedType.U1)]
    bool visible, ManageFilePanelStatus status)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 9978, ((((ushort)status) << 16) | ((ushort)(visible ? 1 : 0))));
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Note the order: secondFlag goes into the high word and firstFlag into the low word. So
    /// (true, false) sends 1, and (false, true) sends 65536.
    /// </summary>
    public virtual unsafe void SetManageFilePanelFlags([MarshalAsAttribute(UnmanagedType.U1)]
    bool firstFlag, [MarshalAsAttribute(UnmanagedType.U1)]
    bool secondFlag)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 9980, ((((ushort)(secondFlag ? 1 : 0)) << 16) | ((ushort)(firstFlag ? 1 : 0))));
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Passes itemIndex unchanged and treats only a reply of 1 as success.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool TryNavigateToItem(int itemIndex)
    {
        bool result = (NativeMethods.SendMessage(this.windowHandle, 273, 9969, itemIndex) == 1);
        GC.KeepAlive(this);
        return result;
    }
    
    /// <summary>
    /// Fills a block the caller already holds instead of allocating one. The handle is taken as a
    /// payload pointer and moved back 4 bytes to the block start, matching the layout the other
    /// DownloadList methods produce. No message is sent, and a zero handle gives FillBlock a null
    /// block.
    /// </summary>
    public virtual unsafe void ApplyDownloadListFromHandle(DownloadList downloadList, IntPtr handle)
    {
        void* payload = handle.ToPointer();
        BlockPayload* blockStart;
        if ((payload != null))
        {
            blockStart = (BlockPayload*)((byte*)payload - 4);
        }
        else
        {
            blockStart = null;
        }
        NativeMethods.FillBlock((HandleBlock*)blockStart, downloadList);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void SetSelectionMode([MarshalAsAttribute(UnmanagedType.U1)]
    bool enabled)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 9966, enabled ? 1 : 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void ClearSelection()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 9898, 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void ShowFileDetails()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12108, 0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Sends the same 0/1 flag pattern with id 12002.
    /// </summary>
    public virtual unsafe void SetSortOrder([MarshalAsAttribute(UnmanagedType.U1)]
    bool enabled)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12002, enabled ? 1 : 0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Sends the same 0/1 flag pattern with id 12098.
    /// </summary>
    public virtual unsafe void SetFilterEnabled([MarshalAsAttribute(UnmanagedType.U1)]
    bool enabled)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12098, enabled ? 1 : 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void SetViewMode([MarshalAsAttribute(UnmanagedType.U1)]
    bool enabled)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12110, enabled ? 1 : 0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Passes value unchanged with id 12017; SetPageIndex does the same with 12036.
    /// </summary>
    public virtual unsafe void SetPageSize(int value)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12017, value);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void SetPageIndex(int value)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12036, value);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// EnableSearch and DisableSearch share id 12019 and differ only in the argument, 1 or 0.
    /// </summary>
    public virtual unsafe void EnableSearch()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12019, 1);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void DisableSearch()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12019, 0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Forwards only seven command values; any other value is dropped without an error and without
    /// a message.
    /// </summary>
    public virtual unsafe void SendFilteredCommand(int command)
    {
        if ((((command == 42) 
                    || ((command == 3) 
                    || ((command == 50) 
                    || ((command == 5) 
                    || ((command == 51) 
                    || ((command == 65) 
                    || (command == 66))))))) 
                    == true))
        {
            // Command 3 becomes (3 << 16) + 12042 = 208650, and the argument is always 0.
            NativeMethods.SendMessage(this.windowHandle, 273, (unchecked(((uint)((ushort)command)) << 16) + 12042), 0);
        }
        GC.KeepAlive(this);
    }
    
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsSearchActive()
    {
        bool result = (NativeMethods.SendMessage(this.windowHandle, 273, 12091, 0) == 1);
        GC.KeepAlive(this);
        return result;
    }
    
    public virtual unsafe void SetSearchVisible([MarshalAsAttribute(UnmanagedType.U1)]
    bool visible)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12089, (visible ? 1 : 0));
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Uses PostMessage rather than SendMessage. Only a plain int is passed, so no buffer has to
    /// stay alive after the call.
    /// </summary>
    public virtual unsafe void SetSearchScope(int scope)
    {
        NativeMethods.PostMessage(this.windowHandle, 273, 12039, scope);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void ResetSearch()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12116, 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void ShowSearchResults()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12043, 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void HideSearchResults()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12100, 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void ApplyChanges()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 13109, 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe int GetSearchResultCount()
    {
        int result = NativeMethods.SendMessage(this.windowHandle, 273, 12101, 0);
        GC.KeepAlive(this);
        return result;
    }
    
    /// <summary>
    /// Tests the opposite way from IsSearchActive: true when the reply to 12107 is 0.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsSearchIdle()
    {
        bool result = (NativeMethods.SendMessage(this.windowHandle, 273, 12107, 0) == 0);
        GC.KeepAlive(this);
        return result;
    }
    
    public virtual unsafe void PauseSearch()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12102, 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void ResumeSearch()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12103, 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void StopSearch()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12104, 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void ShowSearchProgress()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12106, 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void HideSearchProgress()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12105, 0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Builds the block as ExecuteMenuItem does, then picks id 12120 for true and 12121 for false;
    /// the payload pointer is the same in both cases.
    /// </summary>
    public virtual unsafe void SetDownloadItemState(DownloadList downloadList, [MarshalAsAttribute(UnmanagedType.U1)]
    bool state)
    {
        HandleBlock* allocated = (HandleBlock*)NativeMethods.AllocateBlock(12);
        HandleBlock* block;
        try
        {
            if ((allocated != null))
            {
                block = NativeMethods.ConstructBlock(allocated);
            }
            else
            {
                block = null;
            }
        }
        catch (System.Exception )
        {
            NativeMethods.FreeBlock(allocated);
            throw;
        }
        BlockPayload* payload;
        if ((block != null))
        {
            payload = (BlockPayload*)((byte*)block + 4);
        }
        else
        {
            payload = null;
        }
        BlockPayload* blockStart;
        if ((payload != null))
        {
            blockStart = (BlockPayload*)((byte*)payload - 4);
        }
        else
        {
            blockStart = null;
        }
        NativeMethods.FillBlock((HandleBlock*)blockStart, downloadList);
        if ((state == true))
        {
            NativeMethods.SendMessage(this.windowHandle, 273, 12120, payload);
        }
        else
        {
            NativeMethods.SendMessage(this.windowHandle, 273, 12121, payload);
        }
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// True when the reply to 12122 is 0; a nonzero reply of any value means false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsDownloadPending()
    {
        bool result = (NativeMethods.SendMessage(this.windowHandle, 273, 12122, 0) == 0);
        GC.KeepAlive(this);
        return result;
    }
    
    public virtual unsafe void RefreshDownloads()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12087, 0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Sends the same 0/1 flag pattern with id 12045.
    /// </summary>
    public virtual unsafe void SetDownloadAutoStart([MarshalAsAttribute(UnmanagedType.U1)]
    bool enabled)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12045, enabled ? 1 : 0);
        GC.KeepAlive(this);
    }
    
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsDownloadComplete()
    {
        bool result = (NativeMethods.SendMessage(this.windowHandle, 273, 12050, 0) == 0);
        GC.KeepAlive(this);
        return result;
    }
    
    public virtual unsafe void SetUploadEnabled([MarshalAsAttribute(UnmanagedType.U1)]
    bool enabled)
    {
        // The double cast still sends only 0 or 1, like the other flag setters.
        NativeMethods.SendMessage(this.windowHandle, 273, 12140, ((int)(((ushort)(enabled ? 1 : 0)))));
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Posted, as in HideUploadDialog and SetSearchScope, so the call may return before the window
    /// handles it.
    /// </summary>
    public virtual unsafe void ShowUploadDialog()
    {
        NativeMethods.PostMessage(this.windowHandle, 273, 12082, 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void HideUploadDialog()
    {
        NativeMethods.PostMessage(this.windowHandle, 273, 12083, 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void SetUploadOverwrite([MarshalAsAttribute(UnmanagedType.U1)]
    bool enabled)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12114, enabled ? 1 : 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void StartUpload()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12115, 0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Block-based query: the list is filled into a fresh block and sent with id 12051, and a reply
    /// of 0 means true.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool CanRemoveDownload(DownloadList downloadList)
    {
        HandleBlock* allocated = (HandleBlock*)NativeMethods.AllocateBlock(12);
        HandleBlock* block;
        try
        {
            if ((allocated != null))
            {
                block = NativeMethods.ConstructBlock(allocated);
            }
            else
            {
                block = null;
            }
        }
        catch (System.Exception )
        {
            NativeMethods.FreeBlock(allocated);
            throw;
        }
        BlockPayload* payload;
        if ((block != null))
        {
            payload = (BlockPayload*)((byte*)block + 4);
        }
        else
        {
            payload = null;
        }
        BlockPayload* blockStart;
        if ((payload != null))
        {
            blockStart = (BlockPayload*)((byte*)payload - 4);
        }
        else
        {
            blockStart = null;
        }
        NativeMethods.FillBlock((HandleBlock*)blockStart, downloadList);
        bool result = (NativeMethods.SendMessage(this.windowHandle, 273, 12051, payload) == 0);
        GC.KeepAlive(this);
        return result;
    }
    
    /// <summary>
    /// Same as CanRemoveDownload except for id 12123.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool CanOpenDownload(DownloadList downloadList)
    {
        HandleBlock* allocated = (HandleBlock*)NativeMethods.AllocateBlock(12);
        HandleBlock* block;
        try
        {
            if ((allocated != null))
            {
                block = NativeMethods.ConstructBlock(allocated);
            }
            else
            {
                block = null;
            }
        }
        catch (System.Exception )
        {
            NativeMethods.FreeBlock(allocated);
            throw;
        }
        BlockPayload* payload;
        if ((block != null))
        {
            payload = (BlockPayload*)((byte*)block + 4);
        }
        else
        {
            payload = null;
        }
        BlockPayload* blockStart;
        if ((payload != null))
        {
            blockStart = (BlockPayload*)((byte*)payload - 4);
        }
        else
        {
            blockStart = null;
        }
        NativeMethods.FillBlock((HandleBlock*)blockStart, downloadList);
        bool result = (NativeMethods.SendMessage(this.windowHandle, 273, 12123, payload) == 0);
        GC.KeepAlive(this);
        return result;
    }
    
    /// <summary>
    /// Same as CanRemoveDownload except for id 12124.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool CanShareDownload(DownloadList downloadList)
    {
        HandleBlock* allocated = (HandleBlock*)NativeMethods.AllocateBlock(12);
        HandleBlock* block;
        try
        {
            if ((allocated != null))
            {
                block = NativeMethods.ConstructBlock(allocated);
            }
            else
            {
                block = null;
            }
        }
        catch (System.Exception )
        {
            NativeMethods.FreeBlock(allocated);
            throw;
        }
        BlockPayload* payload;
        if ((block != null))
        {
            payload = (BlockPayload*)((byte*)block + 4);
        }
        else
        {
            payload = null;
        }
        BlockPayload* blockStart;
        if ((payload != null))
        {
            blockStart = (BlockPayload*)((byte*)payload - 4);
        }
        else
        {
            blockStart = null;
        }
        NativeMethods.FillBlock((HandleBlock*)blockStart, downloadList);
        bool result = (NativeMethods.SendMessage(this.windowHandle, 273, 12124, payload) == 0);
        GC.KeepAlive(this);
        return result;
    }
    
    /// <summary>
    /// Passes limit unchanged with id 12142; SetDownloadPriority does the same with 12125.
    /// </summary>
    public virtual unsafe void SetDownloadLimit(int limit)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12142, limit);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Sends no payload, and returns true when the reply to 12109 is 0.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool CanCancelDownload()
    {
        bool result = (NativeMethods.SendMessage(this.windowHandle, 273, 12109, 0) == 0);
        GC.KeepAlive(this);
        return result;
    }
    
    public virtual unsafe void CancelAllDownloads()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12144, 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void SetDownloadPriority(int priority)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12125, priority);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void ClearDownloadHistory()
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 12146, 0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Block-based send with id 13108; the reply is ignored.
    /// </summary>
    public virtual unsafe void ShowDownloadDetails(DownloadList downloadList)
    {
        HandleBlock* allocated = (HandleBlock*)NativeMethods.AllocateBlock(12);
        HandleBlock* block;
        try
        {
            if ((allocated != null))
            {
                block = NativeMethods.ConstructBlock(allocated);
            }
            else
            {
                block = null;
            }
        }
        catch (System.Exception )
        {
            NativeMethods.FreeBlock(allocated);
            throw;
        }
        BlockPayload* payload;
        if ((block != null))
        {
            payload = (BlockPayload*)((byte*)block + 4);
        }
        else
        {
            payload = null;
        }
        BlockPayload* blockStart;
        if ((payload != null))
        {
            blockStart = (BlockPayload*)((byte*)payload - 4);
        }
        else
        {
            blockStart = null;
        }
        NativeMethods.FillBlock((HandleBlock*)blockStart, downloadList);
        NativeMethods.SendMessage(this.windowHandle, 273, 13108, payload);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// As in SetPreviewSaveData, a null messageData sends nothing. Otherwise the data is
    /// marshalled, its address is sent with id 12151, and the buffer is destroyed and freed after
    /// the send returns.
    /// </summary>
    public virtual unsafe void SetSearchMessage(SearchMsgData messageData)
    {
        if ((messageData != null))
        {
            IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(messageData));
            Marshal.StructureToPtr(messageData, buffer, false);
            int address = buffer.ToInt32();
            NativeMethods.SendMessage(this.windowHandle, 273, 12151, address);
            Marshal.DestroyStructure(buffer, messageData.GetType());
            Marshal.FreeHGlobal(buffer);
        }
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void SetCompactLayout([MarshalAsAttribute(UnmanagedType.U1)]
    bool enabled)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 13110, enabled ? 1 : 0);
        GC.KeepAlive(this);
    }
    
    public virtual unsafe void SetDarkTheme([MarshalAsAttribute(UnmanagedType.U1)]
    bool enabled)
    {
        NativeMethods.SendMessage(this.windowHandle, 273, 13111, enabled ? 1 : 0);
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Packs the zip operation into the high word above base 13113, as ExecuteMenuItem does with
    /// 9943: operation 1 gives 65536 + 13113 = 78649.
    /// </summary>
    public virtual unsafe void SearchInsideZipFile(SearchInsideZipFileOperation operation, DownloadList downloadList)
    {
        HandleBlock* allocated = (HandleBlock*)NativeMethods.AllocateBlock(12);
        HandleBlock* block;
        try
        {
            if ((allocated != null))
            {
                block = NativeMethods.ConstructBlock(allocated);
            }
            else
            {
                block = null;
            }
        }
        catch (System.Exception )
        {
            NativeMethods.FreeBlock(allocated);
            throw;
        }
        BlockPayload* payload;
        if ((block != null))
        {
            payload = (BlockPayload*)((byte*)block + 4);
        }
        else
        {
            payload = null;
        }
        BlockPayload* blockStart;
        if ((payload != null))
        {
            blockStart = (BlockPayload*)((byte*)payload - 4);
        }
        else
        {
            blockStart = null;
        }
        NativeMethods.FillBlock((HandleBlock*)blockStart, downloadList);
        NativeMethods.SendMessage(this.windowHandle, 273, (unchecked(((uint)((ushort)operation)) << 16) + 13113), payload);
        GC.KeepAlive(this);
    }
}
