/*
 * Shows the update-notifier banner page, where each button acts directly. Update launches the
 * updater executable from the install folder with the /update argument. Snooze records snooze
 * state in the registry, collapses the banner frame and asks the callback to hide the banner.
 * What's New opens a URL built from the language and product info. The view model is created and
 * bound in the constructor, so it exists before Loaded sets the split line. Product info is read
 * once, on the first What's New click, and cached in three string fields.
 */
using UXNag.UXNagBanner.WPFUI.ViewModel;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using UXNag.UXNagBanner.WPFUI.Controls;
using UXNag.UXNagDialogs.WPFUI.ViewModel;
using UXNag.Utils;

namespace UXNag.UXNagBanner.WPFUI.View
{
    /// <summary>
    /// Interaction logic for UpdateNotifierPageView.xaml
    /// </summary>
    public partial class UpdateNotifierPageView : BasePage
    {
        /// <summary>
        /// The placeholders are, in order, language short name, vid, x-at token and version. They
        /// match the argument order used in WhatsNewButton_Click.
        /// </summary>
        private static readonly string WhatsNewUrl = ServiceEndpoints.VendorWeb + "/gate.cgi?url=highlights&lang={0}&vid={1}&x-at={2}&ver={3}";

        private NagBannerView _parentView;
        private IWpfCallback _callback;
        private UpdateNotifierPageViewModel _viewModel;
        /// <summary>
        /// An empty string means not yet loaded. All three fields are filled together by one
        /// registry read.
        /// </summary>
        private string _ver = string.Empty;
        private string _vid = string.Empty;
        private string _xat = string.Empty;

        public UpdateNotifierPageView(NagBannerView view, IWpfCallback callback)
        {
            InitializeComponent();
            _parentView = view;
            _callback = callback;
            _viewModel = new UpdateNotifierPageViewModel(_callback);
            DataContext = _viewModel;
        }

        private void UpdateNotifierPage_Loaded(object sender, RoutedEventArgs e)
        {
            // In highcontrast theme, This banner will keep high contrast when user open a new dialog.
            Microsoft.Win32.SystemEvents.UserPreferenceChanging += UserPreferenceChanging;
            if (SystemParameters.HighContrast)
            {
                SetHighContrastTheme(SystemParameters.HighContrast);
            }
            _viewModel.IsShowTopSplitLine = SystemParameters.HighContrast;   // when high contrast, show split line
        }

        private void UpdateNotifierPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Remove handler
            Microsoft.Win32.SystemEvents.UserPreferenceChanging -= UserPreferenceChanging;
        }

        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            // Any exception while locating or starting the updater is caught and ignored, so the
            // click then has no visible effect.
            try
            {
                var psI = new ProcessStartInfo();
                psI.Arguments = "/update";
                psI.FileName = Path.Combine(RegeditOperationForWPF.GetInstallFolder(), "WzUpdater.exe");
                Process.Start(psI);
            }
            catch (Exception)
            {
            }
        }

        private void SnoozeButton_Click(object sender, RoutedEventArgs e)
        {
            RegeditOperationForWPF.UpdateSnoozeInfo();
            // Snooze also stores false as the lazy-update result before the banner is collapsed
            // and hidden.
            RegeditOperationForWPF.SetLazyUpdateResult(false);
            _parentView.NagBannerFrame.Visibility = Visibility.Collapsed;
            _callback.OnHideUXNagBanner((int)DialogResult.TrialRemind);
        }

        private void WhatsNewButton_Click(object sender, RoutedEventArgs e)
        {
            // Only _ver is checked. If the registry read leaves it empty, the read repeats on each
            // click.
            if (_ver == string.Empty)
                RegeditOperationForWPF.GetInfoFromWzProdInfo(out _ver, out _vid, out _xat);

            // The short language name is lowercased before it is placed in the URL's lang
            // parameter.
            var lang = RegeditOperationForWPF.LangIDToShortName().ToLower();
            var url = string.Format(UpdateNotifierPageView.WhatsNewUrl, lang, _vid, _xat, _ver);

            // The formatted URL is passed as the file name, so it relies on the shell opening it
            // with the default handler.
            System.Diagnostics.Process.Start(new ProcessStartInfo(url));
        }
    }
}
