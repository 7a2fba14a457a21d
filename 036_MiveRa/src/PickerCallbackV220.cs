/*
 * Implements the V220 WPF callback interface in the same way as the V215 callback. Each UI event
 * becomes a call to Module1.a, or in two cases Module1.b, with the stored window pointer, the
 * constant 273, a command number and one packed integer argument. A download list is built in a
 * native block, but the address sent to the window points 4 bytes past the block's start. The
 * conversion callback reverses this by stepping back 4 bytes to reach the block again. Compared
 * with V215, OnFilePaneTransform accepts two more ids, and there are two extra callbacks. The
 * window pointer is still the only shared state.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using CloudStoragePicker;
using CloudStoragePicker.V220.WPFUI;

/// <summary>
/// Each callback keeps this instance reachable through GC.KeepAlive(this) until its native call
/// returns.
/// </summary>
internal class PickerCallbackV220 : IWpfCallback
{
	/// <summary>
	/// The pointer is stored as given, with no null check, and used by every callback. This class
	/// never releases it.
	/// </summary>
	public unsafe PickerCallbackV220(NativeWindowHandle* handle)
	{
		this.windowHandle = handle;
	}

	public virtual unsafe void OnFilePaneAddButton(MenuItemOperation operation, DownloadList list)
	{
		BlockPayload* payload;
		HandleBlock* block;
		// Module1.f runs only when Module1.ajz(12U) returns non-null. A null result leaves block
		// null.
		HandleBlock* memory = (HandleBlock*)Module1.ajz(12U);
		bool constructed = false;
		try
		{
			if (memory != null)
			{
				block = Module1.f(memory);
			}
			else
			{
				block = null;
			}
			constructed = true;
		}
		finally
		{
			// If Module1.f throws, constructed is still false and the raw pointer goes to
			// Module1.c. After success, this block does nothing.
			if (!constructed)
			{
				Module1.c((void*)memory);
			}
		}
		if (block != null)
		{
			// The address sent to the window is 4 bytes into the block. For example, a block at
			// 0x1000 gives a payload at 0x1004.
			payload = (BlockPayload*)((IntPtr)block + 4);
		}
		else
		{
			payload = null;
		}
		BlockPayload* target;
		if (payload != null)
		{
			// Stepping back 4 bytes returns to the block's own start, 0x1004 back to 0x1000 in the
			// same example. When block is null, both payload and target stay null.
			target = (BlockPayload*)((IntPtr)payload - 4);
		}
		else
		{
			target = null;
		}
		// The list is written through the block's start, while the offset address is what travels
		// in the message.
		Module1.a((HandleBlock*)target, list);
		// The operation goes in the high word above 9943. For example, operation 1 gives 65536 +
		// 9943 = 75479. The argument is the offset payload address, not the block start.
		Module1.a(this.windowHandle, 273U, (uint)(ushort)operation << 16 | 9943U, payload);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OnFilePaneMaximizeButton([MarshalAs(UnmanagedType.U1)] bool expand)
	{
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
		// The id goes in the high word and the state in the low word. For example, id 5 with state
		// false gives 327680.
		Module1.a(this.windowHandle, 273U, 9971U, (ushort)id << 16 | (ushort)(state ? 1 : 0));
		GC.KeepAlive(this);
	}

	public virtual unsafe void PreviewHandlerPath(PreviewData previewData)
	{
		if (previewData == null)
		{
			// A null preview still sends 9896, with an argument of 0.
			Module1.a(this.windowHandle, 273U, 9896U, 0);
		}
		else
		{
			// The structure is marshaled into a fresh unmanaged block. It is valid only until the
			// call returns, after which DestroyStructure and FreeHGlobal release it.
			IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf<PreviewData>(previewData));
			Marshal.StructureToPtr<PreviewData>(previewData, intPtr, false);
			int num = (int)((void*)intPtr);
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
		// A null saveData sends no message.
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
		// Command 9973 is shared with the option-click and encryption-change callbacks. A plain
		// click leaves the low word at 0.
		Module1.a(this.windowHandle, 273U, 9973U, (ushort)id << 16);
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool OnOptionButtonClick(ActionPaneButtonID id)
	{
		// The result is true only when it is exactly 1.
		bool flag = Module1.a(this.windowHandle, 273U, 9973U, (ushort)id << 16) == 1;
		GC.KeepAlive(this);
		return flag;
	}

	public virtual unsafe void OnActionEncryptionMethodChange(ActionPaneButtonID id, int state)
	{
		// A cast to ushort keeps only the low 16 bits of the state. For example, 70000 becomes
		// 4464, so the state cannot overwrite the id in the high word.
		Module1.a(this.windowHandle, 273U, 9973U, (ushort)id << 16 | (ushort)state);
		GC.KeepAlive(this);
	}

	public virtual unsafe int OnActionEncryptionMethodEnable()
	{
		// The raw integer result is passed back to the caller.
		int num = Module1.a(this.windowHandle, 273U, 9938U, 0);
		GC.KeepAlive(this);
		return num;
	}

	public virtual unsafe void OnPaneTabStops(int wparam, int lparam)
	{
		// wparam becomes the command number unchanged, and lparam becomes the argument.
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
		// disableManageFilePanel goes in the high word and isExpand in the low word. For example,
		// both true gives 65537, and only isExpand true gives 1.
		Module1.a(this.windowHandle, 273U, 9978U, (ushort)(disableManageFilePanel ? 1 : 0) << 16 | (ushort)(isExpand ? 1 : 0));
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool OnPaneCheckNotificationRestrictions(int lparam)
	{
		// The result is true only for exactly 1.
		bool flag = Module1.a(this.windowHandle, 273U, 9969U, lparam) == 1;
		GC.KeepAlive(this);
		return flag;
	}

	public virtual unsafe void OnActionConvertFilePaneDownloadList(DownloadList list, IntPtr lparam)
	{
		void* pointer = lparam.ToPointer();
		IntPtr block;
		if (pointer != null)
		{
			// This assumes lparam is an address sent by OnFilePaneAddButton, 4 bytes past the
			// block start, so subtracting 4 gets back to the block. A null lparam maps to a null
			// block, not to an address of -4.
			block = (IntPtr)pointer - 4;
		}
		else
		{
			block = IntPtr.Zero;
		}
		// The block is filled from the managed list. No message is sent.
		Module1.a((HandleBlock*)block, list);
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
		// Sort direction uses command 12019 in both cases: 1 here for ascending and 0 in the
		// descending callback.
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
		// V220 accepts spid 3, 42, 50 and 51. Any other value sends nothing.
		switch (spid)
		{
		case 3:
		case 42:
		case 50:
		case 51:
			// For example, spid 50 gives 50 × 65536 + 12042 = 3288842, with an argument of 0.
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
		// This call is routed through Module1.b instead of Module1.a.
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
		// The result is true only when the returned value is 0, the reverse of the other bool
		// callbacks.
		bool flag = Module1.a(this.windowHandle, 273U, 12050U, 0) == 0;
		GC.KeepAlive(this);
		return flag;
	}

	public virtual unsafe void SetQuavoTorFlagState([MarshalAs(UnmanagedType.U1)] bool state)
	{
		// The argument is always 0 or 1.
		Module1.a(this.windowHandle, 273U, 12140U, (ushort)(state ? 1 : 0));
		GC.KeepAlive(this);
	}

	public virtual unsafe void RefreshPaneState()
	{
		// This call goes through Module1.b, like OnActionPanePreviewSelectChange.
		Module1.b(this.windowHandle, 273U, 12083U, 0);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// This is the window pointer given to the constructor and the only state the callbacks share.
	/// </summary>
	private unsafe NativeWindowHandle* windowHandle;
}
