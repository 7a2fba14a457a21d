using System;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V250.WPFUI.View.ActionPane;
using CloudStoragePickerPaneUI.V250.WPFUI.View.FilePane;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// The entry the native host calls: it creates the file pane and the action pane over the
    /// host's window, with the host's callback and notification manager, and takes the host's
    /// window messages for them. The host puts FilePane and ActionPaneFrame in its window sources
    /// and adds WndProc as their hook.
    /// </summary>
    public class PaneHost : PaneHostBase<WpfFileRootContext, FilePaneView, ActionPaneRootView>
    {
        public PaneHost(IntPtr owner, IWpfCallback callback, IWpfNotificationManager ntfMgr, IconImages iconImages,
            PickerDisplayLocations displayLocations, ulong pickerCapability, bool isAnimation)
            : base(new WpfFileRootContext(owner, callback), new FilePaneView(), new ActionPaneRootView(), iconImages, displayLocations, pickerCapability, isAnimation)
        {
            FilePane.Init(RootContext);
            ActionPane.InitDataContext(owner, callback, isAnimation, ntfMgr);
        }

        /// <summary>
        /// The pane's messages (PaneHostBase), then those for the cloud page when a tab shows one:
        /// the selection handed on, its folder's jobs, undo.
        /// </summary>
        public override bool HandleMessage(MessageId id, IntPtr wParam, IntPtr lParam)
        {
            if (base.HandleMessage(id, wParam, lParam))
                return true;
            IFilePaneCloudViewModel page = FilePane.CloudPage;
            if (page == null)
                return false;
            var menu = page.ContextMenuViewModel;
            switch (id)
            {
                case MessageId.ID_ACTIONPANE_GET_DOWNLOAD_LIST:
                    bool canceled;
                    var list = page.GetSelectedDownloadList(ExpandMode.None, out canceled);
                    if (!canceled)
                        RootContext.Callback.OnActionConvertFilePaneDownloadList(list, lParam);
                    return true;
                case MessageId.ID_FILEPANE_NEW_FOLDER:
                    menu.NewFolderExecuteAction();
                    return true;
                case MessageId.ID_FILEPANE_MAP_AS_DRIVE:
                    menu.MapAsDriveExecuteAction();
                    return true;
                case MessageId.ID_FILEPANE_PROPERTIES:
                    menu.PropertiesExecuteAction();
                    return true;
                case MessageId.ID_FILEPANE_REFRESH_CLOUD_FOLDER:
                case MessageId.ID_FILEPANE_REFRESH_CLOUD_FILES_LIST:
                    menu.RefreshExecuteAction();
                    return true;
                case MessageId.ID_FILEPANE_EXECUTE_UNDO:
                    menu.UndoExecuteAction();
                    return true;
                default:
                    return false;
            }
        }
    }
}
