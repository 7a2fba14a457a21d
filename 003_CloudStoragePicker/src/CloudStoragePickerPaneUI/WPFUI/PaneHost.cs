/*
 * Builds the panes for a native host and routes the host's messages to them. The constructor fills
 * a WpfFileRootContext with the host's icons, locations, capability and animation flag, and starts
 * the data manager from it. It then creates the file pane with its view model, and the action
 * pane. HandleMessage handles pane-wide messages itself and passes any other message to the model
 * of the file pane's selected tab, either the root page or a cloud page. Results go back to the
 * host as IntPtr values.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStoragePickerPaneUI.WPFUI.View.ActionPane;
using CloudStoragePickerPaneUI.WPFUI.View.FilePane;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.WPFUI
{
    /// <summary>
    /// What the native host creates for this version's panes: given its window, its callback and
    /// its share providers, it builds the file pane's context, starts the data manager and makes
    /// the file pane and the action pane (view models and views) that the host puts in its
    /// windows; the host's messages to the panes (MessageId) go through HandleMessage.
    /// </summary>
    public class PaneHost
    {
        /// <summary>
        /// The host's share providers, kept because HandleMessage forwards the address-book
        /// messages to them after construction.
        /// </summary>
        private readonly IWpfNotificationManager _ntfMgr;

        public PaneHost(IntPtr owner, IWpfCallback callback, IWpfNotificationManager ntfMgr, IconImages iconImages, PickerDisplayLocations locations, ulong capability, bool isAnimation)
        {
            _ntfMgr = ntfMgr;
            // The object initializer fills every property before the data manager and the file
            // pane's view model are given this same instance.
            RootContext = new WpfFileRootContext(owner, callback)
            {
                IconImages = iconImages,
                PickerDisplayLocations = locations,
                PickerCapability = capability,
                IsAnimation = isAnimation,
            };
            // The data manager is started from the filled context before either pane is created.
            WpfDataManager.InitWpfDataManager(RootContext);
            FilePane = new FilePaneView();
            // The view model takes the view's dispatcher, so the view has to exist first; the view
            // then receives its model through Init.
            FilePane.Init(new FilePaneViewModel(RootContext) { Dispatcher = FilePane.Dispatcher });
            ActionPane = new ActionPaneView();
            // The action pane does not use RootContext; it gets the owner, callback, animation
            // flag and share providers directly.
            ActionPane.InitDataContext(owner, callback, isAnimation, ntfMgr);
        }

        /// <summary>
        /// Private setters: the context and both panes are set only in the constructor.
        /// </summary>
        public WpfFileRootContext RootContext { get; private set; }

        public FilePaneView FilePane { get; private set; }

        public ActionPaneView ActionPane { get; private set; }

        /// <summary>
        /// The model of the page the file pane's selected tab shows.
        /// </summary>
        private object CurrentPage
        {
            get
            {
                // Each step gives null when something is missing: no tabs, no current frame, or
                // content that is not a Page. HandleMessage then answers zero for page messages.
                var frame = FilePane.Tabs == null ? null : FilePane.Tabs.CurrentFrame;
                var page = frame == null ? null : frame.Content as Page;
                return page == null ? null : page.DataContext;
            }
        }

        /// <summary>
        /// Runs the host's message on the panes; the result goes back to the host (a yes/no as 1/0,
        /// a number as it is; 0 when the message asks nothing back or names no job of the page shown).
        /// </summary>
        public IntPtr HandleMessage(MessageId id, IntPtr wParam, IntPtr lParam)
        {
            // Any non-zero wParam counts as true, so a wParam of 2 acts like 1; only the pane-wide
            // cases below read flag.
            bool flag = wParam != IntPtr.Zero;
            // These messages act whatever page is shown, and each answers zero.
            switch (id)
            {
                case MessageId.ID_WPFPANE_SET_ANIMATION:
                    RootContext.IsAnimation = flag;
                    return IntPtr.Zero;
                case MessageId.ID_ENABLE_PREVIEW:
                    RootContext.IsPreviewEnabled = flag;
                    return IntPtr.Zero;
                case MessageId.ID_FILESPANE_SET_MAXIMIZE:
                    RootContext.IsExpand = flag;
                    return IntPtr.Zero;
                case MessageId.ID_SCROLLBAR_MODE_CHANGED:
                    FilePane.SetMode(flag);
                    return IntPtr.Zero;
                case MessageId.ID_FILEPANE_ADD_NEW_TAB:
                    FilePane.Tabs.AddNewTab();
                    return IntPtr.Zero;
                case MessageId.ID_ACTIONPANE_INSTANTMESSAGING:
                    // lParam is a zero-terminated UTF-16 string or zero; zero becomes a null
                    // argument.
                    ActionPane.ShowShareIMPage(StringArgument(lParam));
                    return IntPtr.Zero;
                case MessageId.ID_ACTIONPANE_SOCIALMEDIA:
                    ActionPane.ShowShareSMPage(StringArgument(lParam));
                    return IntPtr.Zero;
                case MessageId.ID_ACTIONPANE_SET_WZADDRBOOK:
                    // lParam goes to the notification manager as a raw pointer and is not read as
                    // text.
                    _ntfMgr.SetWzAddrBook(lParam);
                    return IntPtr.Zero;
                case MessageId.ID_ACTIONPANE_SET_WZADDRBOOK_HINST:
                    _ntfMgr.SetWzAddrBookHinst(lParam);
                    return IntPtr.Zero;
            }
            // The root page is tested first; a model of neither type, or none at all, answers
            // zero.
            var rootPage = CurrentPage as FilePaneRootViewModel;
            if (rootPage != null)
                return HandleRootPageMessage(rootPage, id, wParam, lParam);
            var cloudPage = CurrentPage as IFilePaneCloudViewModel;
            if (cloudPage != null)
                return HandleCloudPageMessage(cloudPage, id, wParam, lParam);
            return IntPtr.Zero;
        }

        /// <summary>
        /// Static because these messages need only the page; a message with no case here, including
        /// the cloud-page ones, answers zero.
        /// </summary>
        private static IntPtr HandleRootPageMessage(FilePaneRootViewModel page, MessageId id, IntPtr wParam, IntPtr lParam)
        {
            switch (id)
            {
                case MessageId.ID_FILESPANE_REFRESH_CLOUD_PROVIDER:
                    page.RefreshCloudProvider(wParam != IntPtr.Zero);
                    break;
                case MessageId.ID_WPFPANE_UPDATE_CLOUD_STATES:
                    // wParam is narrowed to an int for the state and lParam is read as yes/no; on
                    // 64-bit, ToInt32 throws for a value outside the int range.
                    page.UpdateCloudState(wParam.ToInt32(), lParam != IntPtr.Zero);
                    break;
                case MessageId.ID_WPFPANE_SET_ORIENTATION:
                    page.AdjustTabletPCOrientation(wParam != IntPtr.Zero);
                    break;
                case MessageId.ID_FILESPANE_REFRESH_RECENT_ZIP_FILES:
                    page.InitRecentZipFiles();
                    break;
                case MessageId.ID_FILESPANE_REFRESH_QUICK_ACCESS_FILES:
                    page.InitPinEntries();
                    break;
                // Undo and its query are handled for both page kinds, so the host gets an answer
                // whichever page is shown.
                case MessageId.ID_FILEPANE_EXECUTE_UNDO:
                    page.UndoExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_CAN_UNDO:
                    return Answer(page.CanExecuteUndoAction());
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Not static, because the download-list case reports through RootContext.Callback.
        /// </summary>
        private IntPtr HandleCloudPageMessage(IFilePaneCloudViewModel page, MessageId id, IntPtr wParam, IntPtr lParam)
        {
            // The menu model is read once because most commands go through it; the other cases
            // call the page itself.
            var menu = page.ContextMenuViewModel;
            switch (id)
            {
                case MessageId.ID_ACTIONPANE_GET_DOWNLOAD_LIST:
                case MessageId.ID_FILEPANE_GET_DOWNLOAD_LIST_EXPAND:
                    bool canceled;
                    // The action pane's request takes only the selection (ExpandMode.None), and
                    // the expand request expands folders recursively. If not canceled, the list
                    // and lParam go to the host and the answer is 1. If canceled, the host is not
                    // called and the answer is 0.
                    var list = page.GetSelectedDownloadList(id == MessageId.ID_ACTIONPANE_GET_DOWNLOAD_LIST ? ExpandMode.None : ExpandMode.Recursive, out canceled);
                    if (!canceled)
                        RootContext.Callback.OnActionConvertFilePaneDownloadList(list, lParam);
                    return Answer(!canceled);
                case MessageId.ID_ACTIONPANE_GET_PROVIDER_ID:
                    // The provider id goes back as a number; for example, id 3 returns an IntPtr
                    // of 3.
                    return new IntPtr(page.GetCloudProviderId());
                case MessageId.ID_FILEPANE_SELECT_ALL:
                    menu.SelectAllExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_INVERT_SELECTION:
                    menu.InvertSelectExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_NEW_FOLDER:
                    menu.NewFolderExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_NEW_ITEM:
                    page.NewItemExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_MAP_AS_DRIVE:
                    menu.MapAsDriveExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_UNMAP_AS_DRIVE:
                    menu.ContextMenuUnmapAsDriveExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_PROPERTIES:
                    menu.PropertiesExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_EDIT:
                    menu.EditExecuteAction(null);
                    break;
                case MessageId.ID_FILEPANE_OPEN_WITH:
                    menu.OpenWithAppletExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_REFRESH_CLOUD_FOLDER:
                    menu.RefreshExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_SET_SORT_COLUMN:
                    // wParam's integer is cast to the enum without a range check, so a value with
                    // no named member still reaches the menu.
                    menu.SortByExecuteAction((SortPropertyName)wParam.ToInt32());
                    break;
                case MessageId.ID_FILEPANE_SET_SORT_ASCENDING:
                    // A non-zero wParam sorts ascending, and zero sorts descending.
                    if (wParam != IntPtr.Zero)
                        menu.SortByAscendingExecuteAction();
                    else
                        menu.SortByDescendingExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_SET_VIEWMODE:
                    menu.ViewByExcuteAction((ViewPropertyName)wParam.ToInt32());
                    break;
                case MessageId.ID_FILESPANE_SET_COLUMN_STATE:
                    // wParam selects the column and a non-zero lParam shows it; the third argument
                    // is always true from here.
                    menu.ColumnsExecuteAction((TableViewColumnsPropertyName)wParam.ToInt32(), lParam != IntPtr.Zero, true);
                    break;
                case MessageId.ID_FILEPANE_COPY_PATH_TO_CLIPBOARD:
                    return Answer(page.CopyPathToClipboard());
                case MessageId.ID_FILEPANE_PASTE_SHORTCUT_FROM_CLIPBOARD:
                    return Answer(page.PasteShortcutFromClipboard());
                case MessageId.ID_FILEPANE_EXECUTE_UNDO:
                    page.UndoExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_CAN_UNDO:
                    return Answer(page.CanExecuteUndoAction());
                case MessageId.ID_FILEPANE_CAN_NEW_FOLDER:
                    return Answer(page.CanExecuteNewFolderAction());
                case MessageId.ID_FILEPANE_CAN_WIPE:
                    return Answer(page.CanExecuteWipeAction());
                case MessageId.ID_FILEPANE_CAN_SHOW_PROPERTIES:
                    return Answer(page.CanExecutePropertiesAction());
                case MessageId.ID_FILEPANE_ENABLE_SYSTEMWATCHER:
                    // A non-zero wParam turns the page's system watcher on, and zero turns it off.
                    page.EnableSystemWatcher(wParam != IntPtr.Zero);
                    break;
                case MessageId.ID_FILEPANE_OPEN_SEARCH:
                    page.SearchViewModel.OpenSearchExecuteAction();
                    break;
                case MessageId.ID_SEARCH_OPTIONS:
                    // The ribbon's text arrives by pointer like the share pages' argument, and a
                    // zero lParam gives null.
                    page.SearchViewModel.SearchActionFromRibbon(StringArgument(lParam));
                    break;
            }
            // Commands and unmatched messages both answer zero, so zero alone does not tell the
            // host which one happened.
            return IntPtr.Zero;
        }

        private static IntPtr Answer(bool value)
        {
            // true becomes 1 and false becomes 0, the yes/no encoding the host reads.
            return value ? new IntPtr(1) : IntPtr.Zero;
        }

        /// <summary>
        /// A text the host hands by pointer (UTF-16, zero-terminated); null for none.
        /// </summary>
        private static string StringArgument(IntPtr value)
        {
            // PtrToStringUni reads up to the first null character, so the host's buffer must be
            // zero-terminated and valid during the call.
            return value == IntPtr.Zero ? null : Marshal.PtrToStringUni(value);
        }
    }
}
