/*
 * Implements the V215 WPF callback interface by turning each UI event into a call to Module1.a, or
 * in one case Module1.b, with the stored native window pointer, the constant 273, a command number
 * for that event and one integer argument. When two values travel together, they are packed into
 * the high and low 16 bits of a single integer. Structured data goes as a pointer. Preview data is
 * marshaled into temporary unmanaged memory that is freed once the call returns. Download lists
 * are written into a native block whose address is sent. The stored window pointer is the only
 * state the callbacks share, and this class enforces no order between them.
 */
using System;
using System.Runtime.InteropServices;
using CloudStoragePicker;
using CloudStoragePicker.V215.WPFUI;
using System.Windows.Forms;

/// <summary>
/// Every callback ends with GC.KeepAlive(this), which keeps this instance reachable until the
/// native call has returned, so it is not collected or finalized while that call is still running.
/// </summary>
internal class PickerCallbackV215 : IWpfCallback
{
	/// <summary>
	/// The pointer is stored as given, with no null check. Every later callback sends to it, and
	/// this class never releases it.
	/// </summary>
	public unsafe PickerCallbackV215(NativeWindowHandle* handle)
	{
		this.windowHandle = handle;
	}

	public virtual unsafe void OnFilePaneAddButton(MenuItemOperation operation, DownloadList list)
	{
		NativeDownloadList* downloadList;
		// Module1.e runs only when Module1.ajz(12U) returns a non-null pointer. A null result
		// leaves downloadList null and skips construction.
		NativeDownloadList* memory = (NativeDownloadList*)Module1.ajz(12U);
		bool constructed = false;
		try
		{
			if (memory != null)
			{
				downloadList = Module1.e(memory);
			}
			else
			{
				downloadList = null;
			}
			constructed = true;
		}
		finally
		{
			// constructed stays false only if Module1.e throws. In that case the raw pointer goes
			// to Module1.c before the exception moves on. After success, the finally block does
			// nothing.
			if (!constructed)
			{
				Module1.c((void*)memory);
			}
		}
		// This runs even when the pointer is null, so Module1.a can receive a null download list
		// pointer together with the managed list.
		Module1.a(downloadList, list);
		// The operation goes in the high word and 9943 in the low word, with the filled block as
		// the argument. For example, an operation value of 2 gives 131072 + 9943 = 141015. No
		// reference to the block is kept here after this send.
		Module1.a(this.windowHandle, 273U, (uint)(ushort)operation << 16 | 9943U, downloadList);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnFilePaneMaximizeButton([MarshalAs(UnmanagedType.U1)] bool expand)
	{
		// Booleans travel as 1 or 0 in the argument, here and in the other single-flag callbacks.
		Module1.a(this.windowHandle, 273U, 9942U, expand ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnFilePaneDivideWidth([MarshalAs(UnmanagedType.U1)] bool divide)
	{
		Module1.a(this.windowHandle, 273U, 9946U, divide ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnFilePaneSelectionChanged(int selectedItemsCount)
	{
		Module1.a(this.windowHandle, 273U, 9954U, selectedItemsCount);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnActionButtonStateChange(ActionPaneButtonID id, [MarshalAs(UnmanagedType.U1)] bool state)
	{
		// The button id goes in the high word and the state in the low word. For example, id 5
		// with state true gives 5 × 65536 + 1 = 327681.
		Module1.a(this.windowHandle, 273U, 9971U, (ushort)id << 16 | (ushort)(state ? 1 : 0));
		GC.KeepAlive(this);
	}

	public virtual unsafe void PreviewHandlerPath(PreviewData previewData)
	{
		// A null preview still sends command 9896, with 0 as the argument, so the receiver sees
		// the event with no data.
		if (previewData == null)
		{
			Module1.a(this.windowHandle, 273U, 9896U, 0);
		}
		else
		{
			// The structure is copied into fresh unmanaged memory. It passes false for fDeleteOld
			// because the new block holds no earlier structure to release.
			IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf<PreviewData>(previewData));
			Marshal.StructureToPtr<PreviewData>(previewData, intPtr, false);
			int num = (int)((void*)intPtr);
			// The receiver can use the address only during this call. Right after it returns,
			// DestroyStructure releases any memory the fields own, and FreeHGlobal releases the
			// block itself.
			Module1.a(this.windowHandle, 273U, 9896U, num);
			Marshal.DestroyStructure(intPtr, previewData.GetType());
			Marshal.FreeHGlobal(intPtr);
		}
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnPreparePreviewFullData()
	{
		Module1.a(this.windowHandle, 273U, 12096U, 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnSavePreviewChanges(PreviewSaveData saveData)
	{
		// Unlike PreviewHandlerPath, a null saveData sends nothing at all. Only the KeepAlive
		// runs.
		if (saveData != null)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf<PreviewSaveData>(saveData));
			Marshal.StructureToPtr<PreviewSaveData>(saveData, intPtr, false);
			int num = (int)((void*)intPtr);
			Module1.a(this.windowHandle, 273U, 12095U, num);
			Marshal.DestroyStructure(intPtr, saveData.GetType());
			Marshal.FreeHGlobal(intPtr);
		}
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnIgnorePreviewChanges()
	{
		Module1.a(this.windowHandle, 273U, 12093U, 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnActionPaneOpen()
	{
		Module1.a(this.windowHandle, 273U, 12094U, 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnActionButtonClick(ActionPaneButtonID id)
	{
		// Command 9973 is shared with OnOptionButtonClick and OnActionEncryptionMethodChange. Here
		// the low word is always 0, so only the id is carried.
		Module1.a(this.windowHandle, 273U, 9973U, (ushort)id << 16);
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool OnOptionButtonClick(ActionPaneButtonID id)
	{
		// The result counts as true only when it is exactly 1. Any other value, including 2 or -1,
		// gives false.
		bool flag = Module1.a(this.windowHandle, 273U, 9973U, (ushort)id << 16) == 1;
		GC.KeepAlive(this);
		return flag;
	}

	public virtual unsafe void OnActionEncryptionMethodChange(ActionPaneButtonID id, int state)
	{
		// A cast to ushort keeps only the low 16 bits of the state. For example, 70000 becomes
		// 4464 and -1 becomes 65535. This means the state never spills into the id in the high
		// word.
		Module1.a(this.windowHandle, 273U, 9973U, (ushort)id << 16 | (ushort)state);
		GC.KeepAlive(this);
	}

	public virtual unsafe int OnActionEncryptionMethodEnable()
	{
		// The integer result is returned unchanged, with no mapping to a bool.
		int num = Module1.a(this.windowHandle, 273U, 9938U, 0);
		GC.KeepAlive(this);
		return num;
	}

	public virtual unsafe void OnPaneTabStops(int wparam, int lparam)
	{
		// wparam is used directly as the command number and lparam as the argument, with no check
		// on either.
		Module1.a(this.windowHandle, 273U, (uint)wparam, lparam);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnPaneGetOrientation()
	{
		Module1.a(this.windowHandle, 273U, 9924U, 0);
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool OnCreateDownloadList()
	{
		bool flag = Module1.a(this.windowHandle, 273U, 9956U, 0) == 1;
		GC.KeepAlive(this);
		return flag;
	}

	public virtual unsafe void OnPaneUpdateRibbonCloudStates()
	{
		Module1.a(this.windowHandle, 273U, 9923U, 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnPaneUpdateRibbonSMStates()
	{
		Module1.a(this.windowHandle, 273U, 9960U, 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnPaneUpdateRibbonIMStates()
	{
		Module1.a(this.windowHandle, 273U, 9961U, 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnSetContextView([MarshalAs(UnmanagedType.U1)] bool isExpand, [MarshalAs(UnmanagedType.U1)] bool disableManageFilePanel)
	{
		Module1.a(this.windowHandle, 273U, 9978U, (ushort)(disableManageFilePanel ? 1 : 0) << 16 | (ushort)(isExpand ? 1 : 0));
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool OnPaneCheckNotificationRestrictions(int lparam)
	{
		bool flag = Module1.a(this.windowHandle, 273U, 9969U, lparam) == 1;
		GC.KeepAlive(this);
		return flag;
	}

	public virtual unsafe void OnActionConvertFilePaneDownloadList(DownloadList list, IntPtr lparam)
	{
		// lparam is taken directly as a download list pointer and filled from the managed list.
		// Nothing is sent to the window.
		Module1.a((NativeDownloadList*)lparam.ToPointer(), list);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnActionLockQuavoTor([MarshalAs(UnmanagedType.U1)] bool isLock)
	{
		Module1.a(this.windowHandle, 273U, 9966U, isLock ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnActionGetNoftification()
	{
		Module1.a(this.windowHandle, 273U, 9898U, 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnUndoExecute([MarshalAs(UnmanagedType.U1)] bool canUndo)
	{
		Module1.a(this.windowHandle, 273U, 12002U, canUndo ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnActionPreviewButton([MarshalAs(UnmanagedType.U1)] bool expand)
	{
		Module1.a(this.windowHandle, 273U, 12098U, expand ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnFilePaneSortColumnExecute(int sortColumn)
	{
		Module1.a(this.windowHandle, 273U, 12017U, sortColumn);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnFilePaneSetViewExecute(int viewProperty)
	{
		Module1.a(this.windowHandle, 273U, 12036U, viewProperty);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnFilePaneSortAscendingExecute()
	{
		// Ascending and descending share command 12019 and differ only in the argument: 1 here and
		// 0 in the descending callback.
		Module1.a(this.windowHandle, 273U, 12019U, 1);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnFilePaneSortyDescendingExecute()
	{
		Module1.a(this.windowHandle, 273U, 12019U, 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnFilePaneTransform(int spid)
	{
		// Only spid 3 or 42 sends a message. Any other value is dropped without a call.
		switch (spid)
		{
		case 3:
		case 42:
			// spid goes in the high word above 12042, with an argument of 0. For example, 42 gives
			// 2752512 + 12042 = 2764554, and 3 gives 196608 + 12042 = 208650.
			Module1.a(this.windowHandle, 273U, (uint)(ushort)spid << 16 | 12042U, 0);
			break;
		}
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool ValidateQuavoTorVersionForPreview()
	{
		bool flag = Module1.a(this.windowHandle, 273U, 12091U, 0) == 1;
		GC.KeepAlive(this);
		return flag;
	}

	public virtual unsafe void SetScrollbarShowOrHidden([MarshalAs(UnmanagedType.U1)] bool isShow)
	{
		Module1.a(this.windowHandle, 273U, 12089U, isShow ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnActionPanePreviewSelectChange([MarshalAs(UnmanagedType.U1)] bool next)
	{
		// This call goes through Module1.b rather than Module1.a, so changes made to Module1.a do
		// not affect it.
		Module1.b(this.windowHandle, 273U, 12039U, next ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnFilePaneMoreFMOptions()
	{
		Module1.a(this.windowHandle, 273U, 12043U, 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnZipAndShareExecute()
	{
		Module1.a(this.windowHandle, 273U, 12100U, 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe int CheckShareCloudLinkMethods()
	{
		int num = Module1.a(this.windowHandle, 273U, 12101U, 0);
		GC.KeepAlive(this);
		return num;
	}

	public virtual unsafe void ShareCloudLinkToEmail()
	{
		Module1.a(this.windowHandle, 273U, 12102U, 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void ShareCloudLinkToIM()
	{
		Module1.a(this.windowHandle, 273U, 12103U, 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void ShareCloudLinkToSM()
	{
		Module1.a(this.windowHandle, 273U, 12104U, 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void ShareCloudLinkToClipboard()
	{
		Module1.a(this.windowHandle, 273U, 12105U, 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnAccountChanges()
	{
		Module1.a(this.windowHandle, 273U, 12087U, 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void ReplaceFilesWithZippedFiles([MarshalAs(UnmanagedType.U1)] bool isReplaceZipsWithFileContent)
	{
		Module1.a(this.windowHandle, 273U, 12045U, isReplaceZipsWithFileContent ? 1 : 0);
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool ShowSharedFilesDialog()
	{
		// The test here is the reverse of the other bool callbacks: the result is true only when
		// the returned value is 0.
		bool flag = Module1.a(this.windowHandle, 273U, 12050U, 0) == 0;
		GC.KeepAlive(this);
		return flag;
	}

	/// <summary>
	/// This is the only state the class holds. It is set once in the constructor and read by every
	/// callback.
	/// </summary>
	private unsafe NativeWindowHandle* windowHandle;
}
