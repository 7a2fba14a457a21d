using System;
using System.Windows;
using CloudStoragePicker.V240.WPFUI.ViewModel.ActionPane;

namespace CloudStoragePicker.V240.WPFUI.View.ActionPane
{
    /// <summary>
    /// The 2.40 action pane's root page; the host's entry hands it the window, callback and
    /// notification manager.
    /// </summary>
    public partial class ActionPaneRootView : ViewBase
    {
        public ActionPaneRootView()
        {
            InitializeComponent();
        }

        internal ActionPaneRootViewModel ViewModel
        {
            get { return DataContext as ActionPaneRootViewModel; }
        }

        public void InitDataContext(IntPtr owner, IWpfCallback callback, bool isAnimation, IWpfNotificationManager ntfMgr)
        {
            DataContext = new ActionPaneRootViewModel(owner, callback, AdjustPaneCursor, isAnimation, ntfMgr) { Dispatcher = Dispatcher };
            // The options menu opens from its button only (on a left click, through the command).
            OptionsButton.CommandParameter = new object[] { OptionsMenu, OptionsButton };
            OptionsButton.ContextMenu = null;
            OptionsMenu.DataContext = DataContext;
        }

        private void ActionPaneRootViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
                ViewModel.NavigationService = NavigationService;
        }
    }
}
