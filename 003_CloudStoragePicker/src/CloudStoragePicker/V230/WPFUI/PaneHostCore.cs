using System;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePickerPaneUI;

namespace CloudStoragePicker.V230.WPFUI
{
    /// <summary>
    /// What V225's and V230's pages do on the host's messages: any page (undo), the root page
    /// (places, recent archives, orientation), the cloud page (its folder's jobs).
    /// </summary>
    public interface IFilePanePageMessages
    {
        void UndoExecuteAction();
    }

    public interface IFilePaneRootPageMessages
    {
        void RefreshCloudProvider(bool refreshRoot);

        void InitRecentZipFiles();

        void AdjustTabletPCOrientation(bool landscape);
    }

    public interface IFilePaneCloudPageMessages
    {
        void NewFolderExecuteAction();

        void RefreshExecuteAction();

        void SortByExecuteAction(SortPropertyName sortProperty);

        void ViewByExcuteAction(ViewPropertyName viewProperty);

        void PropertiesExecuteAction();

        void MapAsDriveExecuteAction();
    }

    /// <summary>
    /// Base of V225's and V230's entries (PaneHost): the context filled with the host's places,
    /// and the host's window messages (MessageId, V225's host sends the same) handed to the page
    /// the selected tab shows or to the panes.
    /// </summary>
    public abstract class PaneHostCore
    {
        private readonly IWpfNotificationManager _ntfMgr;
        private readonly WpfFileRootContextBase _context;

        protected PaneHostCore(WpfFileRootContextBase context, IWpfNotificationManager ntfMgr, IconImages iconImages, PickerDisplayLocations locations,
            ulong capability, bool isAnimation)
        {
            _context = context;
            _ntfMgr = ntfMgr;
            context.IconImages = iconImages;
            context.PickerDisplayLocations = locations;
            context.PickerCapability = capability;
            context.IsAnimation = isAnimation;
        }

        /// <summary>
        /// The frame of the selected tab (null before the tabs are made).
        /// </summary>
        protected abstract Frame CurrentFrame { get; }

        protected abstract void SetScrollBarMode(bool autoHide);

        /// <summary>
        /// Opens the action pane's share-to-IM page for the file (null: the message alone).
        /// </summary>
        public abstract void ShowShareIMPage(string shareFilePath);

        /// <summary>
        /// Runs the host's message on the panes; the result goes back to the host (0 when the
        /// message asks nothing back, or names no job of these versions).
        /// </summary>
        public virtual IntPtr HandleMessage(MessageId id, IntPtr wParam, IntPtr lParam)
        {
            bool flag = wParam != IntPtr.Zero;
            var root = CurrentPage<IFilePaneRootPageMessages>();
            var cloud = CurrentPage<IFilePaneCloudPageMessages>();
            switch (id)
            {
                case MessageId.ID_FILESPANE_REFRESH_CLOUD_PROVIDER:
                case MessageId.ID_ACCOUNT_CHANGES:
                    root?.RefreshCloudProvider(true);
                    break;
                case MessageId.ID_FILESPANE_REFRESH_RECENT_ZIP_FILES:
                    root?.InitRecentZipFiles();
                    break;
                case MessageId.ID_WPFPANE_SET_ORIENTATION:
                    _context.IsLandscape = flag;
                    root?.AdjustTabletPCOrientation(flag);
                    break;
                case MessageId.ID_WPFPANE_SET_ANIMATION:
                    _context.IsAnimation = flag;
                    break;
                case MessageId.ID_FILESPANE_SET_MAXIMIZE:
                    _context.IsExpand = flag;
                    break;
                case MessageId.ID_SET_SCROLLBAR_MODE:
                    SetScrollBarMode(flag);
                    break;
                case MessageId.ID_FILEPANE_EXECUTE_UNDO:
                    CurrentPage<IFilePanePageMessages>()?.UndoExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_CAN_UNDO:
                    return new IntPtr(UndoContext.CanUndo ? 1 : 0);
                case MessageId.ID_FILEPANE_NEW_FOLDER:
                    cloud?.NewFolderExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_REFRESH_CLOUD_FOLDER:
                case MessageId.ID_FILEPANE_REFRESH_CLOUD_FILES_LIST:
                    cloud?.RefreshExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_SET_SORT_COLUMN:
                    cloud?.SortByExecuteAction((SortPropertyName)wParam.ToInt32());
                    break;
                case MessageId.ID_FILEPANE_SET_VIEWMODE:
                    cloud?.ViewByExcuteAction((ViewPropertyName)wParam.ToInt32());
                    break;
                case MessageId.ID_FILEPANE_PROPERTIES:
                    cloud?.PropertiesExecuteAction();
                    break;
                case MessageId.ID_FILEPANE_MAP_AS_DRIVE:
                    cloud?.MapAsDriveExecuteAction();
                    break;
                case MessageId.ID_ACTIONPANE_INSTANTMESSAGING:
                    ShowShareIMPage(lParam == IntPtr.Zero ? null : System.Runtime.InteropServices.Marshal.PtrToStringUni(lParam));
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
        protected T CurrentPage<T>() where T : class
        {
            var frame = CurrentFrame;
            return (frame?.Content as FrameworkElement)?.DataContext as T;
        }
    }
}
