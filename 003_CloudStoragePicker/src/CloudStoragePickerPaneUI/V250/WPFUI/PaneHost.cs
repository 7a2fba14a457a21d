using System;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V250.WPFUI.View.ActionPane;
using CloudStoragePickerPaneUI.V250.WPFUI.View.FilePane;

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
    }
}
