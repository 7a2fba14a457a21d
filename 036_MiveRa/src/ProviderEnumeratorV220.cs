/*
 * Gives a native picker window a cursor over two provider lists, one for each kind, and reports
 * share results to it through WM_COMMAND. The constructor clears the counters and pointer fields,
 * stores the window handle, and passes the native provider array to SetProviders. Callers pick a
 * kind, reset the cursor, and step with EnumProvider. The error and success reports read that kind
 * and cursor. Dispose clears the lists and counters through Initialize.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CloudStoragePicker.V220.WPFUI;

internal unsafe partial class ProviderEnumeratorV220 : IWpfNotificationManager, IDisposable
{
	private const int WM_COMMAND = 0x0111;
	private NativeWindowHandle* f_SybeVexPickerControl;
	private int f_iNetDiskListCount;
	private int f_iIMListCount;
	private readonly List<int> f_lstNetDiskLoginState = new List<int>();
	private readonly List<int> f_lstIMLoginState = new List<int>();
	private ProviderKind f_eProviderListType;
	private int f_iCatchListIndex;
	private int f_iCatchListCountNumber;
	private bool f_bIsError;
	private bool f_bLoginSuccess;
	private string f_strCloudStoragePickerTempFolderPath;
	private string f_strSocialMediaName;
	private string f_strErrMsg;
	private string f_strErrTitle;
	private string f_strErrLink;
	private unsafe NativeAddrBook* f_pWzRc = null;
	private unsafe void* f_pSybeVexPickerResult;

	[return: MarshalAs(UnmanagedType.U1)]
	private bool CanUseSmartShare()
	{
		// True only when no login has succeeded and IsSupportSmartShare also returns true. The &&
		// skips that call once f_bLoginSuccess is set.
		return !f_bLoginSuccess && IsSupportSmartShare();
	}

	public ProviderEnumeratorV220(NativeWindowHandle* h, NativeProvider** handle, uint Num)
	{
		// 初始化成员变量
		f_iNetDiskListCount = 0;
		f_iIMListCount = 0;
		f_bLoginSuccess = false;
		f_pWzRc = null;
		f_pSybeVexPickerResult = null;
		f_pReserved1 = default;
		f_pReserved2 = default;
		f_pReserved3 = default;
		f_pReserved4 = default;


		// The handle is stored before SetProviders runs. Num is cast to int for that call.
		f_SybeVexPickerControl = h;

		IntPtr ptr = new IntPtr((void*)handle);

		this.SetProviders(ptr, (int)Num);
	}

	private void Initialize()
	{
		f_lstNetDiskLoginState.Clear();
		f_lstIMLoginState.Clear();
		f_iNetDiskListCount = 0;
		f_iIMListCount = 0;
		f_pReserved1 = default;
		f_pReserved2 = default;
		f_pReserved3 = default;
		f_pReserved4 = default;
	}

	/// <summary>
	/// 是否能调用香选分享
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool IsEnable()
	{
		return f_iNetDiskListCount > 0 || f_iIMListCount > 0;
	}

	/// <summary>
	/// 开启枚举数量
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool CatchSocialMediaProviders()
	{
		// Selecting the social kind points enumeration and lookup at the net-disk count and list.
		// The result reports a positive count.
		f_eProviderListType = ProviderKind.PROVIDER_SOCIAL;
		return f_iNetDiskListCount > 0;
	}

	/// <summary>
	/// 开启枚举数量
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool CatchIMProviders()
	{
		f_eProviderListType = ProviderKind.PROVIDER_IM;
		return f_iIMListCount > 0;
	}

	/// <summary>
	/// 枚举迭代初始化
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool EnumProvidersReset()
	{
		// Resetting to -1 makes the first EnumProvider call reach index 0. With two entries, the
		// calls return true, true, false.
		f_iCatchListIndex = -1;
		f_iCatchListCountNumber = -1;
		return true;
	}

	/// <summary>
	/// 枚举下一个迭代器
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool EnumProvider()
	{
		if (f_eProviderListType == ProviderKind.PROVIDER_SOCIAL)
		{
			return ++f_iCatchListIndex < f_iNetDiskListCount   ;
		}

		if (f_eProviderListType == ProviderKind.PROVIDER_IM)
		{
			return ++f_iCatchListIndex < f_iIMListCount   ;
		}

		return false;
	}

	/// <summary>
	/// 修改错误信息
	/// </summary>
	public virtual void SetupShareErrorInfo()
	{
		// Fetches the entry at the cursor for the chosen kind. A cursor of -1 or beyond the count
		// gives null, sent as 0.
		int iProvider = (int)GetWzPickerResult(this.f_iCatchListIndex);

		NativeMethods.SendMessageFunc(this.f_SybeVexPickerControl, WM_COMMAND, 0x26EAu, iProvider);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// 分享成功
	/// </summary>
	public virtual void ShareSucess()
	{
		// The kind is shifted into the high word beside 0x26EB in the low word. A kind of value 1
		// yields 0x000126EB.
		NativeMethods.SendMessageFunc(this.f_SybeVexPickerControl, WM_COMMAND, ((uint)(ushort)f_eProviderListType << 0x10) | 0x26EBu, 0);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// 取得临时文件路径
	/// </summary>
	public virtual string GetTempFolderPath()
	{
		return f_strCloudStoragePickerTempFolderPath;
	}

	/// <summary>
	/// 设置返回的WzAddrBook结构
	/// </summary>
	public virtual void SetWzAddrBook(IntPtr m_pWzAddrBook)
	{
		// Only the first non-null pointer is stored, and later calls are ignored. IntPtr.Zero
		// leaves the field unset.
		if (null == f_pSybeVexPickerResult)
		{
			f_pSybeVexPickerResult = m_pWzAddrBook.ToPointer();
		}
	}

	private unsafe NativeProvider* GetWzPickerResult(int iIndex)
	{
		if (f_eProviderListType == ProviderKind.PROVIDER_SOCIAL && iIndex > -1    && iIndex < f_iNetDiskListCount)
		{
			return (NativeProvider*)f_lstNetDiskLoginState[iIndex];
		}

		if (f_eProviderListType == ProviderKind.PROVIDER_IM && iIndex > -1    && iIndex < f_iIMListCount)
		{
			return (NativeProvider*)f_lstIMLoginState[iIndex];
		}

		return null;
	}

	protected virtual void Dispose4([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			// With true, empties both lists and resets both counters.
			Initialize();
		}
	}

	public void Dispose()
	{
		Dispose4(true);

		GC.SuppressFinalize(this);
	}
}
