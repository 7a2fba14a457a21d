/*
 * Builds the share-by-instant-message page's view model and gives it the page's controls.
 * InitDataContext has to run before the page loads, since the Loaded handler casts DataContext to
 * that view model. A service check box click goes to the view model's command together with the
 * service list box.
 */
using System;
using System.Windows;
using CloudStoragePicker.V220.WPFUI.ViewModel;

namespace CloudStoragePicker.V220.WPFUI.View
{
    /// <summary>
    /// The action pane's share-by-instant-message page: the host's IM services (through the
    /// notification manager), the contacts of the one checked, the message, Share and Cancel.
    /// </summary>
    public partial class ActionPaneShareIMView : ViewBase
    {
        public ActionPaneShareIMView()
        {
            InitializeComponent();
        }

        public void InitDataContext(IntPtr owner, IWpfCallback callback, bool isAnimation, IWpfNotificationManager ntfMgr)
        {
            // A null continuation becomes an empty delegate, so SlideAnimation always gets a
            // handler; the slide runs on ShareIMGrid.
            DataContext = new ActionPaneShareIMViewModel(owner, callback, AdjustPaneCursor, isAnimation, ntfMgr,
                (animated, next, isSlideIn) => SlideAnimation(animated, next ?? delegate { }, isSlideIn, ShareIMGrid), false, null)
            {
                ContactListBox = ContactListBox,
            };
        }

        private void ActionPaneShareIMViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = (ActionPaneShareIMViewModel)DataContext;
            // Set here, once the page sits in a frame, before the service list is filled.
            viewModel.NavigationService = NavigationService;
            viewModel.InitIMServiceSource();
        }

        private void ServiceCheckBox_Click(object sender, RoutedEventArgs e)
        {
            ((ActionPaneShareIMViewModel)DataContext).ViewModelCommands.ChangeServiceCheckBoxCommand.Execute(new[] { sender, ServiceListBox });
        }
    }
}
