/*
 * Turns callbacks from the WPF picker UI into Win32 WM_COMMAND messages for a single parent window
 * handle given at construction. Most public methods put a command id in the low word of wParam and
 * their arguments in lParam through MAKEWPARAM and MAKELPARAM, then call SendMessageW.
 * SendMessageW blocks until the parent's window procedure has handled the message, so methods that
 * return a value read it from the reply. Two methods use PostMessageW instead and return before
 * the parent acts. Structures are marshaled into unmanaged memory that lives only for the duration
 * of the synchronous send, and each public method calls GC.KeepAlive(this) after its message.
 */
using System;
using System.Runtime.InteropServices;
using CloudStoragePicker.V225.WPFUI;

/// <summary>
/// Implements IWpfCallback by forwarding each callback to the parent window rather than handling it
/// in managed code.
/// </summary>
internal class WpfCallbackV225 : IWpfCallback
{
	/// <summary>
	/// The standard Win32 WM_COMMAND value; every message this class sends uses it, and the
	/// constants below tell the parent which action is meant.
	/// </summary>
	private const uint WM_COMMAND = 0x0111;

	/// <summary>
	/// Command ids placed in the low word of wParam, with the high word usually 0; the parent's
	/// handler dispatches on them, so each must match the value that window expects.
	/// </summary>
	private const int CLDPICKER_RIBBON_BUTTON_CMD_EXPAND = 9942;
	private const int CLDPICKER_RIBBON_BUTTON_CMD_CLOSE = 12052;
	private const int CLDPICKER_RIBBON_BUTTON_CMD_DIVIDEWIDTH = 9946;
	private const int CLDPICKER_RIBBON_BUTTON_CMD_UPDATERIBBONSTATE = 9954;
	private const int CLDPICKER_RIBBON_BUTTON_ACTIONBTNSTATE = 9971;
	private const int CLDPICKER_CMD_PREVIEWFILE = 9896;
	private const int CLDPICKER_CMD_PREPAREFULLPREVIEWDATA = 12096;
	private const int CLDPICKER_CMD_SAVEPREVIEWCHANGES = 12095;
	private const int CLDPICKER_CMD_SAVEPREVIEWIGNORE = 12093;
	private const int CLDPICKER_CMD_ACTIONPANEOPEN = 12094;
	private const int CLDPICKER_RIBBON_BUTTON_ACTIONBTNCLICK = 9973;
	private const int CLDPICKER_RIBBON_BUTTON_ENCRYPTMETHODCHANGE = 9973;
	private const int CLDPICKER_RIBBON_BUTTON_ENCRYPTMETHODENABLE = 9938;
	private const int CLDPICKER_RIBBON_BUTTON_CMD_ORIENTATION = 9924;
	private const int CLDPICKER_RIBBON_BUTTON_CREATE_DOWNLOAD_LIST = 9956;
	private const int CLDPICKER_RIBBON_BUTTON_CLOUDBTNSTATE = 9923;
	private const int CLDPICKER_RIBBON_BUTTON_SENDMAILSTATE = 9960;
	private const int CLDPICKER_RIBBON_BUTTON_INSTANTMSGSTATE = 9961;
	private const int CLDPICKER_CMD_SETCONTEXTVIEW = 9978;
	private const int KP_OPTION_NO_NAG_SCREENS = 9969;
	private const int CLDPICKER_RIBBON_BUTTON_LOCKZIPFILE = 9966;
	private const int CLDPICKER_CMD_INFOBARNFICATION = 9898;
	private const int CLDPICKER_CMD_ACTIONPANEHIDE = 12108;
	private const int CLDPICKER_RIBBON_BUTTON_UNDOZIP = 12002;
	private const int CLDPICKER_RIBBON_BUTTON_PREVIEW = 12098;
	private const int CLDPICKER_RIBBON_BUTTON_PREVIEWEXPAND = 12110;
	private const int CLDPICKER_CMD_SORTEXECUTE = 12017;
	private const int CLDPICKER_CMD_VIEWPROPERTIESEXECUTE = 12036;
	private const int CLDPICKER_CMD_SORTORDEREXECUTE = 12019;
	private const int CLDPICKER_CMD_TRANSFORM = 12042;
	private const int CLDPICKER_CMD_WINZIPVERSIONWARNING = 12091;
	private const int CLDPICKER_RIBBON_BUTTON_HIDESHOWSCROLL = 12089;
	private const int CLDPICKER_CMD_COMMAND_PREVIEWNAV = 12039;
	private const int CLDPICKER_RIBBON_BUTTON_FILE_MANGMENT_OPTIONS = 12043;
	private const int CLDPICKER_CMD_ZIPANDSHAREEXECUTE = 12100;
	private const int CLDPICKER_CMD_SUPPORTCLOUDLINKMETHODS = 12101;
	private const int CLDPICKER_CMD_SUPPORTSHARECHARMS = 12107;
	private const int CLDPICKER_CMD_EMAILCLOUDLINK = 12102;
	private const int CLDPICKER_CMD_IMCLOUDLINK = 12103;
	private const int CLDPICKER_CMD_SOCIALMEDIACLOUDLINK = 12104;
	private const int CLDPICKER_CMD_WINCHARMSCLOUDLINK = 12106;
	private const int CLDPICKER_CMD_CLIPBOARDCLOUDLINK = 12105;
	private const int CLDPICKER_CMD_AUTODELETECONFIG = 12122;
	private const int CLDPICKER_RIBBON_BUTTON_ACCOUNTCHANGES = 12087;
	private const int CLDPICKER_RIBBON_BUTTON_REPLACEWITHZIPS = 12045;
	private const int CLDPICKER_MSG_ONMANAGESHAREDFILES = 12050;
	private const int CLDPICKER_CMD_TOGGLEUNZIPTOOPTION = 12140;
	private const int CLDPICKER_CMD_ACTIONOPENPANECREATEMENUS = 12083;
	private const int CLDPICKER_CMD_MOREMFOPTIONS = 12142;

