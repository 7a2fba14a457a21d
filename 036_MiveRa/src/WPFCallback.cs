/*
 * Turns calls on the managed pane into WM_COMMAND messages for the native window whose handle the
 * constructor stores. Most methods put a command id in the low word of wParam, and some also put
 * an operation or key code in the high word. A flag, count, index, packed pair or pointer goes in
 * lParam. Struct arguments are copied to unmanaged memory only for the length of the send.
 * ExecuteMenuItem builds a native download item instead. Each method calls GC.KeepAlive(this)
 * after its native work so the object stays reachable until that work is done.
 */
using System;
using CloudStoragePicker.RALMETIA;
using CloudStoragePicker.RALMETIA.WPFUI;
using System.Runtime.InteropServices;

internal unsafe class WpfCallback : IWpfCallback
{
	private const int WM_COMMAND = 0x0111;
	private unsafe NativeWindowHandle* m_SybeVexPickerControl;

	public WpfCallback(NativeWindowHandle* h)
	{
		m_SybeVexPickerControl = h;
	}

	public virtual void ExecuteMenuItem(MenuItemOperation uiOperation, DownloadList itemList)
	{
		NativeDownloadItem* pItemList;
		// Allocates 20 bytes natively and constructs a download item there. A null allocation
		// leaves pItemList null. The finally frees the block only if the construct call throws,
		// because bConstructed is set only after it returns.
		NativeDownloadItem* pMemory = (NativeDownloadItem*)NativeMethods.Allocate(20u);
		bool bConstructed = false;
		try
		{
			pItemList = (pMemory != null) ? NativeMethods.ConstructDownloadItem(pMemory) : null;
			bConstructed = true;
		}
		finally
		{
			if (!bConstructed)
			{
				NativeMethods.Free(pMemory);
			}
		}
		// Fills the native item from the managed list. It is then sent as lParam with the menu
		// operation in the high word and 0x26D7 in the low word.
		NativeMethods.CopyDownList(pItemList, itemList);
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, ((uint)(ushort)uiOperation << 0x10) | 0x26D7u, pItemList);
		GC.KeepAlive(this);
	}

	public virtual void SetNotifyEnabled([MarshalAs(UnmanagedType.U1)] bool bShow)
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26D6u, bShow ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual void SetNotifyVisible([MarshalAs(UnmanagedType.U1)] bool bShow)
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26DAu, bShow ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual void SetNotifyCount(int iCount)
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26E2u, iCount);
		GC.KeepAlive(this);
	}

	public virtual void SetButtonState(ActionPaneButtonID btnId, [MarshalAs(UnmanagedType.U1)] bool bData)
	{
		// The button id fills the high word of lParam and the flag the low word. Button id 3 with
		// true gives 0x00030001.
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26F3u, ((ushort)btnId << 0x10) | (ushort)(bData ? 1 : 0));
		GC.KeepAlive(this);
	}

	public virtual void SetPreviewData(PreviewData pPreviewData)
	{
		if (pPreviewData == null)
		{
			// A null preview still sends 0x26A8, with lParam 0.
			NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26A8u, 0);
		}
		else
		{
			// The unmanaged copy lasts only for the send. DestroyStructure releases what
			// StructureToPtr allocated for reference-typed fields, then FreeHGlobal releases the
			// block. The pointer is not valid once this call returns.
			IntPtr hGlobalPreviewData = Marshal.AllocHGlobal(Marshal.SizeOf<PreviewData>(pPreviewData));
			Marshal.StructureToPtr<PreviewData>(pPreviewData, hGlobalPreviewData, false);
			NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26A8u, hGlobalPreviewData.ToPointer());
			Marshal.DestroyStructure(hGlobalPreviewData, pPreviewData.GetType());
			Marshal.FreeHGlobal(hGlobalPreviewData);
		}
		GC.KeepAlive(this);
	}

	public virtual void ClearPreview()
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x2F40u, 0);
		GC.KeepAlive(this);
	}

	public virtual void SetPreviewSaveData(PreviewSaveData pPreviewData)
	{
		// Unlike SetPreviewData, a null argument sends nothing.
		if (pPreviewData != null)
		{
			IntPtr hGlobalPreviewData = Marshal.AllocHGlobal(Marshal.SizeOf<PreviewSaveData>(pPreviewData));
			Marshal.StructureToPtr<PreviewSaveData>(pPreviewData, hGlobalPreviewData, false);
			NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x2F3Fu, hGlobalPreviewData.ToPointer());
			Marshal.DestroyStructure(hGlobalPreviewData, pPreviewData.GetType());
			Marshal.FreeHGlobal(hGlobalPreviewData);
		}
		GC.KeepAlive(this);
	}

	public virtual void ShowPreview()
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x2F3Du, 0);
		GC.KeepAlive(this);
	}

	public virtual void HidePreview()
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x2F3Eu, 0);
		GC.KeepAlive(this);
	}

	public virtual void ClickActionButton(ActionPaneButtonID iBtnType)
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26F5u, (ushort)iBtnType << 0x10);
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool IsActionButtonChecked(ActionPaneButtonID iBtnType)
	{
		// Sends the same message as ClickActionButton. Only a return of exactly 1 counts as
		// checked.
		bool result = NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26F5u, (ushort)iBtnType << 0x10) == 1;
		GC.KeepAlive(this);
		return result;
	}

	public virtual void SetActionButtonValue(ActionPaneButtonID iBtnType, int iData)
	{
		// iData is cut to its low 16 bits, so 0x12345 goes out as 0x2345 next to the button id in
		// the high word.
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26F5u, ((ushort)iBtnType << 0x10) | (ushort)iData);
		GC.KeepAlive(this);
	}

	public virtual int GetSelectionIndex()
	{
		int result = NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26D2u, 0);
		GC.KeepAlive(this);
		return result;
	}

	public virtual void SendCommand(int iControlID, int iStatus)
	{
		// The caller's id is passed whole as wParam, so it may carry a high-word value as well.
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, (uint)iControlID, iStatus);
		GC.KeepAlive(this);
	}

	public virtual void ResetView()
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26C4u, 0);
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool IsSelectionEnabled()
	{
		bool result = NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26E4u, 0) == 1;
		GC.KeepAlive(this);
		return result;
	}

	public virtual void ClosePane()
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26C3u, 0);
		GC.KeepAlive(this);
	}

	public virtual void ShowSettings()
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26E8u, 0);
		GC.KeepAlive(this);
	}

	public virtual void ShowHelp()
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26E9u, 0);
		GC.KeepAlive(this);
	}

	public virtual void SetPaneOptions([MarshalAs(UnmanagedType.U1)] bool bFirst, [MarshalAs(UnmanagedType.U1)] bool bSecond)
	{
		int iFirst = bFirst ? 1 : 0;
		int iSecond = bSecond ? 1 : 0;
		// bSecond goes in the high word and bFirst in the low word. (false, true) gives
		// 0x00010000, and (true, false) gives 0x00000001.
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26FAu, ((ushort)iSecond << 0x10) | (ushort)iFirst);
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool IsItemSelected(int iIndex)
	{
		bool result = NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26F1u, iIndex) == 1;
		GC.KeepAlive(this);
		return result;
	}

	public virtual void ApplyDownloadList(DownloadList itemList, IntPtr pItemList)
	{
		// Copies into a native buffer that the caller supplies. No message is sent.
		NativeMethods.CopyDownList((NativeDownloadItem*)pItemList.ToPointer(), itemList);
		GC.KeepAlive(this);
	}

	public virtual void SetSortDescending([MarshalAs(UnmanagedType.U1)] bool bEnable)
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26EEu, bEnable ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual void RefreshList()
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26AAu, 0);
		GC.KeepAlive(this);
	}

	public virtual void SetFilterEnabled([MarshalAs(UnmanagedType.U1)] bool bEnable)
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x2EE2u, bEnable ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual void SetCompactMode([MarshalAs(UnmanagedType.U1)] bool bEnable)
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x2F42u, bEnable ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual void SetPageIndex(int iIndex)
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x2EF1u, iIndex);
		GC.KeepAlive(this);
	}

	public virtual void SetPageSize(int iSize)
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x2F04u, iSize);
		GC.KeepAlive(this);
	}

	public virtual void EnableSearch()
	{
		// EnableSearch and DisableSearch share command 0x2EF3 and differ only in lParam, 1 or 0.
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x2EF3u, 1);
		GC.KeepAlive(this);
	}

	public virtual void DisableSearch()
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x2EF3u, 0);
		GC.KeepAlive(this);
	}

	public virtual void HandleKeyCode(int iKeyCode)
	{
		// Only key codes 42 and 3 reach the window, carried in the high word of wParam. For
		// example, 42 gives 0x002A2F0A. Any other code is dropped.
		if (iKeyCode == 42 || iKeyCode == 3)
		{
			NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, ((uint)(ushort)iKeyCode << 0x10) | 0x2F0Au, 0);
		}
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool IsBusy()
	{
		bool result = NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x2F3Bu, 0) == 1;
		GC.KeepAlive(this);
		return result;
	}

	public virtual void SetBusy([MarshalAs(UnmanagedType.U1)] bool bBusy)
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x2F39u, bBusy ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual void SetHighlight([MarshalAs(UnmanagedType.U1)] bool bHighlight)
	{
		// The only call in this class made through PostMessageFunc rather than SendMessageFunc.
		NativeMethods.PostMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x2F07u, bHighlight ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual void CloseDialog()
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x2F0Bu, 0);
		GC.KeepAlive(this);
	}

	public virtual void NavigateBack()
	{
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x2F44u, 0);
		GC.KeepAlive(this);
	}
}
