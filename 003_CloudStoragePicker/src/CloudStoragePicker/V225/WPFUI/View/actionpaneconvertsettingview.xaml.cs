/*
 * Code-behind for the conversion settings page. InitDataContext builds the view model and hands it
 * two callbacks from this page, AdjustPaneCursor and SlideAnimation, so the view model can lock
 * the settings grid and run the slide transition on it. It must run before the Loaded event, since
 * the Loaded handler only acts on a view model already set as DataContext.
 */
using CloudStoragePicker.V225.WPFUI.Controls;
using CloudStoragePicker.V225.WPFUI.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Navigation;
using ISlideScrollBarNotifier = CloudStoragePicker.V230.WPFUI.ISlideScrollBarNotifier;

namespace CloudStoragePicker.V225.WPFUI.View
{
    /// <summary>
    /// ActionPaneConvertSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class ActionPaneConvertSettingView : ViewBase
    {
        public ActionPaneConvertSettingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The optional ConvertButton is passed straight to the view model. The scroll viewer is
        /// initialised only after the DataContext has been assigned.
        /// </summary>
        public void InitDataContext(ISlideScrollBarNotifier slidScrollBarNotifier, IntPtr owner, bool isAnimation, ToggleSlider ConvertButton = null)
        {
            ViewModel.ActionPaneConvertSettingViewModel viewModel = new ActionPaneConvertSettingViewModel(owner, AdjustPaneCursor, isAnimation, SlideAnimation, ConvertButton);
            this.DataContext = viewModel;

            //init AdornedScrollViewer control
            this.ActionPaneConvertScrollViewer.Init(this, slidScrollBarNotifier);
        }

        /// <summary>
        /// Toggles the whole ConvertSettingGrid together with the base behaviour. On enable,
        /// keyboard focus goes to the first tab stop of the hosting source, and this step is
        /// skipped when the page has no presentation source yet.
        /// </summary>
        override protected void AdjustPaneCursor(bool enable)
        {
            base.AdjustPaneCursor(enable);
            ConvertSettingGrid.IsEnabled = enable;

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
        /// The NavigationService is read here, after the page has loaded into its host, and copied
        /// to the view model so that it can navigate.
        /// </summary>
        private void ActionPaneConvertSettingViewPage_Loaded(object sender, RoutedEventArgs e)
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
        /// Matches the view model's three-argument callback by supplying ConvertSettingGrid as the
        /// element the base animation slides.
        /// </summary>
        private void SlideAnimation(bool isAnimated, EventHandler navigateToActionPaneRootPageAction, bool isSlideIn)
        {
            base.SlideAnimation(isAnimated, navigateToActionPaneRootPageAction, isSlideIn, ConvertSettingGrid);
        }
    }    
}
