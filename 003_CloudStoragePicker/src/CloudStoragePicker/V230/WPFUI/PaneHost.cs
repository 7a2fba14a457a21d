using System;
using System.Runtime.InteropServices;
using System.Windows;
using CloudStoragePicker.V230.WPFUI.View;
using CloudStoragePicker.V230.WPFUI.ViewModel;

namespace CloudStoragePicker.V230.WPFUI
{
    /// <summary>
    /// What the native host creates for this version's panes: given its window, its callback and
    /// its share providers, it builds the file pane's context, starts the data manager, makes the
    /// file pane (its tabs restored as stored) and the action pane, which the host puts in its
    /// windows; the host's messages to the panes (MessageId) go through HandleMessage.
    /// </summary>
    public class PaneHost
    {
        private readonly IWpfNotificationManager _ntfMgr;

        public PaneHost(IntPtr owner, IWpfCallback callback, IWpfNotificationManager ntfMgr, IconImages iconImages, PickerDisplayLocations locations, ulong capability, bool isAnimation)
        {
            _ntfMgr = ntfMgr;
            RootContext = new WpfFileRootContext(owner, callback)
            {
                IconImages = iconImages,
                PickerDisplayLocations = locations,
                PickerCapability = capability,
                IsAnimation = isAnimation,
            };
            WpfDataManager.InitWpfDataManager(RootContext);
            FilePane = new FilePaneView();
            FilePane.Init(RootContext);
            ActionPane = new ActionPaneView();
            ActionPane.InitDataContext(owner, callback, isAnimation, ntfMgr, FilePane);
            FilePane.TabControlViewModel.InitStoredTabs(StoreFilePaneTabsDataHelper.LoadFilePaneTabsData());
        }

        public WpfFileRootContext RootContext { get; private set; }

        public FilePaneView FilePane { get; private set; }

        public ActionPaneView ActionPane { get; private set; }

        /// <summary>
        /// Runs the host's message on the pane; the result goes back to the host (0 when the
        /// message asks nothing back, or names no job of this version).
        /// </summary>
        public IntPtr HandleMessage(MessageId id, IntPtr wParam, IntPtr lParam)
        {
            bool flag = wParam != IntPtr.Zero;
            var root = CurrentPage<FilePaneRootViewModel>();
            var cloud = CurrentPage<FilePaneCloudViewModel>();
            var page = CurrentPage<FilePaneViewModelBase>();
            switch (id)
            {
                case MessageId.ID_FILESPANE_REFRESH_CLOUD_PROVIDER:
                case MessageId.ID_ACCOUNT_CHANGES:
                    if (root != null)
                        root.RefreshCloudProvider(true);
                    break;
                case MessageId.ID_FILESPANE_REFRESH_RECENT_ZIP_FILES:
                    if (root != null)
                        root.InitRecentZipFiles();
                    break;
                case MessageId.ID_WPFPANE_SET_ORIENTATION:
                    RootContext.IsLandscape = flag;
                    if (root != null)
                        root.AdjustTabletPCOrientation(flag);
                    break;
                case MessageId.ID_WPFPANE_SET_ANIMATION:
                    RootContext.IsAnimation = flag;
                    break;
                case MessageId.ID_FILESPANE_SET_MAXIMIZE:
                    RootContext.IsExpand = flag;
                    break;
                case MessageId.ID_SET_SCROLLBAR_MODE:
                    FilePane.SetMode(flag);
                    break;
                case MessageId.ID_FILEPANE_EXECUTE_UNDO:
                    if (page != null)
                        page.UndoExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_CAN_UNDO:
                    return new IntPtr(UndoContext.CanUndo ? 1 : 0);
                case MessageId.ID_FILEPANE_NEW_FOLDER:
                    if (cloud != null)
                        cloud.NewFolderExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_REFRESH_CLOUD_FOLDER:
                case MessageId.ID_FILEPANE_REFRESH_CLOUD_FILES_LIST:
                    if (cloud != null)
                        cloud.RefreshExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_SET_SORT_COLUMN:
                    if (cloud != null)
                        cloud.SortByExecuteAction((SortPropertyName)wParam.ToInt32());
                    break;
                case MessageId.ID_FILEPANE_SET_VIEWMODE:
                    if (cloud != null)
                        cloud.ViewByExcuteAction((ViewPropertyName)wParam.ToInt32());
                    break;
                case MessageId.ID_FILEPANE_PROPERTIES:
                    if (cloud != null)
                        cloud.PropertiesExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_MAP_AS_DRIVE:
                    if (cloud != null)
                        cloud.MapAsDriveExecuteAction();
                    break;
                case MessageId.ID_SAVE_PREVIEW_CHANGES:
                    if (cloud != null && lParam != IntPtr.Zero)
                        cloud.SavePreviewChanges((PreviewSaveData)Marshal.PtrToStructure(lParam, typeof(PreviewSaveData)));
                    break;
                case MessageId.ID_ACTIONPANE_INSTANTMESSAGING:
                    ActionPane.ShowShareIMPage(lParam == IntPtr.Zero ? null : Marshal.PtrToStringUni(lParam));
                    break;
                case MessageId.ID_ACTIONPANE_SET_WZADDRBOOK:
                    _ntfMgr.SetWzAddrBook(lParam);
                    break;
                case MessageId.ID_ACTIONPANE_SET_WZADDRBOOK_HINST:
                    _ntfMgr.SetWzAddrBookHinst(lParam);
                    break;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// The view model of the page the selected tab shows, when it is of the kind.
        /// </summary>
        private T CurrentPage<T>() where T : class
        {
            var frame = FilePane.TabControlViewModel.CurrentFrame;
            var page = frame == null ? null : frame.Content as FrameworkElement;
            return page == null ? null : page.DataContext as T;
        }
    }
}
