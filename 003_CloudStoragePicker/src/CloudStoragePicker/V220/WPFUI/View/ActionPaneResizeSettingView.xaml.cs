/*
 * Code-behind for the resize settings pane. InitDataContext creates the view model, handing it the
 * owner handle, the animation flag, the optional resize toggle, and this view's methods for
 * locking and animating the grid. It then links the scroll viewer to the scroll-bar notifier. When
 * loaded, the page shares its NavigationService with the view model and focuses the first tab
 * stop.
 */
namespace CloudStoragePicker.V220.WPFUI.View
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;

    using CloudStoragePicker.V220.WPFUI.Controls;
    using CloudStoragePicker.V220.WPFUI.ViewModel;

    public partial class ActionPaneResizeSettingView : ViewBase
    {
        public ActionPaneResizeSettingView()
        {
            this.InitializeComponent();
        }

        public void InitDataContext(ISlideScrollBarNotifier slidScrollBarNotifier, IntPtr owner, bool isAnimation, ToggleSlider resizeButton = null)
        {
            // Both callbacks are this view's methods, so whatever the view model triggers acts on
            // the resize settings grid.
            ActionPaneResizeSettingViewModel viewModel = new ActionPaneResizeSettingViewModel(owner, this.AdjustPaneCursor, isAnimation, this.SlideAnimation, resizeButton);
            this.DataContext = viewModel;
            this.ActionPaneResizeScrollViewer.Init(this, slidScrollBarNotifier);
        }

        #region View Animation
        protected override void AdjustPaneCursor(bool enable)
        {
            base.AdjustPaneCursor(enable);

            // Passing false disables the grid and every resize control inside it.
            this.ResizeSettingGrid.IsEnabled = enable;

            if (enable)
            {
                // A view with no presentation source yields null here, and the refocus step is
                // then skipped.
                IKeyboardInputSink keyboardInputSink = PresentationSource.FromVisual(this) as IKeyboardInputSink;
                if (keyboardInputSink != null)
                {
                    keyboardInputSink.TabInto(new TraversalRequest(FocusNavigationDirection.First));
                }
            }
        }
        #endregion

        private void ActionPaneResizeSettingViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            ActionPaneViewModelBase viewModelBase = this.DataContext as ActionPaneViewModelBase;
            if (viewModelBase != null)
            {
                // The view model can navigate only after this runs, which requires InitDataContext
                // to have set DataContext first.
                viewModelBase.NavigationService = this.NavigationService;

                // Windowsタブ移動フォーカスが画面にないとタブ移動が利かない
                ((IKeyboardInputSink)PresentationSource.FromVisual(this)).TabInto(new TraversalRequest(FocusNavigationDirection.First));
            }
        }

        private void SlideAnimation(bool isAnimated, EventHandler navigateToActionPaneRootPageAction, bool isSlideIn)
        {
            // The extra grid argument routes the call to the other overload; the resize settings
            // grid is the element that slides.
            this.SlideAnimation(isAnimated, navigateToActionPaneRootPageAction, isSlideIn, this.ResizeSettingGrid);
        }
    }
}
