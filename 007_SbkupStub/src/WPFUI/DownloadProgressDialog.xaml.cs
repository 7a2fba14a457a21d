namespace SbkupStub.WPFUI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Microsoft.Win32;

    /// <summary>
    /// SbkupStub.WPFUI.DownloadProgressDialog is the UI side of the download feature in ZIP client ALM Stub. The user's download can pop up this progress window
    /// with the current progress and the total download size as well as the package.  
    /// The download is an non-async download and expect to abort at any click by user, by clicking the 
    /// close button (X) or cancel buton.
    /// </summary>
    public partial class DownloadProgressDialog:WPFUI.View.BaseWindow, INotifyPropertyChanged
    {
        #region Member Variables

        private string _downloadUrl;

        private string _downloadDestination;

        private string _downloadLabel;

        private ImageSource _quavotorImageSource;

        private DotNetFileDownloader _fileDownloader;

        private bool _downloadSuccess;

        private bool _downloadTerminate;

        private bool _windowClosed;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void Notify(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 如果下载失败了，则为true
        /// </summary>
        public bool DownloadFail { get; set;}

        #endregion Member Variables

        #region Constructor

        /// <summary>
        /// DownloadProgressDialog的构造函数
        /// </summary>
        public DownloadProgressDialog()
        {
            this.InitializeComponent();
            // Only this constructor starts DownloadFail at true. The two-argument constructor
            // leaves it at its default false.
            DownloadFail = true;
            Icon icon = Properties.Resources.SBkup;
            // Converts the GDI icon handle into a WPF ImageSource, which the XAML binds to both
            // the window icon and the image.
            QuavoTorImageSource = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// Initializes a new instance of the SbkupStub.WPFUI.DownloadProgressDialog class.
        /// </summary>
        /// <param name="url">Url of the source to download</param>
        /// <param name="destination">Destination location to place the downloaded file.</param>
        public DownloadProgressDialog(string url, string destination)
        {
            this.InitializeComponent();

            // These flags gate FileDownloader_UpdateStatusEvent, so they must start false or every
            // status event would be dropped.
            this._downloadSuccess = false;
            this._windowClosed = false;
            this._downloadTerminate = false;

            this._downloadUrl = url;
            this._downloadDestination = destination;
            // The label is the resource format string filled with the file name taken from the
            // url.
            this.DownloadLabel = string.Format(Properties.Resources.DOWNLOADING_PACKAGE, FileUtil.GetDownloadFileNameFromUrl(this._downloadUrl));
            Icon icon = Properties.Resources.SBkup;
            this.QuavoTorImageSource = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Start the download and update the progress bar.
        /// </summary>
        /// <param name="url">Url from where to download the file.</param>
        /// <param name="destination">Destination where to place the file.</param>
        public bool DownloadFile(string url, string destination)
        {
            // Reset on every call so a reused dialog does not keep a finished or terminated state
            // from an earlier download.
            this._downloadSuccess = false;
            this._windowClosed = false;
            this._downloadTerminate = false;

            this._downloadUrl = url;
            this._downloadDestination = destination;

            // Dispatcher.Invoke lets this run from a non-UI thread. It blocks until the UI thread
            // has updated the bar and label.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate ()
            {
                this.DownloadProgress.IsIndeterminate = false;//需要显示ProgressBar
                this.DownloadLabel = Properties.Resources.DOWNLOADING_PROVIDER_PACKAGE;
            }));

            this._fileDownloader = new DotNetFileDownloader();
            this._fileDownloader.LocalFilePath = this._downloadDestination;
            this._fileDownloader.URLDownload = this._downloadUrl;
            // Each call creates a new downloader and overwrites _fileDownloader, so a later Abort
            // reaches only the latest one.
            this._fileDownloader._updateStatusEvent += new UpdateDelegate(FileDownloader_UpdateStatusEvent);

            this._fileDownloader.Start();
            // This is true only if a complete status was handled before Start returned.
            return this._downloadSuccess;
        }


        /// <summary>
        /// Set the marquee for the dialogue box for a indeterminate progress bar.
        /// </summary>
        public void SetMarquee()
        {
            // Marks the install phase: the value is reset to 0 and the bar switches to
            // indeterminate.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate ()
            {
                this.DownloadLabel = Properties.Resources.PACKAGE_INSTALLING;
                this.DownloadProgress.Value = 0.0;
                this.DownloadProgress.IsIndeterminate = true;
            }));
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the QuavoTor image to be displayed in the progress window.
        /// </summary>
        public ImageSource QuavoTorImageSource
        {
            get 
            { 
                return this._quavotorImageSource; 
            }
            
            set 
            {
                // Notify only on a real change, so bindings are not refreshed for the same value.
                if (this._quavotorImageSource != value)
                {
                    this._quavotorImageSource = value;
                    this.Notify("QuavoTorImageSource");
                }
            }
        }

        /// <summary>
        /// Gets or sets the label for the download status message.
        /// </summary>
        public string DownloadLabel
        {
            get
            {
                return this._downloadLabel;
            }

            set
            {
                if (this._downloadLabel != value)
                {
                    this._downloadLabel = value;
                    this.Notify("DownloadLabel");
                }
            }
        }

        #endregion Public Properties

        #endregion Public Methods

        #region DotNetFileDownloader related methods

        /// <summary>
        /// Displays the DownloadProgressDialog and starts downloading provider in it's own thread.
        /// </summary>
        /// <returns>The dialog boxes' DialogResult, as a bool.  If successful, returns true.  This means that 
        /// the thread completed successfully, however not necessarily that the download finished.</returns>
        public bool? ShowDialogAndStartDownload()
        {

            // create new download thread
            this._fileDownloader = new DotNetFileDownloader();
            // Uses the url and destination from the two-argument constructor; the parameterless
            // one leaves both null.
            this._fileDownloader.LocalFilePath = this._downloadDestination;
            this._fileDownloader.URLDownload = this._downloadUrl;
            this._fileDownloader._updateStatusEvent += new UpdateDelegate(this.FileDownloader_UpdateStatusEvent);

            // start the thread
            this._fileDownloader.Start();           

            // display dialog
            this.ShowDialog();
            
            // ShowDialog blocks until the window closes, so the downloader must already be
            // started. Its status events reach the UI through Dispatcher.Invoke while the modal
            // loop runs.
            return this._downloadSuccess ? true : this.DialogResult;
        }

        /// <summary>
        /// Called by DotNetFileDownloader on async progress update.  We use this to update our dialog.  
        /// ** NOTE ** This must use the invoke method to be thread safe.
        /// </summary>
        /// <param name="message">Not Used.</param>
        /// <param name="status">This is used in our invoke w/ lambda to demonstrate how to handle different stages of the download.</param>
        /// <param name="fullSize">File size in bytes of the file being downloaded.</param>
        /// <param name="currentBytes">Current number of bytes downloaded.</param>
        /// <param name="estimatedTimeLeft">Not used.</param>
        private void FileDownloader_UpdateStatusEvent(string message, DStatus status, long fullSize, long currentBytes, TimeSpan estimatedTimeLeft)
        {
            // Once the window is closed or a failure has been handled, later status events are
            // dropped. This prevents a second error box or Close call.
            if (this._windowClosed || this._downloadTerminate)
            {
                return;
            }

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                                delegate()
                                {
                                    switch (status)
                                    {
                                        case DStatus.downloading:
                                            {
                                                //设置进度
                                                this.DownloadProgress.Value = int.Parse(Math.Truncate((1.0 * currentBytes / fullSize) * 100).ToString());             
                                                break;
                                            }
                                        case DStatus.complete:
                                            {
                                                // Completion does not close the window. It only
                                                // records success, so ProgressWindow_Closed skips
                                                // Abort.
                                                this._downloadSuccess = true;
                                                 break;
                                            }
                                        case DStatus.notConnect:
                                            {
                                                
                                                // Set before the modal error box opens, so events
                                                // arriving while it is shown are ignored.
                                                this._downloadTerminate = true;
                                                CommonUtil.DisplayErrorMessage(IntPtr.Zero, Properties.Resources.ERROR_CONNECTION_FAILURE);
                                                this.Close();
                                                break;
                                            }
                                        case DStatus.failed:                                            
                                            {
                                                this._downloadTerminate = true;
                                                //处理联网超时, 有可能断网，休眠还是会存在问题
                                                CommonUtil.DisplayErrorMessage(IntPtr.Zero, Properties.Resources.ERROR_CLOUD_CLOSED);
                                                this.Close();
                                                break;
                                            }
                                        default:
                                            {
                                                break;
                                            }
                                    }
                                }
                                ));
        }

        #endregion DotNetFileDownloader related methods

        #region ProgressWindow event handlers for WPFUI

        /// <summary>
        /// Event handler for the Cancel Button on the progress window.  Closes the window.
        /// </summary>
        /// <param name="sender">Sender in this case is the cancel button.</param>
        /// <param name="e">Not Used.</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // The button is IsCancel in the XAML, so Escape also lands here. Close does not set
            // DialogResult.
            this.Close();
        }

        /// <summary>
        /// Event handler for Progress Window close.  If the file downloaded is not complete, we abort the
        /// file downloader.
        /// </summary>
        /// <param name="sender">Not Used.</param>
        /// <param name="e">Not Used.</param>
        private void ProgressWindow_Closed(object sender, EventArgs e)
        {
            // Stops further status handling, and aborts only while no complete status has been
            // seen.
            this._windowClosed = true;
            if (!this._downloadSuccess)
            {
                this._fileDownloader?.Abort();
            }
        }

        #endregion ProgressWindow event handlers for WPFUI

        #region Object Interface for Theming

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "theme")]
        private void progressWindow_Loaded(object sender, RoutedEventArgs e)
        {
            SystemEvents.UserPreferenceChanging += new UserPreferenceChangingEventHandler(this.UserPreferenceChanging);
            // The default theme comes from the XAML resources, so a swap is needed only when high
            // contrast is already on. BaseWindow.OnClosed removes this subscription.
            if (SystemParameters.HighContrast == true)
            {
                this.SetHighContrastTheme(SystemParameters.HighContrast);
            }
        }
        #endregion

    }
}
