using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V260.WPFUI.View.ActionPane;
using CloudStoragePickerPaneUI.V260.WPFUI.View.FilePane;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.ActionPane;
using ActionPaneShareIMView = CloudStoragePickerPaneUI.V250.WPFUI.View.ActionPane.ActionPaneShareIMView;
using ActionPaneShareSMView = CloudStoragePickerPaneUI.V250.WPFUI.View.ActionPane.ActionPaneShareSMView;
using MessageId = CloudStoragePickerPaneUI.V250.WPFUI.MessageId;

namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    /// <summary>
    /// The entry the native host calls: it creates the file pane and the action pane over the
    /// host's window, with the host's callback and notification manager, and takes the host's
    /// window messages for them. The host puts FilePane and ActionPaneFrame in its window sources
    /// and adds WndProc as their hook.
    /// </summary>
    public class PaneHost : PaneHostBase<WpfFileRootContext, FilePaneView, ActionPaneRootView>
    {
        private readonly IntPtr _owner;
        private readonly IWpfCallback _callback;
        private readonly IWpfNotificationManager _ntfMgr;

        public PaneHost(IntPtr owner, IWpfCallback callback, IWpfNotificationManager ntfMgr, IconImages iconImages,
            PickerDisplayLocations displayLocations, ulong pickerCapability, bool isAnimation)
            : base(new WpfFileRootContext(owner, callback), new FilePaneView(), new ActionPaneRootView(), iconImages, displayLocations, pickerCapability, isAnimation)
        {
            _owner = owner;
            _callback = callback;
            _ntfMgr = ntfMgr;
            FilePane.Init(RootContext);
            ActionPane.InitDataContext(owner, callback, isAnimation, ntfMgr);
        }

        /// <summary>
        /// The pane's messages (PaneHostBase), then the action pane's share pages, which the host
        /// opens when its share buttons were clicked (lParam: the file it prepared, or none).
        /// </summary>
        public override bool HandleMessage(MessageId id, IntPtr wParam, IntPtr lParam)
        {
            if (base.HandleMessage(id, wParam, lParam))
                return true;
            string shareFilePath = lParam == IntPtr.Zero ? null : Marshal.PtrToStringUni(lParam);
            Action<bool> adjustPaneCursor = enable => ActionPaneFrame.IsEnabled = enable;
            Page page;
            switch (id)
            {
                case MessageId.ID_ACTIONPANE_INSTANTMESSAGING:
                    page = new ActionPaneShareIMView { DataContext = new ActionPaneShareIMViewModel(_owner, _callback, adjustPaneCursor, RootContext.IsAnimation, _ntfMgr, shareFilePath) };
                    break;
                case MessageId.ID_ACTIONPANE_SOCIALMEDIA:
                    page = new ActionPaneShareSMView { DataContext = new ActionPaneShareSMViewModel(_owner, _callback, adjustPaneCursor, RootContext.IsAnimation, _ntfMgr, shareFilePath) };
                    break;
                default:
                    return false;
            }
            ((ViewModelBase)page.DataContext).Dispatcher = page.Dispatcher;
            ActionPaneFrame.Navigate(page);
            return true;
        }
    }
}
