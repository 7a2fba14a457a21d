/*
 * Hosts the transform switches and the buttons to their settings pages. InitDataContext must run
 * before any click or toggle, because every handler relies on the owner, callback, animation flag
 * and notifier it stores. A switch change is reported to the host as the ActionPaneButtonID named
 * like the switch. Each options button builds its settings page, gives it the stored values and
 * its matching switch, and navigates to it.
 */
using System;
using System.Windows;
using CloudStoragePicker.V230.WPFUI.Controls;

namespace CloudStoragePicker.V230.WPFUI.View
{
    /// <summary>
    /// The action pane's root page: a switch per transform (encrypt, convert to PDF, resize or
    /// convert photos, remove personal data) that tells the host its state, and beside it the
    /// button that opens the transform's settings page.
    /// </summary>
    public partial class ActionPaneRootView : ViewBase
    {
        /// <summary>
        /// These fields are held only so they can be passed on to the settings pages and the host
        /// callback.
        /// </summary>
        private IntPtr _owner;
        private IWpfCallback _callback;
        private bool _isAnimation;
        private ISlideScrollBarNotifier _notifier;

        public ActionPaneRootView()
        {
            InitializeComponent();
        }

        public void InitDataContext(IntPtr owner, IWpfCallback callback, bool isAnimation, ISlideScrollBarNotifier notifier)
        {
            _owner = owner;
            _callback = callback;
            _isAnimation = isAnimation;
            _notifier = notifier;
            // The encrypt switch is off limits where the policy always encrypts.
            EncryptButton.IsEnabled = !PickerRegeditOperation.AlwaysEncrypt();
        }

        private void Switch_Changed(object sender, RoutedEventArgs e)
        {
            var button = (ToggleSlider)sender;
            // Each switch's Name must exactly match an ActionPaneButtonID member, or Enum.Parse
            // throws. An indeterminate switch, with IsChecked null, is reported as off.
            _callback.OnActionButtonStateChange((ActionPaneButtonID)Enum.Parse(typeof(ActionPaneButtonID), button.Name), button.IsChecked == true);
        }

        private void EncryptOptions_Click(object sender, RoutedEventArgs e)
        {
            var page = new ActionPaneEncryptSettingView();
            // Of the settings pages, only the encrypt page is also given the host callback.
            page.InitDataContext(_notifier, _owner, _callback, _isAnimation, EncryptButton);
            NavigationService.Navigate(page);
        }

        private void PDFOptions_Click(object sender, RoutedEventArgs e)
        {
            var page = new ActionPanePDFSettingView();
            page.InitDataContext(_notifier, _owner, _isAnimation, PDFButton);
            NavigationService.Navigate(page);
        }

        private void ResizeOptions_Click(object sender, RoutedEventArgs e)
        {
            var page = new ActionPaneResizeSettingView();
            page.InitDataContext(_notifier, _owner, _isAnimation, ResizeButton);
            NavigationService.Navigate(page);
        }

        private void ConvertOptions_Click(object sender, RoutedEventArgs e)
        {
            var page = new ActionPaneConvertSettingView();
            page.InitDataContext(_notifier, _owner, _isAnimation, ConvertPhotosButton);
            NavigationService.Navigate(page);
        }

        private void RemoveOptions_Click(object sender, RoutedEventArgs e)
        {
            var page = new ActionPaneRemoveSettingView();
            page.InitDataContext(_notifier, _owner, _isAnimation, RemovePeronalDataButton);
            NavigationService.Navigate(page);
        }
    }
}
