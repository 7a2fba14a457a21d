using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using CloudStoragePicker.V240.WPFUI.View.ActionPane;
using CloudStoragePicker.V240.WPFUI.View.FilePane;

namespace CloudStoragePicker.V240.WPFUI
{
    /// <summary>
    /// The host's entry to the 2.40 panes. Create makes the file pane and the action pane as child
    /// windows of the host's window: it builds the panes' root context over the host's callback,
    /// readies the pane data (WpfDataManager), makes both panes' view models and views, and hands
    /// the window messages the host sends to either pane's window to the code that handles them
    /// (OnMessage). The host places the two windows (FilePaneHandle, ActionPaneHandle).
    /// </summary>
    public sealed partial class WpfPaneHost : IDisposable
    {
        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;
        private const int WS_CLIPCHILDREN = 0x02000000;

        private readonly IWpfNotificationManager _notificationManager;
        private readonly HwndSource _filePaneSource;
        private readonly HwndSource _actionPaneSource;

        private WpfPaneHost(WpfFileRootContext rootContext, IWpfNotificationManager notificationManager)
        {
            RootContext = rootContext;
            _notificationManager = notificationManager;
            // The panes' data reaches the host on the dispatcher of the WPF application; a native
            // host has none until one is made here.
            if (Application.Current == null)
                new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };

            FilePane = new FilePaneView();
            FilePane.Init(rootContext);
            ActionPane = new ActionPaneRootView();
            ActionPane.InitDataContext(rootContext.Owner, rootContext.Callback, rootContext.IsAnimation, notificationManager);
            var actionPaneFrame = new Frame { NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden };
            actionPaneFrame.Navigate(ActionPane);

            _filePaneSource = CreateChildWindow("FilePane", FilePane);
            _actionPaneSource = CreateChildWindow("ActionPane", actionPaneFrame);
            if (notificationManager != null)
                notificationManager.SetOwner(_actionPaneSource.Handle);
            rootContext.Callback.FilePaneLoadComplete();
            rootContext.Callback.ActionPaneLoadComplete();
        }

        /// <summary>
        /// Makes the panes over the host's window (parent), its callback and its notification
        /// manager (the IM and social-media providers of the share pages).
        /// </summary>
        public static WpfPaneHost Create(IntPtr parent, IWpfCallback callback, IWpfNotificationManager notificationManager)
        {
            var rootContext = new WpfFileRootContext(parent, callback)
            {
                IconImages = new IconImages(),
                PickerDisplayLocations = PickerDisplayLocations.CloudPanelTreeView,
            };
            return new WpfPaneHost(rootContext, notificationManager);
        }

        public WpfFileRootContext RootContext { get; private set; }

        public FilePaneView FilePane { get; private set; }

        public ActionPaneRootView ActionPane { get; private set; }

        public IntPtr FilePaneHandle
        {
            get { return _filePaneSource.Handle; }
        }

        public IntPtr ActionPaneHandle
        {
            get { return _actionPaneSource.Handle; }
        }

        private HwndSource CreateChildWindow(string name, Visual content)
        {
            var source = new HwndSource(new HwndSourceParameters(name)
            {
                ParentWindow = RootContext.Owner,
                WindowStyle = WS_CHILD | WS_VISIBLE | WS_CLIPCHILDREN,
            });
            source.RootVisual = content;
            source.AddHook(OnMessage);
            return source;
        }

        public void Dispose()
        {
            _filePaneSource.Dispose();
            _actionPaneSource.Dispose();
        }
    }
}
