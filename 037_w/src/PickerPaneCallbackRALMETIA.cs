/*
 * Forwards each IWpfCallback call to Module1.c on the stored hostWindow, with 273, a command code
 * and a payload, as in PickerPaneCallback. Flags travel as 1 or 0, and two-part values put the
 * first part in the high 16 bits. Preview structures are copied into a temporary unmanaged buffer
 * that is freed once the call returns. ExecuteMenuItem is the one method that builds native memory
 * and does not release it: it creates storage through Module1.aha and Module1.f, hands it with the
 * DownloadList to Module1.a, then sends its address.
 */
using System;
using System.Runtime.InteropServices;
using CloudStoragePicker.RALMETIA;
using CloudStoragePicker.RALMETIA.WPFUI;

/// <summary>
/// Same bridge for the RALMETIA types. Commands go through Module1.c, and a few command codes pair with
/// a different payload layout than in PickerPaneCallback.
/// </summary>
internal class PickerPaneCallbackRALMETIA : IWpfCallback
{
	/// <summary>
	/// Raw pointer from the constructor, used unchanged in every Module1.c and Module1.b call. It
	/// is never checked or freed here.
	/// </summary>
	private unsafe NativeHandle* hostWindow;

	public unsafe PickerPaneCallbackRALMETIA(NativeHandle* window)
	{
		hostWindow = window;
	}

