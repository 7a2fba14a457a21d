/*
 * Implements IWpfCallback by turning each call into one call to Module1.a on the stored hostWindow
 * (Module1.b for SetSortColumn, LockView and UnlockView). Every call passes 273 as its second
 * argument, a per-method command code as its third and a payload as its fourth. Most payloads are
 * 0 or a 1/0 flag. Some pack two 16-bit values into one word, with the first part shifted into the
 * high half. Three methods copy a managed object into a temporary unmanaged buffer and pass its
 * address, and the bool-returning methods compare the call's result with 1 or 0.
 */
using System;
using System.Runtime.InteropServices;
using CloudStoragePickerPaneUI;
using CloudStoragePickerPaneUI.WPFUI;

internal class PickerPaneCallback : IWpfCallback
{
	/// <summary>
	/// Raw pointer from the constructor, passed unchanged as the first argument of every call. The
	/// class never checks it for null and never frees it, so the caller owns it and must keep it
	/// valid for as long as this object is used.
	/// </summary>
	private unsafe NativeHandle* hostWindow;

	public unsafe PickerPaneCallback(NativeHandle* window)
	{
		hostWindow = window;
	}

	public virtual unsafe void SetFilterEnabled([MarshalAs(UnmanagedType.U1)] bool enabled)
	{
		Module1.a(hostWindow, 273u, 9942uL, enabled ? 1 : 0);
		// Keeps this instance reachable until the native call has returned, so it cannot be
		// collected mid-call. Every later method ends the same way, before any return.
		GC.KeepAlive(this);
	}

