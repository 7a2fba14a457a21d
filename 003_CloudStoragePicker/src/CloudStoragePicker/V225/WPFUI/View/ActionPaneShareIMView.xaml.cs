using System;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePicker.V225.WPFUI.ViewModel;

namespace CloudStoragePicker.V225.WPFUI.View
{
    /// <summary>
    /// V225's share-to-IM page: the IM services of the host's notification manager, the contacts
    /// of those checked, the message; Share sends it (with the file the host prepared).
    /// </summary>
    public partial class ActionPaneShareIMView : ViewBase
    {
        public ActionPaneShareIMView()
        {
            InitializeComponent();
            Loaded += delegate { Model.NavigationService = NavigationService; };
        }

        private ActionPaneShareIMViewModel Model => (ActionPaneShareIMViewModel)DataContext;

        public void InitDataContext(IntPtr owner, IWpfCallback callback, bool isAnimation, IWpfNotificationManager ntfMgr, string shareFilePath)
        {
            DataContext = new ActionPaneShareIMViewModel(owner, callback, AdjustPaneCursor, isAnimation, ntfMgr,
                (animated, navigate, slideIn) => SlideAnimation(animated, navigate ?? delegate { }, slideIn, ShareIMGrid), shareFilePath != null, shareFilePath)
            {
                Dispatcher = Dispatcher,
                ContactListBox = ContactListBox,
            };
            Model.InitIMServiceSource();
        }

        private void Service_Click(object sender, RoutedEventArgs e) => Model.ChangeServiceCheckBoxAction((CheckBox)sender, ServiceListBox);
    }
}
