/*
 * Shows a single nag window that hosts a WebView2 page and returns a modal result. CreateInstance
 * builds the shared window. The constructor sets the owner and position, creates the view model,
 * and shows and hides the window once while it is still invisible. ShowNagDialog disables the
 * native owner, makes the window visible and runs it with ShowDialog, then calls ReleaseInstance,
 * which disposes the WebView pages and clears the singleton. On Loaded the page loads the view
 * model's DetailsUri, with one fallback to local HTML if that load fails. The result is true only
 * after a successful sign-in.
 */
using Microsoft.Win32;
using Microsoft.Web.WebView2.Core;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using UXNag.UXNagDialogs.WPFUI.ViewModel;
using UXNag.Utils;

namespace UXNag.UXNagDialogs.WPFUI.View
{
    /// <summary>
    /// Interaction logic for UXNagView.xaml
    /// </summary>
    public partial class UXNagView : Controls.BaseWindow
    {
        private TrialPeriodMode _trialPeriod;
        private int _trialDaysRemaining;
        private string _buyNowUrl;
        private IWpfCallback _callback;
        private bool UsedDefaultHtml = false;
        private bool _isWebView2EnvInited = false;

        /// <summary>
        /// Shared by CreateInstance, GetInstance, UpdateInstance and ReleaseInstance; it is null
        /// from one ReleaseInstance until the next CreateInstance.
        /// </summary>
        private static UXNagView _instance = null;   // 实例静态对象

        /// <summary>
        /// 更新实例
        /// </summary>
        public void UpdateInstance(IntPtr parent)
        {
            // A missing window or a zero handle is ignored; otherwise the existing window is given
            // the new owner and recentred over it.
            if (_instance == null || parent == IntPtr.Zero)
            {
                return;
            }
            var wih = new WindowInteropHelper(_instance);
            wih.Owner = parent;
            _instance.SetWindowStartupCenter(parent, true);
            _instance.ShowInTaskbar = false;
        }

