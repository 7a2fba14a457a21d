/*
 * Tests the UXNag registry helpers and view models without a WPF host. Each test starts from
 * deleted CurrentUser keys (the constructor calls Dispose first), an en-US UI culture, and a nag
 * server setting. HostState answers the IWpfCallback calls with fixed values, and the nag address
 * and banner texts are checked against those values. UXNagViewModel is built without running its
 * constructor, its private fields are set by reflection, and its private CreateNagUrl is invoked
 * the same way.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Microsoft.Win32;
using UXNag;
using UXNag.UXNagBanner.WPFUI.ViewModel;
using UXNag.UXNagDialogs.WPFUI.ViewModel;
using UXNag.Utils;
using Xunit;

namespace UXNag.Tests
{
    public class UXNagTests : IDisposable
    {
        private const string UpdateCheckKey = @"SOFTWARE\QuavoTor Computing\QuavoTor\UpdateCheck";
        private const string WzKey = @"Software\QuavoTor Computing\QuavoTor\QuavoTor";
        private const string QuadaLiaKey = @"Software\QuadaLia\QuavoTor";

        public UXNagTests()
        {
            // Dispose is called first so that keys left by an earlier test or run are gone before
            // the test seeds its own.
            Dispose();
            // The English culture makes the localized texts match the English strings in the
            // asserts.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            // Set before any view model is built, so the nag address that CreateNagUrl builds can
            // be checked for this host.
            Environment.SetEnvironmentVariable("UXNAG_NAG_SERVER", "http://127.0.0.1:9");
        }

        public void Dispose()
        {
            // Passing false lets the delete go ahead quietly when the key is not there.
            Registry.CurrentUser.DeleteSubKeyTree(UpdateCheckKey, false);
            Registry.CurrentUser.DeleteSubKeyTree(WzKey, false);
            Registry.CurrentUser.DeleteSubKeyTree(QuadaLiaKey, false);
        }

        // The update banner's "Remind me later": what SnoozeButton_Click writes for the updater.
        [Fact]
        public void SnoozeRecordsDateAndUseCountAndClearsLazyResult()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(UpdateCheckKey))
                key.SetValue("LastCheckResultsLazy", "1");
            using (var key = Registry.CurrentUser.CreateSubKey(WzKey))
                key.SetValue("UseCount", "first;a:3;b:4;c;d:x");

            RegeditOperationForWPF.UpdateSnoozeInfo();
            RegeditOperationForWPF.SetLazyUpdateResult(false);

            using (var key = Registry.CurrentUser.OpenSubKey(UpdateCheckKey))
            {
                // The date is written as MM/dd/yyyy in the invariant culture, followed by a colon
                // and the count.
                Assert.Equal(DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + ":7", key.GetValue("LastSnoozeInfo"));
                // SetLazyUpdateResult(false) stores the string "0".
                Assert.Equal("0", key.GetValue("LastCheckResultsLazy"));
            }
        }

        [Fact]
        public void SnoozeWithoutUpdateCheckKeyCreatesNothing()
        {
            RegeditOperationForWPF.UpdateSnoozeInfo();
            RegeditOperationForWPF.SetLazyUpdateResult(false);

            // Neither call creates the key when it is missing.
            Assert.Null(Registry.CurrentUser.OpenSubKey(UpdateCheckKey));
        }

        // The grace banner as NagBannerView builds it, then refreshed by WM_COMMAND 13022 whose
        // lParam carries the period index (low word) and the days (high word).
        [Fact]
        public void GraceBannerFollowsPeriodIndexAndDays()
        {
            // Mode 0 with 12 days and an email shows the remaining days, the email and a login
            // button.
            var vm = new GracePeriodPageViewModel(new HostState(), (GracePeriodMode)0, 12, "user@example.org");
            Assert.Equal("You have 12 days left on this grace use period.", vm.GracePeriodText);
            Assert.Equal("user@example.org", vm.RemainDaysOrEmailText);
            Assert.Equal("Login in", vm.LogSignOrDismissText);
            Assert.True(vm.IsShowLearnMore);

            // The low word is 2 (mode) and the high word is 0 (days), which yields the expired
            // text and no login success.
            IntPtr lparam = (IntPtr)0x00000002;
            vm.UpdatePeriodAndDays((GracePeriodMode)lparam.LOWORD(), lparam.HIWORD());
            Assert.Equal("The grace period has expired.", vm.GracePeriodText);
            Assert.False(vm.IsLoginSuccess);

            // The low word is 3 (mode) and the high word is 5 (days): login has succeeded, the
            // button becomes Dismiss and 5 days remain.
            lparam = (IntPtr)0x00050003;
            vm.UpdatePeriodAndDays((GracePeriodMode)lparam.LOWORD(), lparam.HIWORD());
            Assert.True(vm.IsLoginSuccess);
            Assert.False(vm.IsShowLearnMore);
            Assert.Equal("Dismiss", vm.LogSignOrDismissText);
            Assert.Equal(5, vm.GraceDaysRemaining);
        }

        // The web nag dialog's page address, built from the host's answers; the server setting
        // points it at loopback.
        [Fact]
        public void NagUrlCarriesHostStateAndNagFileOverridesIt()
        {
            var uri = NagUrl(TrialPeriodMode.OrangeTrialPeriod, 9);

            Assert.Equal("127.0.0.1", uri.Host);
            Assert.Equal("/shownag.cgi", uri.AbsolutePath);
            // Each part is matched with a leading "&", so none of them may be the first query
            // parameter. The values come from HostState: EN, HW-1, 40 days installed, 7 opened,
            // dpi 120, plus the 9 trial days passed in.
            foreach (var part in new[] { "lang=EN", "mah=HW-1", "days=40", "opened=7", "nid=1017Nag1but5", "dpi=120", "trialexpires=9" })
                Assert.Contains("&" + part, uri.Query);

            using (var key = Registry.CurrentUser.CreateSubKey(QuadaLiaKey))
                key.SetValue("NagFile", "/tmp/nag.html");
            uri = NagUrl(TrialPeriodMode.RedTrialPeriod, 0);
            Assert.Equal("file:///tmp/nag.html", uri.AbsoluteUri);
        }

        // When the nag page can't be loaded, the page shipped in the assembly is shown instead.
        [Fact]
        public void OfflineNagPageIsTheEmbeddedOneWithDaysFilledIn()
        {
            // The view model comes from the same reflective builder, and the 9 days are filled
            // into the embedded page's text.
            var html = NagViewModel(TrialPeriodMode.OrangeTrialPeriod, 9).GetDefaultHTML();

            Assert.Contains("You have 9 days left", html);
            Assert.Contains("cmd-use-eval", html);
            Assert.Contains("cmd-activate", html);
        }

        /// <summary>
        /// UXNagViewModel's constructor asks WebView2Service (a WPF type) whether the runtime is
        /// there, then builds the address with CreateNagUrl from the fields set here.
        /// </summary>
        private static UXNagViewModel NagViewModel(TrialPeriodMode mode, int days)
        {
            // GetUninitializedObject skips the constructor, so every field other than the three
            // set below keeps its default value.
            var vm = (UXNagViewModel)FormatterServices.GetUninitializedObject(typeof(UXNagViewModel));
            foreach (var field in new[] { Tuple.Create("_callback", (object)new HostState()), Tuple.Create("_trialPeriod", (object)mode), Tuple.Create("_trialDaysRemaining", (object)days) })
                typeof(UXNagViewModel).GetField(field.Item1, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, field.Item2);
            return vm;
        }

        private static Uri NagUrl(TrialPeriodMode mode, int days)
        {
            // CreateNagUrl is invoked with no arguments on a fresh view model each time.
            return (Uri)typeof(UXNagViewModel).GetMethod("CreateNagUrl", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(NagViewModel(mode, days), null);
        }

        /// <summary>The host's answers the nag needs; nothing is licensed or signed in.</summary>
        private class HostState : IWpfCallback
        {
            public void OnPaneTabStops(int wparam, int lparam) { }
            public void OnShowWhereRegInfoDlg(IntPtr lparam) { }
            /// <summary>
            /// Activation by code fails with error -2.
            /// </summary>
            public void OnActivateByRegCode(IntPtr lparam, string authEmail, string authCode, out int errorCode) { errorCode = -2; }
            public void OnCheckAuthInClipboard(out string authEmail, out string authCode) { authEmail = authCode = string.Empty; }
            public void OnHideUXNagBanner(int wparam) { }
            public void GetLang(out string lang) { lang = "EN"; }
            public int GetDaysInstalled() { return 40; }
            public int GetOpend() { return 7; }
            public int GetDPI() { return 120; }
            public void GetHardwareId(out string hardwareId) { hardwareId = "HW-1"; }
            /// <summary>
            /// The grace banner is reported as mode 2 with 0 days and no email.
            /// </summary>
            public void GetGraceBannerInfo(out int graceMode, out int remainDays, out string emailAddress) { graceMode = 2; remainDays = 0; emailAddress = string.Empty; }
            public int GetRegActLibLicenseType() { return 0; }
            public void ShowOldStyleNag() { }
            public void GetQuavoTorSuite(out string suite) { suite = string.Empty; }
            public bool RocIsSignedIn() { return false; }
            public void RocSignIn(IntPtr lparam) { }
            public void RocSwitchAccounts() { }
            public void RocSignOut() { }
            public void RocGetUserEmail(out string userEmail) { userEmail = string.Empty; }
            public void RocGetUserName(out string userName) { userName = string.Empty; }
        }
    }
}
