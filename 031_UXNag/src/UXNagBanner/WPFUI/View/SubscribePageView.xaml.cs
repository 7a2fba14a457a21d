/*
 * Shows the trial or subscription banner and handles its three buttons. InitDataContext stores the
 * mode, days and purchase URL, creates the view model and then calls SetTrialPeriodMode, which
 * colors and labels the page for that mode. Buy Now opens the purchase URL. Learn More opens the
 * full nag dialog, with a gray mask over the parent when the parent is a specific main window
 * class, or asks the host for the old-style nag. Dismiss either swaps the owning NagBannerView to
 * its grace page or hides the frame and notifies the host. Loaded and Unloaded attach and detach a
 * system preference handler and apply the high-contrast theme.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UXNag.UXNagBanner.WPFUI.Controls;
using UXNag.UXNagBanner.WPFUI.ViewModel;
using UXNag.UXNagDialogs.WPFUI.View;
using UXNag.UXNagDialogs.WPFUI.ViewModel;
using UXNag.UXNagDialogs;
using UXNag.Utils;

using System.Windows.Interop;
using UXNag.Properties;
using Microsoft.Win32;

namespace UXNag.UXNagBanner.WPFUI.View
{
    /// <summary>
    /// Interaction logic for SubscribePageView.xaml
    /// </summary>
    public partial class SubscribePageView : BasePage
    {
        /// <summary>
        /// Mode colors for the page background and the Buy Now text. They are skipped in high
        /// contrast so the theme dictionary's colors stay in effect.
        /// </summary>
        private Brush GreenTheme = new SolidColorBrush(Color.FromArgb(255, 75, 123, 64));
        private Brush OrangeTheme = new SolidColorBrush(Color.FromArgb(255, 193, 92, 31));
        private Brush RedTheme = new SolidColorBrush(Color.FromArgb(255, 154, 0, 12));
        private Brush BlueTheme = new SolidColorBrush(Color.FromArgb(255, 76, 112, 161));

        /// <summary>
        /// Compared with the parent window's class name to decide whether Learn More covers the
        /// parent with a gray mask.
        /// </summary>
        private const string QuavoTorMainWindowClassName = "QuavoTorWClass";
        /// <summary>
        /// Dismiss routes to the grace banner only when GetRegActLibLicenseType returns this value.
        /// </summary>
        private const int GracePeriodLicenseType = 1;
        /// <summary>
        /// Message ID passed to OnHideUXNagBanner whenever Dismiss hides the banner.
        /// </summary>
        private const int NagViewMessage = 13023;

        private TrialPeriodMode _trialPeriodMode;
        /// <summary>
        /// Kept with the mode and URL so Learn More can open the full dialog in the same state.
        /// </summary>
        private int _trailDaysRemaining;
        private string _buyNowUrl;
        private IntPtr _parent;
        private NagBannerView _nagBannerView;
        private IWpfCallback _callback;

        /// <summary>
        /// When IsSubscription64 is false, Learn More is relabelled with PERP_REGISTER, and its
        /// click later asks the host for the old-style nag.
        /// </summary>
        public SubscribePageView(IntPtr parent, IWpfCallback callback, NagBannerView nagBannerView)
        {
            _parent = parent;
            _callback = callback;
            _nagBannerView = nagBannerView;

            InitializeComponent();

            if (!NativeMethods.IsSubscription64())
            {
                LearnMoreButton.Content = Properties.Resources.PERP_REGISTER;
            }
        }

        /// <summary>
        /// Must run before the page is shown; SetHighContrastTheme and the buttons rely on the data
        /// it sets. The owner handle and keyboard site go only to the view model.
        /// </summary>
        public void InitDataContext(IntPtr owner, IKeyboardInputSite keyboardInputSite, TrialPeriodMode mode, int trialDaysRemaining, string buyNowUrl)
        {
            _trialPeriodMode = mode;
            _trailDaysRemaining = trialDaysRemaining;
            _buyNowUrl = buyNowUrl;
            SubscribePageViewModel subscribePageViewModel = new SubscribePageViewModel(owner, this.Dispatcher, keyboardInputSite);
            DataContext = subscribePageViewModel;

            SetTrialPeriodMode(mode, trialDaysRemaining);
        }

        /// <summary>
        /// Green, Orange and any unlisted mode differ only in color. Red shows the expired text
        /// without a day count, and BlueSubscribe hides the day line, Buy Now and Learn More and
        /// shows Dismiss instead. Example: OrangeTrialPeriod with 5 days formats TRIAL_REMAIN_DAYS
        /// with 5 and shows three buttons, Dismiss excluded.
        /// </summary>
        public void SetTrialPeriodMode(TrialPeriodMode mode, int trialDaysRemaining)
        {
            switch (mode)
            {
                case (TrialPeriodMode.GreenTrialPeriod):
                    // set the back ground color 
                    if (!System.Windows.SystemParameters.HighContrast)
                    {
                        SubscribePage.Background = GreenTheme;
                        BuyNowButton.Foreground = GreenTheme;
                    }
                    TrialPeriodTextBlock.Text = Properties.Resources.TRIAL_REMAIN_TITLE;
                    RemainDaysTextBlock.Text = string.Format(Properties.Resources.TRIAL_REMAIN_DAYS, trialDaysRemaining);
                    BuyNowButton.Content = Properties.Resources.BUY_NOW_BUTTON_TITLE;
                    RemainDaysTextBlock.Visibility = Visibility.Visible;
                    BuyNowButton.Visibility = Visibility.Visible;
                    LearnMoreButton.Visibility = Visibility.Visible;
                    DismissButton.Visibility = Visibility.Collapsed;
                    break;
                case (TrialPeriodMode.OrangeTrialPeriod):
                    if (!System.Windows.SystemParameters.HighContrast)
                    {
                        SubscribePage.Background = OrangeTheme;
                        BuyNowButton.Foreground = OrangeTheme;
                    }
                    TrialPeriodTextBlock.Text = Properties.Resources.TRIAL_REMAIN_TITLE;
                    RemainDaysTextBlock.Text = string.Format(Properties.Resources.TRIAL_REMAIN_DAYS, trialDaysRemaining);
                    BuyNowButton.Content = Properties.Resources.BUY_NOW_BUTTON_TITLE;
                    RemainDaysTextBlock.Visibility = Visibility.Visible;
                    BuyNowButton.Visibility = Visibility.Visible;
                    LearnMoreButton.Visibility = Visibility.Visible;
                    DismissButton.Visibility = Visibility.Collapsed;
                    break;
                case (TrialPeriodMode.RedTrialPeriod):
                    if (!System.Windows.SystemParameters.HighContrast)
                    {
                        SubscribePage.Background = RedTheme;
                        BuyNowButton.Foreground = RedTheme;
                    }
                    TrialPeriodTextBlock.Text = Properties.Resources.TRIAL_EXPRIED_TITLE;
                    RemainDaysTextBlock.Text = Properties.Resources.TRIAL_EXPRIED_CONTENT;
                    BuyNowButton.Content = Properties.Resources.BUY_NOW_BUTTON_TITLE;
                    RemainDaysTextBlock.Visibility = Visibility.Visible;
                    BuyNowButton.Visibility = Visibility.Visible;
                    LearnMoreButton.Visibility = Visibility.Visible;
                    DismissButton.Visibility = Visibility.Collapsed;
                    break;
                // RemainDaysTextBlock.Text is left as it was and only hidden, so switching back to
                // a trial mode rewrites it.
                case (TrialPeriodMode.BlueSubscribe):
                    if (!System.Windows.SystemParameters.HighContrast)
                    {
                        SubscribePage.Background = BlueTheme;
                        BuyNowButton.Foreground = BlueTheme;
                    }
                    TrialPeriodTextBlock.Text = Properties.Resources.SUBSCRIBE_SUCESS;
                    RemainDaysTextBlock.Visibility = Visibility.Collapsed;
                    BuyNowButton.Visibility = Visibility.Collapsed;
                    LearnMoreButton.Visibility = Visibility.Collapsed;
                    DismissButton.Visibility = Visibility.Visible;
                    break;
                default:
                    // set the back ground color 
                    if (!System.Windows.SystemParameters.HighContrast)
                    {
                        SubscribePage.Background = GreenTheme;
                        BuyNowButton.Foreground = GreenTheme;
                    }
                    TrialPeriodTextBlock.Text = Properties.Resources.TRIAL_REMAIN_TITLE;
                    RemainDaysTextBlock.Text = string.Format(Properties.Resources.TRIAL_REMAIN_DAYS, trialDaysRemaining);
                    BuyNowButton.Content = Properties.Resources.BUY_NOW_BUTTON_TITLE;
                    RemainDaysTextBlock.Visibility = Visibility.Visible;
                    BuyNowButton.Visibility = Visibility.Visible;
                    LearnMoreButton.Visibility = Visibility.Visible;
                    DismissButton.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        private void BuyNowButton_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.ProcessStartInfo s = new System.Diagnostics.ProcessStartInfo(_buyNowUrl);
            System.Diagnostics.Process.Start(s);
        }

        /// <summary>
        /// An async void handler: the mask stays open while the dialog is awaited and is closed
        /// once ShowNagDialog completes. When the mask is shown, the dialog is moved onto the
        /// mask's window handle through UpdateInstance.
        /// </summary>
        private async void LearnMoreButton_Click(object sender, RoutedEventArgs e)
        {
            if (NativeMethods.IsSubscription64())
            {
                UXNagView uxNagView = UXNagView.CreateInstance(_parent, _callback, (int)_trialPeriodMode, _trailDaysRemaining, _buyNowUrl, false);
                uxNagView.ShowInTaskbar = false;
                StringBuilder builder = new StringBuilder(256);
                int ret = NativeMethods.GetClassName(_parent, builder, builder.Capacity);
                // GetClassName returns 0 on failure, which means no mask. Example: a parent whose
                // class is QuavoTorWClass gives true, and any other class gives false.
                bool showMask = ret == 0 ? false : builder.ToString() == QuavoTorMainWindowClassName ? true : false;
                GrayMaskView maskView = null;
                if (showMask)
                {
                    maskView = GrayMaskView.CreateInstance(_parent);
                    maskView.ShowMaskDialog();
                    uxNagView.UpdateInstance(maskView.GetWindowHandle());
                }
                await uxNagView.ShowNagDialog();
                if (showMask)
                {
                    maskView.Close();
                }
            }
            else
            {
                _callback.ShowOldStyleNag();
            }
        }

        /// <summary>
        /// For a subscription build with the grace license type, the banner is replaced by a grace
        /// page using values fetched from the callback. Every other case collapses the frame and
        /// tells the host.
        /// </summary>
        private void DismissButton_Click(object sender, RoutedEventArgs e)
        {
            if (NativeMethods.IsSubscription64())
            {
                if (_callback.GetRegActLibLicenseType() == GracePeriodLicenseType)
                {
                    _callback.GetGraceBannerInfo(out int periodIndex, out int daysRemaining, out string emailAddress);
                    _nagBannerView.NavigateToGraceBanner(periodIndex, daysRemaining, emailAddress);
                }
                else
                {
                    _nagBannerView.NagBannerFrame.Visibility = Visibility.Collapsed;
                    _callback.OnHideUXNagBanner(NagViewMessage);
                }
            }
            else
            {
                _nagBannerView.NagBannerFrame.Visibility = Visibility.Collapsed;
                _callback.OnHideUXNagBanner(NagViewMessage);
            }
        }
        #region Handle high Contrast
        /// <summary>
        /// SystemEvents is static, so the subscription made here is removed in Unloaded; a handler
        /// left attached would keep the page reachable.
        /// </summary>
        private void SubscribePage_Loaded(object sender, RoutedEventArgs e)
        {
            SystemEvents.UserPreferenceChanging += UserPreferenceChanging;
            // Only high contrast needs applying at load; the regular color theme is the default.
            if (System.Windows.SystemParameters.HighContrast)
            {
                SetHighContrastTheme(System.Windows.SystemParameters.HighContrast);
            }
        }

        private void SubscribePage_Unloaded(object sender, RoutedEventArgs e)
        {
            SystemEvents.UserPreferenceChanging -= UserPreferenceChanging;
        }

        /// <summary>
        /// Requires Resources to hold at least one merged dictionary. Its nested dictionaries are
        /// cleared first so exactly one theme, high contrast or color, stays merged. The view
        /// model's top split line is shown only in high contrast.
        /// </summary>
        private void SetHighContrastTheme(bool highContrast)
        {
            SubscribePageViewModel subscribePageViewModel = DataContext as SubscribePageViewModel;
            if (subscribePageViewModel != null)
            {
                if (highContrast)
                {
                    subscribePageViewModel.IsShowTopSplitLine = true;
                }
                else
                {
                    subscribePageViewModel.IsShowTopSplitLine = false;
                }
            }
            Resources.MergedDictionaries[0].MergedDictionaries.Clear();
            if (highContrast)
            {
                Resources.MergedDictionaries[0].MergedDictionaries.Add(
                    new ResourceDictionary { Source = new Uri("/UXNag;component/UXNagBanner/WPFUI/Themes/HighContrastTheme.xaml", UriKind.RelativeOrAbsolute) });
            }
            else
            {
                Resources.MergedDictionaries[0].MergedDictionaries.Add(
                    new ResourceDictionary { Source = new Uri("/UXNag;component/UXNagBanner/WPFUI/Themes/ColorTheme.xaml", UriKind.RelativeOrAbsolute) });
            }
        }
        #endregion
    }
}
