using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.WPFUI.View.ActionPane
{
    public class ActionPaneViewAutomationPeer : UserControlAutomationPeer
    {
        public ActionPaneViewAutomationPeer(UserControl owner) : base(owner)
        {
        }

        /// <summary>
        /// Reports a fixed, non-localized control type name to UI Automation clients instead of the
        /// default user control type.
        /// </summary>
        protected override string GetLocalizedControlTypeCore()
        {
            return "ActionPaneView";
        }
    }

    public class ActionPaneViewBase : ViewBase
    {
        public ActionPaneViewBase()
        {
            // Hands the page's navigation to its model once the frame shows it.
            Loaded += (sender, e) =>
            {
                var viewModel = DataContext as ActionPaneViewModelCore;
                if (viewModel != null)
                    viewModel.NavigationService = NavigationService;
            };
        }
    }
}

namespace CloudStoragePickerPaneUI.WPFUI.View.ActionPane
{
    using System;
    using System.Windows.Automation.Peers;
    using System.Windows.Input;
    using CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane;

    /// <summary>
    /// The action pane as the host embeds it: a frame showing the root page, and the share pages
    /// the host opens for a share to IM or social media.
    /// </summary>
    public partial class ActionPaneView : UserControl
    {
        private IntPtr _owner;
        private IWpfCallback _callback;
        private IWpfNotificationManager _ntfMgr;
        private bool _isAnimation;

        public ActionPaneView()
        {
            InitializeComponent();
        }

        internal ActionPaneRootViewModel RootViewModel { get; private set; }

        public void InitDataContext(IntPtr owner, IWpfCallback callback, bool isAnimation, IWpfNotificationManager ntfMgr)
        {
            _owner = owner;
            _callback = callback;
            _isAnimation = isAnimation;
            _ntfMgr = ntfMgr;
            RootViewModel = new ActionPaneRootViewModel(owner, callback, AdjustPaneCursor, isAnimation, ntfMgr) { Dispatcher = Dispatcher };
            ActionPaneFrame.Navigate(new ActionPaneRootView { DataContext = RootViewModel });
        }

        /// <summary>
        /// Opens the share-to-IM page for the file the host prepared (null: the message alone).
        /// </summary>
        public void ShowShareIMPage(string shareFilePath)
        {
            var viewModel = new ActionPaneShareIMViewModel(_owner, _callback, AdjustPaneCursor, _isAnimation, _ntfMgr, shareFilePath) { Dispatcher = Dispatcher };
            viewModel.InitIMServiceSource();
            ActionPaneFrame.Navigate(new ActionPaneShareIMView { DataContext = viewModel });
        }

        /// <summary>
        /// Opens the share-to-social-media page for the file the host prepared (null: the message alone).
        /// </summary>
        public void ShowShareSMPage(string shareFilePath)
        {
            var viewModel = new ActionPaneShareSMViewModel(_owner, _callback, AdjustPaneCursor, _isAnimation, _ntfMgr, shareFilePath) { Dispatcher = Dispatcher };
            viewModel.InitSMServiceSource();
            ActionPaneFrame.Navigate(new ActionPaneShareSMView { DataContext = viewModel });
        }

        private void AdjustPaneCursor(bool enable)
        {
            Cursor = enable ? null : Cursors.Wait;
            ActionPaneFrame.IsEnabled = enable;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ActionPaneViewAutomationPeer(this);
        }
    }
}
