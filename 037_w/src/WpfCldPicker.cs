/*
 * Bridges events from the WPF picker panes to a native host window. Each WpfCallbackRALMETIA
 * method turns a UI event into a WM_COMMAND (message 273) sent to the stored window handle, and
 * packs command ids, button ids and flags into the 16-bit halves of wParam or lParam. Where the
 * interface expects a bool or int, the method returns the host's reply. The three notification
 * managers keep lists of native sharing-provider addresses, split into social-media and
 * instant-messaging groups. They let the UI pick a group, step through it by index and report
 * errors or success for the current provider to the same window, which needs the order: choose a
 * group, reset, then step.
 */
using CloudStoragePicker.RALMETIA;
using CloudStoragePicker.RALMETIA.WPFUI;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using EldaRex;

/// <summary>
/// Holds one native window handle and forwards UI events to it through SendMessage, except preview
/// selection changes, which are posted, and list conversion, which sends nothing.
/// GC.KeepAlive(this) at the end of each callback keeps the instance reachable until the native
/// call has returned.
/// </summary>
internal class WpfCallbackRALMETIA : IWpfCallback
{
	/// <summary>
	/// Target of every message; set once in the constructor and never checked, so the handle must
	/// stay valid while callbacks can arrive.
	/// </summary>
	private unsafe HWND__* parent_;