	/// <summary>
	/// The handle receives every message this instance sends; it is stored as given, with no check,
	/// and never reassigned.
	/// </summary>
	public WpfCallbackV225(IntPtr parent)
	{
		parent_ = parent;
	}

	public virtual void OnFilePaneMaximizeButton(bool expand)
	{
		// lParam is 1 to expand and 0 otherwise; the same bool-to-0/1 mapping is used by every
		// bool-taking method below.
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_CMD_EXPAND, 0), expand ? 1 : 0);
		// Keeps this instance reachable until the native call has returned, so the runtime cannot
		// treat it as collectable while SendMessageW runs.
		GC.KeepAlive(this);
	}

	public virtual void OnFilePaneHideButton()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_CMD_CLOSE, 0), 0);
		GC.KeepAlive(this);
	}

	public virtual void OnFilePaneDivideWidth(bool divide)
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_CMD_DIVIDEWIDTH, 0), divide ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual void OnFilePaneSelectionChanged(int selectedItemsCount)
	{
		// The selection count travels unchanged in lParam; a count of 0 still sends a message.
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_CMD_UPDATERIBBONSTATE, 0), selectedItemsCount);
		GC.KeepAlive(this);
	}
	
	public virtual void OnActionButtonStateChange(ActionPaneButtonID id, bool state)
	{
		// State goes in the low word and the button id in the high word: state true with an id
		// whose value is 3 gives lParam 0x00030001. Id values above 0xFFFF lose their upper bits.
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_ACTIONBTNSTATE, 0), MAKELPARAM(state ? 1 : 0, (int)id));
		GC.KeepAlive(this);
	}

	public virtual void PreviewHandlerPath(PreviewData previewData)
	{
		// A null preview is still sent, and the parent receives lParam 0 in place of a structure
		// address.
		if ( previewData == null )
		{
			SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_PREVIEWFILE, 0), 0);
		}
		else
		{
			// The block is sized by Marshal.SizeOf, so PreviewData must be a type with a
			// marshalable layout, or this call throws ArgumentException.
			IntPtr nativeStruct = Marshal.AllocHGlobal(Marshal.SizeOf(previewData));
			// fDeleteOld is false because the freshly allocated block holds no earlier structure
			// whose embedded allocations could be released.
			Marshal.StructureToPtr(previewData, nativeStruct, false);
			// The block's address becomes lParam; the parent reads the structure through it.
			long arg = nativeStruct.ToInt64();
			// SendMessageW returns only after the parent has handled the message, which is why the
			// block can be released on the next lines; anything the parent wants to keep must be
			// copied before it returns.
			SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_PREVIEWFILE, 0), arg);
			// DestroyStructure releases what StructureToPtr allocated for fields such as strings,
			// and it must run before FreeHGlobal because it reads the block.
			Marshal.DestroyStructure(nativeStruct, previewData.GetType());
			Marshal.FreeHGlobal(nativeStruct);
		}
		GC.KeepAlive(this);
	}

	public virtual void OnPreparePreviewFullData()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_PREPAREFULLPREVIEWDATA, 0), 0);
		GC.KeepAlive(this);
	}

	public virtual void OnSavePreviewChanges(PreviewSaveData saveData)
	{
		// A null saveData sends no message at all, unlike PreviewHandlerPath.
		if ( saveData != null )
		{
			IntPtr nativeStruct = Marshal.AllocHGlobal(Marshal.SizeOf(saveData));
			Marshal.StructureToPtr(saveData, nativeStruct, false);
			long arg = nativeStruct.ToInt64();
			// Same marshal, send, release sequence as PreviewHandlerPath.
			SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_SAVEPREVIEWCHANGES, 0), arg);
			Marshal.DestroyStructure(nativeStruct, saveData.GetType());
			Marshal.FreeHGlobal(nativeStruct);	
		}
		GC.KeepAlive(this);
	}

	public virtual void OnIgnorePreviewChanges()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_SAVEPREVIEWIGNORE, 0), 0);
		GC.KeepAlive(this);
	}

	public virtual void OnActionPaneOpen()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_ACTIONPANEOPEN, 0), 0);
		GC.KeepAlive(this);
	}

	public virtual void OnActionButtonClick(ActionPaneButtonID id)
	{
		// The button id goes in the high word with a low word of 0; the reply is ignored here,
		// while OnOptionButtonClick sends the same message and reads it.
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_ACTIONBTNCLICK, 0), MAKELPARAM(0, (int)id));
		GC.KeepAlive(this);
	}

	public virtual bool OnOptionButtonClick(ActionPaneButtonID id)
	{
		// True only when the parent returns exactly 1; a reply of 0, 2 or any other value gives
		// false.
		bool bresult = SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_ACTIONBTNCLICK, 0), MAKELPARAM(0, (int)id)).ToInt64() == 1;
		GC.KeepAlive(this);
		return bresult;
	}

	public virtual void OnActionEncryptionMethodChange(ActionPaneButtonID id, int state)
	{
		// Packs like OnActionButtonStateChange, but the low word carries the state integer cut to
		// 16 bits: a state of 0x10002 arrives as 2.
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_ENCRYPTMETHODCHANGE, 0), MAKELPARAM(state, (int)id));
		GC.KeepAlive(this);
	}

	public virtual int OnActionEncryptionMethodEnable()
	{
		// The reply is cast to int, so in a 64-bit process only its low 32 bits are kept.
		int bresult = (int)SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_ENCRYPTMETHODENABLE, 0), 0).ToInt64();
		GC.KeepAlive(this);
		return bresult;
	}

	/// <summary>
	/// Passes the caller's values through with no command id of its own, so wparam must already
	/// hold the id the parent expects.
	/// </summary>
	public virtual void OnPaneTabStops(int wparam, int lparam)
	{
		// Casting through uint keeps negative ints from sign-extending: -1 arrives as 0xFFFFFFFF
		// (4294967295), not as -1.
		SendMessage(parent_, WM_COMMAND, new IntPtr((long)(uint)wparam), (uint)lparam);
		GC.KeepAlive(this);
	}

	public virtual void OnPaneGetOrientation()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_CMD_ORIENTATION, 0), 0);
		GC.KeepAlive(this);
	}

	public virtual bool OnCreateDownloadList()
	{
		// True only for a reply of 1.
		bool panerefresh = SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_CREATE_DOWNLOAD_LIST, 0), 0).ToInt64() == 1;
		GC.KeepAlive(this);
		return panerefresh;
	}

	public virtual void OnPaneUpdateRibbonCloudStates()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_CLOUDBTNSTATE, 0), 0);
		GC.KeepAlive(this);
	}

	public virtual void OnPaneUpdateRibbonSMStates()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_SENDMAILSTATE, 0), 0);
		GC.KeepAlive(this);
	}

	public virtual void OnPaneUpdateRibbonIMStates()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_INSTANTMSGSTATE, 0), 0);
		GC.KeepAlive(this);
	}

	public virtual void OnSetContextView(bool isExpand, bool disableManageFilePanel)
	{
		// Low word is 1 when expanding, high word is 1 when the manage-file panel is to be
		// disabled; both true gives 0x00010001.
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_SETCONTEXTVIEW, 0), MAKELPARAM((isExpand ? 1 : 0), (disableManageFilePanel ? 1 : 0)));
		GC.KeepAlive(this);
	}

	public virtual bool OnPaneCheckNotificationRestrictions(int lparam)
	{
		// lparam is cast through uint as in OnPaneTabStops; the result is true only for a reply of
		// 1.
		bool panerefresh = SendMessage(parent_, WM_COMMAND, MAKEWPARAM(KP_OPTION_NO_NAG_SCREENS, 0), (uint)lparam).ToInt64() == 1;
		GC.KeepAlive(this);
		return panerefresh;
	}

	public virtual void OnActionLockQuavoTor(bool isLock)
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_LOCKZIPFILE, 0), isLock ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual void OnActionGetNoftification()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_INFOBARNFICATION, 0), 0);
		GC.KeepAlive(this);
	}

	public virtual void OnActionPaneHideButton()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_ACTIONPANEHIDE, 0), 0);
		GC.KeepAlive(this);
	}

	public virtual void OnUndoExecute( bool canUndo )
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_UNDOZIP, 0), canUndo ? 1 : 0);
		GC.KeepAlive(this);
	}

	// Picker preview related
	public virtual void OnActionPreviewButton(bool expand)
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_PREVIEW, 0), expand ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual void OnExpandPreviewButton(bool expand)
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_PREVIEWEXPAND, 0), expand ? 1 : 0);
		GC.KeepAlive(this);
	}

	// Main pane actions
	public virtual void OnFilePaneSortColumnExecute(int sortColumn)
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_SORTEXECUTE, 0), sortColumn);
		GC.KeepAlive(this);
	}

	public virtual void OnFilePaneSetViewExecute(int viewProperty)
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_VIEWPROPERTIESEXECUTE, 0), viewProperty);
		GC.KeepAlive(this);
	}

	public virtual void OnFilePaneSortAscendingExecute()
	{
		// Ascending and descending share one command; lParam 1 means ascending and 0 means
		// descending.
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_SORTORDEREXECUTE, 0), 1);
		GC.KeepAlive(this);
	}

	public virtual void OnFilePaneSortyDescendingExecute()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_SORTORDEREXECUTE, 0), 0);
		GC.KeepAlive(this);
	}

	public virtual void OnFilePaneTransform(int spid)
	{
		// Only these four ids send a message, each with spid in the high word of wParam; any other
		// value sends nothing. If spid were 5, wParam would be 0x00052F0A, with 12042 (0x2F0A) in
		// the low word.
		if( spid == (int)ActionPaneButtonID.RESTORE_ORIGINAL)
			SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_TRANSFORM, spid), 0);
		else if( spid == (int)ActionPaneButtonID.ISOLATION_MODE)
			SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_TRANSFORM, spid), 0);
		else if( spid == (int)ActionPaneButtonID.PAPERLESS_REVIEW)
			SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_TRANSFORM, spid), 0);
		else if( spid == (int)ActionPaneButtonID.PAPERLESS_REVIEW2)
			SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_TRANSFORM, spid), 0);
		GC.KeepAlive(this);
	}


	public virtual bool ValidateQuavoTorVersionForPreview()
	{
		// True only for a reply of 1.
		bool bresult = SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_WINZIPVERSIONWARNING, 0), 0).ToInt64() == 1;
		GC.KeepAlive(this);
		return bresult;
	}

	public virtual void SetScrollbarShowOrHidden(bool isShow)
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_HIDESHOWSCROLL, 0), isShow? 1: 0);
		GC.KeepAlive(this);
	}

	public virtual void OnActionPanePreviewSelectChange(bool next)
	{
		// PostMessageW queues the message and returns at once, so the parent handles it later;
		// whether the post succeeded is discarded. Only an integer is passed, so nothing has to
		// outlive the call.
		PostMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_COMMAND_PREVIEWNAV, 0), next ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual void OnFilePaneMoreFMOptions()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_FILE_MANGMENT_OPTIONS, 0), 0);
		GC.KeepAlive(this);
	}

	public virtual void OnZipAndShareExecute()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_ZIPANDSHAREEXECUTE, 0), 0);
		GC.KeepAlive(this);
	}

	public virtual int CheckShareCloudLinkMethods()
	{
		// The reply is returned as an int, keeping its low 32 bits.
		int	supportCLM = (int)SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_SUPPORTCLOUDLINKMETHODS, 0), 0).ToInt64();
		GC.KeepAlive(this);
		return supportCLM;
	}
	
	public virtual bool CheckShareWindowsCharmsSupport() 
	{
		// The test is inverted compared with the methods above: true when the parent returns 0 and
		// false for any non-zero reply. IsScheduleDeletionSupport and ShowSharedFilesDialog use
		// the same rule.
		bool supportResult = SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_SUPPORTSHARECHARMS, 0), 0).ToInt64() == 0;
		GC.KeepAlive(this);
		return supportResult;
	}

	public virtual void ShareCloudLinkToEmail()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_EMAILCLOUDLINK, 0), 0);
		GC.KeepAlive(this);
	}

	public virtual void ShareCloudLinkToIM()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_IMCLOUDLINK, 0), 0);
		GC.KeepAlive(this);
	}

	public virtual void ShareCloudLinkToSM()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_SOCIALMEDIACLOUDLINK, 0), 0);
		GC.KeepAlive(this);
	}

	public virtual void ShareCloudLinkToWC()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_WINCHARMSCLOUDLINK, 0), 0);
		GC.KeepAlive(this);
	}

	public virtual void ShareCloudLinkToClipboard()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_CLIPBOARDCLOUDLINK, 0), 0);
		GC.KeepAlive(this);
	}
	
	public virtual bool IsScheduleDeletionSupport()
	{
		bool autoDeleteSupport = SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_AUTODELETECONFIG, 0), 0).ToInt64() == 0;
		GC.KeepAlive(this);
		return autoDeleteSupport;
	}

	public virtual void OnAccountChanges()
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_ACCOUNTCHANGES, 0), 0);
		GC.KeepAlive(this);
	}

	public virtual void ReplaceFilesWithZippedFiles(bool isReplaceZipsWithFileContent)
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_RIBBON_BUTTON_REPLACEWITHZIPS, 0), isReplaceZipsWithFileContent ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual bool ShowSharedFilesDialog()
	{
		bool showManageSharedFilesDialog = SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_MSG_ONMANAGESHAREDFILES, 0), 0).ToInt64() == 0;
		GC.KeepAlive(this);
		return showManageSharedFilesDialog;
	}
	
	public virtual void SetZipPaneUnzipToFolder(bool isShowUnzipToFolder)
	{
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_TOGGLEUNZIPTOOPTION, 0), isShowUnzipToFolder ? 1 : 0);
		GC.KeepAlive(this);
	}

	public virtual void ActionLoadComplete()
	{
		// Posted rather than sent, so this returns before the parent acts on the command.
		PostMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_ACTIONOPENPANECREATEMENUS, 0), 0);
		GC.KeepAlive(this);
	}
	
	public virtual void SetManageFilesOptions(int opts)
	{
		// opts goes into lParam unchanged; a negative value arrives sign-extended, unlike the uint
		// casts in OnPaneTabStops.
		SendMessage(parent_, WM_COMMAND, MAKEWPARAM(CLDPICKER_CMD_MOREMFOPTIONS, 0), opts);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Builds wParam from the same 32-bit packing as MAKELPARAM. In a 32-bit process, new
	/// IntPtr(long) throws OverflowException for values above int.MaxValue, which means a high word
	/// of 0x8000 or more.
	/// </summary>
	private static IntPtr MAKEWPARAM(int low, int high)
	{
		return new IntPtr(MAKELPARAM(low, high));
	}

	private static long MAKELPARAM(int low, int high)
	{
		// Each half is cut to 16 bits before packing: MAKELPARAM(1, 5) = (5 << 16) | 1 =
		// 0x00050001, MAKELPARAM(0x12345, 0) keeps only 0x2345, and a low of -1 becomes 0xFFFF.
		// The cast through uint makes the result a non-negative long, so a high word of 0xFFFF
		// yields 4294901760 rather than a negative number.
		return (long)(uint)(((ushort)high << 16) | (ushort)low);
	}

	private static IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, long lParam)
	{
		// Blocks until the target window procedure returns and hands back its result; lParam is
		// widened into a pointer-sized value.
		return NativeMethods.SendMessageW(hWnd, msg, wParam, new IntPtr(lParam));
	}

	private static bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, long lParam)
	{
		// Returns whether the message was queued; it does not wait for the message to be
		// processed.
		return NativeMethods.PostMessageW(hWnd, msg, wParam, new IntPtr(lParam));
	}

	/// <summary>
	/// P/Invoke declarations for the Unicode (W) forms of the user32 entry points. The messages
	/// sent here carry no text, so the character set does not change what is sent.
	/// </summary>
	private static class NativeMethods
	{
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr SendMessageW(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool PostMessageW(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
	}

	/// <summary>
	/// The target window handle shared by every method.
	/// </summary>
	private IntPtr parent_;
}
