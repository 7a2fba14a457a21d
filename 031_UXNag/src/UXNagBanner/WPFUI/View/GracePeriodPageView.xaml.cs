/*
 * Shows the grace-period banner page. It is constructed with a parent window handle, a callback
 * and the owning banner view. InitDataContext must run before the page loads, because the Loaded
 * handler and both click handlers use the view model it creates. On load the page follows system
 * accessibility changes for high contrast, and unload drops that subscription. The sign-in button
 * either finishes a successful login by refreshing the avatar and hiding the banner, or asks the
 * callback to sign in. Learn-more opens a modal grace-period dialog, dimming the parent first when
 * its window class matches.
 */
using UXNag.UXNagBanner.WPFUI.ViewModel;
using UXNag.UXNagDialogs.WPFUI.View;
using Microsoft.Win32;
using System;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using UXNag.UXNagBanner.WPFUI.Controls;
using UXNag.UXNagDialogs.WPFUI.ViewModel;
using UXNag.Utils;

namespace UXNag.UXNagBanner.WPFUI.View
{
    /// <summary>
    /// Interaction logic for GracePeriodPageView.xaml
    /// </summary>
    public partial class GracePeriodPageView : BasePage
    {
        /// <summary>
        /// Compared against the parent window's class name to decide whether the learn-more dialog
        /// needs a gray mask behind it.
        /// </summary>
        private const string QuavoTorMainWindowClassName = "QuavoTorWClass";

        private IntPtr _parent;
        private NagBannerView _nagBannerView;
        private IWpfCallback _callback;
        private GracePeriodPageViewModel _viewModel; 

        public GracePeriodPageView(IntPtr parent, IWpfCallback callback, NagBannerView nagBannerView)
        {
            _parent = parent;
            _callback = callback;
            _nagBannerView = nagBannerView;
            InitializeComponent();
        }

        /// <summary>
        /// Replaces any earlier view model and rebinds it. Loaded and SetGracePeriodMode
        /// dereference _viewModel, so this call must come first.
        /// </summary>
        public void InitDataContext(GracePeriodMode mode, int graceDaysRemaining, string userEmail)
        {
            _viewModel = new GracePeriodPageViewModel(_callback, mode, graceDaysRemaining, userEmail);
            DataContext = _viewModel;
        }

        private void GracePeriodPage_Loaded(object sender, RoutedEventArgs e)
        {
            // In highcontrast theme, This banner will keep high contrast when user open a new dialog.
            Microsoft.Win32.SystemEvents.UserPreferenceChanging += UserPreferenceChanging;
            if (SystemParameters.HighContrast)
            {
                SetHighContrastTheme(SystemParameters.HighContrast);
            }
            _viewModel.IsShowTopSplitLine = SystemParameters.HighContrast;   // when high contrast, show split line
            _viewModel.InitThemeColorList(this);
        }

        private void GracePeriodPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Remove handler
            Microsoft.Win32.SystemEvents.UserPreferenceChanging -= UserPreferenceChanging;
        }

        public void SetGracePeriodMode(GracePeriodMode mode, int graceDaysRemaining, string userEmail)
        {
            // Set grace day remaining or user email shown in the panel
            _viewModel.UpdatePeriodAndDays(mode, graceDaysRemaining);
            // Mode and days are always updated, but a null or empty email keeps the address
            // already shown.
            if (!String.IsNullOrEmpty(userEmail))
            {
                _viewModel.UpdateUserEmail(userEmail);
            }
        }

        private void LogSignOrDismissButton_Click(object sender, RoutedEventArgs e)
        {
            // After a successful login, the avatar switches to signed-in and the banner is hidden
            // with the TrialRemind result. Otherwise sign-in is requested with a zero handle.
            if (_viewModel.IsLoginSuccess)
            {
                _nagBannerView.RefreshAvatarViewToSignedInState();
                _callback.OnHideUXNagBanner((int)DialogResult.TrialRemind);
            }
            else
            {
                _callback.RocSignIn(new IntPtr());
            }
        }

        private void LearnMoreButton_Click(object sender, RoutedEventArgs e)
        {
            //only show dialog when grace period mode is not blue login.
            if (GracePeriodMode.BlueLogin != _viewModel.GracePeriod)
            {
                var view = new GracePeriodView(_parent, false);
                view.InitDataContext(_callback, (int)_viewModel.GracePeriod, _viewModel.GraceDaysRemaining, _viewModel.UserEmail);
                // GetClassName is told the buffer holds Capacity (256) characters. A longer class
                // name would be cut short and then fail the comparison.
                StringBuilder strClassName = new StringBuilder(256);

                // A zero return from GetClassName means failure, so the string comparison only
                // runs on a filled buffer.
                bool isQuavoTorMainWinddow = (NativeMethods.GetClassName(_parent, strClassName, strClassName.Capacity) != 0 &&
                strClassName.ToString() == QuavoTorMainWindowClassName);

                GrayMaskView _grayMaskView = null;
                if (isQuavoTorMainWinddow)
                {
                    // The mask window becomes the dialog's parent, so the dialog is owned by the
                    // mask rather than directly by the main window.
                    _grayMaskView = GrayMaskView.CreateInstance(_parent);
                    _grayMaskView.ShowMaskDialog();
                    view.UpdateParent(_grayMaskView.GetWindowHandle());
                }

                // ShowDialog blocks until the dialog closes, so the mask stays up exactly as long
                // as the dialog.
                view.ShowDialog();

                if (isQuavoTorMainWinddow)
                {
                    // The same flag that created the mask guards this, so _grayMaskView is never
                    // null here.
                    _grayMaskView.Close();
                }
            }
        }
    }
}
