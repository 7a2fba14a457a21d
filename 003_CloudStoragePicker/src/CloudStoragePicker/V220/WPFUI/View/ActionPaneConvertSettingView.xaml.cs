/*
 * Code-behind for the convert settings pane. InitDataContext creates the view model with the owner
 * handle, the animation flag, an optional toggle and two callbacks from this view, then attaches
 * the scroll viewer to the scroll-bar notifier. The view model calls AdjustPaneCursor to lock or
 * unlock the settings grid, and SlideAnimation to slide that grid. On Loaded, the page's
 * NavigationService is given to the view model and focus moves to the first tab stop.
 * InitDataContext must run before Loaded, because the Loaded handler reads the DataContext it
 * sets.
 */
namespace CloudStoragePicker.V220.WPFUI.View
{
    #region using

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Navigation;
    using System.Windows.Threading;

    using CloudStoragePicker.V220.WPFUI.Controls;
    using CloudStoragePicker.V220.WPFUI.ViewModel;

    #endregion

    /// <summary>
    /// Defines the <see cref="ActionPaneConvertSettingView" />
    /// </summary>
    public partial class ActionPaneConvertSettingView : ViewBase
    {
        public ActionPaneConvertSettingView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The InitDataContext
        /// </summary>
        /// <param name="slidScrollBarNotifier">The slidScrollBarNotifier<see cref="ISlideScrollBarNotifier"/></param>
        /// <param name="owner">The owner<see cref="IntPtr"/></param>
        /// <param name="isAnimation">The isAnimation<see cref="bool"/></param>
        /// <param name="ConvertButton">The ConvertButton<see cref="ToggleSlider"/></param>
        public void InitDataContext(ISlideScrollBarNotifier slidScrollBarNotifier, IntPtr owner, bool isAnimation, ToggleSlider ConvertButton = null)
        {
            // Passing this view's methods as delegates lets the view model toggle the pane and
            // start its animation without holding a reference to the view.
            ActionPaneConvertSettingViewModel viewModel = new ActionPaneConvertSettingViewModel(owner, this.AdjustPaneCursor, isAnimation, this.SlideAnimation, ConvertButton);
            this.DataContext = viewModel;
            this.ActionPaneConvertScrollViewer.Init(this, slidScrollBarNotifier);
        }
        #region View Animation
        /// <summary>
        /// The AdjustPaneCursor
        /// </summary>
        /// <param name="enable">The enable<see cref="bool"/></param>
        protected override void AdjustPaneCursor(bool enable)
        {
            base.AdjustPaneCursor(enable);

            // With enable false, the grid and every setting control inside it stop taking input.
            this.ConvertSettingGrid.IsEnabled = enable;

            if (enable)
            {
                // The as-cast and null check make the refocus a no-op while the view has no
                // presentation source yet.
                IKeyboardInputSink keyboardInputSink = PresentationSource.FromVisual(this) as IKeyboardInputSink;
                if (keyboardInputSink != null)
                {
                    // FocusNavigationDirection.First places keyboard focus on the first tab stop,
                    // so keyboard use can continue once the grid is enabled again.
                    keyboardInputSink.TabInto(new TraversalRequest(FocusNavigationDirection.First));
                }
            }
        }
        #endregion

        /// <summary>
        /// The ActionPaneConvertSettingViewPage_Loaded
        /// </summary>
        /// <param name="sender">パネルのイベントソース<see cref="object"/></param>
        /// <param name="e">ルートイベント固有な状態情報とイベントデータ<see cref="RoutedEventArgs"/></param>
        private void ActionPaneConvertSettingViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            ActionPaneViewModelBase viewModelBase = this.DataContext as ActionPaneViewModelBase;
            if (viewModelBase != null)
            {
                // If DataContext is not an ActionPaneViewModelBase, for example because
                // InitDataContext has not run yet, both the hand-over and the refocus are skipped.
                viewModelBase.NavigationService = this.NavigationService;

                // Windowsタブ移動フォーカスが画面にないとタブ移動が利かない
                ((IKeyboardInputSink)PresentationSource.FromVisual(this)).TabInto(new TraversalRequest(FocusNavigationDirection.First));
            }
        }

        /// <summary>
        /// The SlideAnimation
        /// </summary>
        /// <param name="isAnimated">The isAnimated<see cref="bool"/></param>
        /// <param name="navigateToActionPaneRootPageAction">The navigateToActionPaneRootPageAction<see cref="EventHandler"/></param>
        /// <param name="isSlideIn">The isSlideIn<see cref="bool"/></param>
        private void SlideAnimation(bool isAnimated, EventHandler navigateToActionPaneRootPageAction, bool isSlideIn)
        {
            // The four arguments select the other SlideAnimation overload rather than this method,
            // so there is no recursion; the convert settings grid is the element animated.
            this.SlideAnimation(isAnimated, navigateToActionPaneRootPageAction, isSlideIn, this.ConvertSettingGrid);
        }
    }
}
