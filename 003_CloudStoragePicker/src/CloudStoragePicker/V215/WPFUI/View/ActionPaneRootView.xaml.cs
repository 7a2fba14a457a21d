/*
 * Code-behind for the root action pane, which also hosts a preview view. InitDataContext creates
 * the root view model, gives it the pane's four toggle buttons, and passes the same callback and
 * owner handle to the preview view. The scroll-bar notifier is stored, and the scroll viewer is
 * bound to it only on Loaded. While the page is loaded, the view model's preview-change events are
 * forwarded to the preview view. Loaded also sets the view model's NavigationService and the
 * encryption toggle state. A completed storyboard moves focus into the preview. InitDataContext
 * must run before Loaded, because both Loaded and Unloaded act only when DataContext is an
 * ActionPaneRootViewModel.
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
    public partial class ActionPaneRootView : ViewBase
    {
        /// <summary>
        /// Set in InitDataContext and read in the Loaded handler, where the scroll viewer is bound
        /// to it.
        /// </summary>
        private ISlideScrollBarNotifier _slidScrollBarNotifier;
        public ActionPaneRootView()
        {
            InitializeComponent();
        }

        public void InitDataContext(IntPtr owner, IWpfCallback callback, bool isAnimation, IWpfNotificationManager ntfMgr, ISlideScrollBarNotifier slidScrollBarNotifier)
        {
            ActionPaneRootViewModel viewModel = new ActionPaneRootViewModel(owner, callback, AdjustPaneCursor, isAnimation, ntfMgr, slidScrollBarNotifier);
            DataContext = viewModel;

            // Gives the view model the toggle controls declared in this view's markup, so it can
            // use the actual instances.
            viewModel.EncryptButton = this.EncryptButton;
            viewModel.PDFButton = this.PDFButton;
            viewModel.ResizeButton = this.ResizeButton;
            viewModel.WatermarkButton = this.WatermarkButton;
            // The preview view gets the same callback and owner window handle as the view model.
            this.previewView.WpfCallback = callback;
            this.previewView.Owner = owner;

            this._slidScrollBarNotifier = slidScrollBarNotifier;
        }

        protected override void AdjustPaneCursor(bool enable)
        {
            base.AdjustPaneCursor(enable);
            // Disabling ActionPaneRootGrid blocks input to every control in the pane until enable
            // is true again.
            ActionPaneRootGrid.IsEnabled = enable;
            if (enable)
            {
                IKeyboardInputSink s = PresentationSource.FromVisual(this) as IKeyboardInputSink;
                if (s != null)
                {
                    s.TabInto(new TraversalRequest(FocusNavigationDirection.First));
                }
            }
        }

        private void OptionsDropdownMenu_Initialized(object sender, System.EventArgs e)
        {
            // Clearing ContextMenu when the menu initializes means OptionsButton shows no context
            // menu.
            OptionsButton.ContextMenu = null;
        }

        private void ActionPaneRootViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            ActionPaneRootViewModel viewModel = DataContext as ActionPaneRootViewModel;
            if (viewModel != null)
            {
                // Each Loaded adds a handler and each Unloaded removes one; the removal works
                // because delegates to the same method on the same target compare equal.
                viewModel.OnCheckPreviewChanges += new CheckPreviewChanges(viewModel_OnCheckPreviewChanges);
                viewModel.NavigationService = NavigationService;
                // When the registry setting says to always encrypt, encryption cannot be toggled,
                // so IsEnableEncrypt is false.
                viewModel.IsEnableEncrypt = !PickerRegeditOperation.AlwaysEncrypt();

                IKeyboardInputSink s = PresentationSource.FromVisual(this) as IKeyboardInputSink;
                s.TabInto(new TraversalRequest(FocusNavigationDirection.First));

                // The scroll viewer is bound here, not in InitDataContext as in the setting panes,
                // using the notifier stored earlier.
                this.ActionPaneRootScrollViewer.Init(this, _slidScrollBarNotifier);
            }
        }

        void viewModel_OnCheckPreviewChanges(object sender, PreviewChangesEventArgs e)
        {
            // IgnoreChanges picks the call: false makes the preview check for changes, true makes
            // it ignore them.
            if (!e.IgnoreChanges)
            {
                this.previewView.CheckPreviewChanges();
            }
            else
            {
                this.previewView.IgnorePreviewChanges();
            }
        }

        private void ActionPaneRootViewPage_Unloaded(object sender, RoutedEventArgs e)
        {
            ActionPaneRootViewModel viewModel = DataContext as ActionPaneRootViewModel;
            if (viewModel != null)
            {
                // Keeps a reloaded page from forwarding each event twice.
                viewModel.OnCheckPreviewChanges -= new CheckPreviewChanges(viewModel_OnCheckPreviewChanges);
            }
        }

        private void Storyboard_Completed(object sender, System.EventArgs e)
        {
            // After the storyboard finishes, focus moves into the preview view's handler.
            this.previewView.TabIntoPreviewHandlerView();
        }

        /// <summary>
        /// The share buttons: instant messages open the share page (the notification manager's
        /// services and contacts); e-mail, social media and the clipboard are the host's.
        /// </summary>
        private void Share_Click(object sender, RoutedEventArgs e)
        {
            ((ActionPaneRootViewModel)DataContext).ClickShareButton(
                sender == EmailButton ? ActionPaneButtonID.EmailButton
                : sender == InstantMessageButton ? ActionPaneButtonID.InstantMessageButton
                : sender == SocialMediaButton ? ActionPaneButtonID.SocialMediaButton
                : ActionPaneButtonID.ShareViaClipboardButton);
        }

        private void MyContactsMenuButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Button_8Button_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
