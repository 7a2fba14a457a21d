/*
 * Code-behind for a dialog that activates a license from an email address and a registration code,
 * passing each action to the IWpfCallback it is given. After the window's source is initialized, a
 * one-second DispatcherTimer asks the callback for credentials on the clipboard and enables the
 * paste button only when both parts are present. Unloading stops that timer and unsubscribes the
 * system preference handler. Every way out sets DialogResult to true, so callers tell them apart
 * through BackClick and, after a successful activation, through the owner's DialogResult also
 * being true.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Win32;
using UXNag.UXNagDialogs.WPFUI.Controls;
using UXNag.UXNagDialogs.WPFUI.ViewModel;
using UXNag.Utils;
using System.Windows.Threading;

namespace UXNag.UXNagDialogs.WPFUI.View
{
    /// <summary>
    /// Interaction logic for ActivateLicenseView.xaml
    /// </summary>
    public partial class ActivateLicenseView
    {
        private IWpfCallback _callback;
        private string _buyNowUrl;
        private DispatcherTimer _timer;

        /// <summary>
        /// Last credential pair found on the clipboard. Only a pair with both parts non-empty
        /// overwrites it, so it survives the clipboard being cleared. The paste button copies it
        /// into the text boxes.
        /// </summary>
        private string _clipBoardAuthEmail = string.Empty;
        private string _clipBoardAuthCode = string.Empty;
        /// <summary>
        /// Set only by the Back button, so the caller can tell "go back" from the other ways of
        /// closing, which all report true too.
        /// </summary>
        public bool BackClick { get; private set; }

        /// <summary>
        /// Setting Owner before showing makes CenterOwner center on the given window. Hidden,
        /// unlike Collapsed, keeps the button's layout space when IsSubscription64 returns false.
        /// </summary>
        public ActivateLicenseView(BaseWindow view, IWpfCallback callback, string buyNowUrl)
        {
            this.InitializeComponent();
            this._callback = callback;
            _buyNowUrl = buyNowUrl;
            this.Owner = view;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            if (!NativeMethods.IsSubscription64())
            {
                this.WhereRegInfoButton.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Must run before a successful activation, because that path reaches the view model by
        /// casting DataContext.
        /// </summary>
        public void InitDataContext()
        {
            var activeLicenseVM = new ActivateLicenseViewModel();
            this.DataContext = activeLicenseVM;
        }

        /// <summary>
        /// Refreshes once at once so the paste button is right before the first tick, then polls
        /// every second for as long as the window lives.
        /// </summary>
        private void OnSourceInitialized(object sender, EventArgs e)
        {
            RefreshPasteInfoButtonState(string.Empty, string.Empty);

            _timer = new DispatcherTimer();
            _timer.Interval = new TimeSpan(0, 0, 0, 1, 0);
            _timer.Tick += (s, ea) =>
            {
                RefreshPasteInfoButtonState(string.Empty, string.Empty);
            };
            _timer.Start();
        }

        /// <summary>
        /// The callback fills both values; the arguments passed in are not read. For example, an
        /// email with an empty code disables the button and leaves the stored pair unchanged.
        /// </summary>
        public void RefreshPasteInfoButtonState(string authEmail, string authCode)
        {
            _callback.OnCheckAuthInClipboard(out authEmail, out authCode);

            if (!string.IsNullOrEmpty(authEmail) && !string.IsNullOrEmpty(authCode))
            {
                _clipBoardAuthEmail = authEmail;
                _clipBoardAuthCode = authCode;

                this.PasteInfoButton.IsEnabled = true;
            }
            else
            {
                this.PasteInfoButton.IsEnabled = false;
            }
        }


        /// <summary>
        /// If either box is empty, a modal warning is shown and the dialog stays open. Otherwise
        /// the native window handle goes to the callback so it can parent any UI it shows.
        /// </summary>
        private void ActivateNowButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.EmailAddressTextBox.Text == string.Empty ||
                this.RegCodeTextBox.Text == string.Empty)
            {
                ActivateWarningDialog activeWarning = new ActivateWarningDialog(this);
                activeWarning.ShowDialog();
            }
            else
            {
                var handle = new WindowInteropHelper(this).Handle;
                int hr;
                _callback.OnActivateByRegCode(handle, this.EmailAddressTextBox.Text, this.RegCodeTextBox.Text, out hr);

                // An hr of 0 means success: it notifies through the view model and closes both
                // this dialog and its owner. An hr of -1 closes only this dialog, and any other
                // value leaves it open for another try.
                if (hr == 0)
                {
                    (this.DataContext as ActivateLicenseViewModel).NotifyAllQuavoTorAndAppletsProcessRefreshUXNagBannerState();

                    this.DialogResult = true;
                    this.Owner.DialogResult = true;
                }
                else if (hr == -1)
                {
                    this.DialogResult = true;
                }
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Show the showWhereRegInfoView dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WhereRegInfoButton_Click(object sender, RoutedEventArgs e)
        {
            var handle = new WindowInteropHelper(this).Handle;
            _callback.OnShowWhereRegInfoDlg(handle);
        }

        private void PasteInfoButton_Click(object sender, RoutedEventArgs e)
        {
            this.EmailAddressTextBox.Text = _clipBoardAuthEmail;
            this.RegCodeTextBox.Text = _clipBoardAuthCode;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which this handler guarantees, and it lets
            // the window be moved by dragging anywhere on it.
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // SystemEvents is static and keeps a reference to each subscriber, so Window_Unloaded
            // removes the handler again.
            SystemEvents.UserPreferenceChanging += UserPreferenceChanging;

            if (SystemParameters.HighContrast)
            {
                this.SetHighContrastTheme(SystemParameters.HighContrast);
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            SystemEvents.UserPreferenceChanging -= UserPreferenceChanging;
            _timer.Stop();
            _timer = null;
        }

        /// <summary>
        /// Escape closes the dialog the same way the close button does.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.DialogResult = true;
            }
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            this.BackClick = true;
            this.DialogResult = true;
        }
    }
}
