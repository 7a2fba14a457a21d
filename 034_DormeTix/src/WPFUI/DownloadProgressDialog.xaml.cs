/*
 * Shows a modal progress window for one package download run by a DotNetFileDownloader. The
 * downloader's status callback is the only way progress reaches the UI:
 * FileDownloader_UpdateStatusEvent moves each report onto the window's dispatcher, updates the
 * progress bar, and records completion or termination in flags. The closing handler and
 * ShowDialogAndStartDownload read those flags afterwards. Once the window closes, or a connection
 * or failure report arrives, later reports are dropped, and closing before completion aborts the
 * transfer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using Microsoft.Win32;
using DormeTix;
using System.Windows.Threading;
using DormeTix.WPFUI.View;
using System.Windows.Markup;

namespace DormeTix.WPFUI
{
    /// <summary>
    /// Interaction logic for DownloadProgressDialog.xaml
    /// </summary>
    public partial class DownloadProgressDialog : BaseWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Set by the URL constructor or by DownloadFile, and copied into each new downloader
        /// before Start.
        /// </summary>
        string _downloadUrl;
        string _downloadDestination;
        string _downloadLabel;
        ImageSource _quavotorImageSource;
        DotNetFileDownloader _fileDownloader;
        /// <summary>
        /// Set only on the UI thread when a complete status arrives. The Closed handler reads it to
        /// decide whether to abort, and ShowDialogAndStartDownload uses it for its result.
        /// </summary>
        bool _downloadSuccess;
        /// <summary>
        /// Set after a notConnect or failed report, so every later report, including a complete
        /// one, is ignored and only one error box appears.
        /// </summary>
        bool _downloadTerminate;
        bool _windowClosed;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged so bindings on DownloadLabel and QuavoTorImageSource refresh;
        /// nothing happens when no one is subscribed.
        /// </summary>
        protected void Notify(string propertyName)
            {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        public Boolean DownloadFail
        {
            get;
            set;
        }
        public DownloadProgressDialog()
        {
            InitializeComponent();

            // Only this constructor sets DownloadFail; the URL constructor leaves it at false.
            DownloadFail = true;
            System.Drawing.Icon QuavotorIco = Properties.Resources.QuavotorIco;
            // Converts the embedded icon into a WPF ImageSource for binding; Int32Rect.Empty takes
            // the whole icon.
            QuavoTorImageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                                               QuavotorIco.Handle,
                                               Int32Rect.Empty,
                                               BitmapSizeOptions.FromEmptyOptions());
        }

        public DownloadProgressDialog(string url, string destination)
        {
            InitializeComponent();

            _downloadSuccess = false;
            _windowClosed = false;
            _downloadTerminate = false;
            _downloadUrl = url;
            _downloadDestination = destination;

            // The label shows the file name taken from the URL, placed into the {0} of
            // DOWNLOADING_PACKAGE.
            DownloadLabel = String.Format(Properties.Resources.DOWNLOADING_PACKAGE, FileUtil.GetDownloadFileNameFromUrl(_downloadUrl));

            System.Drawing.Icon QuavotorIco = Properties.Resources.QuavotorIco;
            QuavoTorImageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                                               QuavotorIco.Handle,
                                               Int32Rect.Empty,
                                               BitmapSizeOptions.FromEmptyOptions());
        }
        public bool DownloadFile(string url, string destination)
        {
            _downloadSuccess = false;
            _windowClosed = false;
            _downloadTerminate = false;
            _downloadUrl = url;
            _downloadDestination = destination;

            // Switches the bar back to determinate, undoing SetMarquee, before the downloader
            // starts reporting percentages.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                DownloadProgress.IsIndeterminate = false;
                DownloadLabel = Properties.Resources.DOWNLOADING_QUAVOTOR;
            }));

            // Each call creates a fresh downloader and subscribes the status handler to that
            // instance.
            _fileDownloader = new DotNetFileDownloader();
            _fileDownloader.LocalFilePath = _downloadDestination;
            _fileDownloader.URLDownload = _downloadUrl;
            _fileDownloader._updateStatusEvent += FileDownloader_UpdateStatusEvent;
            _fileDownloader.Start();

            // Returns whatever the handler has recorded by the time Start returns.
            return _downloadSuccess;
        }

        /// <summary>
        /// Puts the bar into indeterminate marquee mode, with value 0 and a new label, for phases
        /// without a known size; DownloadFile reverses this.
        /// </summary>
        public void SetMarquee(string label)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                DownloadLabel = label;
                DownloadProgress.Value = 0.0f;
                DownloadProgress.IsIndeterminate = true;

            }));

        }

        public ImageSource QuavoTorImageSource
        {
            get
            {
                return _quavotorImageSource;
            }
            set
            {
                // Notify fires only on a real change, so bindings are not refreshed for the same
                // image.
                if (this._quavotorImageSource != value)
                {
                    this._quavotorImageSource = value;
                    this.Notify("QuavoTorImageSource");
                }
            }
        }
        public string DownloadLabel
        {
            get
            {
                return _downloadLabel;
            }
            set
            {
                if (_downloadLabel != value)
                {
                    _downloadLabel = value;
                    Notify("DownloadLabel");
                }
            }
        }

        public bool? ShowDialogAndStartDownload()
        {
            // The download starts before ShowDialog, which blocks until the window closes, so
            // status reports arrive while the dialog is on screen.
            _fileDownloader = new DotNetFileDownloader();
            _fileDownloader.LocalFilePath = _downloadDestination;
            _fileDownloader.URLDownload = _downloadUrl;
            _fileDownloader._updateStatusEvent += FileDownloader_UpdateStatusEvent;
            _fileDownloader.Start();

            // 显示窗口
            this.ShowDialog();

            // True once the download has completed; otherwise null if the window closed without
            // DialogResult being set.
            return _downloadSuccess ? true : DialogResult;
        }


        void FileDownloader_UpdateStatusEvent(string message, DStatus status, long fullSize, long currentBytes, TimeSpan estimatedTimeLeft)
        {
            // 关闭之后不更新窗口内容，防止report exception
            if (_windowClosed || _downloadTerminate)
            {
                return;
            }

            // Dispatcher.Invoke runs the update on the window's thread, as WPF controls require,
            // and waits for it to finish.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // Only downloading, complete, notConnect and failed reports change anything;
                // started, connecting, timeout and the other statuses fall through.
                if (status == DStatus.downloading)
                {
                    // The percentage is truncated toward zero: 512 of 2048 bytes gives
                    // 1.0*512/2048*100 = 25, so the bar shows 25, while 2047 of 2048 shows 99, not
                    // 100.
                    DownloadProgress.Value = int.Parse(Math.Truncate(1.0 * currentBytes / fullSize * 100).ToString());
                }
                else if (status == DStatus.complete)
                {
                    _downloadSuccess = true;
                }
                else if (status == DStatus.notConnect)
                {
                    _downloadTerminate = true;
                    // IntPtr.Zero means the error box gets no native owner window.
                    CommonUtil.DisplayErrorMessage(IntPtr.Zero, Properties.Resources.ERROR_CONNECTION_FAILURE);
                }
                else if (status == DStatus.failed)
                {
                    _downloadTerminate = true;
                    CommonUtil.DisplayErrorMessage(IntPtr.Zero, Properties.Resources.ERROR_CLOUD_CLOSED);
                }
            }));
        }

        void progressWindow_Closed(object sender, EventArgs e)
        {
            // 标记窗口已经关闭
            _windowClosed = true;

            // 如果下载成功，无需abort
            if (_downloadSuccess == false)
            {
                // The null-conditional covers a window closed before any downloader was created,
                // as with the parameterless constructor.
                _fileDownloader?.Abort();
            }
        }

        void progressWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // BaseWindow.OnClosed removes this static event subscription. Applying the theme here
            // covers a window opened while high contrast is already on.
            Microsoft.Win32.SystemEvents.UserPreferenceChanging += new UserPreferenceChangingEventHandler(UserPreferenceChanging);
            if (SystemParameters.HighContrast)
                SetHighContrastTheme(SystemParameters.HighContrast);
        }

        private void DownloadWindow_SourceInitialized(object sender, EventArgs e)
        {
            const int GWL_STYLE = -16;
            const long WS_CAPTION = 0xC00000L;

            var helper = new WindowInteropHelper(this);

            if (helper.Handle != IntPtr.Zero)
            {
                // ANDs the current style with WS_CAPTION, which clears every style bit except the
                // caption bits, such as the system menu and sizing frame.
                NativeMethods.SetWindowLong(helper.Handle, GWL_STYLE, NativeMethods.GetWindowLong(helper.Handle, GWL_STYLE) & WS_CAPTION);

                if (this.WindowStartupLocation == WindowStartupLocation.CenterOwner)
                {
                    NativeMethods.SetWindowLong(helper.Handle, GWL_STYLE, NativeMethods.GetWindowLong(helper.Handle, GWL_STYLE) & WS_CAPTION);
                }
            }

        }
    }
}
