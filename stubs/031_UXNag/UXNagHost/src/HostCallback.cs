// Stand-in for the native host program's side of UXNag.IWpfCallback (the QuavoTor main window and
// its licence, account and activation services). The licence server stand-in refuses every
// registration code and the account service stand-in never signs anyone in.
using System;
using System.Windows;
using System.Windows.Interop;
using UXNag;
using UXNag.UXNagDialogs.WPFUI.Controls;
using UXNag.UXNagDialogs.WPFUI.View;

namespace UXNagHost
{
    internal class HostCallback : IWpfCallback
    {
        /// <summary>RegActLibLicenType value under which a lapsed licence shows the grace banner.</summary>
        public const int GraceLicenseType = 1;
        private const int ActivationRefused = unchecked((int)0x80004005);

        private readonly int _daysRemaining;
        private readonly bool _inGracePeriod;
        private readonly DateTime _started = DateTime.Now;
        private int _opened;

        public HostCallback(int daysRemaining, bool inGracePeriod)
        {
            _daysRemaining = daysRemaining;
            _inGracePeriod = inGracePeriod;
        }

        /// <summary>Called when the host hides its banner area.</summary>
        public Action HideBanner { get; set; }

        public int DaysRemaining => _daysRemaining;

        public string BuyNowUrl => UXNag.Utils.ServiceEndpoints.VendorWeb + "/buy";

        /// <summary>Trial colour as the host picks it from the days left: green, orange, then red.</summary>
        public int TrialPeriodIndex => _daysRemaining > 15 ? 0 : _daysRemaining > 0 ? 1 : 2;

        public void OnPaneTabStops(int wparam, int lparam)
        {
            Application.Current.MainWindow?.Focus();
        }

        public void OnShowWhereRegInfoDlg(IntPtr lparam)
        {
            MessageBox.Show("Your e-mail address and registration code are in the order confirmation e-mail.", "Registration information");
        }

        public void OnActivateByRegCode(IntPtr lparam, string authEmail, string authCode, out int errorCode)
        {
            errorCode = ActivationRefused;
        }

        public void OnCheckAuthInClipboard(out string authEmail, out string authCode)
        {
            authEmail = authCode = string.Empty;
            // Both outputs stay empty unless the clipboard has at least two non-empty lines and
            // the first contains "@"; then the first two lines, trimmed, become the e-mail and the
            // code.
            string text = Clipboard.ContainsText() ? Clipboard.GetText() : string.Empty;
            string[] lines = text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length >= 2 && lines[0].Contains("@"))
            {
                authEmail = lines[0].Trim();
                authCode = lines[1].Trim();
            }
        }

        public void OnHideUXNagBanner(int wparam)
        {
            HideBanner?.Invoke();
        }

        public void GetLang(out string lang)
        {
            lang = UXNag.Utils.RegeditOperationForWPF.LangIDToShortName();
        }

        public int GetDaysInstalled()
        {
            // Days are counted from when this callback was constructed, so a run shorter than a
            // day gives 0.
            return (int)(DateTime.Now - _started).TotalDays;
        }

        public int GetOpend()
        {
            return ++_opened;
        }

        public int GetDPI()
        {
            return (int)(96 * PresentationDpiScale());
        }

        private static double PresentationDpiScale()
        {
            var source = Application.Current?.MainWindow == null ? null : PresentationSource.FromVisual(Application.Current.MainWindow);
            // The scale is 1.0 when there is no main window or presentation source; at 150%
            // scaling M11 is 1.5, so GetDPI returns 144.
            return source?.CompositionTarget?.TransformToDevice.M11 ?? 1.0;
        }

        public void GetHardwareId(out string hardwareId)
        {
            hardwareId = Environment.MachineName.GetHashCode().ToString("X8");
        }

        public void GetGraceBannerInfo(out int graceMode, out int remainDays, out string emailAddress)
        {
            // A positive day count gives mode 1 with those days; zero or fewer gives mode 2 with 0
            // days.
            graceMode = _daysRemaining > 0 ? 1 : 2;
            remainDays = Math.Max(_daysRemaining, 0);
            emailAddress = string.Empty;
        }

        public int GetRegActLibLicenseType()
        {
            return _inGracePeriod ? GraceLicenseType : 0;
        }

        public void ShowOldStyleNag()
        {
            MessageBox.Show(string.Format("{0} days are left in your trial.", Math.Max(_daysRemaining, 0)), "Trial");
        }

        public void GetQuavoTorSuite(out string suite)
        {
            suite = string.Empty;
        }

        public bool RocIsSignedIn()
        {
            return false;
        }

        /// <summary>
        /// From the web nag the host offers the choice between signing in and a registration code,
        /// owned by the nag window whose handle it gets.
        /// </summary>
        public void RocSignIn(IntPtr lparam)
        {
            var owner = lparam == IntPtr.Zero ? null : HwndSource.FromHwnd(lparam)?.RootVisual as BaseWindow;
            if (owner == null)
            {
                return;
            }
            var chooser = new LoginOrActivateView(owner);
            if (chooser.ShowDialog() == true && chooser.Options == 2)
            {
                var activate = new ActivateLicenseView(owner, this, BuyNowUrl);
                activate.InitDataContext();
                activate.ShowDialog();
            }
        }

        public void RocSwitchAccounts()
        {
        }

        public void RocSignOut()
        {
        }

        public void RocGetUserEmail(out string userEmail)
        {
            userEmail = string.Empty;
        }

        public void RocGetUserName(out string userName)
        {
            userName = string.Empty;
        }
    }
}
