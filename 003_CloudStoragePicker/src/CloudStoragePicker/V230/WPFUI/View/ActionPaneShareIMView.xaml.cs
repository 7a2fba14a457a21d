/*
 * Builds the share-to-IM page's view model and gives it the page's contact list, dispatcher,
 * cursor and slide helpers, then fills its service list before binding it. Page_Loaded then gives
 * it the frame's navigation service. A click on a service check box is passed to it along with the
 * service list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePicker.V230.WPFUI.ViewModel;

namespace CloudStoragePicker.V230.WPFUI.View
{
    /// <summary>
    /// The share-to-IM page: the IM services of the host's notification manager, the contacts of
    /// the one chosen, the message, and Share.
    /// </summary>
    public partial class ActionPaneShareIMView : ViewBase
    {
        public ActionPaneShareIMView()
        {
            InitializeComponent();
        }

        public void InitDataContext(IntPtr owner, IWpfCallback callback, bool isAnimation, IWpfNotificationManager ntfMgr, string shareFilePath)
        {
            // A null navigate handler becomes an empty one, so the slide still runs. A null
            // shareFilePath is passed as false together with that null.
            var viewModel = new ActionPaneShareIMViewModel(owner, callback, AdjustPaneCursor, isAnimation, ntfMgr,
                (animated, navigate, slideIn) => SlideAnimation(animated, navigate ?? ((sender, e) => { }), slideIn, ShareIMGrid),
                shareFilePath != null, shareFilePath) { Dispatcher = Dispatcher };
            viewModel.ContactListBox = ContactListBox;
            viewModel.InitIMServiceSource();
            DataContext = viewModel;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ((ActionPaneViewModelBase)DataContext).NavigationService = NavigationService;
        }

        private void ServiceCheckBox_Click(object sender, RoutedEventArgs e)
        {
            ((ActionPaneShareIMViewModel)DataContext).ChangeServiceCheckBoxAction((CheckBox)sender, ServiceListBox);
        }
    }
}
