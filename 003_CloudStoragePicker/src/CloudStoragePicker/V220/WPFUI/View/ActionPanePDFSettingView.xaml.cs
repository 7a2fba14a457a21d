/*
 * Code-behind for the PDF settings pane. InitDataContext builds the view model with this view's
 * AdjustPaneCursor and SlideAnimation as callbacks, then links the scroll viewer to the scroll-bar
 * notifier. The view model uses these callbacks to lock the PDF settings grid and to slide it. On
 * Loaded, the page passes its NavigationService to the view model and focuses the first tab stop.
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

    public partial class ActionPanePDFSettingView : ViewBase
    {
        public ActionPanePDFSettingView()
        {
            this.InitializeComponent();
        }

        public void InitDataContext(ISlideScrollBarNotifier slidScrollBarNotifier, IntPtr owner, bool isAnimation, ToggleSlider pdfButton = null)
        {
            // The optional pdfButton, which may be null, is passed unchanged to the view model.
            ActionPanePDFSettingViewModel viewModel = new ActionPanePDFSettingViewModel(owner, this.AdjustPaneCursor, isAnimation, this.SlideAnimation, pdfButton);
            this.DataContext = viewModel;
            this.ActionPanePDFSetScrollViewer.Init(this, slidScrollBarNotifier);
        }

        #region View Animation
        protected override void AdjustPaneCursor(bool enable)
        {
            base.AdjustPaneCursor(enable);

            // While enable is false, no control inside the PDF settings grid takes input.
            this.PDFSettingGrid.IsEnabled = enable;

            if (enable)
            {
                // Refocusing is skipped without error while the view is not yet attached to a
                // presentation source.
                IKeyboardInputSink keyboardInputSink = PresentationSource.FromVisual(this) as IKeyboardInputSink;
                if (keyboardInputSink != null)
                {
                    keyboardInputSink.TabInto(new TraversalRequest(FocusNavigationDirection.First));
                }
            }
        }
        #endregion

        private void ActionPanePDFSettingViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            ActionPaneViewModelBase viewModelBase = this.DataContext as ActionPaneViewModelBase;
            if (viewModelBase != null)
            {
                // Runs only once DataContext holds an ActionPaneViewModelBase, so InitDataContext
                // has to come before loading.
                viewModelBase.NavigationService = this.NavigationService;

                // Windowsタブ移動フォーカスが画面にないとタブ移動が利かない
                ((IKeyboardInputSink)PresentationSource.FromVisual(this)).TabInto(new TraversalRequest(FocusNavigationDirection.First));
            }
        }

        private void SlideAnimation(bool isAnimated, EventHandler navigateToActionPaneRootPageAction, bool isSlideIn)
        {
            // Calls the four-argument overload, not itself, with the PDF settings grid as the
            // animated element.
            this.SlideAnimation(isAnimated, navigateToActionPaneRootPageAction, isSlideIn, this.PDFSettingGrid);
        }
    }
}
