/*
 * Code-behind for the resize settings page. InitDataContext wires a new view model to two page
 * callbacks: AdjustPaneCursor, which enables or disables ResizeSettingGrid, and SlideAnimation,
 * which animates that grid. The Loaded handler later passes the NavigationService to that view
 * model and focuses the first control, which relies on InitDataContext having run first.
 */
using CloudStoragePicker.V225.WPFUI.Controls;
using CloudStoragePicker.V225.WPFUI.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using ISlideScrollBarNotifier = CloudStoragePicker.V230.WPFUI.ISlideScrollBarNotifier;

namespace CloudStoragePicker.V225.WPFUI.View
{
    /// <summary>
    /// ActionPaneResizeSettingView.xamlの相互作用ロジック
    /// </summary>
    public partial class ActionPaneResizeSettingView : ViewBase
    {
        public ActionPaneResizeSettingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The optional resizeButton is handed to the view model. The scroll viewer is set up after
        /// the DataContext is assigned.
        /// </summary>
        public void InitDataContext(ISlideScrollBarNotifier slidScrollBarNotifier, IntPtr owner, bool isAnimation, ToggleSlider resizeButton = null)
        {
            ViewModel.ActionPaneResizeSettingViewModel viewModel = new ActionPaneResizeSettingViewModel(owner, AdjustPaneCursor, isAnimation,SlideAnimation, resizeButton);
            this.DataContext = viewModel;

            //init AdornedScrollViewer control
            this.ActionPaneResizeScrollViewer.Init(this, slidScrollBarNotifier);
        }

        /// <summary>
        /// Adds enabling or disabling of ResizeSettingGrid to the base handling. When enabling, it
        /// tabs into the first focusable element if the page is attached to a presentation source.
        /// </summary>
        override protected void AdjustPaneCursor(bool enable)
        {
            base.AdjustPaneCursor(enable);
            ResizeSettingGrid.IsEnabled = enable;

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
        /// The page's NavigationService is read once the page is loaded into its host and stored on
        /// the view model. Nothing happens if the DataContext is not an ActionPaneViewModelBase.
        /// </summary>
        private void ActionPaneResizeSettingViewPage_Loaded(object sender, RoutedEventArgs e)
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
        /// Fixes ResizeSettingGrid as the animated element so the callback matches the view model's
        /// three-argument signature.
        /// </summary>
        private void SlideAnimation(bool isAnimated, EventHandler navigateToActionPaneRootPageAction, bool isSlideIn)
        {
            base.SlideAnimation(isAnimated, navigateToActionPaneRootPageAction, isSlideIn, ResizeSettingGrid);
        }
    }
}