        /// <summary>
        /// 单例子支持多线程，第一个调用的线程会同时创建实例
        /// </summary>
        public static UXNagView CreateInstance(IntPtr parent, IWpfCallback callback, int mode, int trialDaysRemaining, string url, bool forceShowCenterScreen = false)
        {
            // Double-checked locking: the outer test skips the lock once the window exists, and
            // the inner test stops a thread that waited on the lock from building a second window.
            // When an instance already exists, the arguments are ignored.
            if (_instance == null)  // 如果实例不存在则加锁生产实例
            {
                lock (typeof(UXNagView))
                {
                    if (_instance == null)
                    {
                        _instance = new UXNagView(parent, callback, mode, trialDaysRemaining, url, forceShowCenterScreen);
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// 返回实例，不自动创建新的实例
        /// </summary>
        /// <returns></returns>
        public static UXNagView GetInstance()
        {
            return _instance;
        }


        /// <summary>
        /// Calling this with no instance does nothing; afterwards the next CreateInstance builds a
        /// fresh window.
        /// </summary>
        public static void ReleaseInstance()
        {
            if (_instance != null)
            {
                _instance.DisposeWebView();
                _instance = null;
            }
        }

        private Brush GreenTheme = new SolidColorBrush(Color.FromArgb(255, 75, 123, 64));
        private Brush OrangeTheme = new SolidColorBrush(Color.FromArgb(255, 193, 92, 31));
        private Brush RedTheme = new SolidColorBrush(Color.FromArgb(255, 154, 0, 12));

        public UXNagView(IntPtr parent, IWpfCallback callback, int mode, int trialDaysRemaining, string url, bool forceShowCenterScreen = false)
        {
            _callback = callback;
            _trialPeriod = (TrialPeriodMode)mode;
            _trialDaysRemaining = trialDaysRemaining;
            _buyNowUrl = url;
            InitializeComponent();
            // With no owner, or when forced, the window floats topmost at the centre of the
            // screen; otherwise the native parent owns it and it is centred over that parent.
            if (forceShowCenterScreen || parent == IntPtr.Zero)
            {
                Topmost = true;
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else if (parent != IntPtr.Zero)
            {
                var wih = new WindowInteropHelper(this);
                wih.Owner = parent;
                this.SetWindowStartupCenter(parent, false);
                // 在任务栏上隐藏窗口， 防止用户在前台激活 ownerless modal dialog
                this.ShowInTaskbar = false;
            }

            // The view model must exist before the Show below, because Loaded reads DataContext
            // and its DetailsUri.
            InitDataContext();

            // 将当前窗口设置成无色透明，以便 WebView2Service.InitWebView2Environment 处理所有初始窗口后，再显示窗口。
            this.Opacity = 0.0;

            // The flag starts false for each new window, so this Show/Hide pass runs once per
            // instance.
            if (_isWebView2EnvInited == false)
            {
                // 必须让 toplevel 窗口出现一次，WebView2的各种回掉事件才会被调用，防止程序lock 死在 WebView2.WaitForTaskAsync （源代码位于Microsoft.Web.WebView2.Core.dll）。
                this.Show();
                this.Hide();
                _isWebView2EnvInited = true;
            }
        }

        public void InitDataContext()
        {
            // Only the first call builds the view model; later calls keep the existing
            // DataContext.
            if (DataContext == null)
            {
                UXNagViewModel vm = new UXNagViewModel(_callback, _trialPeriod, _trialDaysRemaining);
                DataContext = vm;
                SetTrailPeriodMode();
            }
        }

        /// <summary>
        /// Returns the ShowDialog result: true after a successful sign-in, false from close, Escape
        /// or continue, and null if the window closes any other way. The singleton is released
        /// afterwards, so this window is not reused.
        /// </summary>
        public async System.Threading.Tasks.Task<bool?> ShowNagDialog()
        {
            var parentHwnd = (new WindowInteropHelper(this)).Owner;
            if (parentHwnd != IntPtr.Zero)
            {
                // Blocks input to the native owner while the dialog is up; UXNagView_Closed
                // enables it again.
                NativeMethods.EnableWindow(parentHwnd, false);
            }

            // Polls every 100 ms until the constructor has set the flag.
            while (_isWebView2EnvInited == false)
            {
                await System.Threading.Tasks.Task.Delay(100);
            }

            UXNagViewModel viewModel = this.DataContext as UXNagViewModel;
            if (viewModel != null)
            {
                // Setting this lets IsWebViewControlVisible become true, provided WebView2 is
                // installed and the network is available.
                viewModel.IsHostPageInited = true;
            }

            this.Opacity = 1.0;
            UXNagViewWebView2.Visibility = Visibility.Visible;
            this.InvalidateVisual();

            var res = this.ShowDialog();
            // ShowDialog blocks until the window closes, so the release happens only after it has
            // closed.
            ReleaseInstance();

            return res;
        }

        public void SetTrailPeriodMode()
        {
            UXNagViewModel viewModel = this.DataContext as UXNagViewModel;
            // Only the red mode changes anything: it hides the remaining-days count. Green, orange
            // and any other mode keep the default of showing it.
            switch (_trialPeriod)
            {
                case TrialPeriodMode.GreenTrialPeriod:
                case TrialPeriodMode.OrangeTrialPeriod:
                    break;
                case TrialPeriodMode.RedTrialPeriod:
                    if (viewModel != null)
                    {
                        viewModel.IsShowTrialRemainDays = false;
                    }
                    break;
                default:
                    break;
            }

        }

        #region [Event]

        private void BuyNowButton_Click(object sender, RoutedEventArgs e)
        {
            var buyNow = new ProcessStartInfo(_buyNowUrl);
            Process.Start(buyNow);
        }

        private void ContinueUsingTrial_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it, and ShowDialog
            // then returns this value.
            DialogResult = false;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void UXNagView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }

        private void UXNagView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Recomputed on each resize so that the 9-unit rounded clip follows the window's new
            // edges.
            RectangleGeometry rectangleGeometry = new RectangleGeometry(new Rect(e.NewSize), 9, 9);
            (sender as Window).Clip = rectangleGeometry;
        }


        private async void UXNagView_Loaded(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SystemEvents.UserPreferenceChanging += UserPreferenceChanging;
            // High contrast that is already on at load is applied at once; later changes arrive
            // through UserPreferenceChanging, which is unsubscribed in UXNagView_Unloaded.
            if (SystemParameters.HighContrast)
            {
                SetHighContrastTheme(SystemParameters.HighContrast);
            }

            await WebView2Service.InitWebView2Environment(this.UXNagViewWebView2);

            var vm = this.DataContext as UXNagViewModel;
            // A null CoreWebView2 after initialisation means no usable runtime. Clearing
            // IsWebViewInstall notifies IsWebViewControlVisible so the control can hide, and no
            // navigation is attempted.
            if (UXNagViewWebView2.CoreWebView2 == null)
            {
                vm.IsWebViewInstall = false;
                return;
            }
            UXNagViewWebView2.CoreWebView2.Navigate(vm.DetailsUri.ToString());

            UXNagViewWebView2.CoreWebView2.Settings.IsStatusBarEnabled = false;

            UXNagViewWebView2.CoreWebView2.NewWindowRequested += UXNagView_NewWindowRequested;
        }

        void UXNagView_Unloaded(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SystemEvents.UserPreferenceChanging -= UserPreferenceChanging;
        }

        private void UXNagViewWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Only the first failure loads the local HTML; any later failure, including one from
            // that HTML, is ignored.
            if (!e.IsSuccess && !UsedDefaultHtml)
            {
                UsedDefaultHtml = true; // CoreWebView2.NavigateToString() 执行的 HTML 会强制执行一次 NavigationCompleted，为了避免无限递归，需要加上这个判断。
                var fallbackHTML = (this.DataContext as UXNagViewModel).GetDefaultHTML();
                UXNagViewWebView2.CoreWebView2.NavigateToString(fallbackHTML);
            }
        }

        void UXNagView_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            // The URI is matched by substring, and cmd-use-eval is checked first, so a URI that
            // contains both markers closes the dialog instead of starting sign-in.
            if (e.Uri.IndexOf("cmd-use-eval") >= 0)
            {
                this.CloseButton_Click(null, null);
            }
            else if (e.Uri.IndexOf("cmd-activate") >= 0)
            {
                this.AlreadyPurchased_Click(null, null);
            }
            else
            {
                Uri target;
                // Any other URI is opened externally only if it is absolute and uses http or
                // https; a relative or mailto URI is dropped.
                if (Uri.TryCreate(e.Uri, UriKind.Absolute, out target) && IsWebUri(target))
                {
                    Process.Start(target.AbsoluteUri);
                }
            }
            // Set in every branch, so WebView2 never opens its own popup window.
            e.Handled = true;
        }

        private static bool IsWebUri(Uri uri)
        {
            return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
        }


        private bool _isWebView2Disposed = false;

        /// <summary>
        ///  关闭 Edge WebView2 RuntimeBroker 以及 QuavoTor\*\ConHost\*\WebView2Loader.dll
        /// </summary>
        public void DisposeWebView()
        {
            // Closing, Closed and ReleaseInstance all call this, but the flag makes the disposal
            // run once per window.
            if (!this._isWebView2Disposed)
            {
                WebView2Service.DisposeWebViewPages();
                this._isWebView2Disposed = true;
            }
        }

        private void UXNagView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DisposeWebView();
        }

