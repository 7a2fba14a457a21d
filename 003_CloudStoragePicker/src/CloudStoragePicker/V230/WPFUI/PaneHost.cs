using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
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
    public class PaneHost : PaneHostCore
    {
        public PaneHost(IntPtr owner, IWpfCallback callback, IWpfNotificationManager ntfMgr, IconImages iconImages, PickerDisplayLocations locations, ulong capability, bool isAnimation)
            : this(new WpfFileRootContext(owner, callback), ntfMgr, iconImages, locations, capability, isAnimation)
        {
            WpfDataManager.InitWpfDataManager(RootContext);
            FilePane = new FilePaneView();
            FilePane.Init(RootContext);
            ActionPane = new ActionPaneView();
            ActionPane.InitDataContext(owner, callback, isAnimation, ntfMgr, FilePane);
            FilePane.TabControlViewModel.InitStoredTabs(StoreFilePaneTabsDataHelper.LoadFilePaneTabsData());
        }

        private PaneHost(WpfFileRootContext rootContext, IWpfNotificationManager ntfMgr, IconImages iconImages, PickerDisplayLocations locations, ulong capability, bool isAnimation)
            : base(rootContext, ntfMgr, iconImages, locations, capability, isAnimation)
        {
            RootContext = rootContext;
        }

        public WpfFileRootContext RootContext { get; private set; }

        public FilePaneView FilePane { get; private set; }

        public ActionPaneView ActionPane { get; private set; }

        protected override Frame CurrentFrame => FilePane.TabControlViewModel.CurrentFrame;

        protected override void SetScrollBarMode(bool autoHide) => FilePane.SetMode(autoHide);

        public override void ShowShareIMPage(string shareFilePath) => ActionPane.ShowShareIMPage(shareFilePath);

        /// <summary>
        /// Besides the two versions' messages, the cloud page saves the preview's changes.
        /// </summary>
        public override IntPtr HandleMessage(MessageId id, IntPtr wParam, IntPtr lParam)
        {
            var cloud = CurrentPage<FilePaneCloudViewModel>();
            if (id == MessageId.ID_SAVE_PREVIEW_CHANGES && cloud != null && lParam != IntPtr.Zero)
                cloud.SavePreviewChanges((PreviewSaveData)Marshal.PtrToStructure(lParam, typeof(PreviewSaveData)));
            return base.HandleMessage(id, wParam, lParam);
        }
    }
}