	public virtual unsafe void ResetView()
	{
		Module1.a(hostWindow, 273u, 12052uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void RefreshList()
	{
		Module1.a(hostWindow, 273u, 13171uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetMultiSelect([MarshalAs(UnmanagedType.U1)] bool enabled)
	{
		Module1.a(hostWindow, 273u, 9946uL, enabled ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetViewMode(int mode)
	{
		Module1.a(hostWindow, 273u, 9954uL, mode);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetPreviewData(PreviewData data)
	{
		// A null argument still sends command 9896, with 0 as the payload. SetPreviewSaveData and
		// SendSearch send nothing at all for null.
		if (data != null)
		{
			// Marshal.SizeOf measures the marshaled layout of the object, which is what
			// StructureToPtr writes, not its managed size.
			IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(data));
			// fDeleteOld is false because the block was just allocated and holds no earlier
			// structure whose fields would need freeing.
			Marshal.StructureToPtr(data, buffer, fDeleteOld: false);
			long address = (long)buffer.ToPointer();
			// The address travels as a 64-bit integer and is valid only during this call, because
			// the block is released right after it. The receiving side must copy anything it needs
			// before returning.
			Module1.a(hostWindow, 273u, 9896uL, address);
			// Frees any unmanaged memory StructureToPtr allocated for reference fields such as
			// strings. This has to happen before FreeHGlobal releases the block that holds those
			// field pointers.
			Marshal.DestroyStructure(buffer, data.GetType());
			Marshal.FreeHGlobal(buffer);
		}
		else
		{
			Module1.a(hostWindow, 273u, 9896uL, 0L);
		}
		GC.KeepAlive(this);
	}

	public virtual unsafe void ClearSelection()
	{
		Module1.a(hostWindow, 273u, 12096uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetPreviewSaveData(PreviewSaveData data)
	{
		if (data != null)
		{
			IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(data));
			Marshal.StructureToPtr(data, buffer, fDeleteOld: false);
			long address = (long)buffer.ToPointer();
			Module1.a(hostWindow, 273u, 12095uL, address);
			Marshal.DestroyStructure(buffer, data.GetType());
			Marshal.FreeHGlobal(buffer);
		}
		GC.KeepAlive(this);
	}

	public virtual unsafe void ShowSaveDialog()
	{
		Module1.a(hostWindow, 273u, 12093uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void HideSaveDialog()
	{
		Module1.a(hostWindow, 273u, 12094uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void ClickActionButton(ActionPaneButtonID buttonId)
	{
		// The button id goes in the high 16 bits and the low half stays 0; for example, id 5 gives
		// 5 << 16 = 327680. The (ushort) cast keeps only the id's low 16 bits before the shift.
		Module1.a(hostWindow, 273u, 9973uL, (uint)((ushort)buttonId << 16));
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool TrySetActionButton(ActionPaneButtonID buttonId, [MarshalAs(UnmanagedType.U1)] bool isChecked)
	{
		// Same code 9973 as ClickActionButton, but the low half carries the checked flag: id 2
		// checked gives (2 << 16) | 1 = 131073. The result is true only when the call yields
		// exactly 1.
		bool result = Module1.a(hostWindow, 273u, 9973uL, (uint)((ushort)buttonId << 16) | (uint)(ushort)(isChecked ? 1 : 0)) == 1;
		GC.KeepAlive(this);
		return result;
	}

	public virtual unsafe void SendRawCommand(int command, int parameter)
	{
		// Both values are cast to uint, so a negative parameter arrives as its 32-bit unsigned
		// value: -1 becomes 4294967295. SetViewMode, by contrast, passes its int unchanged.
		Module1.a(hostWindow, 273u, (uint)command, (uint)parameter);
		GC.KeepAlive(this);
	}

	public virtual unsafe void ReloadItems()
	{
		Module1.a(hostWindow, 273u, 9924uL, 0L);
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool IsBusy()
	{
		bool result = Module1.a(hostWindow, 273u, 9956uL, 0L) == 1;
		GC.KeepAlive(this);
		return result;
	}

	public virtual unsafe void CancelOperation()
	{
		Module1.a(hostWindow, 273u, 9923uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void NavigateBack()
	{
		Module1.a(hostWindow, 273u, 9960uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void NavigateForward()
	{
		Module1.a(hostWindow, 273u, 9961uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetManageFileStatus([MarshalAs(UnmanagedType.U1)] bool enabled, ManageFilePanelStatus status)
	{
		// The status goes in the high half and the enabled flag in the low half: status 3 with
		// enabled true gives (3 << 16) | 1 = 196609.
		Module1.a(hostWindow, 273u, 9978uL, (uint)((ushort)status << 16) | (uint)(ushort)(enabled ? 1 : 0));
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetTwoFlags([MarshalAs(UnmanagedType.U1)] bool first, [MarshalAs(UnmanagedType.U1)] bool second)
	{
		// The second flag goes high and the first goes low, the reverse of argument order. first
		// true and second false gives 1; first false and second true gives 65536.
		Module1.a(hostWindow, 273u, 9980uL, (uint)((ushort)(second ? 1 : 0) << 16) | (uint)(ushort)(first ? 1 : 0));
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool HasItem(int itemId)
	{
		bool result = Module1.a(hostWindow, 273u, 9969uL, (uint)itemId) == 1;
		GC.KeepAlive(this);
		return result;
	}

	public virtual unsafe void SetSortAscending([MarshalAs(UnmanagedType.U1)] bool ascending)
	{
		Module1.a(hostWindow, 273u, 9966uL, ascending ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OpenFolder()
	{
		Module1.a(hostWindow, 273u, 9898uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void NavigateUp()
	{
		Module1.a(hostWindow, 273u, 12108uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void ShowHelp()
	{
		Module1.a(hostWindow, 273u, 13170uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetShowHidden([MarshalAs(UnmanagedType.U1)] bool show)
	{
		Module1.a(hostWindow, 273u, 12002uL, show ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetCompactMode([MarshalAs(UnmanagedType.U1)] bool compact)
	{
		Module1.a(hostWindow, 273u, 12098uL, compact ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetReadOnly([MarshalAs(UnmanagedType.U1)] bool readOnly)
	{
		Module1.a(hostWindow, 273u, 12110uL, readOnly ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetPageSize(int size)
	{
		Module1.a(hostWindow, 273u, 12017uL, size);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetColumnWidth(int width)
	{
		Module1.a(hostWindow, 273u, 12036uL, width);
		GC.KeepAlive(this);
	}

	public virtual unsafe void EnableSearchMode()
	{
		// EnableSearchMode and DisableSearchMode share code 12019 and differ only in the payload,
		// 1 or 0.
		Module1.a(hostWindow, 273u, 12019uL, 1L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void DisableSearchMode()
	{
		Module1.a(hostWindow, 273u, 12019uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SelectTab(int tabId)
	{
		// Only the eight listed ids send anything; any other id is ignored. The id is packed into
		// the high half of the command word above 12042, not into the payload. For example, 42
		// gives 2752512 + 12042 = 2764554.
		switch (tabId)
		{
		case 42:
		case 3:
		case 50:
		case 5:
		case 51:
		case 65:
		case 66:
		case 70:
			Module1.a(hostWindow, 273u, (uint)((ushort)tabId << 16) | 12042u, 0L);
			break;
		}
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool IsExpanded()
	{
		bool result = Module1.a(hostWindow, 273u, 12091uL, 0L) == 1;
		GC.KeepAlive(this);
		return result;
	}

	public virtual unsafe void SetExpanded([MarshalAs(UnmanagedType.U1)] bool expanded)
	{
		Module1.a(hostWindow, 273u, 12089uL, (uint)(expanded ? 1u : 0u));
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetSortColumn(int column)
	{
		// Goes through Module1.b rather than Module1.a, passing the column number unchanged.
		Module1.b(hostWindow, 273u, 12039uL, column);
		GC.KeepAlive(this);
	}

	public virtual unsafe void ExpandAll()
	{
		Module1.a(hostWindow, 273u, 12116uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void CollapseAll()
	{
		Module1.a(hostWindow, 273u, 12043uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void FocusSearch()
	{
		Module1.a(hostWindow, 273u, 12100uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void ShowDetails()
	{
		Module1.a(hostWindow, 273u, 13109uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe int GetCount()
	{
		int result = (int)Module1.a(hostWindow, 273u, 12101uL, 0L);
		GC.KeepAlive(this);
		return result;
	}

	public virtual unsafe void SelectNext()
	{
		Module1.a(hostWindow, 273u, 12102uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SelectPrevious()
	{
		Module1.a(hostWindow, 273u, 12103uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void ScrollToTop()
	{
		Module1.a(hostWindow, 273u, 12104uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void ScrollToBottom()
	{
		Module1.a(hostWindow, 273u, 12106uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void PageUp()
	{
		Module1.a(hostWindow, 273u, 12105uL, 0L);
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool IsEmpty()
	{
		// True only when the call returns exactly 0, the opposite test to IsBusy and IsExpanded,
		// which look for 1. CanPaste and HasSelection below also test for 0.
		bool result = Module1.a(hostWindow, 273u, 12122uL, 0L) == 0;
		GC.KeepAlive(this);
		return result;
	}

	public virtual unsafe void Undo()
	{
		Module1.a(hostWindow, 273u, 12087uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetWrap([MarshalAs(UnmanagedType.U1)] bool wrap)
	{
		Module1.a(hostWindow, 273u, 12045uL, wrap ? 1 : 0);
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool CanPaste()
	{
		bool result = Module1.a(hostWindow, 273u, 12050uL, 0L) == 0;
		GC.KeepAlive(this);
		return result;
	}

	public virtual unsafe void SetDirty([MarshalAs(UnmanagedType.U1)] bool dirty)
	{
		Module1.a(hostWindow, 273u, 12140uL, (uint)(ushort)(dirty ? 1 : 0));
		GC.KeepAlive(this);
	}

	public virtual unsafe void LockView()
	{
		Module1.b(hostWindow, 273u, 12082uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void UnlockView()
	{
		Module1.b(hostWindow, 273u, 12083uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetLoading([MarshalAs(UnmanagedType.U1)] bool loading)
	{
		Module1.a(hostWindow, 273u, 12114uL, loading ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void StopLoading()
	{
		Module1.a(hostWindow, 273u, 12115uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetZoom(int zoom)
	{
		Module1.a(hostWindow, 273u, 12142uL, zoom);
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool HasSelection()
	{
		bool result = Module1.a(hostWindow, 273u, 12109uL, 0L) == 0;
		GC.KeepAlive(this);
		return result;
	}

	public virtual unsafe void ShowContextMenu()
	{
		Module1.a(hostWindow, 273u, 12144uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetIconSize(int size)
	{
		Module1.a(hostWindow, 273u, 12125uL, size);
		GC.KeepAlive(this);
	}

	public virtual unsafe void ToggleGrouping()
	{
		Module1.a(hostWindow, 273u, 12146uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SendSearch(SearchMsgData data)
	{
		// Same buffer sequence as SetPreviewSaveData: null sends nothing, and the block is freed
		// as soon as the call returns.
		if (data != null)
		{
			IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(data));
			Marshal.StructureToPtr(data, buffer, fDeleteOld: false);
			long address = (long)buffer.ToPointer();
			Module1.a(hostWindow, 273u, 12151uL, address);
			Marshal.DestroyStructure(buffer, data.GetType());
			Marshal.FreeHGlobal(buffer);
		}
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetPreviewVisible([MarshalAs(UnmanagedType.U1)] bool visible)
	{
		Module1.a(hostWindow, 273u, 13110uL, visible ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetStatusBarVisible([MarshalAs(UnmanagedType.U1)] bool visible)
	{
		Module1.a(hostWindow, 273u, 13111uL, visible ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetToolbarVisible([MarshalAs(UnmanagedType.U1)] bool visible)
	{
		Module1.a(hostWindow, 273u, 13172uL, (uint)(ushort)(visible ? 1 : 0));
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetNavPaneVisible([MarshalAs(UnmanagedType.U1)] bool visible)
	{
		Module1.a(hostWindow, 273u, 13175uL, (uint)(ushort)(visible ? 1 : 0));
		GC.KeepAlive(this);
	}

	public virtual unsafe void ResizeToFit()
	{
		Module1.a(hostWindow, 273u, 13176uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetAutoHide([MarshalAs(UnmanagedType.U1)] bool autoHide)
	{
		Module1.a(hostWindow, 273u, 13177uL, (uint)(ushort)(autoHide ? 1 : 0));
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetTimeout(int timeout)
	{
		// The int is passed as is, with no range check, so zero or negative values reach the
		// callee unchanged.
		Module1.a(hostWindow, 273u, 13187uL, timeout);
		GC.KeepAlive(this);
	}
}