        private void UXNagView_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                DialogResult = false;
            }
        }


        /// <summary>
        /// 模式对话框的返回事件处理程序
        /// </summary>
        private void UXNagView_Closed(object sender, EventArgs e)
        {
            DisposeWebView();
            // Restores the owner that ShowNagDialog disabled; this is skipped when the window has
            // no owner.
            var parentHwnd = new WindowInteropHelper(this).Owner;
            if (parentHwnd != IntPtr.Zero)
            {
                NativeMethods.EnableWindow(parentHwnd, true);
            }
        }

        private void AlreadyPurchased_Click(object sender, RoutedEventArgs e)
        {
            // Without a subscription the click does nothing. With one, the dialog closes with true
            // only if the user is signed in after RocSignIn; otherwise it stays open.
            if (NativeMethods.IsSubscription64())
            {
                var wih = new WindowInteropHelper(this);
                _callback.RocSignIn(wih.Handle);
                if (_callback.RocIsSignedIn())
                {
                    this.DialogResult = true;
                }
            }
        }

        private void BaseWindow_Activated(object sender, EventArgs e)
        {
            // Topmost follows activation, so the dialog stays above other windows only while it is
            // the active window.
            Topmost = true;
        }

        private void BaseWindow_Deactivated(object sender, EventArgs e)
        {
            Topmost = false;
        }
        #endregion
    }

}
