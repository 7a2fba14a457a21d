/*
 * Declares the Win32 message entry points and the command identifiers that the callback layer
 * sends to its host window. Each identifier is a command code placed in the low word of a
 * WM_COMMAND wParam. The two SendMessage overloads differ only in whether lParam carries a plain
 * integer or the address of an unmanaged block. PostMessage queues the message and returns without
 * waiting for the window to handle it.
 */
using System;
using System.Runtime.InteropServices;

namespace MiveRa {
  internal static class NativeMethods {
    /// <summary>
    /// This is the standard Win32 WM_COMMAND message number. By the usual convention its wParam
    /// holds the command code in the low 16 bits and a notification code in the high 16 bits, which
    /// is how the callers pack it.
    /// </summary>
    public const uint WM_COMMAND = 0x0111;

    /// <summary>
    /// Every identifier here is below 65536 (the largest is 13111), so each fits in the 16-bit low
    /// word of wParam and leaves the high word free for an operation or transform code. Any new
    /// identifier must stay below 65536 or it will overlap that high word.
    /// </summary>
    public const uint CPVC_PREPARE_PREVIEW_HANDLE_DATA = 9896;
    public const uint CPVC_NOTIF_GET_NOTIFICATION = 9898;
    public const uint CPVC_RPANE_SET_CLOUD_COMMANDS = 9923;
    public const uint CPVC_GET_FILEPANE_ORIENTATION = 9924;
    public const uint CPVC_WPF_ACTION_PREPARE_ENCRYPTION = 9938;
    public const uint CPVC_FILEPANE_OPEN_BY_QUICK_ACCESS = 9941;
    public const uint CPVC_FILEPANE_MAX_BUT = 9942;
    public const uint CPVC_FILEPANE_ADD_BUT = 9943;
    public const uint CPVC_FILEPANE_DIVIDE_WIDTH = 9946;
    public const uint CPVC_FILEPANE_SELECTIONCHANGED = 9954;
    public const uint CPVC_CREATE_DOWNLOAD_LIST = 9956;
    public const uint CPVC_RPANE_SET_SM_COMMANDS = 9960;
    public const uint CPVC_RPANE_SET_IM_COMMANDS = 9961;
    public const uint CPVC_CLOUD_PANE_LOCK_QUAVOTOR = 9966;
    public const uint CPVC_PANE_CHECK_NOTIFICATION_RESTRICTIONS = 9969;
    public const uint CPVC_ACTIONPANE_BUTTONSTATE_CHANGED = 9971;
    public const uint CPVC_WPF_ACTION_BUTTON_CLICKED = 9973;
    public const uint CPVC_CLOUD_PANE_GET_CONTEXT_VIEW = 9978;
    public const uint CPVC_UNDO_EXECUTE = 12002;
    public const uint CPVC_FILE_PANE_SORT_COLUMN_EXECUTE = 12017;
    public const uint CPVC_FILE_PANE_SORT_ORDER_CHANGED_EXECUTE = 12019;
    public const uint CPVC_FILE_PANE_VIEW_CHANGED_EXECUTE = 12036;
    public const uint CPVC_FILE_PANE_PREVIEW_SELECT_CHANGED = 12039;
    public const uint CPVC_FILE_PANE_TRANSFORM = 12042;
    public const uint CPVC_APP_MORE_FENCE_MANAGER_OPTIONS = 12043;
    public const uint CPVC_REPLACE_FILES_WITH_ZIPPED_FILES = 12045;
    public const uint CPVC_SHOW_SHAREDFILES_DIALOG = 12050;
    public const uint CPVC_IS_SCHEDULE_DELETE_ENTRY_CAPABLE_ON_FILE = 12051;
    public const uint CPVC_FILEPANE_HIDE_BUT = 12052;
    public const uint CPVC_WPF_FILEPANE_LOAD_COMPLETE = 12082;
    public const uint CPVC_WPF_ACTIONPANE_LOAD_COMPLETE = 12083;
    public const uint CPVC_ON_ACCOUNT_CHANGE = 12087;
    public const uint CPVC_SCROLLBAR_SHOWORHIDDEN = 12089;
    public const uint CPVC_PREVIEW_VALIDATE_WINZIPVERSION = 12091;
    public const uint CPVC_ACTIONPANE_PREVIEW_IGNORE = 12093;
    public const uint CPVC_ACTIONPANE_PREPARE_FOR_OPEN = 12094;
    public const uint CPVC_PREPARE_PREVIEW_SAVECHANGES_DATA = 12095;
    public const uint CPVC_PREPARE_PREVIEW_FULL_DATA = 12096;
    public const uint CPVC_CLOUD_PANE_PREVIEW_EXPAND = 12098;
    public const uint CPVC_CLOUD_PANE_ZIP_AND_SHARE_EXECUTE = 12100;
    public const uint CPVC_CLOUD_PANE_CHECK_SHARE_METHODS = 12101;
    public const uint CPVC_CLOUD_PANE_EMAIL_CLOUDLINK = 12102;
    public const uint CPVC_CLOUD_PANE_IM_CLOUDLINK = 12103;
    public const uint CPVC_CLOUD_PANE_SM_CLOUDLINK = 12104;
    public const uint CPVC_CLOUD_PANE_CLIPBOARD_CLOUDLINK = 12105;
    public const uint CPVC_CLOUD_PANE_WC_CLOUDLINK = 12106;
    public const uint CPVC_CLOUD_PANE_CHECK_SHARE_WC_SUPPORT = 12107;
    public const uint CPVC_CLOUD_PANE_HIDE_BUT = 12108;
    public const uint CPVC_IS_MOVECOPY_ZIPFILE_CANCELED = 12109;
    public const uint CPVC_CLOUD_PANE_PREVIEW_COLLAPSE = 12110;
    public const uint CPVC_WPF_ACTIONPANE_LOAD_ALREADY = 12114;
    public const uint CPVC_WPF_ACTIONPANE_SHOW_PREVIEW_FILE = 12115;
    public const uint CPVC_CLOUD_PANE_ADD_SCHEDULETOBEDELETED_EXECUTE = 12120;
    public const uint CPVC_CLOUD_PANE_CHANGE_SCHEDULETOBEDELETED_EXECUTE = 12121;
    public const uint CPVC_IS_SCHEDULE_DELETE_ENTRY_CAPABLE = 12122;
    public const uint CPVC_REMOVE_SCHEDULE_DELETE_ENTRY = 12123;
    public const uint CPVC_UPDATE_SCHEDULE_DELETE_ENTRY = 12124;
    public const uint CPVC_CLOUD_PANE_SET_DELETION_SCHEDULE_FLAG = 12125;
    public const uint CPVC_WPF_ZIPPANE_UNZIPTOFOLDER = 12140;
    public const uint CPVC_CLOUD_PANE_MANAGE_FILES_OPTIONS = 12142;
    public const uint CPVC_BROWSE_PANE_SLIDHSHOW_BUTTON_PRESSED = 12144;
    public const uint CPVC_FILE_PANE_SETCOLUMNS_EXECUTE = 12146;
    public const uint CPVC_SEARCHOPTIONS = 12151;
    public const uint CPVC_FILE_PANE_SHAREWITH_WINDOWSCHARM_EXECUTE = 13108;
    public const uint CPVC_CLOUD_PANE_CREATE_QUAVOTOR_JOB_EXECUTE = 13109;
    public const uint CPVC_SEARCH_CURRENTFOLDER_CHANGED = 13110;
    public const uint CPVC_SEARCH_SUBFOLDERSELECTED_CHANGED = 13111;

    /// <summary>
    /// This overload is for callers whose lParam is a flag, count or packed bit field. SendMessage
    /// blocks until the target window's procedure has handled the message, and the window's result
    /// comes back as an int that callers compare with 0 or 1.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "SendMessageW")]
    public static extern int SendMessage(IntPtr hWnd, uint msg, uint wParam, int lParam);

    /// <summary>
    /// This overload is for callers that pass the address of an unmanaged block. Because the call
    /// is synchronous, the caller may free that block as soon as the call returns.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "SendMessageW")]
    public static extern int SendMessage(IntPtr hWnd, uint msg, uint wParam, IntPtr lParam);

    /// <summary>
    /// PostMessage only queues the message, and the bool reports whether queuing succeeded. The
    /// window handles the message later, so anything pointed to by lParam would have to outlive the
    /// call; the callers here pass only integers.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "PostMessageW")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool PostMessage(IntPtr hWnd, uint msg, uint wParam, int lParam);
  }
}
