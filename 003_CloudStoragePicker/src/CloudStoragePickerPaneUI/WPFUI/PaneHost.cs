using System;
using System.Runtime.InteropServices;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStoragePickerPaneUI.WPFUI.View.ActionPane;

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
        private readonly IWpfNotificationManager _ntfMgr;

        public PaneHost(IntPtr owner, IWpfCallback callback, IWpfNotificationManager ntfMgr, IconImages iconImages, PickerDisplayLocations locations, ulong capability, bool isAnimation)
        {
            _ntfMgr = ntfMgr;
            RootContext = new WpfFileRootContext(owner, callback, iconImages, locations, capability) { IsAnimation = isAnimation };
            WpfDataManager.InitWpfDataManager(RootContext);
            ActionPane = new ActionPaneView();
            ActionPane.InitDataContext(owner, callback, isAnimation, ntfMgr);
        }

        public WpfFileRootContext RootContext { get; private set; }

        public ActionPaneView ActionPane { get; private set; }

        /// <summary>
        /// Runs the host's message on the pane; the result goes back to the host (0 when the
        /// message asks nothing back, or names no job of this version).
        /// </summary>
        public IntPtr HandleMessage(MessageId id, IntPtr wParam, IntPtr lParam)
        {
            switch (id)
            {
                case MessageId.ID_ACTIONPANE_INSTANTMESSAGING:
                    ActionPane.ShowShareIMPage(StringArgument(lParam));
                    break;
                case MessageId.ID_ACTIONPANE_SOCIALMEDIA:
                    ActionPane.ShowShareSMPage(StringArgument(lParam));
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
        /// A text the host hands by pointer (UTF-16, zero-terminated); null for none.
        /// </summary>
        private static string StringArgument(IntPtr value)
        {
            return value == IntPtr.Zero ? null : Marshal.PtrToStringUni(value);
        }
    }
}
