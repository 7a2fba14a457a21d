using System;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePicker.V230.WPFUI.ViewModel;

namespace CloudStoragePicker.V230.WPFUI.View
{
    /// <summary>
    /// The action pane as the host embeds it: a frame showing the root page (the transform
    /// switches, each with its settings page) and the share-to-IM page the host opens.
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

        public void InitDataContext(IntPtr owner, IWpfCallback callback, bool isAnimation, IWpfNotificationManager ntfMgr, ISlideScrollBarNotifier slideScrollBarNotifier)
        {
            _owner = owner;
            _callback = callback;
            _isAnimation = isAnimation;
            _ntfMgr = ntfMgr;
            var rootView = new ActionPaneRootView();
            rootView.InitDataContext(owner, callback, isAnimation, slideScrollBarNotifier);
            ActionPaneFrame.Navigate(rootView);
        }

        /// <summary>
        /// Opens the share-to-IM page for the file the host prepared (null: the message alone).
        /// </summary>
        public void ShowShareIMPage(string shareFilePath)
        {
            var page = new ActionPaneShareIMView();
            page.InitDataContext(_owner, _callback, _isAnimation, _ntfMgr, shareFilePath);
            ActionPaneFrame.Navigate(page);
        }
    }
}
