/*
 * Code-behind for the encryption settings pane. InitDataContext builds the pane's view model,
 * handing it this view's cursor and slide callbacks, then binds the scroll viewer to the
 * scroll-bar notifier. When the page loads, the view model receives the page's NavigationService
 * and keyboard focus moves into the pane. InitDataContext has to run before Loaded, because the
 * Loaded handler does nothing unless DataContext holds an ActionPaneViewModelBase. Hyperlinks in
 * the pane open outside the application.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using CloudStoragePicker.V215.WPFUI.Controls;
using CloudStoragePicker.V215.WPFUI.ViewModel;

namespace CloudStoragePicker.V215.WPFUI.View
{
    public partial class ActionPaneEncryptSettingView : ViewBase
    {
        public ActionPaneEncryptSettingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The optional encryptButton stays null unless the caller passes one, and is handed to the
        /// view model unchanged.
        /// </summary>
        public void InitDataContext(ISlideScrollBarNotifier slidScrollBarNotifier,
            IntPtr owner, IWpfCallback callback, bool isAnimation, ToggleSlider encryptButton = null)
        {
            ActionPaneEncryptSettingViewModel viewModel =
                new ActionPaneEncryptSettingViewModel(owner, callback,
                    AdjustPaneCursor, isAnimation, SlideAnimation, encryptButton);
            DataContext = viewModel;
            this.ActionPaneEncryptScrollViewer.Init(this, slidScrollBarNotifier);
        }

        protected override void AdjustPaneCursor(bool enable)
        {
            base.AdjustPaneCursor(enable);
            // Disabling the grid disables every control inside it, so the pane takes no input
            // while enable is false.
            EncryptSettingGrid.IsEnabled = enable;
            if (enable)
            {
                // TabInto with First puts focus on the first tab stop of the hosting source; s is
                // null when the view is not connected to a presentation source.
                IKeyboardInputSink s = PresentationSource.FromVisual(this) as IKeyboardInputSink;
                if (s != null)
                {
                    s.TabInto(new TraversalRequest(FocusNavigationDirection.First));
                }
            }
        }

        private void ActionPaneEncryptSettingViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            ActionPaneViewModelBase viewModel = DataContext as ActionPaneViewModelBase;
            if (viewModel != null)
            {
                viewModel.NavigationService = NavigationService;
                IKeyboardInputSink s = PresentationSource.FromVisual(this) as IKeyboardInputSink;
                s.TabInto(new TraversalRequest(FocusNavigationDirection.First));
            }
        }

        /// <summary>
        /// Adapts the base class SlideAnimation to the three-argument delegate the view model
        /// expects, always animating EncryptSettingGrid.
        /// </summary>
        private void SlideAnimation(bool isAnimated, EventHandler navigateToActionPaneRootPageAction, bool isSlideIn)
        {
            SlideAnimation(isAnimated, navigateToActionPaneRootPageAction, isSlideIn, EncryptSettingGrid);
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Starts a process for the link's absolute URI; marking the event handled keeps the
            // page's own navigation from also following the link.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
