// Host example for 031_UXNag: stands in for the native host program, which is not rebuilt. It
// creates UXNag's entry classes and drives them as the host does: the banner as a child window of
// the main window (WM_COMMAND ids from UXNag.MessageId), and the web nag, grace, home-page guide and
// activation dialogs owned by the main window's handle.
//   UXNagHost.exe [banner|update|grace|nag|gracedialog|guide] [days left]
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using UXNag;
using UXNag.UXNagBanner.WPFUI.View;
using UXNag.UXNagDialogs.WPFUI.View;

namespace UXNagHost
{
    internal static class Program
    {
        private const int WM_COMMAND = 0x0111;
        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;
        private const int BannerHeight = 48;

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [STAThread]
        private static int Main(string[] args)
        {
            string job = args.Length > 0 ? args[0] : "banner";
            int days = args.Length > 1 ? int.Parse(args[1]) : 30;
            var callback = new HostCallback(days, job == "grace" || job == "gracedialog");

            var app = new Application();
            var main = new Window { Title = "QuavoTor", Width = 960, Height = 640 };
            main.Loaded += async (s, e) =>
            {
                IntPtr hwnd = new WindowInteropHelper(main).Handle;
                switch (job)
                {
                    case "nag":
                        if (!WebView2Service.IsInstallWebview2())
                        {
                            WebView2Service.InstallRuntimeAsync();
                        }
                        await UXNagView.CreateInstance(hwnd, callback, callback.TrialPeriodIndex, days, callback.BuyNowUrl).ShowNagDialog();
                        main.Close();
                        break;
                    case "gracedialog":
                        callback.GetGraceBannerInfo(out int graceMode, out int remainDays, out string email);
                        var grace = new GracePeriodView(hwnd);
                        grace.InitDataContext(callback, graceMode, remainDays, email);
                        grace.ShowNagDialog();
                        main.Close();
                        break;
                    case "guide":
                        var guide = new HomePageGuideView(hwnd);
                        bool? selectFiles = guide.ShowDialog();
                        Console.WriteLine("select files: {0}, don't show again: {1}", selectFiles, guide.IsNotShowChecked());
                        main.Close();
                        break;
                    default:
                        ShowBanner(hwnd, callback, main, job == "update");
                        break;
                }
            };
            return app.Run(main);
        }

        /// <summary>
        /// The host picks the grace banner when the licence type says so, else the trial banner, and
        /// hosts it in a child HwndSource whose window receives the host's WM_COMMAND messages.
        /// </summary>
        private static void ShowBanner(IntPtr hwnd, HostCallback callback, Window main, bool showUpdate)
        {
            NagBannerView banner;
            if (callback.GetRegActLibLicenseType() == HostCallback.GraceLicenseType)
            {
                callback.GetGraceBannerInfo(out int graceMode, out int remainDays, out string email);
                banner = new NagBannerView(hwnd, callback, graceMode, remainDays);
                banner.SetGraceBanner(email);
            }
            else
            {
                banner = new NagBannerView(hwnd, callback, callback.TrialPeriodIndex, callback.DaysRemaining);
                banner.SetTrailBanner(callback.BuyNowUrl);
            }
            callback.RocGetUserEmail(out string userEmail);
            banner.SetUserProfileAvatarBanner(userEmail, callback.RocIsSignedIn(), false);

            var parameters = new HwndSourceParameters("UXNagBanner")
            {
                ParentWindow = hwnd,
                WindowStyle = WS_CHILD | WS_VISIBLE,
                Width = (int)main.ActualWidth,
                Height = BannerHeight
            };
            var source = new HwndSource(parameters) { RootVisual = banner };
            banner.OnSourceInitialized();
            callback.HideBanner = () => source.Dispose();

            if (showUpdate)
            {
                SendMessage(source.Handle, WM_COMMAND, (IntPtr)MessageId.ID_SHOW_UPDATE_BANNER, IntPtr.Zero);
            }
        }
    }
}
