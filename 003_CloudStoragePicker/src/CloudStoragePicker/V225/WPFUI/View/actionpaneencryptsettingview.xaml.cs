/*
 * Code-behind for the encryption settings page. It builds its view model with the owner handle, an
 * IWpfCallback and two page callbacks: AdjustPaneCursor to lock or unlock EncryptSettingGrid, and
 * SlideAnimation to animate that grid. On Loaded it passes its NavigationService to the view model
 * and moves focus to the first control. Hyperlinks in the page are opened outside the navigation
 * host.
 */
using System;
using System.Windows;
using System.Diagnostics;
using CloudStoragePicker.V225.WPFUI.Controls;
using CloudStoragePicker.V225.WPFUI.ViewModel;
using System.Windows.Navigation;
using System.Windows.Input;
using System.Windows.Interop;
using ISlideScrollBarNotifier = CloudStoragePicker.V230.WPFUI.ISlideScrollBarNotifier;

namespace CloudStoragePicker.V225.WPFUI.View
{
    /// <summary>
    /// ActionPaneEncryptSettingView.xamlの相互作用ロジック
    /// </summary>
    public partial class ActionPaneEncryptSettingView : ViewBase
    {
        public ActionPaneEncryptSettingView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The callback and the optional encryptButton go unchanged into the view model. The scroll
        /// viewer is initialised after the DataContext is set, with this page and the notifier.
        /// </summary>
        public void InitDataContext(ISlideScrollBarNotifier slidScrollBarNotifier, IntPtr owner, IWpfCallback callback, bool isAnimation, ToggleSlider encryptButton = null)
        {
            ViewModel.ActionPaneEncryptSettingViewModel viewModel = new ActionPaneEncryptSettingViewModel(owner, callback, AdjustPaneCursor, isAnimation, SlideAnimation, encryptButton);
            this.DataContext = viewModel;

            //init AdornedScrollViewer control
            this.ActionPaneEncryptScrollViewer.Init(this, slidScrollBarNotifier);
        }

        /// <summary>
        /// Disables EncryptSettingGrid while the pane is locked. When re-enabled, it tabs into the
        /// first focusable element, but only if the page is attached to a presentation source.
        /// </summary>
        override protected void AdjustPaneCursor(bool enable)
        {
            base.AdjustPaneCursor(enable);
            EncryptSettingGrid.IsEnabled = enable;

            if (enable)
            {
                IKeyboardInputSink kis = PresentationSource.FromVisual(this) as IKeyboardInputSink;
                if (kis != null)
                {
                    kis.TabInto(new TraversalRequest(FocusNavigationDirection.First));
                }
            }
        }

        /// <summary>
        /// Does nothing unless InitDataContext has already set an ActionPaneViewModelBase as
        /// DataContext. Otherwise the view model receives the host's NavigationService and focus
        /// moves to the first tab stop.
        /// </summary>
        private void ActionPaneEncryptSettingViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            ActionPaneViewModelBase vm = this.DataContext as ActionPaneViewModelBase;
            if (vm != null)
            {
                vm.NavigationService = this.NavigationService;

                IKeyboardInputSink kis = PresentationSource.FromVisual(this) as IKeyboardInputSink;
                kis.TabInto(new TraversalRequest(FocusNavigationDirection.First));
            }
        }

        /// <summary>
        /// Binds EncryptSettingGrid as the animated element for the base SlideAnimation.
        /// </summary>
        private void SlideAnimation(bool isAnimated, EventHandler navigateToActionPaneRootPageAction, bool isSlideIn)
        {
            base.SlideAnimation(isAnimated, navigateToActionPaneRootPageAction, isSlideIn, EncryptSettingGrid);
        }

        /// <summary>
        /// Starts a process for the link's absolute URI instead of letting the hosting frame
        /// navigate. Setting Handled stops the frame from also following the link.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
