using System;
using System.Windows;
using CloudStoragePicker.V215.WPFUI.ViewModel;

namespace CloudStoragePicker.V215.WPFUI.View
{
    /// <summary>
    /// The action pane's share-by-instant-message page: the host's IM services (through the
    /// notification manager), the contacts of the one checked, the message, Share and Cancel.
    /// </summary>
    public partial class ActionPaneShareIMView : ViewBase
    {
        private ActionPaneShareIMViewModel _viewModel;

        public ActionPaneShareIMView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The page's view model slides the page in and, once the page is shown, lists the
        /// services (signing in to the default one).
        /// </summary>
        public void InitDataContext(IntPtr owner, IWpfCallback callback, bool isAnimation, IWpfNotificationManager ntfMgr)
        {
            EventHandler none = delegate { };
            DataContext = _viewModel = new ActionPaneShareIMViewModel(owner, callback, AdjustPaneCursor, isAnimation, ntfMgr,
                (animated, next, isSlideIn) => SlideAnimation(animated, next ?? none, isSlideIn, ShareIMGrid), false, null);
            _viewModel.ContactListBox = ContactListBox;
        }

        private void ActionPaneShareIMViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel.NavigationService = NavigationService;
            _viewModel.InitIMServiceSource();
        }

        private void ServiceCheckBox_Click(object sender, RoutedEventArgs e) =>
            _viewModel.ViewModelCommands.ChangeServiceCheckBoxCommand.Execute(new[] { sender, ServiceListBox });
    }
}
