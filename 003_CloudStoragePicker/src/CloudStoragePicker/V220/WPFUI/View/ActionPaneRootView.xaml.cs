using System;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePicker.V220.WPFUI.ViewModel;

namespace CloudStoragePicker.V220.WPFUI.View
{
    /// <summary>
    /// The action pane as the host embeds it (its root page): the buttons of the selected files'
    /// actions, the switches that open the actions' setting pages, the options menu and the share
    /// buttons. The host makes it and calls InitDataContext.
    /// </summary>
    public partial class ActionPaneRootView : ViewBase
    {
        public ActionPaneRootView()
        {
            InitializeComponent();
        }

        public void InitDataContext(IntPtr owner, IWpfCallback callback, bool isAnimation, IWpfNotificationManager ntfMgr, ISlideScrollBarNotifier slidScrollBarNotifier)
        {
            DataContext = new ActionPaneRootViewModel(owner, callback, AdjustPaneCursor, isAnimation, ntfMgr)
            {
                SlideScrollBarNotifier = slidScrollBarNotifier,
                EncryptButton = EncryptButton,
                PDFButton = PDFButton,
                ResizeButton = ResizeButton,
                WatermarkButton = WatermarkButton,
                ConvertButton = ConvertButton,
                RemoveButton = RemoveButton,
            };
        }

        private void ActionPaneRootViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = (ActionPaneRootViewModel)DataContext;
            viewModel.NavigationService = NavigationService;
            EncryptButton.IsEnabled = !PickerRegeditOperation.AlwaysEncrypt();
            ActionPaneRootScrollViewer.Init(this, viewModel.SlideScrollBarNotifier);
        }

        private void OptionsButton_Click(object sender, RoutedEventArgs e)
        {
            var menu = (ContextMenu)OptionsButton.Resources["OptionsDropdownMenu"];
            menu.DataContext = DataContext;
            ((ActionPaneRootViewModel)DataContext).ViewModelCommands.ClickOptionsButtonCommand.Execute(new object[] { menu, OptionsButton });
        }
    }
}
