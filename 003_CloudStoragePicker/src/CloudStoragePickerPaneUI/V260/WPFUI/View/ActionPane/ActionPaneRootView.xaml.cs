using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.ActionPane;

namespace CloudStoragePickerPaneUI.V260.WPFUI.View.ActionPane
{
    /// <summary>
    /// The action pane's root page: new, open, manage, share and preview buttons that run the
    /// commands of its view model (ActionPaneRootViewModel, its DataContext).
    /// </summary>
    public partial class ActionPaneRootView : Page
    {
        public ActionPaneRootView()
        {
            InitializeComponent();
        }

        public void InitDataContext(IntPtr owner, IWpfCallback callback, bool isAnimation, IWpfNotificationManager ntfMgr)
        {
            // The page takes no input and shows the busy cursor while a job of the pane runs.
            Action<bool> adjustPaneCursor = enable =>
            {
                ActionPaneRootPanel.IsEnabled = enable;
                Cursor = enable ? null : Cursors.Wait;
            };
            DataContext = new ActionPaneRootViewModel(owner, callback, adjustPaneCursor, isAnimation, ntfMgr) { Dispatcher = Dispatcher };
        }

        private void ActionPaneRootView_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ActionPaneRootViewModel;
            if (viewModel != null)
                viewModel.NavigationService = NavigationService;
        }
    }
}