	public unsafe WpfCallbackRALMETIA(HWND__* parent)
	{
		parent_ = parent;
	}
	public unsafe virtual void OnFilePaneAddButton(MenuItemOperation operation, DownloadList list)
	{
		CloudDownloadListRALMETIA* ptr;
		// Reserves 40 bytes of native memory for the list object, then constructs it in place; if
		// the constructor throws, the raw block is deleted before rethrowing so no half-built
		// object is left behind.
		CloudDownloadListRALMETIA* ptr2 = (CloudDownloadListRALMETIA*)(void*)MyImportMethods.@new(40uL);
		try
		{
			ptr = ((ptr2 == null) ? null : MyImportMethods.ConstructCloudDownloadList(ptr2));
		}
		catch
		{
			MyImportMethods.delete(ptr2);
			throw;
		}
		MyImportMethods.FillCloudDownloadList(ptr, list);
		// wParam carries the operation in its high word and command 9943 in its low word, e.g.
		// operation 2 gives (2 << 16) | 9943 = 141015; lParam is the address of the filled list,
		// and this method keeps no reference to it after the send.
		MyImportMethods.SendMessage(parent_, 273u, (uint)((int)(ushort)operation << 16) | 9943u, (long)ptr);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnFilePaneMaximizeButton([MarshalAs(UnmanagedType.U1)] bool expand)
	{
		// lParam is 1 to expand and 0 otherwise; the other single-flag callbacks below use the
		// same 0/1 convention.
		MyImportMethods.SendMessage(parent_, 273u, 9942uL, expand ? 1 : 0);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnFilePaneDivideWidth([MarshalAs(UnmanagedType.U1)] bool divide)
	{
		MyImportMethods.SendMessage(parent_, 273u, 9946uL, divide ? 1 : 0);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnFilePaneSelectionChanged(int selectedItemsCount)
	{
		// The raw count goes through as lParam, so the host sees 0 when nothing is selected.
		MyImportMethods.SendMessage(parent_, 273u, 9954uL, selectedItemsCount);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnActionButtonStateChange(ActionPaneButtonID id, [MarshalAs(UnmanagedType.U1)] bool state)
	{
		// The high word of lParam holds the button id and the low word holds the state as 0 or 1;
		// e.g. id 5 with state true gives 0x50001.
		MyImportMethods.SendMessage(parent_, 273u, 9971uL, (uint)((int)(ushort)id << 16) | (uint)((state ? 1 : 0) & 0xFFFF));
		GC.KeepAlive(this);
	}

	public unsafe virtual void PreviewHandlerPath(PreviewData previewData)
	{
		// A null preview is still sent, with lParam 0, rather than skipped.
		if (previewData == null)
		{
			MyImportMethods.SendMessage(parent_, 273u, 9896uL, 0L);
		}
		else
		{
			// The managed object is copied into an unmanaged block sized by its marshalled layout.
			// The block is destroyed and freed as soon as SendMessage returns, so the host must
			// copy anything it needs from lParam during the call.
			IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf<PreviewData>(previewData));
			Marshal.StructureToPtr((object)previewData, intPtr, false);
			MyImportMethods.SendMessage(parent_, 273u, 9896uL, (long)intPtr.ToPointer());
			// DestroyStructure releases memory the marshaller allocated for fields such as
			// strings; it must run before FreeHGlobal, or those field allocations would be lost
			// with the block.
			Marshal.DestroyStructure(intPtr, ((object)previewData).GetType());
			Marshal.FreeHGlobal(intPtr);
		}
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnPreparePreviewFullData()
	{
		MyImportMethods.SendMessage(parent_, 273u, 12096uL, 0L);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnSavePreviewChanges(PreviewSaveData saveData)
	{
		// Unlike PreviewHandlerPath, a null save request sends nothing at all.
		if (saveData != null)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf<PreviewSaveData>(saveData));
			Marshal.StructureToPtr((object)saveData, intPtr, false);
			MyImportMethods.SendMessage(parent_, 273u, 12095uL, (long)intPtr.ToPointer());
			Marshal.DestroyStructure(intPtr, ((object)saveData).GetType());
			Marshal.FreeHGlobal(intPtr);
		}
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnIgnorePreviewChanges()
	{
		MyImportMethods.SendMessage(parent_, 273u, 12093uL, 0L);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnActionPaneOpen()
	{
		MyImportMethods.SendMessage(parent_, 273u, 12094uL, 0L);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnActionButtonClick(ActionPaneButtonID id)
	{
		// Sends exactly the same message as OnOptionButtonClick, with the id in the high word of
		// lParam and 0 in the low word; only this method discards the reply.
		MyImportMethods.SendMessage(parent_, 273u, 9973uL, (uint)((int)(ushort)id << 16));
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe virtual bool OnOptionButtonClick(ActionPaneButtonID id)
	{
		long num = MyImportMethods.SendMessage(parent_, 273u, 9973uL, (uint)((int)(ushort)id << 16));
		GC.KeepAlive(this);
		// Only a reply of exactly 1 counts as true; 0 or any other value gives false.
		return num == 1;
	}

	public unsafe virtual void OnActionEncryptionMethodChange(ActionPaneButtonID id, int state)
	{
		// state is masked to its low 16 bits, so e.g. state 0x10002 arrives as 2 beside the id.
		MyImportMethods.SendMessage(parent_, 273u, 9973uL, (uint)((int)(ushort)id << 16) | (uint)(state & 0xFFFF));
		GC.KeepAlive(this);
	}

	public unsafe virtual int OnActionEncryptionMethodEnable()
	{
		// The host's 64-bit reply is truncated to int.
		int result = (int)MyImportMethods.SendMessage(parent_, 273u, 9938uL, 0L);
		GC.KeepAlive(this);
		return result;
	}

	public unsafe virtual void OnPaneTabStops(int wparam, int lparam)
	{
		// Both values pass through as wParam and lParam with no command id added; negative values
		// take their 32-bit unsigned form, e.g. -1 arrives as 0xFFFFFFFF rather than being
		// sign-extended.
		MyImportMethods.SendMessage(parent_, 273u, (uint)wparam, (uint)lparam);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnPaneGetOrientation()
	{
		MyImportMethods.SendMessage(parent_, 273u, 9924uL, 0L);
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe virtual bool OnCreateDownloadList()
	{
		bool result = MyImportMethods.SendMessage(parent_, 273u, 9956uL, 0L) == 1;
		GC.KeepAlive(this);
		return result;
	}

	public unsafe virtual void OnPaneUpdateRibbonCloudStates()
	{
		MyImportMethods.SendMessage(parent_, 273u, 9923uL, 0L);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnPaneUpdateRibbonSMStates()
	{
		MyImportMethods.SendMessage(parent_, 273u, 9960uL, 0L);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnPaneUpdateRibbonIMStates()
	{
		MyImportMethods.SendMessage(parent_, 273u, 9961uL, 0L);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnSetContextView([MarshalAs(UnmanagedType.U1)] bool isExpand, [MarshalAs(UnmanagedType.U1)] bool disableManageFilePanel)
	{
		// The high word carries disableManageFilePanel and the low word carries isExpand, each as
		// 0 or 1; both true gives 0x10001, and only isExpand gives 1.
		MyImportMethods.SendMessage(parent_, 273u, 9978uL, (uint)((int)(ushort)(disableManageFilePanel ? 1 : 0) << 16) | (uint)((isExpand ? 1 : 0) & 0xFFFF));
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe virtual bool OnPaneCheckNotificationRestrictions(int lparam)
	{
		// lparam goes through as an unsigned 32-bit value; the check passes only when the host
		// replies exactly 1.
		bool result = MyImportMethods.SendMessage(parent_, 273u, 9969uL, (uint)lparam) == 1;
		GC.KeepAlive(this);
		return result;
	}

	public unsafe virtual void OnActionConvertFilePaneDownloadList(DownloadList list, IntPtr lparam)
	{
		// Sends no message: the caller passes the address of an already constructed native list in
		// lparam, and the managed list is copied straight into it.
		MyImportMethods.FillCloudDownloadList((CloudDownloadListRALMETIA*)lparam.ToPointer(), list);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnActionLockQuavoTor([MarshalAs(UnmanagedType.U1)] bool isLock)
	{
		MyImportMethods.SendMessage(parent_, 273u, 9966uL, isLock ? 1 : 0);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnActionGetNoftification()
	{
		MyImportMethods.SendMessage(parent_, 273u, 9898uL, 0L);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnUndoExecute([MarshalAs(UnmanagedType.U1)] bool canUndo)
	{
		MyImportMethods.SendMessage(parent_, 273u, 12002uL, canUndo ? 1 : 0);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnActionPreviewButton([MarshalAs(UnmanagedType.U1)] bool expand)
	{
		MyImportMethods.SendMessage(parent_, 273u, 12098uL, expand ? 1 : 0);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnFilePaneSortColumnExecute(int sortColumn)
	{
		MyImportMethods.SendMessage(parent_, 273u, 12017uL, sortColumn);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnFilePaneSetViewExecute(int viewProperty)
	{
		MyImportMethods.SendMessage(parent_, 273u, 12036uL, viewProperty);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnFilePaneSortAscendingExecute()
	{
		// Ascending and descending share command 12019 and differ only in lParam, 1 for ascending
		// and 0 for descending.
		MyImportMethods.SendMessage(parent_, 273u, 12019uL, 1L);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnFilePaneSortyDescendingExecute()
	{
		MyImportMethods.SendMessage(parent_, 273u, 12019uL, 0L);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnFilePaneTransform(int spid)
	{
		// Only spid values 42 and 3 reach the host, and any other value is dropped silently. spid
		// rides in the high word of wParam, e.g. 3 gives (3 << 16) | 12042 = 208650.
		if (spid == 42 || spid == 3)
		{
			MyImportMethods.SendMessage(parent_, 273u, (uint)((int)(ushort)spid << 16) | 12042u, 0L);
		}
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe virtual bool ValidateQuavoTorVersionForPreview()
	{
		// true only when the host replies exactly 1.
		bool result = MyImportMethods.SendMessage(parent_, 273u, 12091uL, 0L) == 1;
		GC.KeepAlive(this);
		return result;
	}

	public unsafe virtual void SetScrollbarShowOrHidden([MarshalAs(UnmanagedType.U1)] bool isShow)
	{
		MyImportMethods.SendMessage(parent_, 273u, 12089uL, (uint)(isShow ? 1 : 0));
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnActionPanePreviewSelectChange([MarshalAs(UnmanagedType.U1)] bool next)
	{
		// Posted rather than sent, so this returns before the host handles it; lParam is a plain
		// flag, so no memory has to stay alive for the queued message.
		MyImportMethods.PostMessageW(parent_, 273u, 12039uL, next ? 1 : 0);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnFilePaneMoreFMOptions()
	{
		MyImportMethods.SendMessage(parent_, 273u, 12043uL, 0L);
		GC.KeepAlive(this);
	}

	public unsafe virtual void OnZipAndShareExecute()
	{
		MyImportMethods.SendMessage(parent_, 273u, 12100uL, 0L);
		GC.KeepAlive(this);
	}
}

internal partial class WpfNotificationManager : CloudStoragePickerPaneUI.WPFUI.IWpfNotificationManager, IDisposable
{
    /// <summary>
    /// Window that receives the error and success messages; set only in the constructor.
    /// </summary>
    private unsafe HWND__ *_parent;

    /// <summary>
    /// Starts null and is replaced by every SetOwner call, including one with a null handle.
    /// </summary>
    private unsafe HWND__ *_owner;

    /// <summary>
    /// Number of social-media providers that enumeration and lookup treat as valid; any index at or
    /// beyond it is rejected.
    /// </summary>
    private int _numberOfSMProvider;

    private int _numberOfIMProvider;

    /// <summary>
    /// Provider addresses are stored as long values and cast back to native pointers on lookup;
    /// ReleaseProviders clears them.
    /// </summary>
    private readonly List<long> _SMProviders;

    private readonly List<long> _IMProviders;

    /// <summary>
    /// Group chosen by the last Catch call; EnumProvider and provider lookup act only on this
    /// group.
    /// </summary>
    private NotificationProviderType _catchNotificationType;

    /// <summary>
    /// Current enumeration position; after EnumProvidersReset it is -1, so the first EnumProvider
    /// step lands on 0.
    /// </summary>
    private int _selectedIndex;

    private int _savedSelectedIndex;

    private bool _needshareurl;

    /// <summary>
    /// Starts false; while it is true, NeedSmartShare reports false whatever IsSupportSmartShare
    /// would return.
    /// </summary>
    private bool _skipSmartShare;

    private string _singlefiletempfolder;

    private string _singlefilefullpath;

    private string _filename;

    private string _uri;

    private string _message;

    private unsafe HINSTANCE__ *_hinstAddrBook;

    /// <summary>
    /// Native address-book pointer; once it holds a non-null value, later SetWzAddrBook calls leave
    /// it unchanged.
    /// </summary>
    private unsafe void *_wzAddrBook;

    [return: MarshalAs(UnmanagedType.U1)]
    private bool NeedSmartShare()
    {
        int num;
        // IsSupportSmartShare is evaluated only when _skipSmartShare is false, because &&
        // short-circuits.
        if (!_skipSmartShare && IsSupportSmartShare())
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        return (byte)num != 0;
    }

    public unsafe WpfNotificationManager(HWND__ *parent, IWzNotificationSvcProvider **pisp, uint pNum)
    {
        // Every field gets a known start value before SetProviders runs, so that call starts from
        // empty lists, zero counts and zeroed API addresses.
        _parent = parent;
        _owner = null;
        _numberOfSMProvider = 0;
        _numberOfIMProvider = 0;
        _SMProviders = new List<long>();
        _IMProviders = new List<long>();
        _skipSmartShare = false;
        _hinstAddrBook = null;
        _wzAddrBook = null;
        _getIMContactsList = 0L;
        _iMIsAuthorizedApi = 0L;
        _iMIsAccountValidApi = 0L;
        _iMLoginApi = 0L;
        IntPtr intPtr = new IntPtr((void*)pisp);
        SetProviders(intPtr, (int)pNum);
        GC.KeepAlive(this);
    }

    private unsafe void ReleaseProviders()
    {
        // Lists and counts are cleared together, so IsEnable, EnumProvider and lookups all see no
        // providers afterwards; the stored API addresses are zeroed as well.
        _SMProviders.Clear();
        _IMProviders.Clear();
        _numberOfSMProvider = 0;
        _numberOfIMProvider = 0;
        _getIMContactsList = 0L;
        _iMIsAuthorizedApi = 0L;
        _iMIsAccountValidApi = 0L;
        _iMLoginApi = 0L;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsEnable()
    {
        int num;
        // true when at least one group has a provider; e.g. 0 social-media and 2 IM providers
        // still enables the manager.
        if (_numberOfSMProvider <= 0 && _numberOfIMProvider <= 0)
        {
            num = 0;
        }
        else
        {
            num = 1;
        }
        return (byte)num != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool CatchSocialMediaProviders()
    {
        // Switches the active group even when it is empty, in which case false is returned. The
        // enumeration index is left as it was, so EnumProvidersReset must follow before stepping.
        _catchNotificationType = NotificationProviderType.WzNotificationProviderType_SocialMedia;
        return _numberOfSMProvider > 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool CatchIMProviders()
    {
        _catchNotificationType = NotificationProviderType.WzNotificationProviderType_InstantMessaging;
        return _numberOfIMProvider > 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool EnumProvidersReset()
    {
        // Both indexes go to -1, so the next EnumProvider moves to element 0.
        _selectedIndex = -1;
        _savedSelectedIndex = -1;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool EnumProvider()
    {
        int num;
        int num2;
        // Advances first and then tests. With 2 providers after a reset, the calls return true
        // (index 0), true (index 1), then false (index 2), leaving the index past the end. If no
        // group matches, the index is not moved and false is returned.
        if (_catchNotificationType == NotificationProviderType.WzNotificationProviderType_SocialMedia)
        {
            num2 = _selectedIndex + 1;
            _selectedIndex = num2;
            return num2 < _numberOfSMProvider;
        }
        if (_catchNotificationType == NotificationProviderType.WzNotificationProviderType_InstantMessaging)
        {
            num = _selectedIndex + 1;
            _selectedIndex = num;
            return num < _numberOfIMProvider;
        }
        return false;
    }

    public unsafe virtual void SetupShareErrorInfo()
    {
        // The current provider's address is sent as lParam; an out-of-range index sends 0, such as
        // -1 before the first step or the past-the-end value after enumeration ends.
        long selectedproviderFromList = (long)GetSelectedproviderFromList(_selectedIndex);
        MyImportMethods.SendMessage(_parent, 273u, 9962uL, selectedproviderFromList);
        GC.KeepAlive(this);
    }

    public unsafe virtual void ShareSucess()
    {
        // The active group's value goes in the high word of wParam beside command 9963; lParam is
        // 0.
        MyImportMethods.SendMessage(_parent, 273u, (uint)((ushort)_catchNotificationType << 16) | 9963u, 0L);
        GC.KeepAlive(this);
    }

    public unsafe virtual string GetTempFolderPath()
    {
        // Not set by the constructor, so this is null until something assigns the field.
        return _singlefiletempfolder;
    }

    public unsafe virtual void SetWzAddrBook(IntPtr wzAddrBook)
    {
        // Only the first non-null address sticks; a zero IntPtr leaves the field null, so a later
        // call can still set it.
        if (_wzAddrBook == null)
        {
            _wzAddrBook = wzAddrBook.ToPointer();
        }
        GC.KeepAlive(this);
    }

    public unsafe virtual void SetOwner(IntPtr owner)
    {
        _owner = (HWND__ *)((void*)owner);
        GC.KeepAlive(this);
    }

    private unsafe IWzNotificationSvcProvider *GetSelectedproviderFromList(int index)
    {
        // The index must lie inside the active group's count. The bound is the count field, not
        // the list length, so the two must be kept in step.
        if (_catchNotificationType == NotificationProviderType.WzNotificationProviderType_SocialMedia && index > -1 && index < _numberOfSMProvider)
        {
            long result = _SMProviders[index];
            GC.KeepAlive(this);
            return (IWzNotificationSvcProvider *)((void*)result);
        }
        if (_catchNotificationType == NotificationProviderType.WzNotificationProviderType_InstantMessaging && index > -1 && index < _numberOfIMProvider)
        {
            long result2 = _IMProviders[index];
            GC.KeepAlive(this);
            return (IWzNotificationSvcProvider *)((void*)result2);
        }
        GC.KeepAlive(this);
        return null;
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Only a disposing call releases the provider data; when disposing is false nothing is
        // done.
        if (disposing)
        {
            ReleaseProviders();
        }
    }

    public void Dispose()
    {
        // Releases provider data and then suppresses finalization; a second Dispose just clears
        // lists that are already empty.
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}

internal partial class WpfNotificationManagerRALMETIA : IWpfNotificationManager
{
	/// <summary>
	/// Same enumeration model as WpfNotificationManager, but with no owner, address-book or
	/// smart-share state and no Dispose.
	/// </summary>
	private unsafe HWND__* _parent;

	private int _numberOfSMProvider;

	private int _numberOfIMProvider;

	/// <summary>
	/// Created by the field initializer, which runs before the constructor body, so SetProviders
	/// can already add to it.
	/// </summary>
	private readonly List<long> _SMProviders = new List<long>();

	private readonly List<long> _IMProviders = new List<long>();

	private NotificationProviderType _catchNotificationType;

	private int _selectedIndex;

	private int _savedSelectedIndex;

	private bool _needshareurl;

	private string _singlefiletempfolder;

	private string _singlefilefullpath;

	private string _filename;

	private string _uri;

	private string _message;

	public unsafe WpfNotificationManagerRALMETIA(HWND__* parent, IWzNotificationSvcProvider** pisp, uint pNum)
	{
		_parent = parent;
		// Counts are zeroed before SetProviders runs.
		_numberOfSMProvider = 0;
		_numberOfIMProvider = 0;
		IntPtr intPtr = new IntPtr((void*)pisp);
		SetProviders(intPtr, (int)pNum);
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool IsEnable()
	{
		int num;
		if (_numberOfSMProvider <= 0 && _numberOfIMProvider <= 0)
		{
			num = 0;
		}
		else
		{
			num = 1;
		}
		return (byte)num != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool CatchSocialMediaProviders()
	{
		// Switches the active group without touching the index, so a reset is still needed before
		// stepping.
		_catchNotificationType = NotificationProviderType.WzNotificationProviderType_SocialMedia;
		return _numberOfSMProvider > 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool CatchIMProviders()
	{
		_catchNotificationType = NotificationProviderType.WzNotificationProviderType_InstantMessaging;
		return _numberOfIMProvider > 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool EnumProvidersReset()
	{
		_selectedIndex = -1;
		_savedSelectedIndex = -1;
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool EnumProvider()
	{
		int num;
		int num2;
		if (_catchNotificationType == NotificationProviderType.WzNotificationProviderType_SocialMedia)
		{
			// Increments and then tests the bound, e.g. with 1 provider after a reset: true at
			// index 0, false at index 1.
			num2 = _selectedIndex + 1;
			_selectedIndex = num2;
			return num2 < _numberOfSMProvider;
		}
		if (_catchNotificationType == NotificationProviderType.WzNotificationProviderType_InstantMessaging)
		{
			num = _selectedIndex + 1;
			_selectedIndex = num;
			return num < _numberOfIMProvider;
		}
		return false;
	}

	public unsafe virtual void SetupShareErrorInfo()
	{
		// Sends 0 as lParam when the index lies outside the active group.
		long selectedproviderFromList = (long)GetSelectedproviderFromList(_selectedIndex);
		MyImportMethods.SendMessage(_parent, 273u, 9962uL, selectedproviderFromList);
		GC.KeepAlive(this);
	}

	public unsafe virtual void ShareSucess()
	{
		// The group goes in the high word of wParam and command 9963 in the low word, with lParam
		// 0.
		MyImportMethods.SendMessage(_parent, 273u, (uint)((int)(ushort)_catchNotificationType << 16) | 9963u, 0L);
		GC.KeepAlive(this);
	}

	public unsafe virtual string GetTempFolderPath()
	{
		return _singlefiletempfolder;
	}

	private unsafe IWzNotificationSvcProvider* GetSelectedproviderFromList(int index)
	{
		// The bound is the count field, so the count and the list must be kept in step.
		if (_catchNotificationType == NotificationProviderType.WzNotificationProviderType_SocialMedia && index > -1 && index < _numberOfSMProvider)
		{
			long result = _SMProviders[index];
			GC.KeepAlive(this);
			return (IWzNotificationSvcProvider*)(void*)result;
		}
		if (_catchNotificationType == NotificationProviderType.WzNotificationProviderType_InstantMessaging && index > -1 && index < _numberOfIMProvider)
		{
			long result2 = _IMProviders[index];
			GC.KeepAlive(this);
			return (IWzNotificationSvcProvider*)(void*)result2;
		}
		GC.KeepAlive(this);
		return null;
	}
}

internal partial class WpfNotificationManagerV215 : CloudStoragePicker.V215.WPFUI.IWpfNotificationManager, IDisposable
{
    private unsafe HWND__ *_parent;

    private int _numberOfSMProvider;

    private int _numberOfIMProvider;

    private readonly List<long> _SMProviders;

    private readonly List<long> _IMProviders;

    /// <summary>
    /// Typed with the DrateNex enum, as are the provider pointers returned from lookup.
    /// </summary>
    private DrateNex.NotificationProviderType _catchNotificationType;

    private int _selectedIndex;

    private int _savedSelectedIndex;

    private bool _needshareurl;

    private bool _skipSmartShare;

    private string _singlefiletempfolder;

    private string _singlefilefullpath;

    private string _filename;

    private string _uri;

    private string _message;

    private unsafe HINSTANCE__ *_hinstAddrBook;

    private unsafe void *_wzAddrBook;

    [return: MarshalAs(UnmanagedType.U1)]
    private bool NeedSmartShare()
    {
        int num;
        // IsSupportSmartShare runs only when _skipSmartShare is false.
        if (!_skipSmartShare && IsSupportSmartShare())
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        return (byte)num != 0;
    }

    public unsafe WpfNotificationManagerV215(HWND__ *parent, DrateNex.IWzNotificationSvcProvider **pisp, uint pNum)
    {
        // Fields are reset before SetProviders runs, as in WpfNotificationManager.
        _parent = parent;
        _numberOfSMProvider = 0;
        _numberOfIMProvider = 0;
        _SMProviders = new List<long>();
        _IMProviders = new List<long>();
        _skipSmartShare = false;
        _hinstAddrBook = null;
        _wzAddrBook = null;
        _getIMContactsList = 0L;
        _iMIsAuthorizedApi = 0L;
        _iMIsAccountValidApi = 0L;
        _iMLoginApi = 0L;
        IntPtr intPtr = new IntPtr((void*)pisp);
        SetProviders(intPtr, (int)pNum);
        GC.KeepAlive(this);
    }

    private unsafe void ReleaseProviders()
    {
        // Clears lists, counts and API addresses together so no provider stays reachable by index.
        _SMProviders.Clear();
        _IMProviders.Clear();
        _numberOfSMProvider = 0;
        _numberOfIMProvider = 0;
        _getIMContactsList = 0L;
        _iMIsAuthorizedApi = 0L;
        _iMIsAccountValidApi = 0L;
        _iMLoginApi = 0L;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsEnable()
    {
        int num;
        // true when either group has at least one provider.
        if (_numberOfSMProvider <= 0 && _numberOfIMProvider <= 0)
        {
            num = 0;
        }
        else
        {
            num = 1;
        }
        return (byte)num != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool CatchSocialMediaProviders()
    {
        // Group changes but the index does not, so call EnumProvidersReset next.
        _catchNotificationType = DrateNex.NotificationProviderType.WzNotificationProviderType_SocialMedia;
        return _numberOfSMProvider > 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool CatchIMProviders()
    {
        _catchNotificationType = DrateNex.NotificationProviderType.WzNotificationProviderType_InstantMessaging;
        return _numberOfIMProvider > 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool EnumProvidersReset()
    {
        _selectedIndex = -1;
        _savedSelectedIndex = -1;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool EnumProvider()
    {
        int num;
        int num2;
        if (_catchNotificationType == DrateNex.NotificationProviderType.WzNotificationProviderType_SocialMedia)
        {
            // Increments and then tests, e.g. 3 providers give true at 0, 1 and 2, then false at
            // 3.
            num2 = _selectedIndex + 1;
            _selectedIndex = num2;
            return num2 < _numberOfSMProvider;
        }
        if (_catchNotificationType == DrateNex.NotificationProviderType.WzNotificationProviderType_InstantMessaging)
        {
            num = _selectedIndex + 1;
            _selectedIndex = num;
            return num < _numberOfIMProvider;
        }
        return false;
    }

    public unsafe virtual void SetupShareErrorInfo()
    {
        // Sends 0 when the index is -1 or past the end.
        long selectedproviderFromList = (long)GetSelectedproviderFromList(_selectedIndex);
        MyImportMethods.SendMessage(_parent, 273u, 9962uL, selectedproviderFromList);
        GC.KeepAlive(this);
    }

    public unsafe virtual void ShareSucess()
    {
        // The active group sits in the high word of wParam, beside command 9963.
        MyImportMethods.SendMessage(_parent, 273u, (uint)((ushort)_catchNotificationType << 16) | 9963u, 0L);
        GC.KeepAlive(this);
    }

    public unsafe virtual string GetTempFolderPath()
    {
        return _singlefiletempfolder;
    }

    public unsafe virtual void SetWzAddrBook(IntPtr wzAddrBook)
    {
        // Keeps the first non-null address and ignores later ones.
        if (_wzAddrBook == null)
        {
            _wzAddrBook = wzAddrBook.ToPointer();
        }
        GC.KeepAlive(this);
    }

    private unsafe DrateNex.IWzNotificationSvcProvider *GetSelectedproviderFromList(int index)
    {
        // Rejects negative indexes and any index at or above the active group's count.
        if (_catchNotificationType == DrateNex.NotificationProviderType.WzNotificationProviderType_SocialMedia && index > -1 && index < _numberOfSMProvider)
        {
            long result = _SMProviders[index];
            GC.KeepAlive(this);
            return (DrateNex.IWzNotificationSvcProvider *)((void*)result);
        }
        if (_catchNotificationType == DrateNex.NotificationProviderType.WzNotificationProviderType_InstantMessaging && index > -1 && index < _numberOfIMProvider)
        {
            long result2 = _IMProviders[index];
            GC.KeepAlive(this);
            return (DrateNex.IWzNotificationSvcProvider *)((void*)result2);
        }
        GC.KeepAlive(this);
        return null;
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Provider data is released only on an explicit dispose.
        if (disposing)
        {
            ReleaseProviders();
        }
    }

    public void Dispose()
    {
        // Releases and then suppresses finalization; repeating the call is harmless because the
        // lists are already empty.
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}
