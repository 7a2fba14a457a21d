using System;
using System.Windows.Controls;
using System.Windows.Navigation;
using CloudStoragePicker.V225.WPFUI.View;

namespace CloudStoragePicker.V225.WPFUI
{
    /// <summary>
    /// What the native host creates for V225's panes: given its window, its callback and its
    /// share providers, it builds the file pane's context, starts the data manager, makes the
    /// file pane (its tabs restored as stored) and the action pane (a frame showing its root
    /// page, then the pages it opens), which the host puts in its windows; the host's messages
    /// (V230's MessageId numbers) go through HandleMessage.
    /// </summary>
    public class PaneHost : V230.WPFUI.PaneHostCore
    {
        private readonly IWpfNotificationManager _ntfMgr;

        public PaneHost(IntPtr owner, IWpfCallback callback, IWpfNotificationManager ntfMgr, IconImages iconImages, PickerDisplayLocations locations, ulong capability, bool isAnimation)
            : this(new WpfFileRootContext(owner, callback), ntfMgr, iconImages, locations, capability, isAnimation)
        {
        }

        private PaneHost(WpfFileRootContext rootContext, IWpfNotificationManager ntfMgr, IconImages iconImages, PickerDisplayLocations locations,
            ulong capability, bool isAnimation)
            : base(rootContext, ntfMgr, iconImages, locations, capability, isAnimation)
        {
            _ntfMgr = ntfMgr;
            RootContext = rootContext;
            WpfDataManager.InitWpfDataManager(rootContext);
            FilePane = new FilePaneView();
            FilePane.Init(rootContext);
            var actionRoot = new ActionPaneRootView();
            actionRoot.InitDataContext(rootContext.Owner, rootContext.Callback, isAnimation, FilePane);
            ActionPane = new Frame { NavigationUIVisibility = NavigationUIVisibility.Hidden };
            ActionPane.Navigate(actionRoot);
            FilePane.TabControlViewModel.InitStoredTabs(StoreFilePaneTabsDataHelper.LoadFilePaneTabsData());
        }

        public WpfFileRootContext RootContext { get; private set; }

        public FilePaneView FilePane { get; private set; }

        public Frame ActionPane { get; private set; }

        protected override Frame CurrentFrame => FilePane.TabControlViewModel.CurrentFrame;

        protected override void SetScrollBarMode(bool autoHide) => FilePane.SetMode(autoHide);

        public override void ShowShareIMPage(string shareFilePath)
        {
            var page = new ActionPaneShareIMView();
            page.InitDataContext(RootContext.Owner, RootContext.Callback, RootContext.IsAnimation, _ntfMgr, shareFilePath);
            ActionPane.Navigate(page);
        }
    }
}
