/*
 * Code-behind for the resize settings pane. InitDataContext creates the view model, passing this
 * view's cursor and slide callbacks, and binds the scroll viewer to the notifier. When the page
 * loads, the view model gets the page's NavigationService and focus goes to the first control.
 * Loaded does nothing unless InitDataContext has already set an ActionPaneViewModelBase as
 * DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using CloudStoragePicker.V215.WPFUI.Controls;
using CloudStoragePicker.V215.WPFUI.ViewModel;

namespace CloudStoragePicker.V215.WPFUI.View
{
    public partial class ActionPaneResizeSettingView : ViewBase
    {
        public ActionPaneResizeSettingView()
        {
            InitializeComponent();
        }

        public void InitDataContext(ISlideScrollBarNotifier slidScrollBarNotifier,
            IntPtr owner, bool isAnimation, ToggleSlider resizeButton = null)
        {
            // resizeButton may be null; it goes to the view model together with the delegates it
            // calls back into.
            ActionPaneResizeSettingViewModel viewModel = new ActionPaneResizeSettingViewModel(owner, AdjustPaneCursor, isAnimation, SlideAnimation, resizeButton);
            DataContext = viewModel;
            this.ActionPaneResizeScrollViewer.Init(this, slidScrollBarNotifier);
        }

        protected override void AdjustPaneCursor(bool enable)
        {
            base.AdjustPaneCursor(enable);
            // While enable is false, the disabled grid blocks input to all of its child controls.
            ResizeSettingGrid.IsEnabled = enable;
            if (enable)
            {
                // TabInto with First selects the first tab stop; the null check covers a view that
                // has no presentation source yet.
                IKeyboardInputSink s = PresentationSource.FromVisual(this) as IKeyboardInputSink;
                if (s != null)
                {
                    s.TabInto(new TraversalRequest(FocusNavigationDirection.First));
                }
            }
        }

        private void ActionPaneResizeSettingViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            ActionPaneViewModelBase viewModel = DataContext as ActionPaneViewModelBase;
            if (viewModel != null)
            {
                viewModel.NavigationService = NavigationService;

                IKeyboardInputSink s = PresentationSource.FromVisual(this) as IKeyboardInputSink;
                s.TabInto(new TraversalRequest(FocusNavigationDirection.First));
            }
        }

        private void SlideAnimation(bool isAnimated, EventHandler navigateToActionPaneRootPageAction, bool isSlideIn)
        {
            // Fixes ResizeSettingGrid as the element the base class slides in or out.
            SlideAnimation(isAnimated, navigateToActionPaneRootPageAction, isSlideIn, ResizeSettingGrid);
        }
    }
}
