using System;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePicker.V220.WPFUI.ViewModel;

namespace CloudStoragePicker.V220.WPFUI.View
{
    /// <summary>
    /// The action pane's share-to-social-media page: the host's social media services (through
    /// the notification manager), a group where a service has groups, the message, Share and
    /// Cancel.
    /// </summary>
    public partial class ActionPaneShareSMView : ViewBase
    {
        public ActionPaneShareSMView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The page over the host of V220's pane or of V215's (the same share calls).
        /// </summary>
        public void InitDataContext(IntPtr owner, CloudStoragePickerPaneUI.IActionPaneCallback callback, bool isAnimation, V215.WPFUI.IWpfNotificationManager ntfMgr)
        {
            DataContext = new ActionPaneShareSMViewModel(owner, callback, AdjustPaneCursor, isAnimation, ntfMgr,
                (animated, next, isSlideIn) => SlideAnimation(animated, next ?? delegate { }, isSlideIn, ShareSMGrid), null);
        }

        private void ActionPaneShareSMViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = (ActionPaneShareSMViewModel)DataContext;
            viewModel.NavigationService = NavigationService;
            viewModel.InitSMServiceSource();
        }

        private void GroupComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((ActionPaneShareSMViewModel)DataContext).ViewModelCommands.ClickComboBoxCommand.Execute(sender);
        }
    }
}
