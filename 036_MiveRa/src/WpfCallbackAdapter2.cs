/*
 * Implements IWpfCallback by turning each callback into a message sent to the native window handle
 * given to the constructor. Nearly every method sends message 273 with a command code as the third
 * argument and a value as the fourth. Some methods put an enum or flag in the high 16 bits, above
 * the command code. Methods that take a DownloadList build a 12-byte native block with
 * CreateBlockPayload and pass a pointer 4 bytes into it; BindDownloadHandle undoes that offset.
 * Structure arguments are copied into a temporary unmanaged buffer that is freed as soon as the
 * send returns.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CloudStoragePickerPaneUI.WPFUI;
using CloudStoragePicker.WPFUI;
using CloudStoragePicker;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

internal partial class WpfCallbackAdapter2 : IWpfCallback
{
  /// <summary>
  /// Target of every SendMessage and PostMessage call; the constructor stores it without any check,
  /// so a null pointer reaches every call.
  /// </summary>
  private unsafe NativeWindowHandle* wpfType;
  public unsafe WpfCallbackAdapter2(NativeWindowHandle* _wpfType)
  {
    wpfType = _wpfType;
  }

  /// <summary>
  /// Allocates 12 bytes, constructs a HandleBlock in them and fills it from items. It returns a
  /// pointer 4 bytes past the block start, and callers pass that pointer as the message argument.
  /// </summary>
  private unsafe BlockPayload* CreateBlockPayload(DownloadList items)
  {
    HandleBlock* memory = (HandleBlock*) AllocateNative(12u);
    HandleBlock* block = null;
    bool constructed = false;
    // If ConstructHandleBlock throws, constructed stays false, the finally block releases the raw
    // memory, and the exception still propagates.
    try
    {
      if (memory != null)
        block = ConstructHandleBlock(memory);
      // This is also set when the allocation returned null; then nothing is freed and block stays
      // null, so payload and owner both end up null.
      constructed = true;
    }
    finally
    {
      if (!constructed)
        FreeNative(memory);
    }

    BlockPayload* payload;
    // The payload sits 4 bytes after the block header: a block at address 1000 gives payload 1004.
    if (block != null)
      payload = (BlockPayload*) ((byte*) block + 4);
    else
      payload = null;

    HandleBlock* owner;
    // Steps back from the payload to the block header, so owner equals block (1004 gives 1000) or
    // is null.
    if (payload != null)
      owner = (HandleBlock*) ((byte*) payload - 4);
    else
      owner = null;

    // FillHandleBlock receives the block header, not the payload, which matches how
    // BindDownloadHandle calls it.
    FillHandleBlock(owner, items);
    return payload;
  }

  public virtual unsafe void InvokeMenuItem(
                       MenuItemOperation buttonID, DownloadList items)
  {
    BlockPayload* payload = CreateBlockPayload(items);

    // The menu operation goes in the high 16 bits of the third argument and 9943 in the low bits.
    // Operation 2 gives 2*65536+9943 = 141015; the ushort cast keeps only the low 16 bits of the
    // enum value.
    SendMessage(wpfType, 273u, (uint) (ushort) (int) buttonID << 16 
                | 9943U, payload);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public virtual unsafe bool TryInvokeMenuItem(
                     MenuItemOperation buttonID, DownloadList items)
  {
    BlockPayload* payload = CreateBlockPayload(items);

    int num = SendMessage(wpfType, 273U, (uint) (ushort) (int) buttonID << 16 
                                | 9941U, payload);

    // Here a result of 0 means success. Other queries in this class treat 1 as true, so check each
    // method's convention before reusing it.
    return num == 0;
  }

  public virtual unsafe void SetCheckedState(
                                               [MarshalAs(UnmanagedType.U1)] bool remoteControlEnabled)
  {
    // Convert bool to integer (1 for true, 0 for false)
    int val = remoteControlEnabled ? 1 : 0;
    SendMessage(wpfType, 273u, 9942U, val);
  }

  public virtual unsafe void ResetView()
  {
    SendMessage(wpfType, 273U, 12052U, 0);
  }

  public virtual unsafe void RefreshView()
  {
    SendMessage(wpfType, 273U, 13171U, 0);
  }

  public virtual unsafe void SetVisibleState([MarshalAs(UnmanagedType.U1)] bool showConnecting)
  {
    // Convert bool to integer (1 for true, 0 for false)
    int val = showConnecting ? 1 : 0;
    SendMessage(wpfType, 273U, 9946U, val);
  }

  public virtual unsafe void SetViewIndex(int percentage)
  {
    SendMessage(wpfType, 273U, 9954U, percentage);
  }

  public virtual unsafe void SetPreviewData(PreviewData previewData)
  {
    if (previewData == null)
    {
      // A null argument is still sent, with 0 as the value; SetPreviewSaveData and
      // SetSearchMessage send nothing when given null.
      SendMessage(wpfType, 273U, 9896U, 0);
    }
    else
    {
      // The structure is marshalled into unmanaged memory, and its address, truncated by ToInt32,
      // is the message value.
      IntPtr num1 = Marshal.AllocHGlobal(Marshal.SizeOf<PreviewData>(previewData));

      Marshal.StructureToPtr<PreviewData>(previewData, num1, false);
      SendMessage(wpfType, 273U, 9896U, num1.ToInt32());
      // DestroyStructure reads the buffer to free memory owned by marshalled fields, so it must
      // run before FreeHGlobal. The buffer is only valid while the send is being handled.
      Marshal.DestroyStructure(num1, ((object) previewData).GetType());
      Marshal.FreeHGlobal(num1);
    }
  }

  public virtual unsafe void HidePreviewPane()
  {
    SendMessage(wpfType, 273U, 12096U, 0);
  }

  public virtual unsafe void SetPreviewSaveData(PreviewSaveData previewSaveData)
  {
    // A null argument sends no message at all.
    if (previewSaveData != null)
    {
      IntPtr num1 = Marshal.AllocHGlobal(Marshal.SizeOf<PreviewSaveData>(previewSaveData));

      Marshal.StructureToPtr<PreviewSaveData>(previewSaveData, num1, false);
      SendMessage(wpfType, 273U, 12095U, num1.ToInt32());
      Marshal.DestroyStructure(num1, ((object) previewSaveData).GetType());
      Marshal.FreeHGlobal(num1);
    }
  }

  public virtual unsafe void SaveActivePreview()
  {
    SendMessage(wpfType, 273U, 12093U, 0);
  }

  public virtual unsafe void CancelPreviewSave()
  {
    SendMessage(wpfType, 273U, 12094U, 0);
  }

  public virtual unsafe void PressActionButton(ActionPaneButtonID buttonID)
  {
    // The low 16 bits are zero, so this sends the same value as ApplyActionButtonState(buttonID,
    // false).
    SendMessage(wpfType, 273U, 9973U, (ushort) (int) buttonID << 16);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public virtual unsafe bool ApplyActionButtonState(
                     ActionPaneButtonID buttonID, [MarshalAs(UnmanagedType.U1)] bool enabled)
  {
    // Convert bool to integer (1 for true, 0 for false)
    int val = enabled ? 1 : 0;
    // The button id goes in the high 16 bits and the enabled flag in the low 16 bits. Button 3
    // enabled gives 3*65536+1 = 196609.
    int num = SendMessage(wpfType, 273U, 9973U, 
                         (ushort) (int) buttonID << 16 | (ushort) val);
    // Unlike TryInvokeMenuItem, a result of 1 means true here.
    return num == 1;
  }

  public virtual unsafe void SendCustomCommand(int _selectedStatus, int _totalItems)
  {
    // Both values pass through unchanged, so _selectedStatus acts as the command code itself.
    SendMessage(wpfType, 273U, (uint) _selectedStatus, _totalItems);
  }

  public virtual unsafe void ActivateSearch()
  {
    SendMessage(wpfType, 273U, 9924U, 0);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public virtual unsafe bool IsSearchActive()
  {
    // Only an exact result of 1 counts as active; any other value gives false.
    bool flag = (SendMessage(wpfType, 273U, 9956U, 0)) == 1;
    
    return flag;
  }

  public virtual unsafe void CloseSearch()
  {
    SendMessage(wpfType, 273U, 9923U, 0);
  }

  public virtual unsafe void ShowSearchResults()
  {
    SendMessage(wpfType, 273U, 9960U, 0);
  }

  public virtual unsafe void HideSearchResults()
  {
    SendMessage(wpfType, 273U, 9961U, 0);
  }

  public virtual unsafe void SetManageFilePanelStatus([MarshalAs(UnmanagedType.U1)] bool sharedEnabled, 
                                    ManageFilePanelStatus _status)
  {
    // Convert bool to integer (1 for true, 0 for false)
    int val = sharedEnabled ? 1 : 0;
    // The status goes high and the shared flag low: status 2 with the flag set gives 131073.
    SendMessage(wpfType, 273U, 9978U, (ushort) (int) _status << 16 | (ushort) val);
  }

  public virtual unsafe void SetPanelFlags([MarshalAs(UnmanagedType.U1)] bool offlineEnabled, 
                                     [MarshalAs(UnmanagedType.U1)] bool isPinned)
  {
    // Convert bool to integer (1 for true, 0 for false)
    int val = offlineEnabled ? 1 : 0;
    int pinned_int = isPinned ? 1 : 0;

    // The pinned flag goes in the high half and the offline flag in the low half, so both set
    // gives 65537 and only offline gives 1.
    SendMessage(wpfType, 273U, 9980U, (ushort) pinned_int << 16 | (ushort) val);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public virtual unsafe bool IsItemSelected(int buttonID)
  {
    // buttonID is sent as the whole value, not shifted like the other button ids.
    bool flag = (SendMessage(wpfType, 273U, 9969U, buttonID)) == 1;
    return flag;
  }

  public virtual unsafe void BindDownloadHandle(
                                          DownloadList items, IntPtr hwnd)
  {
    // The handle is treated as a payload pointer from CreateBlockPayload, and 4 is subtracted to
    // reach its HandleBlock header.
    void* ptr = hwnd.ToPointer();

    int ptr1;

    // The pointer is narrowed to int before the subtraction. A null handle becomes 0, and
    // FillHandleBlock then receives a null block.
    if (ptr != null)
      ptr1 = (int) ptr - 4;
    else
      ptr1 = 0;
    
    FillHandleBlock((HandleBlock*) ptr1, items);
  }

  public virtual unsafe void SetSearchEnabled(
                                         [MarshalAs(UnmanagedType.U1)] bool forceShowLink)
  {
    // Convert bool to integer (1 for true, 0 for false)
    int val = forceShowLink ? 1 : 0;
    SendMessage(wpfType, 273U, 9966U, val);
  }

  public virtual unsafe void ClearPreviewImage()
  {
    SendMessage(wpfType, 273U, 9898U, 0);
  }

  public virtual unsafe void ShowFolderTree()
  {
    SendMessage(wpfType, 273U, 12108U, 0);
  }

  public virtual unsafe void HideFolderTree()
  {
    SendMessage(wpfType, 273U, 13170U, 0);
  }

  public virtual unsafe void SetFolderTreeEnabled(
                                        [MarshalAs(UnmanagedType.U1)] bool supports)
  {
    // Convert bool to integer (1 for true, 0 for false)
    int val = supports ? 1 : 0;
    SendMessage(wpfType, 273U, 12002U, val);
  }

  public virtual unsafe void SetToolbarVisible(
                                           [MarshalAs(UnmanagedType.U1)] bool supports)
  {
    // Convert bool to integer (1 for true, 0 for false)
    int val = supports ? 1 : 0;
    SendMessage(wpfType, 273U, 12098U, val);
  }

  public virtual unsafe void SetStatusBarVisible(
                                        [MarshalAs(UnmanagedType.U1)] bool supports)
  {
    // Convert bool to integer (1 for true, 0 for false)
    int val = supports ? 1 : 0;
    SendMessage(wpfType, 273U, 12110U, val);
  }

  public virtual unsafe void SetSortOrder(int bytesTransferred)
  {
    SendMessage(wpfType, 273U, 12017U, bytesTransferred);
  }

  public virtual unsafe void SetGroupMode(int totalBytes)
  {
    SendMessage(wpfType, 273U, 12036U, totalBytes);
  }

  public virtual unsafe void ShowDetailsView()
  {
    // ShowDetailsView and ShowIconView share code 12019 and differ only in the value, 1 or 0.
    SendMessage(wpfType, 273U, 12019U, 1);
  }

  public virtual unsafe void ShowIconView()
  {
    SendMessage(wpfType, 273U, 12019U, 0);
  }

  public virtual unsafe void NotifyKeyCommand(int uploadState)
  {
    // Only the eight listed values are forwarded; any other uploadState returns without sending.
    switch (uploadState)
    {
      case 3:
      case 5:
      case 42:
      case 50:
      case 51:
      case 65:
      case 66:
      case 70:
        // The state goes in the high 16 bits above 12042: 42 gives 42*65536+12042 = 2764554.
        SendMessage(wpfType, 273U, (uint) (ushort) uploadState << 16 | 12042U, 0);
        break;
    }
    
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public virtual unsafe bool IsDragging()
  {
    bool flag = (SendMessage(wpfType, 273U, 12091U, 0)) == 1;
    return flag;
  }

  public virtual unsafe void SetDragMode([MarshalAs(UnmanagedType.U1)] bool val)
  {
    SendMessage(wpfType, 273U, 12089U, val ? 1 : 0);
  }

  public virtual unsafe void PostViewCommand(int totalBytes)
  {
    // Uses PostMessage instead of SendMessage, and no result is read.
    PostMessage(wpfType, 273U, 12039U, totalBytes);
  }

  public virtual unsafe void ExpandAllNodes()
  {
    SendMessage(wpfType, 273U, 12116U, 0);
  }

  public virtual unsafe void CollapseAllNodes()
  {
    SendMessage(wpfType, 273U, 12043U, 0);
  }

  public virtual unsafe void ResetSelection()
  {
    SendMessage(wpfType, 273U, 12100U, 0);
  }

  public virtual unsafe void RefreshStatusText()
  {
    SendMessage(wpfType, 273U, 13109U, 0);
  }

  public virtual unsafe int GetViewCount()
  {
    // The raw send result is returned as the count, with no range check.
    int num = SendMessage(wpfType, 273U, 12101U, 0);
    return num;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public virtual unsafe bool IsReadyState()
  {
    // Ready means a result of exactly 0.
    bool flag = (SendMessage(wpfType, 273U, 12107U, 0)) == 0;
    return flag;
  }

  public virtual unsafe void MoveFocusNext()
  {
    SendMessage(wpfType, 273U, 12102U, 0);
  }

  public virtual unsafe void MoveFocusPrevious()
  {
    SendMessage(wpfType, 273U, 12103U, 0);
  }

  public virtual unsafe void FocusFirstItem()
  {
    SendMessage(wpfType, 273U, 12104U, 0);
  }

  public virtual unsafe void FocusLastItem()
  {
    SendMessage(wpfType, 273U, 12106U, 0);
  }

  public virtual unsafe void SelectAllItems()
  {
    SendMessage(wpfType, 273U, 12105U, 0);
  }

  public virtual unsafe void SetDownloadPinned(
                                          DownloadList path, [MarshalAs(UnmanagedType.U1)] bool hideCreateLink)
  {
    BlockPayload* payload = CreateBlockPayload(path);
    // The flag picks one of two command codes, 12120 or 12121, instead of being encoded in the
    // value.
    if (hideCreateLink)
      SendMessage(wpfType, 273U, 12120U, payload);
    else
      SendMessage(wpfType, 273U, 12121U, payload);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public virtual unsafe bool CanNavigateBack()
  {
    // A result of 0 means navigation back is possible.
    bool flag = (SendMessage(wpfType, 273U, 12122U, 0)) == 0;
    return flag;
  }

  public virtual unsafe void NavigateBack()
  {
    SendMessage(wpfType, 273U, 12087U, 0);
  }

  public virtual unsafe void SetAutoPlay(
                                           [MarshalAs(UnmanagedType.U1)] bool canSeeFinalUploadDestination)
  {
    // Convert bool to integer (1 for true, 0 for false)
    int val = canSeeFinalUploadDestination ? 1 : 0;
    SendMessage(wpfType, 273U, 12045U, val);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public virtual unsafe bool CanNavigateForward()
  {
    // The same convention applies as in CanNavigateBack: 0 means true.
    bool flag = (SendMessage(wpfType, 273U, 12050U, 0)) == 0;
    return flag;
  }

  public virtual unsafe void SetLayoutLocked(
                                        [MarshalAs(UnmanagedType.U1)] bool screenReaderMode)
  {
    // Convert bool to short (1 for true, 0 for false)
    ushort val = screenReaderMode ? (ushort) 1 : (ushort) 0;

    // The ushort value carries the same 1 or 0 as the int-based setters.
    SendMessage(wpfType, 273U, 12140U, val);
  }

  public virtual unsafe void ShowContextMenu()
  {
    // ShowContextMenu and HideContextMenu go through PostMessage, like PostViewCommand.
    PostMessage(wpfType, 273U, 12082U, 0);
  }

  public virtual unsafe void HideContextMenu()
  {
    PostMessage(wpfType, 273U, 12083U, 0);
  }

  public virtual unsafe void SetPreviewPaneVisible(
                               [MarshalAs(UnmanagedType.U1)] bool enterpriseItemOnly)
  {
    // Convert bool to integer (1 for true, 0 for false)
    int val = enterpriseItemOnly ? 1 : 0;
    SendMessage(wpfType, 273U, 12114U, val);
  }

  public virtual unsafe void ClosePreviewPane()
  {
    SendMessage(wpfType, 273U, 12115U, 0);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public virtual unsafe bool CanOpenDownload(DownloadList items)
  {
    BlockPayload* payload = CreateBlockPayload(items);

    // A payload built from items is sent, and a result of 0 is read as allowed.
    bool flag = (SendMessage(wpfType, 273U, 12051U, payload)) == 0;
    return flag;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public virtual unsafe bool CanDeleteDownload(DownloadList searchResults)
  {
    BlockPayload* payload = CreateBlockPayload(searchResults);

    // This follows the same 0-means-allowed rule, with a payload built from searchResults.
    bool flag = (SendMessage(wpfType, 273U, 12123U, payload)) == 0;
    return flag;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public virtual unsafe bool CanRenameDownload(DownloadList noSearchResults)
  {
    BlockPayload* payload = CreateBlockPayload(noSearchResults);

    // This also uses 0 as allowed, for command code 12124.
    bool flag = (SendMessage(wpfType, 273U, 12124U, payload)) == 0;
    return flag;
  }

  public virtual unsafe void SetThumbnailSize(int _errorStatus)
  {
    SendMessage(wpfType, 273U, 12142U, _errorStatus);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public virtual unsafe bool CanEditItems()
  {
    bool flag = (SendMessage(wpfType, 273U, 12109U, 0)) == 0;

    return flag;
  }

  public virtual unsafe void ResetThumbnails()
  {
    SendMessage(wpfType, 273U, 12144U, 0);
  }

  public virtual unsafe void SetZoomLevel(int count)
  {
    SendMessage(wpfType, 273U, 12125U, count);
  }

  public virtual unsafe void ClearZoom()
  {
    SendMessage(wpfType, 273U, 12146U, 0);
  }

  public virtual unsafe void SelectDownload(DownloadList items)
  {
    BlockPayload* payload = CreateBlockPayload(items);

    // The payload pointer is the only data sent; the result is ignored.
    SendMessage(wpfType, 273U, 13108U, payload);
  }

  public virtual unsafe void SetSearchMessage(SearchMsgData searchResult)
  {   
    if (searchResult != null)
    {
      IntPtr num1 = Marshal.AllocHGlobal(Marshal.SizeOf<SearchMsgData>(searchResult));

      Marshal.StructureToPtr<SearchMsgData>(searchResult, num1, false);
      // The buffer is marshalled, sent, then destroyed and freed in that order, as in
      // SetPreviewData.
      SendMessage(wpfType, 273U, 12151U, num1.ToInt32());

      Marshal.DestroyStructure(num1, ((object) searchResult).GetType());
      Marshal.FreeHGlobal(num1);
    }
     
  }

  public virtual unsafe void SetSearchCaseSensitive([MarshalAs(UnmanagedType.U1)] bool _show)
  {
    // Convert bool to integer (1 for true, 0 for false)
    int val = _show ? 1 : 0;
    SendMessage(wpfType, 273U, 13110U, val);
  }

  public virtual unsafe void SetSearchWholeWord([MarshalAs(UnmanagedType.U1)] bool _show)
  {
    // Convert bool to integer (1 for true, 0 for false)
    int val = _show ? 1 : 0;
    SendMessage(wpfType, 273U, 13111U, val);
  }

  public virtual unsafe void SearchInsideZip(
                                            SearchInsideZipFileOperation itemToSubmit, DownloadList items)
  {
    BlockPayload* payload = CreateBlockPayload(items);

    // The zip operation goes in the high 16 bits above 13113, and the download payload pointer is
    // the value.
    SendMessage(wpfType, 273U, (uint) (ushort) (int) itemToSubmit << 16 
                | 13113U, payload);
  }

  public virtual unsafe void SetCompactMode([MarshalAs(UnmanagedType.U1)] bool enabled)
  {
    // The flag is sent as a ushort of 1 or 0.
    SendMessage(wpfType, 273U, 13172U, (ushort) (enabled ? 1 : 0));
  }

  public virtual unsafe void SetHighContrast([MarshalAs(UnmanagedType.U1)] bool isTriggerOperationMenu)
  {
    SendMessage(wpfType, 273U, 13175U, (ushort) (isTriggerOperationMenu ? 1 : 0));
  }

  public virtual unsafe void ResetHighContrast()
  {
    SendMessage(wpfType, 273U, 13176U, 0);
  }

  public virtual unsafe void SetReducedMotion([MarshalAs(UnmanagedType.U1)] bool isZipClientReady)
  {
    // This uses the same 1-or-0 ushort encoding as SetCompactMode and SetHighContrast, with code
    // 13177.
    SendMessage(wpfType, 273U, 13177U, (ushort) (isZipClientReady ? 1 : 0));
  }
}
