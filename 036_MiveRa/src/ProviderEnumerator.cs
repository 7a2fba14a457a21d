/*
 * Lets a native picker window walk two provider lists, one for each kind, and sends share outcomes
 * back to it as WM_COMMAND messages. The constructor stores the picker handle and passes the
 * native provider array and its count to SetProviders. A caller first picks a kind with
 * CatchSocialMediaProviders or CatchIMProviders. It then calls EnumProvidersReset and steps with
 * EnumProvider. SetupShareErrorInfo and ShareSucess read the kind and cursor that those calls
 * leave behind.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CloudStoragePickerPaneUI.WPFUI;

internal unsafe partial class ProviderEnumerator : IWpfNotificationManager, IDisposable
{
	private const int WM_COMMAND = 0x0111;
	private NativeWindowHandle* m_SybeVexPickerControl;
	private NativeWindowHandle* m_pParentWindow;
	private int m_iNetDiskListCount;
	private int m_iIMListCount;
	private readonly List<int> m_lstNetDiskLoginState = new List<int>();
	private readonly List<int> m_lstIMLoginState = new List<int>();
	private ProviderKind m_eProviderListType;
	private int m_iCatchListIndex;
	private int m_iCatchListCountNumber;
	private bool m_bIsError;
	private bool m_bLoginSuccess;
	private string m_strCloudStoragePickerTempFolderPath;
	private string m_strSocialMediaName;
	private string m_strErrMsg;
	private string m_strErrTitle;
	private string m_strErrLink;
	private unsafe NativeAddrBook* m_pWzRc = null;
	private unsafe void* m_pSybeVexPickerResult;

	[return: MarshalAs(UnmanagedType.U1)]
	private bool CanUseSmartShare()
	{
		// True only while no login has succeeded and IsSupportSmartShare agrees. The &&
		// short-circuits, so IsSupportSmartShare is not called once m_bLoginSuccess is set.
		return !m_bLoginSuccess && IsSupportSmartShare();
	}

	public ProviderEnumerator(NativeWindowHandle* h, NativeProvider** handle, uint Num)
	{
		// 初始化成员变量
		m_pParentWindow = null;
		m_iNetDiskListCount = 0;
		m_iIMListCount = 0;
		m_bLoginSuccess = false;
		m_pWzRc = null;
		m_pSybeVexPickerResult = null;
		m_pReserved1 = default;
		m_pReserved2 = default;
		m_pReserved3 = default;
		m_pReserved4 = default;


		// The picker handle is set before SetProviders runs. Num becomes an int, so in the default
		// unchecked context a count above int.MaxValue arrives negative.
		m_SybeVexPickerControl = h;

		IntPtr ptr = new IntPtr((void*)handle);

		this.SetProviders(ptr, (int)Num);
	}

	private void Initialize()
	{
		m_lstNetDiskLoginState.Clear();
		m_lstIMLoginState.Clear();
		m_iNetDiskListCount = 0;
		m_iIMListCount = 0;
		m_pReserved1 = default;
		m_pReserved2 = default;
		m_pReserved3 = default;
		m_pReserved4 = default;
	}

	/// <summary>
	/// 是否能调用香选分享
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool IsEnable()
	{
		return (m_iNetDiskListCount > 0) || (m_iIMListCount > 0);
	}

	/// <summary>
	/// 开启枚举数量
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool CatchSocialMediaProviders()
	{
		// Picking the social kind makes EnumProvider and GetWzPickerResult use the net-disk count
		// and list. The return tells whether that count is above zero.
		m_eProviderListType = ProviderKind.PROVIDER_SOCIAL;

		return m_iNetDiskListCount > 0;
	}

	/// <summary>
	/// 开启枚举数量
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool CatchIMProviders()
	{
		m_eProviderListType = ProviderKind.PROVIDER_IM;

		return m_iIMListCount > 0;
	}

	/// <summary>
	/// 枚举迭代初始化
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool EnumProvidersReset()
	{
		// Both cursors start at -1 so that the first EnumProvider call moves to index 0. With a
		// count of 2, the calls return true, true, then false at index 2.
		m_iCatchListIndex = -1;
		m_iCatchListCountNumber = -1;
		return true;
	}

	/// <summary>
	/// 枚举下一个迭代器
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool EnumProvider()
	{
		switch (m_eProviderListType)
		{
			case ProviderKind.PROVIDER_SOCIAL:
			{
				// 判断迭代的数量是否超越最大。
				return (++m_iCatchListIndex < m_iNetDiskListCount);
			}

			case ProviderKind.PROVIDER_IM:
			{
				return (++m_iCatchListIndex < m_iIMListCount);
			}

			default:
			{
				return false;
			}
		}
	}

	/// <summary>
	/// 修改错误信息
	/// </summary>
	public virtual void SetupShareErrorInfo()
	{
		// Reads the entry at the current cursor for the chosen kind. A cursor of -1 or at or past
		// the count gives null, which is sent as 0.
		int iProvider = (int)GetWzPickerResult(m_iCatchListIndex);

		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, 0x26EAu, iProvider);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// 分享成功
	/// </summary>
	public virtual void ShareSucess()
	{
		// The kind goes in the high word of wParam and 0x26EB in the low word. A kind whose value
		// is 1 gives 0x000126EB.
		NativeMethods.SendMessageFunc(m_SybeVexPickerControl, WM_COMMAND, ((uint)(ushort)m_eProviderListType << 0x10) | 0x26EBu, 0);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// 取得临时文件路径
	/// </summary>
	public virtual string GetTempFolderPath()
	{
		return m_strCloudStoragePickerTempFolderPath;
	}

	/// <summary>
	/// 设置返回的WzAddrBook结构
	/// </summary>
	public virtual void SetWzAddrBook(IntPtr m_pWzAddrBook)
	{
		// Keeps the first non-null pointer and ignores later calls while one is held. IntPtr.Zero
		// leaves the slot open.
		if (null == m_pSybeVexPickerResult)
		{
			m_pSybeVexPickerResult = m_pWzAddrBook.ToPointer();
		}
	}

	public virtual void SetParentWindow(IntPtr hParent)
	{
		m_pParentWindow = (NativeWindowHandle*)hParent.ToPointer();
	}

	private unsafe NativeProvider* GetWzPickerResult(int iIndex)
	{
		switch (m_eProviderListType)
		{
			case ProviderKind.PROVIDER_SOCIAL:
			{
				if (iIndex > -1    && iIndex < m_iNetDiskListCount)
				{
					return (NativeProvider*)m_lstNetDiskLoginState[iIndex];
				}

				break;
			}

			case ProviderKind.PROVIDER_IM:
			{
				if (iIndex > -1    && iIndex < m_iIMListCount)
				{
					return (NativeProvider*)m_lstIMLoginState[iIndex];
				}

				break;
			}
		}

		return null;
	}

	/// <summary>
	/// With true, clears both lists and both counters through Initialize.
	/// </summary>
	protected virtual void Dispose2([MarshalAs(UnmanagedType.U1)]bool   bDiposing)
	{
		if (bDiposing)
		{
			this.Initialize();
		}
	}

	public void Dispose()
	{
		Dispose2(true);

		GC.SuppressFinalize(this);
	}
}
