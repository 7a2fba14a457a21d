/*
 * Code-behind for the encrypt settings pane, with the same steps as the other action panes.
 * InitDataContext also passes an IWpfCallback through to the view model. The view model drives the
 * grid's enabled state and slide animation through this view's methods. Hyperlinks in the pane
 * open their target through a new process rather than by in-page navigation.
 */
namespace CloudStoragePicker.V220.WPFUI.View
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Navigation;

    using CloudStoragePicker.V220.WPFUI.Controls;
    using CloudStoragePicker.V220.WPFUI.ViewModel;

    public partial class ActionPaneEncryptSettingView : ViewBase
    {
        public ActionPaneEncryptSettingView()
        {
            this.InitializeComponent();
        }

        public void InitDataContext(ISlideScrollBarNotifier slidScrollBarNotifier, IntPtr owner, IWpfCallback callback, bool isAnimation, ToggleSlider encryptButton = null)
        {
            // The callback object goes straight to the view model; the view itself never calls it.
            ActionPaneEncryptSettingViewModel viewModel = new ActionPaneEncryptSettingViewModel(owner, callback, this.AdjustPaneCursor, isAnimation, this.SlideAnimation, encryptButton);
            this.DataContext = viewModel;
            this.ActionPaneEncryptScrollViewer.Init(this, slidScrollBarNotifier);
        }

        #region View Animation
        protected override void AdjustPaneCursor(bool enable)
        {
            base.AdjustPaneCursor(enable);

            // Disabling the grid blocks all encrypt settings while the view model keeps the pane
            // locked.
            this.EncryptSettingGrid.IsEnabled = enable;

            if (enable)
            {
                IKeyboardInputSink keyboardInputSink = PresentationSource.FromVisual(this) as IKeyboardInputSink;
                if (keyboardInputSink != null)
                {
                    // Runs only when re-enabling and when the view has a presentation source,
                    // returning focus to the first tab stop.
                    keyboardInputSink.TabInto(new TraversalRequest(FocusNavigationDirection.First));
                }
            }
        }
        #endregion

        private void ActionPaneEncryptSettingViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            ActionPaneViewModelBase viewModelBase = this.DataContext as ActionPaneViewModelBase;
            if (viewModelBase != null)
            {
                // The view model gets this page's NavigationService only if InitDataContext has
                // already set a matching DataContext.
                viewModelBase.NavigationService = this.NavigationService;

                // Windowsタブ移動フォーカスが画面にないとタブ移動が利かない
                ((IKeyboardInputSink)PresentationSource.FromVisual(this)).TabInto(new TraversalRequest(FocusNavigationDirection.First));
            }
        }

        private void SlideAnimation(bool isAnimated, EventHandler navigateToActionPaneRootPageAction, bool isSlideIn)
        {
            // Binds the three-argument delegate shape to the grid-specific overload, naming the
            // encrypt settings grid as the element to slide.
            this.SlideAnimation(isAnimated, navigateToActionPaneRootPageAction, isSlideIn, this.EncryptSettingGrid);
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // The link's absolute URI is handed to Process.Start.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the routed event handled stops it from being processed further, so the host
            // does not navigate to the link as well.
            e.Handled = true;
        }
    }
}
