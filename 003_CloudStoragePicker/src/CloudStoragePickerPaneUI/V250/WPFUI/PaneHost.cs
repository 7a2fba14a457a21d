using System;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V250.WPFUI.View.ActionPane;
using CloudStoragePickerPaneUI.V250.WPFUI.View.FilePane;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// The entry the native host calls: it creates the file pane and the action pane over the
    /// host's window, with the host's callback and notification manager, and takes the host's
    /// window messages for them. The host puts FilePane and ActionPane in its window sources and
    /// adds WndProc as their hook.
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
        /// The root page's refreshes and the pane's orientation, then what every version's panes
        /// take (PaneHostBase); a refresh for a page that isn't shown changes nothing.
        /// </summary>
        public override bool HandleMessage(MessageId id, IntPtr wParam, IntPtr lParam)
        {
            var rootPage = FilePane.RootPage;
            switch (id)
            {
                case MessageId.ID_FILESPANE_REFRESH_RECENT_ZIP_FILES:
                    rootPage?.InitRecentZipFiles();
                    return true;
                case MessageId.ID_FILESPANE_REFRESH_QUICK_ACCESS_FILES:
                    rootPage?.InitPinEntries();
                    return true;
                case MessageId.ID_FILESPANE_REFRESH_CLOUD_PROVIDER:
                case MessageId.ID_ACCOUNT_CHANGES:
                    rootPage?.RefreshCloudProvider(true);
                    return true;
                case MessageId.ID_WPFPANE_UPDATE_CLOUD_STATES:
                    // lParam: the provider whose accounts changed state, or none for all of them.
                    int provider = lParam.ToInt32();
                    if (provider == 0)
                        rootPage?.RefreshCloudProvider(false);
                    else
                        rootPage?.UpdateCloudState(provider, Array.Exists(PickerManager.Instance.GetPickers(provider), picker => PickerManager.Instance.IsAuthorized(picker)));
                    return true;
                case MessageId.ID_WPFPANE_SET_ORIENTATION:
                    RootContext.IsLandscape = wParam != IntPtr.Zero;
                    rootPage?.AdjustTabletPCOrientation(RootContext.IsLandscape);
                    return true;
                default:
                    return base.HandleMessage(id, wParam, lParam);
            }
        }
    }
}