	public virtual unsafe void ExecuteMenuItem(MenuItemOperation operation, DownloadList downloads)
	{
		NativeDownloadList* list;
		// Module1.aha is called with 40 and its result is treated as storage for a
		// NativeDownloadList. A null result is not an error here; it just leaves list null.
		NativeDownloadList* memory = (NativeDownloadList*)Module1.aha(40uL);
		// Set on both branches, so it stays false only if Module1.f throws.
		bool constructed = false;
		try
		{
			if (memory != null)
			{
				list = Module1.f(memory);
				constructed = true;
			}
			else
			{
				list = null;
				constructed = true;
			}
		}
		finally
		{
			// Module1.b(memory) runs only when Module1.f threw, before the exception continues. On
			// success, memory is not touched again in this method.
			if (!constructed)
			{
				Module1.b(memory);
			}
		}
		// Module1.a receives the list and the managed downloads before the address is sent, so
		// this step completes before Module1.c sees the list.
		Module1.a(list, downloads);
		// The operation occupies the high 16 bits above code 9943: operation 2 gives (2 << 16) |
		// 9943 = 141015. The list's address is the payload, and this method does not release the
		// list.
		Module1.c(hostWindow, 273u, (uint)((ushort)operation << 16) | 9943u, (long)list);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetFilterEnabled([MarshalAs(UnmanagedType.U1)] bool enabled)
	{
		Module1.c(hostWindow, 273u, 9942uL, enabled ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetMultiSelect([MarshalAs(UnmanagedType.U1)] bool enabled)
	{
		Module1.c(hostWindow, 273u, 9946uL, enabled ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetViewMode(int mode)
	{
		Module1.c(hostWindow, 273u, 9954uL, mode);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetActionButtonChecked(ActionPaneButtonID buttonId, [MarshalAs(UnmanagedType.U1)] bool isChecked)
	{
		// Packs the id high and the checked flag low, like the other button methods, but under
		// code 9971 instead of 9973. Id 4 checked gives 262145.
		Module1.c(hostWindow, 273u, 9971uL, (uint)((ushort)buttonId << 16) | (uint)(ushort)(isChecked ? 1 : 0));
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetPreviewData(PreviewData data)
	{
		if (data != null)
		{
			IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(data));
			Marshal.StructureToPtr(data, buffer, fDeleteOld: false);
			Module1.c(hostWindow, 273u, 9896uL, (long)buffer.ToPointer());
			Marshal.DestroyStructure(buffer, data.GetType());
			Marshal.FreeHGlobal(buffer);
		}
		else
		{
			Module1.c(hostWindow, 273u, 9896uL, 0L);
		}
		GC.KeepAlive(this);
	}

	public virtual unsafe void ClearSelection()
	{
		Module1.c(hostWindow, 273u, 12096uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetPreviewSaveData(PreviewSaveData data)
	{
		if (data != null)
		{
			IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(data));
			Marshal.StructureToPtr(data, buffer, fDeleteOld: false);
			Module1.c(hostWindow, 273u, 12095uL, (long)buffer.ToPointer());
			Marshal.DestroyStructure(buffer, data.GetType());
			Marshal.FreeHGlobal(buffer);
		}
		GC.KeepAlive(this);
	}

	public virtual unsafe void ShowSaveDialog()
	{
		Module1.c(hostWindow, 273u, 12093uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void HideSaveDialog()
	{
		Module1.c(hostWindow, 273u, 12094uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void ClickActionButton(ActionPaneButtonID buttonId)
	{
		Module1.c(hostWindow, 273u, 9973uL, (uint)((ushort)buttonId << 16));
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool IsActionButtonPressed(ActionPaneButtonID buttonId)
	{
		// Sends exactly the payload ClickActionButton sends, with the id high and 0 low. It
		// reports true only for a result of exactly 1.
		bool result = Module1.c(hostWindow, 273u, 9973uL, (uint)((ushort)buttonId << 16)) == 1;
		GC.KeepAlive(this);
		return result;
	}

	public virtual unsafe void SetActionButtonState(ActionPaneButtonID buttonId, int state)
	{
		// (ushort)state keeps only the low 16 bits, so 65537 arrives as 1 and -1 as 65535. Id 3
		// with state 2 gives 196610.
		Module1.c(hostWindow, 273u, 9973uL, (uint)((ushort)buttonId << 16) | (ushort)state);
		GC.KeepAlive(this);
	}

	public virtual unsafe int GetViewState()
	{
		int result = (int)Module1.c(hostWindow, 273u, 9938uL, 0L);
		GC.KeepAlive(this);
		return result;
	}

	public virtual unsafe void SendRawCommand(int command, int parameter)
	{
		// The uint casts turn a negative value into its unsigned 32-bit form, so -1 is sent as
		// 4294967295.
		Module1.c(hostWindow, 273u, (uint)command, (uint)parameter);
		GC.KeepAlive(this);
	}

	public virtual unsafe void ReloadItems()
	{
		Module1.c(hostWindow, 273u, 9924uL, 0L);
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool IsBusy()
	{
		bool result = Module1.c(hostWindow, 273u, 9956uL, 0L) == 1;
		GC.KeepAlive(this);
		return result;
	}

	public virtual unsafe void CancelOperation()
	{
		Module1.c(hostWindow, 273u, 9923uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void NavigateBack()
	{
		Module1.c(hostWindow, 273u, 9960uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void NavigateForward()
	{
		Module1.c(hostWindow, 273u, 9961uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetTwoFlags([MarshalAs(UnmanagedType.U1)] bool first, [MarshalAs(UnmanagedType.U1)] bool second)
	{
		Module1.c(hostWindow, 273u, 9978uL, (uint)((ushort)(second ? 1 : 0) << 16) | (uint)(ushort)(first ? 1 : 0));
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool HasItem(int itemId)
	{
		bool result = Module1.c(hostWindow, 273u, 9969uL, (uint)itemId) == 1;
		GC.KeepAlive(this);
		return result;
	}

	public virtual unsafe void ReleaseDownloadList(DownloadList downloads, IntPtr nativeList)
	{
		// Applies the same Module1.a overload that ExecuteMenuItem uses on its new list, here to a
		// caller-supplied pointer. nativeList must address a NativeDownloadList, as the cast
		// assumes. Nothing is sent through Module1.c.
		Module1.a((NativeDownloadList*)nativeList.ToPointer(), downloads);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetSortAscending([MarshalAs(UnmanagedType.U1)] bool ascending)
	{
		Module1.c(hostWindow, 273u, 9966uL, ascending ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void OpenFolder()
	{
		Module1.c(hostWindow, 273u, 9898uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetShowHidden([MarshalAs(UnmanagedType.U1)] bool show)
	{
		Module1.c(hostWindow, 273u, 12002uL, show ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetCompactMode([MarshalAs(UnmanagedType.U1)] bool compact)
	{
		Module1.c(hostWindow, 273u, 12098uL, compact ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetPageSize(int size)
	{
		Module1.c(hostWindow, 273u, 12017uL, size);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetColumnWidth(int width)
	{
		Module1.c(hostWindow, 273u, 12036uL, width);
		GC.KeepAlive(this);
	}

	public virtual unsafe void EnableSearchMode()
	{
		// Both search-mode methods use code 12019 and differ only in the 1 or 0 payload.
		Module1.c(hostWindow, 273u, 12019uL, 1L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void DisableSearchMode()
	{
		Module1.c(hostWindow, 273u, 12019uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void SendSpecialKey(int key)
	{
		// Only 42 and 3 are forwarded; every other key sends nothing. The key goes into the high
		// half of the command word above 12042, so 3 gives 196608 + 12042 = 208650, with payload
		// 0.
		if (key == 42 || key == 3)
		{
			Module1.c(hostWindow, 273u, (uint)((ushort)key << 16) | 12042u, 0L);
		}
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool IsExpanded()
	{
		bool result = Module1.c(hostWindow, 273u, 12091uL, 0L) == 1;
		GC.KeepAlive(this);
		return result;
	}

	public virtual unsafe void SetExpanded([MarshalAs(UnmanagedType.U1)] bool expanded)
	{
		Module1.c(hostWindow, 273u, 12089uL, (uint)(expanded ? 1 : 0));
		GC.KeepAlive(this);
	}

	public virtual unsafe void SetSortColumn([MarshalAs(UnmanagedType.U1)] bool enabled)
	{
		// Command 12039 goes through Module1.b with a 1/0 flag, not a column number.
		Module1.b(hostWindow, 273u, 12039uL, enabled ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual unsafe void CollapseAll()
	{
		Module1.c(hostWindow, 273u, 12043uL, 0L);
		GC.KeepAlive(this);
	}

	public virtual unsafe void FocusSearch()
	{
		Module1.c(hostWindow, 273u, 12100uL, 0L);
		GC.KeepAlive(this);
	}
}
