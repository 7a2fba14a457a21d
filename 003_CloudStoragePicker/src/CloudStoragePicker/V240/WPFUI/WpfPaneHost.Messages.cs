/*
 * Dispatches the host's window messages to the shared context, the file pane, the action pane or
 * the page the chosen tab shows. It looks up that page's view model as a root page and as a folder
 * page before the switch, together with the folder page's context menu. Each lookup is null when
 * the page is of the other kind, so the null-conditional calls let a message for the wrong page do
 * nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;
using Res = CloudStoragePicker.Properties.Resources;

namespace CloudStoragePicker.V240.WPFUI
{
    /// <summary>
    /// The window messages the host sends to the panes' windows: the message number is the
    /// MessageId, wParam and lParam its arguments. A message that asks for a value gets it as the
    /// result; a file-pane message goes to the page the chosen tab shows (the root page or a folder
    /// page), and does nothing when that page has no such job. A message a pane has no code for
    /// goes on to the window's default handling.
    /// </summary>
    public sealed partial class WpfPaneHost
    {
        /// <summary>
        /// Matches the HwndSourceHook signature: handled starts true and only the default case
        /// clears it.
        /// </summary>
        private IntPtr OnMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            handled = true;
            // Many messages carry a single boolean in wParam, where any nonzero value means true.
            bool flag = wParam != IntPtr.Zero;
            var root = CurrentPage<FilePaneRootViewModel>();
            var cloud = CurrentPage<IFilePaneCloudViewModel>();
            // Most folder-page commands run through the context menu's view model; it is null
            // whenever cloud is, so those cases do nothing while the root page is shown.
            var menu = cloud == null ? null : cloud.ContextMenuViewModel;
            switch ((MessageId)msg)
            {
                // The value is stored in the shared context for every page and is also passed to
                // the root page when that page is shown.
                case MessageId.ID_WPFPANE_SET_ORIENTATION:
                    RootContext.IsLandscape = flag;
                    root?.AdjustTabletPCOrientation(flag);
                    break;
                case MessageId.ID_WPFPANE_SET_ANIMATION:
                    RootContext.IsAnimation = flag;
                    break;
                case MessageId.ID_FILESPANE_SET_MAXIMIZE:
                    RootContext.IsExpand = flag;
                    break;
                case MessageId.ID_ENABLE_PREVIEW:
                    RootContext.IsPreviewEnabled = flag;
                    break;
                case MessageId.ID_SET_SCROLLBAR_MODE:
                    // wParam points at the ScrollingMode; no scrolling mode means the bars hide.
                    FilePane.SetMode((ScrollingMode)Marshal.ReadInt32(wParam) == ScrollingMode.None);
                    break;
                case MessageId.ID_FILESPANE_REFRESH_CLOUD_PROVIDER:
                // Both messages list the root page's providers again; with a folder page shown,
                // nothing happens.
                case MessageId.ID_ACCOUNT_CHANGES:
                    root?.RefreshCloudProvider(true);
                    break;
                case MessageId.ID_WPFPANE_UPDATE_CLOUD_STATES:
                    // wParam is read as an int and lParam as a flag, and both are passed on
                    // unchanged.
                    root?.UpdateCloudState(wParam.ToInt32(), lParam != IntPtr.Zero);
                    break;
                case MessageId.ID_FILESPANE_REFRESH_RECENT_ZIP_FILES:
                    root?.InitRecentZipFiles();
                    break;
                case MessageId.ID_FILESPANE_REFRESH_QUICK_ACCESS_FILES:
                    root?.InitPinEntries();
                    break;
                case MessageId.ID_FILEPANE_EXECUTE_UNDO:
                    cloud?.UndoExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_CAN_UNDO:
                    // Query cases return at once: 1 only when a folder page is shown and agrees, 0
                    // otherwise.
                    return Result(cloud != null && cloud.CanExecuteUndoAction());
                case MessageId.ID_FILEPANE_CAN_NEW_FOLDER:
                    return Result(cloud != null && cloud.CanExecuteNewFolderAction());
                case MessageId.ID_FILEPANE_NEW_FOLDER:
                    menu?.NewFolderExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_NEW_ITEM:
                    // The new item is a text document whose name is the resource string plus .txt.
                    menu?.NewExecuteAction(Res.NEW_TEXT_DOCUMENT + ".txt");
                    break;
                case MessageId.ID_FILEPANE_REFRESH_CLOUD_FOLDER:
                case MessageId.ID_FILEPANE_REFRESH_CLOUD_FILES_LIST:
                    menu?.RefreshExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_MAP_AS_DRIVE:
                    menu?.MapAsDriveExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_UNMAP_AS_DRIVE:
                    menu?.ContextMenuUnmapAsDriveExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_CAN_SHOW_PROPERTIES:
                    return Result(cloud != null && cloud.CanExecutePropertiesAction());
                case MessageId.ID_FILEPANE_PROPERTIES:
                    menu?.PropertiesExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_GET_SORT_COLUMN:
                    // The enum's number is the result, and the set case below reads wParam back as
                    // the same enum, so both sides must share its numbering.
                    return new IntPtr((int)RootContext.SortPropertyName);
                case MessageId.ID_FILEPANE_SET_SORT_COLUMN:
                    menu?.SortByExecuteAction((SortPropertyName)wParam.ToInt32());
                    break;
                case MessageId.ID_FILEPANE_GET_SORT_ASCENDING:
                    return Result(RootContext.IsAscendingSort);
                case MessageId.ID_FILEPANE_SET_SORT_ASCENDING:
                    // Nonzero wParam sorts ascending, zero sorts descending.
                    if (flag)
                        menu?.SortByAscendingExecuteAction();
                    else
                        menu?.SortByDescendingExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_GET_VIEWMODE:
                    return new IntPtr((int)RootContext.ViewPropertyName);
                case MessageId.ID_FILEPANE_SET_VIEWMODE:
                    menu?.ViewByExcuteAction((ViewPropertyName)wParam.ToInt32());
                    break;
                case MessageId.ID_FILESPANE_GET_COLUMN_STATE:
                    // The folder page list's column setting as a number, or 0 when no folder page
                    // is shown.
                    return new IntPtr(cloud == null ? 0 : (int)cloud.FilesSortListBox.Columns);
                case MessageId.ID_FILESPANE_SET_COLUMN_STATE:
                    // wParam: the column (a TableViewColumnsPropertyName), lParam: shown or not.
                    menu?.ColumnsExecuteAction((TableViewColumnsPropertyName)wParam.ToInt32(), lParam != IntPtr.Zero, true);
                    break;
                case MessageId.ID_FILEPANE_COPY_PATH_TO_CLIPBOARD:
                    return Result(cloud != null && cloud.CopyPathToClipboard());
                case MessageId.ID_FILEPANE_PASTE_SHORTCUT_FROM_CLIPBOARD:
                    return Result(cloud != null && cloud.PasteShortcutFromClipboard());
                case MessageId.ID_FILEPANE_ENABLE_SYSTEMWATCHER:
                    cloud?.EnableSystemWatcher(flag);
                    break;
                case MessageId.ID_SEARCH_OPTIONS:
                    // lParam points at a SearchMsgData; PtrToStructure copies it into a managed
                    // struct before use, and a null pointer is skipped.
                    if (cloud != null && lParam != IntPtr.Zero)
                        cloud.SendSearchMsg((SearchMsgData)Marshal.PtrToStructure(lParam, typeof(SearchMsgData)));
                    break;
                case MessageId.ID_ACTIONPANE_PREVIEW_SELECT_CHANGE:
                    cloud?.SelectNextItemExecuteAction(wParam.ToInt32());
                    break;
                case MessageId.ID_PREPARE_PREVIEW_FULL_DATA:
                    // When cloud is null, the whole chain is skipped.
                    cloud?.ListViewModel.PreparePreviewFullData();
                    break;
                case MessageId.ID_SAVE_PREVIEW_CHANGES:
                    // Same as the search options: the PreviewSaveData is copied out of lParam only
                    // when the pointer is not null.
                    if (cloud != null && lParam != IntPtr.Zero)
                        cloud.ListViewModel.SavePreviewChanges((PreviewSaveData)Marshal.PtrToStructure(lParam, typeof(PreviewSaveData)));
                    break;
                case MessageId.ID_IGNORE_PREVIEW_CHANGES:
                    menu?.IgnorePreviewChanges();
                    break;
                case MessageId.ID_ACTIONPANE_INSTANTMESSAGING:
                case MessageId.ID_ACTIONPANE_SOCIALMEDIA:
                    // lParam: the file to share (the host's), as a string.
                    ActionPane.ViewModel.ShowSharePage((MessageId)msg == MessageId.ID_ACTIONPANE_SOCIALMEDIA,
                        lParam == IntPtr.Zero ? null : Marshal.PtrToStringUni(lParam));
                    break;
                case MessageId.ID_ACTIONPANE_SET_WZADDRBOOK:
                    // lParam is passed on as it is; nothing here reads it.
                    _notificationManager?.SetWzAddrBook(lParam);
                    break;
                case MessageId.ID_ACTIONPANE_SET_WZADDRBOOK_HINST:
                    _notificationManager?.SetWzAddrBookHinst(lParam);
                    break;
                default:
                    handled = false;
                    break;
            }
            // Every case that ends in break answers zero, whether it was handled or not.
            return IntPtr.Zero;
        }

        private static IntPtr Result(bool value)
        {
            // The host gets booleans as 1 or 0.
            return new IntPtr(value ? 1 : 0);
        }

        /// <summary>
        /// The view model of the page the chosen tab shows, when it is of the kind.
        /// </summary>
        private T CurrentPage<T>() where T : class
        {
            // Each missing link gives null: no view model, no tab control, no current frame,
            // content that is not a Page, or a DataContext of another type.
            Frame frame = FilePane.ViewModel == null || FilePane.ViewModel.TabControl == null ? null : FilePane.ViewModel.TabControl.CurrentFrame;
            var page = frame == null ? null : frame.Content as Page;
            return page == null ? null : page.DataContext as T;
        }
    }
}
