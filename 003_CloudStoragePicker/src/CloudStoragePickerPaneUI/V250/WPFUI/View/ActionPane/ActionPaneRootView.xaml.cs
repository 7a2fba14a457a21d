using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.ActionPane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.View.ActionPane
{
    /// <summary>
    /// The action pane's root page; its view model (ActionPaneRootViewModel) is its DataContext and
    /// its buttons run the view model's commands.
    /// </summary>
    public partial class ActionPaneRootView : Page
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
        }

        /// <summary>
        /// While a job of the pane runs the page takes no input and shows the busy cursor.
        /// </summary>
        private void AdjustPaneCursor(bool enable)
        {
            ActionPaneRootPanel.IsEnabled = enable;
            Cursor = enable ? null : Cursors.Wait;
        }

        private void ActionPaneRootView_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
                ViewModel.NavigationService = NavigationService;
        }

        private void SignPDFSettingsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OpenSignPDFSettingAction();
        }

        private void WatermarkSettingsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OpenWatermarkSettingAction();
        }

        private void OptionsButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ViewModelCommands.ClickOptionsButtonCommand.Execute(new object[] { OptionsDropdownMenu, OptionsButton });
        }
    }
}
